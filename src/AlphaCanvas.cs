/*
 * Drives a debug fight-setup canvas. It shows a welcome window once in demo mode, tracks which
 * player and NPC entry is picked through red-highlighted buttons, and loads the fight scene.
 * FightModalButton clicks feed ToggleSelection with their own index and side.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class AlphaCanvas : MonoBehaviour
{
    public GameObject welcomeWindow;
    public GameObject fightModalWindow;
    [Header("Debug")]
    public int selectedNPC;
    public int selectedPlayer;
    public List<GameObject> preBuiltPlayers; // Under playerPrefab
    public List<GameObject> preBuiltNPCs; // Under enemyPrefab

    void Start()
    {
        // Check if alpha version needs welcome text
        if (GameManager.manager.b_demoMode && DataManager.manager.showWelcomeText)
        {
            welcomeWindow.SetActive(true);
        }
    }

    /// <summary>
    /// Only a white button reacts, so clicking one that is already red changes nothing. The index
    /// goes to the player or NPC slot, then every other red FightModalButton under the same parent
    /// turns white, leaving one highlighted per parent.
    /// </summary>
    public void ToggleSelection(Image button, int index, bool isPlayer)
    {
        if (button.color == Color.white)
        {
            if (isPlayer)
            {
                selectedPlayer = index;
            }
            else
            {
                selectedNPC = index;
            }
            button.color = Color.red;
            foreach (FightModalButton fmb in button.transform.parent.GetComponentsInChildren<FightModalButton>())
            {
                var image = fmb.GetComponent<Image>();
                if (image.color == Color.red && image != button)
                {
                    image.color = Color.white;
                }
            }
        }
    }

    public void StartGame()
    {
        SceneManager.LoadScene(2);
    }

    public void WelcomeOkayButton()
    {
        HUDManager.manager.TogglePanelActive(welcomeWindow);
        DataManager.manager.showWelcomeText = false;
    }



}
