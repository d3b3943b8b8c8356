// The scenes of the build list, made in code as the scene files would hold them: only the objects and
// references that the scenes' scripts look up.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds each scene of the build list in code, by the name a scene load would use, so the scenes'
/// scripts find their objects and references.
/// </summary>
public static class Scenes
{
    public static void Build(string scene)
    {
        // A name that matches no case builds nothing and raises no error.
        switch (scene)
        {
            case "Main Menu":
                BuildMainMenu();
                break;
            case "Town":
                TownScene.Build();
                break;
            case "arenatest1":
                ArenaScene.Build();
                break;
        }
    }

    /// <summary>
    /// The button object gets an Image and a Button, plus a child label named after it with " Text"
    /// added; the Button component is returned so callers can wire clicks or store it.
    /// </summary>
    static Button MakeButton(string name, Transform parent, string label)
    {
        Button button = Hud.Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        Hud.Label(name + " Text", button.transform, label);
        return button;
    }

    static void BuildMainMenu()
    {
        Hud.Node("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Hud.Node("EventSystem", null, typeof(EventSystem));
        GameObject prefabs = Hud.Node("Prefabs", null);
        // Prefabs is switched off at once, so the profile button built under it below stays hidden
        // and reaches SaveManager only as its UItext object.
        prefabs.SetActive(false);
        Hud.Node("DataManager", null, typeof(DataManager));
        GameObject canvas = Hud.Ui("Canvas", null, typeof(Canvas));
        MainMenuController menu = canvas.AddComponent<MainMenuController>();
        menu.versionText = Hud.Label("Version Text", canvas.transform);
        menu.warningText = Hud.Label("Warning Text", canvas.transform);
        Button teleport = MakeButton("Teleport Button", canvas.transform, "Enter Town");
        // The lambda captures menu, so a click always reaches the controller made just above, with
        // the fixed argument 1.
        teleport.onClick.AddListener(() => menu.Teleport(1));

        GameObject profileList = Hud.Ui("Profile List", canvas.transform);
        SaveManager saveManager = profileList.AddComponent<SaveManager>();
        // The profile list object both hosts the SaveManager and is handed to it as its profiles
        // object.
        saveManager.profiles = profileList;
        saveManager.UItext = MakeButton("Profile Button", prefabs.transform, "").gameObject;

        // MenuManager sits on the same canvas as MainMenuController and takes the SaveManager
        // built above, so the profile list must exist before this step.
        MenuManager menuManager = canvas.AddComponent<MenuManager>();
        menuManager.saveManager = saveManager;
        menuManager.profileText = Hud.Label("Profile Text", canvas.transform);
        menuManager.returnButton = MakeButton("Return Button", canvas.transform, "Return to Town");
    }
}
