/*
 * Pauses the game while any registered player lacks a connected joystick, and resumes once every
 * one has one again. It reacts to Rewired's static connect and disconnect events: Awake reads the
 * persistent holder and subscribes, and OnDestroy unsubscribes. Each handler recounts the holder's
 * first numPlayers players instead of keeping a running tally.
 */
using UnityEngine;
using Rewired;
public class ControllerChecker : MonoBehaviour
{
    PlayerControllersHolder holder;
    int numControllers;

    public int numUnpluggedControllers;

    public bool pausedGame;

    public GameObject pauseScreen;
    private void Awake()
    {
        holder = GameObject.FindGameObjectWithTag("Static").GetComponent<PlayerControllersHolder>();
        numControllers = holder.numPlayers;
        // ReInput events are static, so these handlers must be removed in OnDestroy or they keep
        // firing for a destroyed checker.
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        numUnpluggedControllers = 0;
        pauseScreen.SetActive(false);
    }

    private void OnDestroy()
    {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
        int numAssignedControllers = 0;

        // Counts players with any joystick assigned; play resumes only when the count equals
        // numPlayers. With zero registered players, 0 equals 0, so any connection resumes.
        for (int i = 0; i < holder.numPlayers; i++)
        {
            Player p = holder.players[i];
            Debug.Log(p.id + "->" + p.controllers.joystickCount);
            if (p.controllers.joystickCount != 0)
            {
                numAssignedControllers += 1;
            }
        }

        if (numAssignedControllers == holder.numPlayers)
        {
            Time.timeScale = 1.0f;
            pauseScreen.SetActive(false);
        }


    }

    private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
        int numAssignedControllers = 0;

        for (int i = 0; i < holder.numPlayers; i++)
        {
            Player p = holder.players[i];
            Debug.Log(p.id + "->" + p.controllers.joystickCount);
            // Here a player counts only if one of its joysticks reports isConnected; the break
            // keeps each player to a single count.
            foreach (var js in p.controllers.Joysticks)
            {
                if (js != null && js.isConnected)
                {
                    numAssignedControllers += 1;
                    break;
                }              
                       
            }

        }

        if (numAssignedControllers != holder.numPlayers)
        {
            // timeScale 0 stops scaled time, FixedUpdate included, until a connect event finds
            // every player equipped.
            Time.timeScale = 0.0f;
            pauseScreen.SetActive(true);
        }

        
    }
}
