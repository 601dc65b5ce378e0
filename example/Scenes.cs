/*
 * Builds the game's two scenes in code and keeps their objects for the host. Boot resets the
 * engine, registers MainMenu and Level as the builders of "Main Menu" and "Tes", makes the holder
 * and gives each player a joystick. After that, LoadScene only names a scene. The engine then
 * destroys the root objects that are not kept and calls the builder at the end of the frame.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the two scenes in code from the game's classes, with blank
/// sprites for the art. The objects of the scene last built are kept here for the host to drive.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each builder overwrites only its own fields. After a load of the other scene, the fields it
    /// set still point at destroyed objects.
    /// </summary>
    public static PlayerControllersHolder holder;
    public static MainMenuLogic menu;
    public static Protoradeau raft;
    public static CompletePlayerController[] avatars;
    public static Food fish;
    public static ControllerChecker checker;

    /// <summary>
    /// The holder is made once, outside both scenes, since it outlives loads. Each Rewired
    /// player gets a joystick, then "Main Menu" loads.
    /// </summary>
    public static void Boot()
    {
        // Reset comes first: it empties the builders and the object list and replaces ReInput's
        // players, so Program must read AllPlayers after Boot.
        Engine.Reset();
        SceneManager.Register("Main Menu", MainMenu);
        SceneManager.Register("Tes", Level);
        GameObject statics = new GameObject("Static");
        statics.tag = "Static";
        holder = statics.AddComponent<PlayerControllersHolder>();
        foreach (Player p in ReInput.players.AllPlayers)
        {
            // The holder's Awake and Start run only on the next frame, so any handler they add
            // misses these connected events. Joystick ids go 0 to 3 in player order.
            ReInput.Connect(p);
        }
        SceneManager.LoadScene("Main Menu");
        // Two frames: the first ends by building the menu, and the second sends the menu's
        // behaviours Awake and Start.
        Engine.Run(0.04f);
    }

    /// <summary>
    /// Position is set before the parent, and the parent setter keeps world position, so x and y
    /// are world coordinates. For example, the fish at (1.4, 0.3) under the raft at the origin gets
    /// that same local offset.
    /// </summary>
    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        g.transform.position = new Vector3(x, y, 0);
        g.transform.parent = parent;
        return g;
    }

    static CircleCollider2D Circle(GameObject g, float radius, bool trigger = false)
    {
        CircleCollider2D c = g.AddComponent<CircleCollider2D>();
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    static Sprite[] Blank(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite { name = "blank " + i };
        }
        return sprites;
    }

    static void MainMenu()
    {
        menu = Make("Menu", 0, 0).AddComponent<MainMenuLogic>();
        menu.mainMenu = Make("Main", 0, 0);
        menu.helpScreen = Make("Help", 0, 0);
        menu.creditsScreen = Make("Credits", 0, 0);
        menu.controllersScreen = Make("Controllers", 0, 0);
        foreach (GameObject screen in new[] { menu.mainMenu, menu.helpScreen, menu.creditsScreen, menu.controllersScreen })
        {
            Make("Text", 0, 0, screen.transform);
            screen.SetActive(screen == menu.mainMenu);
        }
        // Made after the screen's Text child, so the decoration starts as the second child of
        // Main.
        menu.radeau = Make("Radeau", 0, -2, menu.mainMenu.transform);
        menu.radeau.transform.localScale = new Vector3(3, 3, 1);
        menu.radeau.AddComponent<RotateMe>().angularVelocity = 15;
        menu.playerControllersIndications = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            menu.playerControllersIndications[i] = Make("Slot " + (i + 1), i * 2 - 3, 0, menu.controllersScreen.transform);
            menu.playerControllersIndications[i].AddComponent<Image>();
        }
        menu.playerControllerSprites = Blank(5);
    }

    /// <summary>
    /// The level: a raft between an island and a rock, currents on the way, a fish aboard, a
    /// barrel adrift and four sleeping avatars on the raft. Raft and island are on layer 9, food
    /// on layer 8, both seen by the avatars' overlap mask.
    /// </summary>
    static void Level()
    {
        GameObject r = Make("Radeau", 0, 0);
        r.tag = "Radeau";
        r.layer = 9;
        r.AddComponent<Rigidbody2D>().mass = 2;
        Circle(r, 2);
        Circle(r, 2.6f, true);
        r.AddComponent<AudioSource>();
        r.AddComponent<AudioSource>();
        raft = r.AddComponent<Protoradeau>();
        raft.maxVelocity = 2.5f;
        raft.minVelocityForDamage = 1.5f;
        raft.invicibilityDuration = 0.3f;
        raft.bouncingBackMultiplier = 0.5f;
        raft.health = 3;

        // At 6 units from the raft, the solid circles do not touch (2 + 3.9 = 5.9). Each pair with
        // a trigger does (2.6 + 3.9, 2 + 4.5, 2.6 + 4.5), so at the start only trigger messages
        // pass between raft and island.
        GameObject island = Make("Ile", 0, 6);
        island.tag = "Ile";
        island.layer = 9;
        Circle(island, 3.9f);
        Circle(island, 4.5f, true);
        island.AddComponent<Tiled2Unity.SortingLayerExposed>();

        // The fish has no body of its own, so it moves with the raft's and never meets the raft's
        // circles.
        GameObject f = Make("Fish", 1.4f, 0.3f, r.transform);
        f.tag = "Food";
        f.layer = 8;
        Circle(f, 0.3f, true);
        fish = f.AddComponent<Food>();

        GameObject currents = Make("Currents", 0, 0);
        currents.AddComponent<ForceTriggers>();
        // The current circles are solid and have no body. They meet only colliders whose object or
        // parent has a body, such as the raft, the barrel and the avatars.
        Circle(Make("Collision_water_right", 9, 0, currents.transform), 3);
        Circle(Make("Collision_water_up_right", 15, 0, currents.transform), 3);
        Circle(Make("Collision_water_down_right", 20, 4, currents.transform), 3);
        Circle(Make("Collision_water_left", 4, -9, currents.transform), 3);
        Circle(Make("Rock", 27, 2), 1.5f);

        GameObject barrel = Make("Barrel", 4, -9);
        barrel.AddComponent<Rigidbody2D>();
        Circle(barrel, 0.4f);
        barrel.AddComponent<FollowingCurrents>().maxVelocity = 1;

        avatars = new CompletePlayerController[4];
        for (int i = 0; i < 4; i++)
        {
            // i % 2 * 2 - 1 gives x = -1, 1, -1, 1, and 0.6 - i / 2 * 1.2 with integer division
            // gives y = 0.6, 0.6, -0.6, -0.6. All four lie inside the raft's radius of 2.
            GameObject a = Make("Player " + (i + 1), i % 2 * 2 - 1, 0.6f - i / 2 * 1.2f);
            a.tag = "Player";
            a.AddComponent<Rigidbody2D>();
            Circle(a, 0.5f).offset = new Vector2(0, -0.2f);
            a.AddComponent<Animator>();
            a.AddComponent<AudioSource>();
            a.AddComponent<AudioSource>();
            a.AddComponent<AudioSource>();
            avatars[i] = a.AddComponent<CompletePlayerController>();
            avatars[i].playerId = i;
            avatars[i].speed = 1;
            avatars[i].restAmountPerSecond = 2;
            avatars[i].invicibilityDuration = 1;
            avatars[i].bouncingMultiplier = 2;
            GameObject bar = Make("Lifebar", 0, 0.8f, a.transform);
            bar.AddComponent<SpriteRenderer>();
            bar.AddComponent<Lifebar>().sprites = Blank(5);
        }

        GameObject camera = Make("Main Camera", 0, 0);
        camera.transform.position = new Vector3(0, 0, -10);
        CameraLerp lerp = camera.AddComponent<CameraLerp>();
        lerp.target = r;
        lerp.factor = 0.1f;
        Make("Background Camera", 0, 0).AddComponent<CameraController>().background = camera;

        checker = Make("Controller Checker", 0, 0).AddComponent<ControllerChecker>();
        checker.pauseScreen = Make("Pause", 0, 0);
    }
}
