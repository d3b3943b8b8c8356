/*
 * Provides developer shortcuts. Keypad 0 toggles the debug panel, except in the scene with build
 * index 0 and in demo mode. While hotkeys are not locked and dev mode is on, PageUp and PageDown
 * step the time scale by 0.2. Home restores it to 1 and End pauses it at 0, and each change is
 * announced on screen. Teleport reloads a chosen scene while carrying over the current user data.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class DebugControl : MonoBehaviour
{
    [SerializeField]
    GameObject debugPanel;
    GameManager gameManager;

    private void Start()
    {
        // Cached in Start, so the dev-mode checks in Update depend on GameManager.manager already
        // existing by then.
        gameManager = GameManager.manager;
    }
    public void Teleport(int sceneIndex)
    {
        DataManager.manager.LoadSceneWithCurrentUserData(sceneIndex);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            if (SceneManager.GetActiveScene().buildIndex != 0 && !GameManager.manager.b_demoMode)
            {
                if (debugPanel.activeSelf)
                {
                    debugPanel.SetActive(false);
                }
                else
                {
                    debugPanel.SetActive(true);
                }
            }
        }
        
        //debug time control
        if (!HUDManager.isHotKeyLock)
        {
            if (Input.GetKeyDown(KeyCode.PageUp) && gameManager.b_devMode)
            {
                // Rounding to one decimal stops float drift, so repeated presses give 1.2, 1.4 and
                // so on rather than 1.4000001.
                Time.timeScale = Mathf.Round((Time.timeScale + 0.2f) * 10) / 10;

                TextDisplayManager.manager.DisplayErrorText("Time Scale: " + Time.timeScale);
            }
            else if (Input.GetKeyDown(KeyCode.PageDown) && gameManager.b_devMode)
            {
                // Clamped at 0, so stepping down from 0.1 gives 0 rather than a negative time
                // scale.
                Time.timeScale = Mathf.Max(0, Mathf.Round((Time.timeScale - 0.2f) * 10) / 10);

                TextDisplayManager.manager.DisplayErrorText("Time Scale: " + Time.timeScale);
            }
            else if (Input.GetKeyDown(KeyCode.Home) && gameManager.b_devMode)
            {
                Time.timeScale = 1;

                TextDisplayManager.manager.DisplayErrorText("Time Scale: " + Time.timeScale);
            }
            else if (Input.GetKeyDown(KeyCode.End) && gameManager.b_devMode)
            {
                Time.timeScale = 0;

                TextDisplayManager.manager.DisplayErrorText("Time Scale: " + Time.timeScale);
            }
        }

    }
}
