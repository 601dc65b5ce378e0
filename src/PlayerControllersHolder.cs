/*
 * Persistent list of up to four registered Rewired players, kept across scene loads so the game
 * scene can read who signed up in the menu. Slots 0 to numPlayers - 1 are filled in order and the
 * rest stay null.
 */
using UnityEngine;
using Rewired;
public class PlayerControllersHolder : MonoBehaviour
{
    public Player[] players;
    public int numPlayers;
    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        players = new Player[4];
        ResetPlayers();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RegisterPlayer(Player p)
    {
        if (numPlayers < 4)
        {
            bool alreadyRegistered = false;
            // Duplicates are found by reference among the filled slots and rejected without
            // change.
            for (int i = 0; i < numPlayers; i++)
            {
                if (players[i] == p)
                {
                    alreadyRegistered = true;
                    break;
                }
            }

            if (alreadyRegistered) { Debug.Log("Stop trying to register"); return; }
             
            players[numPlayers++] = p;
        }

        else
        {
            Debug.LogWarning("Too much players!");
        }
    }

    public void ResetPlayers()
    {
        numPlayers = 0;
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = null;
        }
    }
}
