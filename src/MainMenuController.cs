/*
 * Sets the main menu's version and notice text, then replaces the local profile files with the
 * bundled pre-built saves each time the menu starts. Every .dat and .prefs file in
 * Application.persistentDataPath is deleted, and files of the same kinds are copied in from the
 * Saves folder under Application.dataPath. Teleport hands scene loading to DataManager.
 */
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MainMenuController : MonoBehaviour
{
    public Text versionText;
    public Text warningText;

    public void Teleport(int sceneIndex)
    {
        DataManager.manager.LoadSceneWithCurrentUserData(sceneIndex);
    }

    void Start()
    {
        // Update text fields
        versionText.text = "Version " + DataManager.GameVersion;
        warningText.text = "Note: In order to use pre-built characters, the game currently copies files \n" + 
            "From: " + Application.dataPath + "/Saves" +"\n"+
            "To: " + Application.persistentDataPath + "\n" +
            "These are small files, delete them after trying the game if you'd like. "+
            "The final game will keep saves here as well.";
        Debug.Log("WARNING: Deleting all profiles and copying pre-built saves to persistent data path");
        if (Directory.Exists(Application.persistentDataPath))
        {
            
            DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath);
            // GetFiles with no arguments returns only top-level files. EndsWith here is
            // case-sensitive, so a file ending in .DAT is neither deleted nor copied.
            foreach (FileInfo file in directory.GetFiles())
            {
                
                if (file.Name.EndsWith(".dat"))
                {
                    file.Delete();
                }
                if (file.Name.EndsWith(".prefs"))
                {
                    file.Delete();
                }
            }
        }

        // If the Saves folder is absent, the deletion above has still happened and nothing
        // replaces the removed profiles.
        if (Directory.Exists(Application.dataPath+"/Saves"))
        {
            DirectoryInfo directory = new DirectoryInfo(Application.dataPath+"/Saves");
            foreach (FileInfo file in directory.GetFiles())
            {
                if (file.Name.EndsWith(".dat"))
                {
                    // overwrite: true lets the copy replace a file of the same name in the target
                    // folder instead of throwing.
                    File.Copy(Path.Combine(Application.dataPath+ "/Saves", file.Name), Path.Combine(Application.persistentDataPath, file.Name), overwrite: true);
                }
                if (file.Name.EndsWith(".prefs"))
                {
                    File.Copy(Path.Combine(Application.dataPath+"/Saves", file.Name), Path.Combine(Application.persistentDataPath, file.Name), overwrite: true);
                }
            }
        }

        
    }
}
