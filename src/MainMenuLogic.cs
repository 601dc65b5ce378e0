/*
 * Runs the main menu screens and the player sign-up step. Each button method hides one screen,
 * shows another and moves the shared radeau object under the visible screen. PlayButton clears the
 * persistent holder; after that, Update registers every Rewired player who presses Start and
 * lights that player's indicator. StartButton then loads the game scene, where the holder
 * survives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;
public class MainMenuLogic : MonoBehaviour {
    public GameObject mainMenu;
    public GameObject helpScreen;
    public GameObject creditsScreen;
    public GameObject controllersScreen;
    public GameObject radeau;

    private PlayerControllersHolder holder;

    /// <summary>
    /// Four slots filled in registration order; sprite 0 is the empty slot image and sprite id + 1
    /// shows player id.
    /// </summary>
    public GameObject[] playerControllersIndications;
    public Sprite[] playerControllerSprites;

    public bool waitingForSettingUp = false;
    // Use this for initialization
	void Start () {
        holder = GameObject.FindGameObjectWithTag("Static").GetComponent<PlayerControllersHolder>();

       
        foreach (GameObject g in playerControllersIndications)
        {
            g.GetComponent<Image>().sprite = playerControllerSprites[0];
            g.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }
	}
	
	// Update is called once per frame
	void Update () {

        if (waitingForSettingUp)
        {
            // A press that repeats, or comes when four players are registered, leaves numPlayers
            // unchanged, so the last filled slot is redrawn with its own player. numPlayers is at
            // least 1 after any press, so the index never goes negative.
            foreach (Player player in ReInput.players.AllPlayers)
            {
                if (player.GetButtonDown("Start"))
                {
                    holder.RegisterPlayer(player);
                    
                    Image indic = playerControllersIndications[holder.numPlayers - 1].GetComponent<Image>();
                    indic.sprite = playerControllerSprites[holder.players[holder.numPlayers - 1].id + 1];
                    indic.color = Color.white;
                }
            }
        }
    
    }

    void HelpButton()
    {
        mainMenu.active = false;
        helpScreen.active = true;
        // Assigning parent keeps the world transform, which would change localScale under a
        // differently scaled screen. Restoring the saved localScale keeps its size relative to the
        // new screen, and as first sibling it is drawn behind the screen's other UI.
        Vector3 origScale = radeau.transform.localScale;
        radeau.transform.parent = helpScreen.transform;
        radeau.transform.localScale = origScale;
        radeau.transform.SetAsFirstSibling();
    }

    void CreditsButton()
    {
        mainMenu.active = false;
        creditsScreen.active = true;
        Vector3 origScale = radeau.transform.localScale;
        radeau.transform.parent = creditsScreen.transform;
        radeau.transform.localScale = origScale;
        radeau.transform.SetAsFirstSibling();
    }

    void CreditsBack()
    {
        mainMenu.active = true;
        creditsScreen.active = false;
        Vector3 origScale = radeau.transform.localScale;
        radeau.transform.parent = mainMenu.transform;
        radeau.transform.localScale = origScale;
        radeau.transform.SetAsFirstSibling();
    }

    void HelpBackButton()
    {
        mainMenu.active = true;
        helpScreen.active = false;
        Vector3 origScale = radeau.transform.localScale;
        radeau.transform.parent = mainMenu.transform;
        radeau.transform.localScale = origScale;
        radeau.transform.SetAsFirstSibling();
    }

    void PlayButton()
    {
        waitingForSettingUp = true;
        mainMenu.active = false;
        controllersScreen.active = true;
        Vector3 origScale = radeau.transform.localScale;

        radeau.transform.parent = controllersScreen.transform;
        radeau.transform.localScale = origScale;
        radeau.transform.SetAsFirstSibling();

        // Clearing the holder here means each visit to the sign-up screen starts with no players.
        holder.ResetPlayers();

        foreach (GameObject g in playerControllersIndications)
        {
            g.GetComponent<Image>().sprite = playerControllerSprites[0];
            g.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }
    }

    void StartButton()
    {
        SceneManager.LoadScene("Tes");
    }

    void StartBackButton()
    {
        mainMenu.active = true;
        controllersScreen.active = false;
        Vector3 origScale = radeau.transform.localScale;
        radeau.transform.parent = mainMenu.transform;
        radeau.transform.localScale = origScale;
        radeau.transform.SetAsFirstSibling();
    }
}
