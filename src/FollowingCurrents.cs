/*
 * Pushes a Rigidbody2D along water currents and can cap its speed. Trigger zones named by
 * direction set or clear bits in directions as the body enters and leaves them. Every Update turns
 * the set bits into unit vectors, averages them, applies the average as a force and then limits
 * the speed to maxVelocity.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody2D))]
public class FollowingCurrents : MonoBehaviour {

    public float maxVelocity;

    /// <summary>
    /// Bit set of the Directions values in effect; after Start only trigger enter and exit change
    /// it.
    /// </summary>
    public int directions;

    public Vector2 waterForce;
    public float waterForceVelocity; 
    public float velocity;
    Rigidbody2D body;
    /// <summary>
    /// forces[i] pairs with the i-th value from Enum.GetValues, which returns values sorted by
    /// value, so this order must follow the order of the Directions values.
    /// </summary>
    public static Vector2[] forces = new Vector2[] { new Vector2(0f, 1f), new Vector2(0f, -1f), new Vector2(-1f, 0f), new Vector2(1f, 0f) };

    // Use this for initialization
    void Start () {
        directions = 0;
        waterForce = new Vector2(0, 0);
        body = GetComponent<Rigidbody2D>();
    }
	
	// Update is called once per frame
	void Update () {
        // Rebuilt from the bits alone every frame.
        waterForce.Set(0, 0);
        int i = 0;
        int dirsNumber = 0;
        foreach (Directions dir in Enum.GetValues(typeof(Directions)))
        {
            if ((dir & (Directions) directions) != 0)
            {
                waterForce += forces[i];
                dirsNumber += 1;
            
            }
            i += 1;
        }

        // Example: two set bits whose vectors are (0, 1) and (1, 0) sum to (1, 1); divided by 2
        // the force is (0.5, 0.5), magnitude about 0.707. Opposite bits cancel to zero force even
        // though dirsNumber is 2.
        if (dirsNumber > 0) {
            body.AddForce(waterForce / dirsNumber);
            waterForceVelocity = (waterForce / dirsNumber).magnitude;
                
        }
        else
        {
            // With no bits set, no force is applied and the reported value is 0.
            waterForceVelocity = 0;
        }

        velocity = body.velocity.magnitude;
        // A maxVelocity of 0 turns the cap off; a faster body keeps its direction but is rescaled
        // to exactly maxVelocity.
        if (!Mathf.Approximately(maxVelocity, 0))
        {
            if (velocity > maxVelocity)
            {
                Vector2 cappedVelocity = body.velocity;
                cappedVelocity.Normalize();
                cappedVelocity *= maxVelocity;
                body.velocity = cappedVelocity;

            }
        }
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        

        // The other collider's object name identifies the zone: a diagonal zone sets two bits and
        // any other name is ignored. Setting a bit that is already set changes nothing, so
        // overlapping zones with the same direction share one bit.
        switch (other.name)
        {

            case "Collision_water_down":
                directions |= (int) Directions.DOWN;
                break;
            case "Collision_water_up":
                directions |= (int) Directions.UP;
                break;
            case "Collision_water_left":
                directions |= (int) Directions.LEFT;
                break;
            case "Collision_water_right":
                directions |= (int)Directions.RIGHT;
                break;
            case "Collision_water_up_right":
                directions |= (int)Directions.UP;
                directions |= (int)Directions.RIGHT;
                break;
            case "Collision_water_up_left":
                directions |= (int)Directions.UP;
                directions |= (int)Directions.LEFT;
                break;
            case "Collision_water_down_right":
                directions |= (int)Directions.DOWN;
                directions |= (int)Directions.RIGHT;
                break;
            case "Collision_water_down_left":
                directions |= (int)Directions.DOWN;
                directions |= (int)Directions.LEFT;
                break;
        }




    }

    /// <summary>
    /// Each name clears the bits it set; a diagonal zone clears two. Leaving any one zone clears
    /// its bits even if another zone with that direction still overlaps.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        switch (other.name)
        {
            case "Collision_water_down":
                directions &= ~(int)Directions.DOWN;
                break;
            case "Collision_water_up":
                directions &= ~(int)Directions.UP;
                break;
            case "Collision_water_left":
                directions &= ~(int)Directions.LEFT;
                break;
            case "Collision_water_right":
                directions &= ~(int)Directions.RIGHT;
                break;
            case "Collision_water_up_right":
                directions &= ~(int)Directions.UP;
                directions &= ~(int)Directions.RIGHT;
                break;
            case "Collision_water_up_left":
                directions &= ~(int)Directions.UP;
                directions &= ~(int)Directions.LEFT;
                break;
            case "Collision_water_down_right":
                directions &= ~(int)Directions.DOWN;
                directions &= ~(int)Directions.RIGHT;
                break;
            case "Collision_water_down_left":
                directions &= ~(int)Directions.DOWN;
                directions &= ~(int)Directions.LEFT;
                break;
        }
    }
}
