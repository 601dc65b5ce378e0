// Plain stand-in for the Rewired input plug-in: the members that src/ calls, plus the host's side
// that presses buttons, moves axes and plugs joysticks in and out.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick }

    public class ControllerStatusChangedEventArgs
    {
        public string name;
        public int controllerId;
        public ControllerType controllerType;
    }

    public class Joystick
    {
        public int id;
        public string name;
        public bool isConnected;
    }

    public class ControllerHelper
    {
        public List<Joystick> Joysticks = new List<Joystick>();
        public int joystickCount { get { return Joysticks.Count; } }
    }

    public class Player
    {
        HashSet<string> held = new HashSet<string>();
        Dictionary<string, int> pressFrame = new Dictionary<string, int>();
        Dictionary<string, float> axes = new Dictionary<string, float>();

        public int id;
        public ControllerHelper controllers = new ControllerHelper();

        public bool GetButton(string action) { return held.Contains(action); }

        // True only in the first frame after the press.
        public bool GetButtonDown(string action)
        {
            return held.Contains(action) && pressFrame[action] == Time.frameCount;
        }

        public float GetAxis(string action)
        {
            return axes.TryGetValue(action, out float value) ? value : 0;
        }

        public void SetButton(string action, bool down)
        {
            if (!down) held.Remove(action);
            else if (held.Add(action)) pressFrame[action] = Time.frameCount + 1;
        }

        public void SetAxis(string action, float value) { axes[action] = value; }
    }

    public class PlayerHelper
    {
        public IList<Player> AllPlayers { get; internal set; }
    }

    public static class ReInput
    {
        static int joysticks;

        public static PlayerHelper players = new PlayerHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        static ReInput() { Reset(); }

        // Four players, ids 0 to 3, with no joystick and no handlers.
        public static void Reset()
        {
            // Just these four, unlike Rewired's AllPlayers, which also holds the System player.
            players.AllPlayers = new Player[] { new Player { id = 0 }, new Player { id = 1 }, new Player { id = 2 }, new Player { id = 3 } };
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
            joysticks = 0;
        }

        public static void Connect(Player player)
        {
            Joystick js = new Joystick { id = joysticks++, name = "Gamepad " + joysticks, isConnected = true };
            player.controllers.Joysticks.Add(js);
            ControllerConnectedEvent?.Invoke(Status(js));
        }

        public static void Disconnect(Player player)
        {
            Joystick js = player.controllers.Joysticks[0];
            js.isConnected = false;
            player.controllers.Joysticks.Remove(js);
            ControllerDisconnectedEvent?.Invoke(Status(js));
        }

        static ControllerStatusChangedEventArgs Status(Joystick js)
        {
            return new ControllerStatusChangedEventArgs { name = js.name, controllerId = js.id, controllerType = ControllerType.Joystick };
        }
    }
}
