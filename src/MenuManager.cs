/*
 * Runs the in-game menu. It keeps one static instance, shows the current profile name, and
 * forwards return, reload, volume and quit actions to DataManager and GameManager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class MenuManager : MonoBehaviour
{
    public static MenuManager manager;

    public Button returnButton;
    public SaveManager saveManager;
    public Text profileText;

    /// <summary>
    /// A later instance destroys its own GameObject, which leaves the first instance in manager.
    /// </summary>
    void Awake()
    {
        if (manager == null)
        {
            manager = this;
        }
        else
        {
            if (manager != null)
                Destroy(gameObject);
        }
    }

    private void Start()
    {
        profileText.text = "Current Profile: " + DataManager.currentProfile;
        returnButton.onClick.AddListener(() => { 
            // GetBuildIndexByScenePath gives -1 when the Town scene isn't in the build settings,
            // and that value is passed on unchanged.
            DataManager.manager.LoadSceneWithCurrentUserData(SceneUtility.GetBuildIndexByScenePath("Assets/Scenes/Town.unity")); 
        });
    }
    public void ReloadLevelButton()
    {
        DataManager.manager.ReloadScene();
        Debug.Log("Reloaded Scene"); 
    }

    public void SetVolume(float v)
    {
        GameManager.manager.SetLogrithmicVolumeValue(v);
    }

    public void Quit()
    {
        GameManager.manager.QuitGame();
    }

}
