/// <summary>
/// Four movement directions with distinct power-of-two values, so each occupies its own bit.
/// </summary>
public enum Directions
{
    UP = 1,
    DOWN = 2,
    LEFT = 4,
    RIGHT = 8
}
