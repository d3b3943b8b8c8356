// The scenes of the build list, made in code as the scene files would hold them: only the objects and
// references that the scenes' scripts look up.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    public static void Build(string scene)
    {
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

    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    public static GameObject MakeUI(string name, Transform parent, params Type[] components)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<RectTransform>();
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    public static Text MakeText(string name, Transform parent, string text = "")
    {
        Text label = MakeUI(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    public static Button MakeButton(string name, Transform parent, string label)
    {
        Button button = MakeUI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        MakeText(name + " Text", button.transform, label);
        return button;
    }

    // A holder for the scene's prefab templates: inactive, so that the templates sleep until instantiated.
    public static Transform MakePrefabHolder()
    {
        GameObject holder = Make("Prefabs", null);
        holder.SetActive(false);
        return holder.transform;
    }

    public static void BuildSystems()
    {
        Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Make("EventSystem", null, typeof(EventSystem));
    }

    static void BuildMainMenu()
    {
        BuildSystems();
        Transform prefabs = MakePrefabHolder();
        Make("DataManager", null, typeof(DataManager));
        GameObject canvas = MakeUI("Canvas", null, typeof(Canvas));
        MainMenuController menu = canvas.AddComponent<MainMenuController>();
        menu.versionText = MakeText("Version Text", canvas.transform);
        menu.warningText = MakeText("Warning Text", canvas.transform);
        Button teleport = MakeButton("Teleport Button", canvas.transform, "Enter Town");
        teleport.onClick.AddListener(() => menu.Teleport(1));

        GameObject profileList = MakeUI("Profile List", canvas.transform);
        SaveManager saveManager = profileList.AddComponent<SaveManager>();
        saveManager.profiles = profileList;
        saveManager.UItext = MakeButton("Profile Button", prefabs, "").gameObject;

        MenuManager menuManager = canvas.AddComponent<MenuManager>();
        menuManager.saveManager = saveManager;
        menuManager.profileText = MakeText("Profile Text", canvas.transform);
        menuManager.returnButton = MakeButton("Return Button", canvas.transform, "Return to Town");
    }
}
