/*
 * Moves the raft and tracks its health and the end of a round. Every physics step it applies the
 * averaged current force from the water zone bits, caps speed, counts down invincibility and
 * checks whether the round is over. Hard collisions cost health and knock the raft back. At zero
 * health the raft is destroyed, and either that or the loss of every Player-tagged object sends
 * the game back to the main menu.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.SceneManagement;



[RequireComponent(typeof(Rigidbody2D))]
public class Protoradeau : MonoBehaviour {

    public static Vector2[] forces = new Vector2[] { new Vector2(0f, 1f), new Vector2(0f, -1f), new Vector2(-1f, 0f), new Vector2(1f, 0f) };

    public float maxVelocity;

    public float minVelocityForDamage;

    public float invicibilityDuration;
    public float bouncingBackMultiplier;

    public int directions;

    public Vector2 waterForce;
    public float waterForceVelocity;
    public float radeauVelocity;
    public int health;
    public float invicibilityTime;
    Rigidbody2D body;
    public float timeSinceDestroyed;

    /// <summary>
    /// Collisions clamp health with Math.Max so it never drops below 0, which makes 0 the destroyed
    /// state.
    /// </summary>
    public bool isDestroyed { get { return health == 0; } }

    // Use this for initialization
    void Start () {
        directions = 0;
        waterForce = new Vector2(0, 0);
        body = GetComponent<Rigidbody2D>();
        invicibilityTime = 0;
        timeSinceDestroyed = 0;
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        waterForce.Set(0, 0);
        int i = 0;
        int dirsNumber = 0;
        // Same averaging as FollowingCurrents: forces[i] pairs with the i-th Directions value and
        // opposite bits cancel.
        foreach (Directions dir in Enum.GetValues(typeof(Directions)))
        {
            if ((dir & (Directions)directions) != 0)
            {
                waterForce += forces[i];
                dirsNumber += 1;

            }
            i += 1;
        }
        
        if (dirsNumber > 0)
        {
            body.AddForce(waterForce / dirsNumber);
            waterForceVelocity = (waterForce / dirsNumber).magnitude;

        }
        else
        {
            waterForceVelocity = 0;
        }

        radeauVelocity = body.velocity.magnitude;
        // A maxVelocity of 0 means no cap.
        if (!Mathf.Approximately(maxVelocity, 0))
        {
            if (radeauVelocity > maxVelocity)
            {
                Vector2 cappedVelocity = body.velocity;
                cappedVelocity.Normalize();
                cappedVelocity *= maxVelocity;
                body.velocity = cappedVelocity;

            }
        }


        if (invicibilityTime > 0)
        {
            // Counts down in fixed steps and stops at 0 instead of going negative.
            invicibilityTime = Mathf.Max(0, invicibilityTime - Time.fixedDeltaTime);
        }

        if (isDestroyed)
        {
            timeSinceDestroyed += Time.fixedDeltaTime;
        }


        // Dead players retag themselves as Food and unregistered ones are inactive, so the count
        // reaches 0 once no live player remains. While the condition holds another call is
        // scheduled every step; the first loads the menu 2 seconds later.
        if (isDestroyed || GameObject.FindGameObjectsWithTag ("Player").Length == 0)
        {

            Invoke("ReturnToMainMenu", 2);
        }

    }

    void ReturnToMainMenu ()
    {
        SceneManager.LoadScene("Main Menu");
    }

    /// <summary>
    /// Same name-based zone bits as FollowingCurrents; unknown names leave directions unchanged.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {


        switch (other.name)
        {

            case "Collision_water_down":
                directions |= (int)Directions.DOWN;
                break;
            case "Collision_water_up":
                directions |= (int)Directions.UP;
                break;
            case "Collision_water_left":
                directions |= (int)Directions.LEFT;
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


    void OnCollisionEnter2D(Collision2D other)
    {
        // A hit counts only above minVelocityForDamage and outside invincibility; each counted hit
        // takes 1 health and restarts invicibilityDuration.
        if (other.relativeVelocity.magnitude > minVelocityForDamage && (invicibilityTime <= 0))
        {
            health = Math.Max(0, health - 1);

            // The second AudioSource plays on destruction and the first on an ordinary hit; later
            // hits keep health at 0 and take this branch again.
            if (health == 0)
            {
                GetComponents<AudioSource>()[1].Play();
                // Destruction waits 2.5 seconds while the second AudioSource plays, so the return
                // to the main menu, Invoked 2 seconds on, fires first.
                Destroy(this.gameObject, 2.5f);
            }
            else
            {
                GetComponents<AudioSource>()[0].Play();
            }

            invicibilityTime = invicibilityDuration;
            // Knock-back both shifts the body and pushes it by relativeVelocity times
            // bouncingBackMultiplier. Example: relativeVelocity (4, 0) with multiplier 0.5 moves
            // the body by (-2, 0) and adds a force of (2, 0).
            body.position -= other.relativeVelocity * bouncingBackMultiplier;
            body.AddForce(other.relativeVelocity * bouncingBackMultiplier);
        }

    }
}
