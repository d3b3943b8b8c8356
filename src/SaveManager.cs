using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class SaveManager : MonoBehaviour
{
    // contain selectedProfile here and not in DataManager.cs because this is a button-specific local variable
    [SerializeField] private string SelectedProfile;
    public GameObject UItext;
    public GameObject profiles;
    // Start is called before the first frame update
    void Start()
    {
        UpdateExistingProfileText();
    }

    /// <summary>
    /// Rebuilds the profile list with one button per .dat file in persistent data.
    /// </summary>
    public void UpdateExistingProfileText()
    {
        foreach (Transform child in profiles.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        int profileCount = 0;
        if (Directory.Exists(Application.persistentDataPath)) 
        {
            DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath);
            FileInfo[] files = directory.GetFiles();
            for(int i = 0; i < files.Length; i++)
            {
                FileInfo file = files[i];
                // The closure captures the per-iteration local file, so each button selects its
                // own profile.
                if (file.Name.EndsWith(".dat"))
                {
                    profileCount++;
                    GameObject UItextInstance = Instantiate(UItext, profiles.transform);
                    UItextInstance.GetComponentInChildren<Text>().text = file.Name;
                    // Dynamically setup onClick based on list element
                    // Trim .dat file extension (string is always "Name.dat", just remove last 4 chars).
                    UnityAction btnAction = delegate { SelectProfile(file.Name.Substring(0, file.Name.Length - 4)); };
                    UItextInstance.GetComponent<Button>().onClick.AddListener(btnAction);
                }
            }
        }
        // If no profiles exist
        if (profileCount == 0)
        {
            Instantiate(UItext, profiles.transform).GetComponentInChildren<Text>().text = "none";
        }
    }

    public void SelectProfile(string profileName)
    {
        SelectedProfile = profileName;
    }

    public void SwitchToSelectedProfile()
    {
        // In demo mode the selection is ignored and a message is shown; otherwise the selected
        // name becomes the current profile, even if nothing was ever selected.
        if (GameManager.manager.b_demoMode)
        {
            HUDManager.manager.DisplayTextPrompt("Not available in demo.", Color.red, 1);
        }
        else DataManager.currentProfile = SelectedProfile;
    }
}
