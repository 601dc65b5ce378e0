using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays one session on the stand-ins: the menus, two players joining, the level, a swim, a push,
/// a meal, the currents, a lost controller and the wreck. One line per step on standard output.
/// </summary>
public static class Program
{
    static Player[] players;

    public static void Main()
    {
        Scenes.Boot();
        players = ReInput.players.AllPlayers.ToArray();
        Console.WriteLine("Loaded: " + SceneManager.loadedScene);

        foreach (string button in new[] { "HelpButton", "HelpBackButton", "CreditsButton", "CreditsBack" })
        {
            Click(button);
            Transform decoration = Scenes.menu.radeau.transform;
            Console.WriteLine(button + ": raft decoration is first child of " + decoration.parent.name + " = " + (decoration.parent.GetChild(0) == decoration) + ", scale " + decoration.localScale.x);
        }

        Click("PlayButton");
        // players[2] presses Start twice, with players[0] in between. The second press comes after
        // it has already joined, so the id list shows what a repeated Start does.
        Press(players[2], "Start");
        Press(players[0], "Start");
        Press(players[2], "Start");
        Console.WriteLine("Joined ids: " + string.Join(", ", Scenes.holder.players.Take(Scenes.holder.numPlayers).Select(p => p.id))
            + "; slots: " + string.Join(", ", Scenes.menu.playerControllersIndications.Select(g => g.GetComponent<Image>().sprite.name + " alpha " + g.GetComponent<Image>().color.a)));

        Click("StartButton");
        Console.WriteLine("Loaded: " + SceneManager.loadedScene + "; active avatars: " + string.Join(", ", Scenes.avatars.Where(a => a.gameObject.active).Select(a => a.name)));
        Engine.Run(1);
        State("Asleep for 1 s");
        foreach (CompletePlayerController a in Scenes.avatars.Where(a => a.gameObject.active))
        {
            a.gameObject.SendMessage("WakeUp");
        }

        Move(players[2], -1, 0);
        Run("Player 1 walks left off the raft", 1.6f);
        Run("Player 1 swims left", 0.4f);
        Move(players[2], 1, 0);
        players[2].SetButton("Action", true);
        Run("Player 1 holds Action at the edge and pushes right", 1);
        players[2].SetButton("Action", false);
        Run("Player 1 lets go and swims back aboard", 1.5f);
        Move(players[2], 0, 0);
        players[0].SetButton("Food", true);
        Run("Player 2 eats the fish", 1);
        Run("Player 2 eats the rest of the fish", 2.1f);
        Console.WriteLine("Fish left: " + Scenes.fish.gameObject.active);
        players[0].SetButton("Food", false);
        Run("The raft drifts into the current", 6);

        ReInput.Disconnect(players[0]);
        Engine.Run(1);
        State("Rewired player 0's joystick unplugged: timeScale " + Time.timeScale + ", pause shown " + Scenes.checker.pauseScreen.active);
        ReInput.Connect(players[0]);
        Engine.Run(0.1f);
        State("Plugged again: timeScale " + Time.timeScale + ", pause shown " + Scenes.checker.pauseScreen.active);

        // The loop ends only when the loaded scene is no longer "Tes". frames restarts at each
        // change of health, so the last line gives the time since the last hit: 150 frames at 0.02
        // s print 3 s.
        int health = Scenes.raft.health;
        int frames = 0;
        while (SceneManager.loadedScene == "Tes")
        {
            Engine.Frame();
            frames++;
            if (Scenes.raft.health != health)
            {
                health = Scenes.raft.health;
                frames = 0;
                State("The raft hits the rock");
            }
        }
        Console.WriteLine("Loaded: " + SceneManager.loadedScene + ", " + frames * Time.fixedDeltaTime + " s after the wreck");
    }

    /// <summary>
    /// SendMessage calls the named handler on each behaviour of the menu object. Two frames follow
    /// (0.04 / 0.02). A scene load the handler asks for happens at the end of the first, and the
    /// new objects wake in the second.
    /// </summary>
    static void Click(string button)
    {
        Scenes.menu.gameObject.SendMessage(button);
        Engine.Run(0.04f);
    }

    static void Press(Player player, string button)
    {
        player.SetButton(button, true);
        Engine.Frame();
        player.SetButton(button, false);
        Engine.Frame();
    }

    static void Move(Player player, float horizontal, float vertical)
    {
        player.SetAxis("Horizontal", horizontal);
        player.SetAxis("Vertical", vertical);
    }

    /// <summary>
    /// seconds are rounded to whole 0.02 s frames: 1.6 s runs 80 frames and 0.4 s runs 20.
    /// </summary>
    static void Run(string what, float seconds)
    {
        Engine.Run(seconds);
        State(what);
    }

    static void State(string what)
    {
        Rigidbody2D body = Scenes.raft.GetComponent<Rigidbody2D>();
        Console.WriteLine(what + ": " + string.Join(", ", Scenes.avatars.Where(a => a.gameObject.active).Select(a => string.Format("{0} {1} {2:0.00}", a.name, a.state, a.currentEnergy)))
            + string.Format("; raft at {0} moving {1}, health {2}, currents {3}", body.position, body.velocity, Scenes.raft.health, (Directions)Scenes.raft.directions));
    }
}
