/*
 * Drives one player character as a small state machine (Alone in the water, On_Radeau, Pushing the
 * raft, On_Island) using Unity physics and Rewired input. Energy drains every step and comes back
 * by resting or eating. FixedUpdate is the single loop: it fills cols with overlapping colliders,
 * lets UpdateState react to them with the input read on the previous step, then applies drain,
 * resting, eating and fighting. SwitchState always runs ExitState, then the assignment, then
 * EnterState, so layer, parent, simulation and trigger flag change together. When energy reaches
 * zero, TakeDamage turns the player object itself into edible Food.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
public class CompletePlayerController : MonoBehaviour
{
    public float speed;
    public float life;
    /// <summary>
    /// Starting energy and also the full-bar reference, since the lifebar shows currentEnergy /
    /// startingEnergy.
    /// </summary>
    public float startingEnergy = 50;
    
    public PlayerState state;
    /// <summary>
    /// Energy restored per second while sleeping, applied as restAmountPerSecond * fixedDeltaTime
    /// each step.
    /// </summary>
    public float restAmountPerSecond;

    private Rigidbody2D rb2d;
    private CircleCollider2D collider;
    /// <summary>
    /// Filled in FixedUpdate before UpdateState and the eating loop read it.
    /// </summary>
    private Collider2D[] cols;

    public Slider energySlider;
    public float currentEnergy;

    /// <summary>
    /// Input from the previous FixedUpdate: it is read after UpdateState, so movement lags input by
    /// one step.
    /// </summary>
    private Vector2 inputMovement;

    private bool isDead;
    private bool damaged;

    /// <summary>
    /// Position at the end of the last full step; when it equals the current position, the lower
    /// idle drain rate applies.
    /// </summary>
    private Vector3 prevPos;


    /// <summary>
    /// Start sets this, so every player begins asleep; within this class only WakeUp clears it.
    /// </summary>
    public bool sleeping;
    [Range(0, 3)]
    public int playerId;
    private Player player;
    public float invicibilityDuration;
    public float bouncingMultiplier;
    /// <summary>
    /// Set to invicibilityDuration after a hit in fight; further hits are blocked while it stays
    /// above zero.
    /// </summary>
    public float invicibilityTime;

    private void Awake()
    {
        // playerId indexes the persistent holder's four slots; slots past the registered count
        // hold null.
        player = GameObject.FindGameObjectWithTag("Static").GetComponent<PlayerControllersHolder>().players[playerId];
        // An unregistered slot disables the whole character.
        if (player == null)
        {
            this.gameObject.SetActive(false);
        }
    }
    // Use this for initialization
    void Start()
    {
        // rb2d and collider are fetched before the first SwitchState because EnterState uses both.
        rb2d = GetComponent<Rigidbody2D>();
        collider = GetComponent<CircleCollider2D>();

        // Begin has no case in ExitState or EnterState, so switching from it only applies the
        // On_Radeau setup.
        state = PlayerState.Begin;
        SwitchState(PlayerState.On_Radeau);

        currentEnergy = startingEnergy;

        sleeping = true;
        invicibilityTime = 0;
    }
    /// <summary>
    /// Every case is empty because EnterState sets simulation, layer, parent and trigger flag for
    /// each of the four states.
    /// </summary>
    void ExitState()
    {
        switch (state)
        {
            case PlayerState.Alone:

                break;
            case PlayerState.On_Radeau:


                break;
            case PlayerState.Pushing:


                break;
            case PlayerState.On_Island:


                break;
        }
    }
    void EnterState()
    {
        switch (state)
        {
            // Free swimming: physics simulated, solid collider, and unparented so the player no
            // longer moves with the raft or island.
            case PlayerState.Alone:
                rb2d.simulated = true;
                this.gameObject.layer = 10;
                this.transform.parent = null;

                collider.isTrigger = false;
                break;
            // Riding: physics off and a trigger collider, parented so the raft carries the player;
            // velocity is zeroed so no swim speed is left over.
            case PlayerState.On_Radeau:
                rb2d.simulated = false;
                this.gameObject.layer = 11;
                this.transform.parent = GameObject.FindGameObjectWithTag("Radeau").transform;

                collider.isTrigger = true;
                rb2d.velocity = new Vector2(0, 0);
                break;
            // Pushing keeps a solid collider but is not simulated; UpdateState sends the force to
            // the raft.
            case PlayerState.Pushing:
                rb2d.simulated = false;
                this.gameObject.layer = 12;
                this.transform.parent = GameObject.FindGameObjectWithTag("Radeau").transform;

                collider.isTrigger = false;
                break;
            // Same setup as On_Radeau, but parented to the island.
            case PlayerState.On_Island:
                rb2d.simulated = false;
                this.gameObject.layer = 13;
                this.transform.parent = GameObject.FindGameObjectWithTag("Ile").transform;

                collider.isTrigger = true;
                rb2d.velocity = new Vector2(0, 0);
                break;
        }
    }
    void SwitchState(PlayerState newState)
    {
        ExitState();
        state = newState;
        EnterState();
    }
    void UpdateState()
    {

        switch (state)
        {
            case PlayerState.Alone:

                // Velocity is set directly each step, so there is no inertia while swimming.
                rb2d.velocity = inputMovement * speed;

                // 0 means nothing happened yet, 1 means switched to Pushing and 2 means climbed
                // aboard. It stops a second switch within the same loop.
                int toState = 0;
      
                foreach (Collider2D c in cols)
                {
                    if (c.gameObject.tag == "Radeau" || c.gameObject.tag == "Ile")
                    {
                        // A raft or island trigger lets the player grab it with Action and start
                        // pushing; a solid collider means the player touched it and climbs on.
                        if (c.isTrigger)
                        {
                            if (player.GetButton("Action"))
                            {
                                if (toState == 0)
                                {
                                    toState = 1;
                                    SwitchState(PlayerState.Pushing);

                                }
                            }
                        }
                        else if (toState == 0)
                        {
                            // Climbing aboard costs 1 energy. The loop keeps running after a
                            // switch, which is why toState guards the later colliders.
                            TakeDamage(1);
                            

                            if (c.gameObject.tag == "Radeau")
                            {

                                SwitchState(PlayerState.On_Radeau);
                            }
                            else if (c.gameObject.tag == "Ile")
                            {
                                SwitchState(PlayerState.On_Island);
                            }

                            toState = 2;
                        }
                    }
                }

                break;

            case PlayerState.On_Radeau:
               

                // Moves in local space while parented, so the parent transform adds the raft's own
                // motion.
                transform.Translate(inputMovement * speed * Time.fixedDeltaTime);




                bool isOnSolidRadeau = false;
                bool isInIslandWhenOnRadeau = false;
                // The loop stops at the first match, so a solid Radeau collider listed before an
                // Ile trigger keeps the player on the raft for this step.
                foreach (Collider2D c in cols)
                {
                    if (c.gameObject.tag == "Radeau")
                    {
                        if (!c.isTrigger)
                        {
                            isOnSolidRadeau = true;
                            break;

                        }

                    }
                    else if (c.gameObject.tag == "Ile")
                    {
                        if (c.isTrigger)
                        {
                            isInIslandWhenOnRadeau = true;
                            break;
                        }

                    }
                }

                // An island trigger wins over staying on the raft. Finding neither means the
                // player fell off: that costs 1 energy, switches to Alone and plays the second
                // AudioSource unless it is already playing.
                if (isInIslandWhenOnRadeau)
                {
                    SwitchState(PlayerState.On_Island);
                } else if (!isOnSolidRadeau)
                {
                    // take damage
                    TakeDamage(1);
                    SwitchState(PlayerState.Alone);
                    if (!GetComponents<AudioSource>()[1].isPlaying)
                    {
                        GetComponents<AudioSource>()[1].Play();
                    }

                }

                break;
            case PlayerState.Pushing:
                // The raw input vector is added as force on the parent raft's Rigidbody2D,
                // unscaled by speed; a full stick pushes with magnitude 1 each step.
                transform.parent.GetComponent<Rigidbody2D>().AddForce(inputMovement);

                // Releasing Action drops the player into the water as Alone.
                if (!player.GetButton("Action"))
                {
                    SwitchState(PlayerState.Alone);
                }

                break;
            case PlayerState.On_Island:

                transform.Translate(inputMovement * speed * Time.fixedDeltaTime);

                bool isOnSolidIsland = false;
                foreach (Collider2D c in cols)
                {
                    if (c.gameObject.tag == "Ile")
                    {
                        if (!c.isTrigger)
                        {
                            isOnSolidIsland = true;
                            break;

                        }

                    }
                }

                // Leaving every solid island collider costs 1 energy and puts the player in the
                // water, as on the raft.
                if (!isOnSolidIsland)
                {
                    // take damage
                    TakeDamage(1);
                    SwitchState(PlayerState.Alone);
                    if (!GetComponents<AudioSource>()[1].isPlaying)
                    {
                        GetComponents<AudioSource>()[1].Play();
                    }

                }

                break;
        }
    }

    void FixedUpdate()
    {
        // A dead player is now Food and runs nothing further here.
        if (isDead) return;

        // Rotation is reset every step so physics never tilts the sprite and local Translate moves
        // stay axis aligned.
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);


        if (sleeping)
        {
            // A sleeping player only heals and refreshes the bar; no input, state logic or drain
            // runs. Example: restAmountPerSecond 2 at a 0.02 s step adds 0.04 per step.
            heal(restAmountPerSecond * Time.fixedDeltaTime);
            GetComponentInChildren<Lifebar>().SetFrame(currentEnergy / startingEnergy);
            return;
        }

        // World centre of the circle collider; adding the offset unrotated works because rotation
        // is kept at zero. The overlap uses half the radius, and its mask takes in layer 8, which
        // a dead player moves to, and layer 11, used by On_Radeau, but not layers 10, 12 or 13.
        Vector2 point = new Vector2(transform.position.x + collider.offset.x, transform.position.y + collider.offset.y);
        // layers 8, 9 and 11
        cols = Physics2D.OverlapCircleAll(point, collider.radius / 2, 2816);

        // Runs before the new input is read, so every state acts on last step's inputMovement.
        UpdateState();
        

            

        float horizontal = player.GetAxis("Horizontal");
        float vertical = player.GetAxis("Vertical");
        inputMovement = new Vector2(horizontal, vertical);
        

        // Moving is true when either axis is away from zero; the On Radeau parameter is set on the
        // island too.
        GetComponent<Animator>().SetBool("Moving", !(Mathf.Approximately(player.GetAxis("Horizontal"), 0) && Mathf.Approximately(player.GetAxis("Vertical"), 0)));
        GetComponent<Animator>().SetFloat("Horizontal", player.GetAxis("Horizontal"));
        GetComponent<Animator>().SetFloat("Vertical", player.GetAxis("Vertical"));
        GetComponent<Animator>().SetBool("On Radeau", state == PlayerState.On_Radeau || state == PlayerState.On_Island);

        // Rest
        if (state == PlayerState.On_Radeau || state == PlayerState.On_Island)
        {
            // Resting is allowed only on the raft or island; returning here skips drain, eating
            // and the prevPos update for this step.
            if (player.GetButton("Rest"))
            {
                sleeping = true;
                GetComponent<Animator>().SetTrigger("Sleep");
                return;
            }
        }



        // PlayerDamage
        if (prevPos == this.gameObject.transform.position)
        {
            // Drain per second when idle is 0.1 riding and 1 swimming; when moving it is 1 riding,
            // 2 swimming and 3 pushing. An idle pusher loses nothing. Inside FixedUpdate
            // Time.deltaTime equals the fixed step. Example: from 50, a swimmer who keeps moving
            // runs out after 25 seconds.
            if (state == PlayerState.On_Radeau || state == PlayerState.On_Island)
            {
                TakeDamage(0.1 * Time.deltaTime);
            } else if(state == PlayerState.Alone)
            {
                TakeDamage(1 * Time.deltaTime);
            }
        } else
        {
            if (state == PlayerState.On_Radeau || state == PlayerState.On_Island)
            {
                TakeDamage(1 * Time.deltaTime);
            } else if(state == PlayerState.Alone)
            {
                TakeDamage(2 * Time.deltaTime);
            } else if(state == PlayerState.Pushing)
            {
                TakeDamage(3 * Time.deltaTime);
            }

        }

        // FoodCollision
        foreach (Collider2D c in cols)
        {
            Debug.Log(c);

            // The Food flag and the first AudioSource are reset for each collider, so the last
            // collider in cols decides whether the eating animation and sound stay on.
            GetComponent<Animator>().SetBool("Food", false);
            // Eating needs the Food button, a Food-tagged overlap and any state except Pushing;
            // mange runs once per such collider each step.
            if (player.GetButton("Food") && c.gameObject.tag == "Food" && state != PlayerState.Pushing)
            {
                
                if (!GetComponents<AudioSource>()[0].isPlaying)
                {
                    GetComponents<AudioSource>()[0].Play();
                }
                GetComponent<Animator>().SetBool("Food", true);
                c.gameObject.GetComponent<Food>().mange(this.gameObject);
            }
            else
            {
                GetComponents<AudioSource>()[0].Stop();
            }

            // Every overlapping collider also goes to fight, which ignores any tag other than
            // Player.
            fight(c);
        }

        // Recorded only at the end of a full step, for the next step's idle check.
        prevPos = this.gameObject.transform.position;
        damaged = false;
        GetComponentInChildren<Lifebar>().SetFrame(currentEnergy / startingEnergy);
    }

    /// <summary>
    /// Takes a double so callers can pass expressions like 0.1 * Time.deltaTime. Energy may go
    /// below zero, and the slider is written only on the step that first crosses zero.
    /// </summary>
    public void TakeDamage(double amount)
    {

        damaged = true;
        currentEnergy -= (float)amount;
        if (energySlider != null)
        {
            if (currentEnergy <= 0 && !isDead)
            {
                energySlider.value = currentEnergy;
            }
        }

        if (currentEnergy <= 0 && !isDead)
        {
            // On death the player becomes something others can eat: a Food component healing 2 per
            // second for 5 seconds, layer 8 so the overlap mask sees it, and tag Food so the
            // eating check matches.
            Food dropFoodOnDie = this.gameObject.AddComponent<Food>();
            dropFoodOnDie.healPerSecond = 2;
            dropFoodOnDie.lifetime = 5;
            this.gameObject.layer = 8;
            // Kinematic but simulated, so it stays in place yet still shows up in overlaps.
            this.GetComponent<Rigidbody2D>().isKinematic = true;
            this.GetComponent<Rigidbody2D>().simulated = true;
            this.tag = "Food";
            // isDead makes this branch run once and stops FixedUpdate from then on.
            isDead = true;
            
            GetComponents<AudioSource>()[2].Play();
            
            GetComponent<Animator>().SetBool("Dead", true);
            // Dead_value is 0 for a player who drowned while Alone; otherwise Random.Range(1, 3)
            // with int bounds gives 1 or 2.
            GetComponent<Animator>().SetInteger("Dead_value", state == PlayerState.Alone ? 0 : Random.Range(1, 3));


        }

    }
    /// <summary>
    /// Acts only for a player on the raft or island with fight held and no active invicibilityTime.
    /// That player loses 1 energy itself, clamped at 0, and starts its own invincibility. The other
    /// player moves by that collider's offset times bouncingMultiplier; for example, offset (0,
    /// 0.5) with multiplier 2 moves it by (0, 1).
    /// </summary>
    void fight(Collider2D col){
        if (player.GetButton("fight") &&  col.gameObject.tag == "Player")
        {
            if (state == PlayerState.On_Island || state == PlayerState.On_Radeau)
            {
                if (invicibilityTime <= 0)
                {
                    TakeDamage(1);
                    currentEnergy = currentEnergy < 0 ? 0 : currentEnergy;
                    invicibilityTime = invicibilityDuration;
                    col.gameObject.transform.position += (Vector3) col.offset * bouncingMultiplier;
                }
            }
        }
    }

    /// <summary>
    /// No upper limit is applied here; Lifebar.SetFrame clamps the ratio. damaged is cleared once
    /// energy is at startingEnergy or above.
    /// </summary>
    public void heal(double amount)
    {
        currentEnergy += (float)amount;
        if (energySlider != null)
            energySlider.value = currentEnergy;
        if (currentEnergy >= startingEnergy)
        {
            damaged = false;
        }

    }

    /// <summary>
    /// Clears sleeping, which lets a player take input and run state updates again.
    /// </summary>
    private void WakeUp()
    {
        sleeping = false;
    }

   


}
