/*
 * Drives the full game through the scenes that Scenes.Boot builds: menu clicks, players joining
 * with Start, loading the level, and then avatar and raft behaviour. Input goes through Rewired
 * players, whose buttons and axes stay as set until changed. The engine loop advances in 0.02 s
 * steps, so Run(0.04) is two steps and Leave's limit of 500 iterations equals 10 s. Level returns
 * the avatars once the level scene is running, and the helpers Wake, Leave and Drain measure the
 * energy that a state or movement costs. Scenes holds the objects of the current run, such as
 * menu, holder, raft, fish and checker.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's jobs, through the scenes that example/ builds, driven as the host drives them.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Looks up the Rewired player by its index in AllPlayers, so the id used in the tests is also
    /// that index.
    /// </summary>
    static Player P(int id)
    {
        return ReInput.players.AllPlayers[id];
    }

    /// <summary>
    /// Calls the menu's handler with the same name as the button, then runs one frame so the screen
    /// change takes effect before any assertion.
    /// </summary>
    static void Click(string button)
    {
        Scenes.menu.gameObject.SendMessage(button);
        Engine.Frame();
    }

    /// <summary>
    /// Holds Start for exactly one frame, then releases it, so two calls in a row count as two
    /// separate presses.
    /// </summary>
    static void Press(int id)
    {
        P(id).SetButton("Start", true);
        Engine.Frame();
        P(id).SetButton("Start", false);
    }

    static void Move(int id, float horizontal, float vertical)
    {
        P(id).SetAxis("Horizontal", horizontal);
        P(id).SetAxis("Vertical", vertical);
    }

    /// <summary>
    /// Joins the players in order on the controllers screen, then starts the level.
    /// </summary>
    static CompletePlayerController[] Level(params int[] ids)
    {
        // Boot loads the menu from scratch, so each test that calls Level starts with no players
        // joined.
        Scenes.Boot();
        Click("PlayButton");
        foreach (int id in ids)
        {
            Press(id);
        }
        Click("StartButton");
        // Two steps let the level scene load and give the avatars to their players before the test
        // reads them.
        Engine.Run(0.04f);
        return Scenes.avatars;
    }

    // Wakes the avatar and lets one step pass, so the next step compares real positions.
    static void Wake(CompletePlayerController a)
    {
        a.gameObject.SendMessage("WakeUp");
        Engine.Frame();
    }

    // Runs until the avatar leaves the state, for at most 10 s; returns the energy used in the
    // step that left it.
    static float Leave(CompletePlayerController a, PlayerState state)
    {
        // before is taken inside the loop, so after the state changes it holds the energy from
        // just before the last frame, and the result is that frame's cost alone.
        float before = a.currentEnergy;
        for (int i = 0; i < 500 && a.state == state; i++)
        {
            before = a.currentEnergy;
            Engine.Frame();
        }
        return before - a.currentEnergy;
    }

    // Energy used over one second, after two steps for input to reach the avatar's position.
    static float Drain(CompletePlayerController a)
    {
        Engine.Run(0.04f);
        float before = a.currentEnergy;
        Engine.Run(1);
        return before - a.currentEnergy;
    }

    static void AssertBackToTheMenuAfterTwoSeconds()
    {
        // At 1.9 s the level "Tes" must still be loaded, and by 2.1 s the menu must be loaded,
        // which brackets the 2 s delay.
        Engine.Run(1.9f);
        Assert.Equal("Tes", SceneManager.loadedScene);
        Engine.Run(0.2f);
        Assert.Equal("Main Menu", SceneManager.loadedScene);
    }

    // A level with one player, its raft moved to the given place.
    static Rigidbody2D RaftAt(float x, float y)
    {
        Level(0);
        Rigidbody2D body = Scenes.raft.GetComponent<Rigidbody2D>();
        body.position = new Vector2(x, y);
        return body;
    }

    [Fact]
    public void MenuButtonsSwapScreensAndCarryTheRaftDecoration()
    {
        Scenes.Boot();
        MainMenuLogic m = Scenes.menu;
        // Each tuple is a button, the screen it should show and the screen it should hide. Every
        // switch moves the raft decoration to be the first child of the shown screen, keeping a
        // local x scale of 3.
        foreach (var (button, shown, hidden) in new[] { ("HelpButton", m.helpScreen, m.mainMenu), ("HelpBackButton", m.mainMenu, m.helpScreen),
            ("CreditsButton", m.creditsScreen, m.mainMenu), ("CreditsBack", m.mainMenu, m.creditsScreen) })
        {
            Click(button);
            Assert.True(shown.active && !hidden.active, button);
            Assert.Same(m.radeau.transform, shown.transform.GetChild(0));
            Assert.Equal(3, m.radeau.transform.localScale.x);
        }
    }

    [Fact]
    public void PlayersJoinWithStartInOrder()
    {
        Scenes.Boot();
        MainMenuLogic m = Scenes.menu;
        Click("PlayButton");
        Press(2);
        Press(0);
        Assert.True(m.controllersScreen.active && !m.mainMenu.active);
        Assert.Equal(new[] { 2, 0 }, Scenes.holder.players.Take(Scenes.holder.numPlayers).Select(p => p.id));
        Image[] slots = m.playerControllersIndications.Select(g => g.GetComponent<Image>()).ToArray();
        // A joined slot shows the sprite at index id + 1, so player 2 gets sprite 3 and player 0
        // gets sprite 1. Empty slots show sprite 0 at half alpha.
        Assert.Equal(new[] { m.playerControllerSprites[3], m.playerControllerSprites[1], m.playerControllerSprites[0], m.playerControllerSprites[0] }, slots.Select(s => s.sprite));
        Assert.Equal(new[] { 1, 1, 0.5f, 0.5f }, slots.Select(s => s.color.a));

        Click("StartBackButton");
        Assert.True(m.mainMenu.active && !m.controllersScreen.active);
        Click("PlayButton");
        // Going back and pressing Play again empties the list of players and resets every slot.
        Assert.Equal(0, Scenes.holder.numPlayers);
        Assert.All(slots, s => Assert.Same(m.playerControllerSprites[0], s.sprite));
    }

    [Fact]
    public void RegisterPlayerIgnoresARepeatAndAFifthPlayer()
    {
        Scenes.Boot();
        Click("PlayButton");
        Press(1);
        Press(1);
        Assert.Equal(1, Scenes.holder.numPlayers);

        Press(3);
        Press(0);
        Press(2);
        // A fifth player, with id 4, is passed in directly because only four exist to press Start.
        // The count stays at 4 and the order of joining is kept.
        Scenes.holder.RegisterPlayer(new Player { id = 4 });
        Assert.Equal(4, Scenes.holder.numPlayers);
        Assert.Equal(new[] { 1, 3, 0, 2 }, Scenes.holder.players.Select(p => p.id));
    }

    [Fact]
    public void StartGivesEachJoinedPlayerItsAvatar()
    {
        CompletePlayerController[] avatars = Level(2, 0);
        Assert.Equal("Tes", SceneManager.loadedScene);
        // The holder found by the "Static" tag after the level loads is the same object that the
        // menu filled, so the list of players carries over into the level.
        Assert.Same(Scenes.holder, GameObject.FindGameObjectWithTag("Static").GetComponent<PlayerControllersHolder>());
        // Only as many avatars are active as players joined. The rest stay inactive.
        Assert.Equal(new[] { true, true, false, false }, avatars.Select(a => a.gameObject.active));

        Wake(avatars[0]);
        Wake(avatars[1]);
        // Avatars are given in the order of joining, so player 2, who joined first, drives
        // avatars[0]. Only that avatar moves, and avatars[1] stays at x = 1.
        Move(2, 1, 0);
        Engine.Run(0.5f);
        Assert.True(avatars[0].transform.position.x > -0.6f);
        Assert.Equal(1, avatars[1].transform.position.x, 4);
    }

    [Fact]
    public void LevelWithNobodyJoinedReturnsToTheMenuAfterTwoSeconds()
    {
        Level();
        AssertBackToTheMenuAfterTwoSeconds();
    }

    [Fact]
    public void LosingAJoinedPlayersJoystickPausesUntilAllHaveOne()
    {
        CompletePlayerController a = Level(0, 1)[0];
        GameObject pause = Scenes.checker.pauseScreen;
        // Player 3 never joined, so losing its controller does not pause the game.
        ReInput.Disconnect(P(3));
        Assert.Equal(1, Time.timeScale);

        ReInput.Disconnect(P(1));
        float energy = a.currentEnergy;
        Engine.Run(1);
        Assert.True(Time.timeScale == 0 && pause.active);
        // With timeScale at 0, a second of frames costs the avatar no energy.
        Assert.Equal(energy, a.currentEnergy);

        // The pause only ends once every joined player has a controller again. Reconnecting player
        // 3 alone leaves the game paused.
        ReInput.Connect(P(3));
        Assert.Equal(0, Time.timeScale);
        ReInput.Connect(P(1));
        Assert.True(Time.timeScale == 1 && !pause.active);

        // The level's checker is gone once the menu is loaded.
        SceneManager.LoadScene("Main Menu");
        Engine.Frame();
        ReInput.Disconnect(P(1));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AvatarSleepsWakesFallsInClimbsBackAndRests()
    {
        CompletePlayerController a = Level(0)[0];
        float energy = a.currentEnergy;
        Engine.Run(1);
        // A sleeping avatar on the raft gains 2 energy per second.
        Assert.Equal(energy + 2, a.currentEnergy, 3);
        Assert.Equal(PlayerState.On_Radeau, a.state);

        Wake(a);
        Move(0, -1, 0);
        // 1 for the fall, then one step of swimming on the move.
        Assert.Equal(1.04f, Leave(a, PlayerState.On_Radeau), 4);
        Assert.True(a.GetComponents<AudioSource>()[1].isPlaying);
        Assert.Null(a.transform.parent);
        Lifebar bar = a.GetComponentInChildren<Lifebar>();
        // The lifebar frame follows the ratio of current to starting energy, times 4 and
        // truncated.
        Assert.Same(bar.sprites[(int)(a.currentEnergy / a.startingEnergy * 4)], bar.GetComponent<SpriteRenderer>().sprite);

        Move(0, 1, 0);
        // 1 to climb aboard, then one step of walking.
        Assert.Equal(1.02f, Leave(a, PlayerState.Alone), 4);
        Assert.Equal(PlayerState.On_Radeau, a.state);
        Move(0, 0, 0);
        P(0).SetButton("Rest", true);
        Engine.Run(0.1f);
        Assert.True(a.sleeping && (bool)a.GetComponent<Animator>().parameters["Sleep"]);
    }

    [Fact]
    public void EnergyDrainsByStateAndMovement()
    {
        CompletePlayerController a = Level(0)[0];
        Wake(a);
        // Standing still on the raft drains 0.1 per second. Moving drains 1 per second, even at
        // half the axis.
        Assert.Equal(0.1f, Drain(a), 3);
        Move(0, 0.5f, 0);
        Assert.Equal(1, Drain(a), 3);

        Move(0, -1, 0);
        Leave(a, PlayerState.On_Radeau);
        // In the water, swimming costs 2 per second and keeping still costs 1 per second.
        Assert.Equal(2, Drain(a), 3);
        Move(0, 0, 0);
        Assert.Equal(1, Drain(a), 3);
    }

    [Fact]
    public void AvatarStepsOntoTheIslandAndPushesTheRaftFromTheWater()
    {
        CompletePlayerController[] avatars = Level(0, 1);
        CompletePlayerController pusher = avatars[0], walker = avatars[1];
        Wake(pusher);
        Wake(walker);
        Move(1, 0, 1);
        // Two seconds of moving up carry the walker onto the island, which stops its water sound
        // and makes it a child of "Ile".
        Engine.Run(2);
        Assert.Equal(PlayerState.On_Island, walker.state);
        Assert.False(walker.GetComponents<AudioSource>()[1].isPlaying);
        Assert.Equal("Ile", walker.transform.parent.name);
        Move(1, 0, 0);

        Move(0, -1, 0);
        Leave(pusher, PlayerState.On_Radeau);
        Move(0, 1, 0);
        // Holding Action while in the water and moving up switches the avatar to Pushing, which
        // drains 3 per second.
        P(0).SetButton("Action", true);
        Engine.Frame();
        Assert.Equal(PlayerState.Pushing, pusher.state);
        Assert.Equal(3, Drain(pusher), 1);
        // Force 1 on a raft of mass 2 for about a second.
        Assert.Equal(0.5f, Scenes.raft.GetComponent<Rigidbody2D>().velocity.x, 1);

        P(0).SetButton("Action", false);
        Engine.Frame();
        // Releasing Action returns the avatar to Alone in the water, with no parent.
        Assert.Equal(PlayerState.Alone, pusher.state);
        Assert.Null(pusher.transform.parent);
    }

    [Fact]
    public void HoldingFoodNextToFoodEatsItUp()
    {
        CompletePlayerController eater = Level(0, 1)[1];
        Wake(eater);
        float energy = eater.currentEnergy;
        P(1).SetButton("Food", true);
        Engine.Run(1);
        // Heals 4 per second while the still avatar drains 0.1.
        Assert.Equal(energy + 3.9f, eater.currentEnergy, 3);
        // After one second of eating, the fish has 2 lifetime left, and 2.1 s later it is
        // deactivated.
        Assert.Equal(2, Scenes.fish.lifetime, 3);

        Engine.Run(2.1f);
        Assert.False(Scenes.fish.gameObject.active);
    }

    [Fact]
    public void DeadAvatarTurnsIntoFoodAndTheLastDeathEndsTheLevel()
    {
        CompletePlayerController[] avatars = Level(0, 1);
        CompletePlayerController eater = avatars[0], dead = avatars[1];
        Wake(eater);
        // 100 damage kills the avatar, which is retagged as Food with its own heal rate and
        // lifetime, plays its third sound and gets a death animation value of 1 or 2.
        dead.TakeDamage(100);
        Food food = dead.GetComponent<Food>();
        Assert.True(dead.tag == "Food" && dead.gameObject.layer == 8);
        Assert.True(food.healPerSecond == 2 && food.lifetime == 5);
        Assert.True(dead.GetComponents<AudioSource>()[2].isPlaying);
        Assert.InRange((int)dead.GetComponent<Animator>().parameters["Dead_value"], 1, 2);

        // The body is moved onto the eater, and one frame registers the overlap before eating
        // starts.
        dead.transform.position = eater.transform.position;
        Engine.Frame();
        float energy = eater.currentEnergy;
        P(0).SetButton("Food", true);
        Engine.Run(1);
        // 1.9 is the body's heal of 2 per second less the still avatar's drain of 0.1, and eating
        // takes 1 from its lifetime of 5.
        Assert.Equal(energy + 1.9f, eater.currentEnergy, 3);
        Assert.Equal(4, food.lifetime, 3);

        // The eater was the last one alive, so its death sends the game back to the menu after 2
        // s.
        eater.TakeDamage(100);
        AssertBackToTheMenuAfterTwoSeconds();
    }

    [Fact]
    public void FightingAboardCostsEnergyAndPushesTheOther()
    {
        CompletePlayerController[] avatars = Level(0, 1);
        CompletePlayerController other = avatars[0], fighter = avatars[1];
        Wake(other);
        Wake(fighter);
        // This spot puts the fighter in reach of the other avatar before the fight button is
        // pressed.
        fighter.transform.position = new Vector3(-0.6f, 0.6f, 0);
        Engine.Frame();
        float energy = fighter.currentEnergy;
        Vector3 pushed = other.transform.position + new Vector3(0, -0.4f, 0);
        P(1).SetButton("fight", true);
        Engine.Frame();
        // 1.002 is 1 for the hit plus one 0.02 s step of standing still at 0.1 per second. The
        // target is pushed down by 0.4, and the fighter gets 1 s of invincibility.
        Assert.Equal(energy - 1.002f, fighter.currentEnergy, 4);
        Assert.True(other.transform.position == pushed);
        Assert.Equal(1, fighter.invicibilityTime);
    }

    [Fact]
    public void RaftDriftsAndIsWreckedOnTheRock()
    {
        Rigidbody2D body = RaftAt(9, 0);
        Protoradeau raft = Scenes.raft;
        Engine.Run(1);
        // (9, 0) lies in a zone that pushes right only, and after one second the raft moves at
        // about 0.5.
        Assert.Equal(Directions.RIGHT, (Directions)raft.directions);
        Assert.Equal(0.5f, body.velocity.x, 1);

        // The rock (radius 1.5) at (27, 2), one step before the raft (radius 2) meets it.
        body.position = new Vector2(30.53f, 2);
        body.velocity = new Vector2(-2, 0);
        Engine.Frame();
        // The hit takes one health point, starting from 3. It also plays the first sound, starts
        // 0.3 s of invincibility and throws the raft back by 1, to 31.49.
        Assert.Equal(2, raft.health);
        Assert.True(raft.GetComponents<AudioSource>()[0].isPlaying);
        Assert.Equal(0.3f, raft.invicibilityTime, 3);
        Assert.Equal(31.49f, body.position.x, 2);

        Engine.Run(1.2f);
        Assert.Equal(0, raft.health);
        Assert.True(raft.GetComponents<AudioSource>()[1].isPlaying);
        // With health at 0, the second sound plays, and 2.04 s later the menu has loaded and the
        // raft is inactive.
        Engine.Run(2.04f);
        Assert.Equal("Main Menu", SceneManager.loadedScene);
        Assert.False(raft.gameObject.active);
    }

    [Fact]
    public void CurrentsAddUpAndEachZoneClearsItsBitsOnLeaving()
    {
        Rigidbody2D body = RaftAt(15, 0);
        Protoradeau raft = Scenes.raft;
        Engine.Run(0.04f);
        // At (15, 0) the raft is inside both an up zone and a right zone, so the two bits combine
        // to the 0.707 diagonal.
        Assert.Equal(Directions.UP | Directions.RIGHT, (Directions)raft.directions);
        Assert.Equal(0.707f, raft.waterForceVelocity, 3);
        // (0.5, 0.5) on a raft of mass 2 for one step.
        Assert.Equal(0.005f, body.velocity.y, 4);

        // Moving to (9, 0) leaves the up zone but stays in the right zone. Then (0, -20) leaves
        // that zone as well, and only the bits of each zone left are cleared.
        body.position = new Vector2(9, 0);
        Engine.Frame();
        body.position = new Vector2(0, -20);
        Engine.Frame();
        Assert.Equal(0, raft.directions);
    }

    [Fact]
    public void RaftSpeedIsCappedUnlessMaxVelocityIsZero()
    {
        Rigidbody2D body = RaftAt(0, -20);
        body.velocity = new Vector2(6, 8);
        Engine.Frame();
        // A speed of 10 along (6, 8) is scaled to 2.5, which keeps the direction and gives (1.5,
        // 2).
        Assert.True((Vector3)body.velocity == new Vector3(1.5f, 2, 0));

        Scenes.raft.maxVelocity = 0;
        body.velocity = new Vector2(6, 8);
        Engine.Frame();
        // A maxVelocity of 0 turns the cap off, so the speed of 10 is kept.
        Assert.True((Vector3)body.velocity == new Vector3(6, 8, 0));
    }

    [Fact]
    public void SoftOrInvincibleImpactsDoNoDamage()
    {
        Rigidbody2D body = RaftAt(30.53f, 2);
        // Hitting the rock at a speed of 1 does no damage.
        body.velocity = new Vector2(-1, 0);
        Engine.Run(0.1f);
        Assert.Equal(3, Scenes.raft.health);

        // Moving away to x = 35 first ends the contact, so the next approach counts as a new
        // impact, which invincibility then blocks.
        body.position = new Vector2(35, 2);
        Engine.Frame();
        Scenes.raft.invicibilityTime = 1;
        body.position = new Vector2(30.53f, 2);
        body.velocity = new Vector2(-2, 0);
        Engine.Run(0.1f);
        Assert.Equal(3, Scenes.raft.health);
    }
}
