/// <summary>
/// Player states numbered from zero in declaration order, so Begin is the default value.
/// </summary>
public enum PlayerState
{
    Begin,
    Alone,
    On_Radeau,
    On_Island,
    Pushing
}
