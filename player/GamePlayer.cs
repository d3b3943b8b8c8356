// The start program's engine side: boots the stand-in, builds the scenes' objects (see Scenes) and turns
// command lines into keyboard and pointer input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GamePlayer
{
    public static bool aiVsAi;
    public static bool demoMode;
    public static bool quit;
    public static int frameLimit = 3000;

    /// <summary>
    /// Walks up from the program's own directory, one parent at a time, and returns the first
    /// "Assets" folder that holds a Resources folder or a FORMAT.md file. If no folder up to the
    /// root matches, it returns "Assets" resolved against the current working directory, whether or
    /// not that folder exists.
    /// </summary>
    public static string FindAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, "Assets");
            if (Directory.Exists(Path.Combine(candidate, "Resources")) || File.Exists(Path.Combine(candidate, "FORMAT.md")))
            {
                return candidate;
            }
        }
        return Path.GetFullPath("Assets");
    }

    /// <summary>
    /// Resets the engine and every static value the game keeps across starts, then loads the named
    /// scene and steps one frame so its objects wake. The statics are cleared before the scene is
    /// loaded, so the new scene's Awake calls see a fresh state. Both quit flags are cleared as
    /// well, so a new Boot can run after an earlier run has quit.
    /// </summary>
    public static void Boot(string dataPath, string persistentPath, string scene)
    {
        Engine.Reset();
        quit = false;
        Application.quitRequested = false;
        Application.dataPath = dataPath;
        ClearDatabases();
        // The profile and the key bindings are static: a new start has none chosen, as a new process would.
        DataManager.currentProfile = "None";
        KeyBinder.Keybinds = null;
        KeyBinder.waitingForKey = false;
        HUDManager.isHotKeyLock = false;
        // Quests are static too: a new start has none taken and no fight chosen.
        typeof(QuestManager).GetField("activeQuestInstancesDict", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        QuestManager.nextFightTaskInstance = null;
        GameManager.isEndOfGame = false;
        Application.persistentDataPath = persistentPath;
        Directory.CreateDirectory(persistentPath);
        // This is set before the load below, so the scene's objects come from Scenes.Build.
        Engine.sceneBuilder = Scenes.Build;
        // A null scene means the first build scene. Otherwise the name is looked up in the build
        // list: "Town" at position 1 in Engine.buildScenes gives 1, and a name that is not in the
        // list gives -1 and the throw below.
        int index = scene == null ? 0 : Array.IndexOf(Engine.buildScenes, scene);
        if (index < 0)
        {
            throw new ArgumentException("No scene named " + scene + " in the build list");
        }
        Engine.LoadSceneNow(index);
        // One step after the load lets the new objects run their start-up code before any command
        // is run.
        Engine.Step();
    }

    // A new start has empty static databases, as a new process would: DataManager.Awake loads them again.
    static void ClearDatabases()
    {
        SkillDatabase.LoadDatabase();
        SkillDatabase.ClearDatabase();
        SkillTreeDatabase.LoadDatabase();
        SkillTreeDatabase.ClearDatabase();
        StatDatabase.LoadDatabase();
        StatDatabase.ClearDatabase();
        StatusEffectDatabase.LoadDatabase();
        StatusEffectDatabase.ClearDatabase();
        ItemDatabase.LoadDatabase();
        ItemDatabase.ClearDatabase();
        ItemAffixDatabase.LoadDatabase();
        // The affix database is cleared once per group, for every value from 0 up to
        // NUM_AFFIXGROUP - 1.
        for (int group = 0; group < (int)Affix.AffixGroup.NUM_AFFIXGROUP; group++)
        {
            ItemAffixDatabase.ClearDatabase((Affix.AffixGroup)group);
        }
        CreatureDatabase.LoadDatabase();
        CreatureDatabase.ClearDatabase();
        QuestDatabase.LoadDatabase();
        QuestDatabase.ClearDatabase();
    }

    /// <summary>
    /// Steps up to count frames and stops early once quit is set. After each step it copies
    /// Application.quitRequested into quit, so a quit that the game asks for ends the loop after
    /// that frame. A count of zero or less steps nothing.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count && !quit; i++)
        {
            Engine.Step();
            quit = Application.quitRequested;
        }
    }

    /// <summary>
    /// Steps one frame at a time while the engine reports Busy, for at most limit frames. If the
    /// engine is already idle, it returns without stepping.
    /// </summary>
    public static void RunUntilIdle(int limit)
    {
        for (int i = 0; i < limit && Engine.Busy && !quit; i++)
        {
            Frames(1);
        }
    }

    /// <summary>
    /// Runs one script line. The line is split only at its first space, so "click Ok Button" gives
    /// the command "click" and the argument "Ok Button". Blank lines and lines starting with # do
    /// nothing. A command that is none of the words below is tried as a KeyCode name.
    /// </summary>
    public static void Run(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string command = parts[0];
        string argument = parts.Length > 1 ? parts[1] : "";
        if (command.Length == 0 || command.StartsWith("#"))
        {
            return;
        }
        switch (command)
        {
            case "wait":
                // With no argument this waits one frame. int.Parse throws FormatException on a
                // value that is not a number.
                Frames(argument.Length > 0 ? int.Parse(argument) : 1);
                return;
            case "quit":
                quit = true;
                return;
            case "screen":
                Console.Out.WriteLine(Screen());
                return;
            case "click":
                Click(argument);
                return;
            case "hover":
                // Moves the pointer onto the object without pressing a button, so hover handlers
                // see it on the next frame.
                Point(Find(argument));
                Frames(1);
                return;
            case "drag":
                // "drag A > B" splits at " > ", so both names may contain spaces. Without " > "
                // the split is at the first space: "drag Sword Slot" drags "Sword" onto "Slot".
                // With a single name, the object is dragged onto itself.
                string[] names = argument.Split(new[] { argument.Contains(" > ") ? " > " : " " }, 2, StringSplitOptions.None);
                Drag(names[0], names.Length > 1 ? names[1] : names[0]);
                return;
            case "type":
                Type(argument);
                return;
            case "scroll":
                // The invariant culture makes "0.1" parse the same way whatever the machine's
                // locale is.
                Input.SetAxis("Mouse ScrollWheel", float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                Frames(1);
                return;
        }
        KeyCode key;
        // For example, "Escape" presses KeyCode.Escape for one frame. Enum.TryParse also accepts a
        // number, which is taken as the key's numeric value.
        if (Enum.TryParse(command, out key))
        {
            Input.PressKey(key);
            Frames(1);
            return;
        }
        Debug.LogError("Unknown command: " + line);
    }

    // NAME, or NAME#N for the N-th active object of that name (copies share their prefab's name).
    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#');
        int skip = 0;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out skip))
        {
            name = name.Substring(0, hash);
            skip--;
        }
        foreach (GameObject go in Engine.AllObjects)
        {
            if (go.name == name && go.activeInHierarchy && skip-- <= 0)
            {
                return go;
            }
        }
        Debug.LogError("No active object named " + name);
        return null;
    }

    /// <summary>
    /// Sets the pointer target even when it is null, which clears it. A UI object under a Canvas
    /// uses its transform position directly as the screen position. Other objects are projected
    /// through the main camera, or use their raw position when there is no main camera.
    /// </summary>
    static void Point(GameObject target)
    {
        Input.pointerTarget = target;
        if (target == null)
        {
            return;
        }
        Camera camera = Camera.main;
        bool onCanvas = target.transform is RectTransform && target.GetComponentInParent<Canvas>() != null;
        Input.mousePosition = onCanvas || camera == null ? target.transform.position : camera.WorldToScreenPoint(target.transform.position);
    }

    /// <summary>
    /// Moves the pointer, waits one frame so hover state settles, presses the left button for one
    /// frame, then steps two more frames. An unknown name sends no input at all.
    /// </summary>
    public static void Click(string name)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            return;
        }
        Point(target);
        Frames(1);
        Input.PressKey(KeyCode.Mouse0);
        Frames(2);
    }

    /// <summary>
    /// Both names are resolved before any input is sent, so if either one is missing, nothing is
    /// pressed. The button is pressed over the source, held while the pointer moves to the target,
    /// and released there.
    /// </summary>
    public static void Drag(string name, string to)
    {
        GameObject from = Find(name);
        GameObject target = Find(to);
        if (from == null || target == null)
        {
            return;
        }
        Point(from);
        Frames(1);
        // KeyDown keeps the button held across frames until KeyUp, unlike PressKey.
        Input.KeyDown(KeyCode.Mouse0);
        Frames(1);
        Point(target);
        Frames(1);
        // The pointer is held over the target until a camera that follows the drag has settled (at most 300 frames).
        for (int i = 0; i < 300; i++)
        {
            Vector3 before = Camera.main == null ? Vector3.zero : Camera.main.transform.position;
            Frames(1);
            // With no main camera the loop ends after one frame. Otherwise it ends once the camera
            // moves less than 0.0001 world units in a frame.
            if (Camera.main == null || Vector3.Distance(before, Camera.main.transform.position) < 0.0001f)
            {
                break;
            }
        }
        Input.KeyUp(KeyCode.Mouse0);
        Frames(1);
    }

    /// <summary>
    /// Appends the whole text at once to the selected legacy InputField, not key by key. A TMP
    /// input field is not handled. One frame is stepped whether or not a field was found.
    /// </summary>
    public static void Type(string text)
    {
        GameObject selected = UnityEngine.EventSystems.EventSystem.current == null ? null : UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        UnityEngine.UI.InputField field = selected == null ? null : selected.GetComponent<UnityEngine.UI.InputField>();
        if (field != null)
        {
            field.text += text;
        }
        else
        {
            Debug.LogError("No input field is selected");
        }
        Frames(1);
    }

    /// <summary>
    /// Lists every visible, non-empty label as "name: text", in Engine.AllObjects order, followed
    /// by the click hint for its clickable parent. An object that carries both a Text and a
    /// TMP_Text gives two lines. With no labels the result is an empty string.
    /// </summary>
    public static string Screen()
    {
        List<string> lines = new List<string>();
        foreach (GameObject go in Engine.AllObjects)
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text) && !Hidden(go))
            {
                lines.Add(go.name + ": " + text.text + ClickName(go));
            }
            TMPro.TMP_Text tmpText = go.GetComponent<TMPro.TMP_Text>();
            if (tmpText != null && tmpText.enabled && !string.IsNullOrEmpty(tmpText.text) && !Hidden(go))
            {
                lines.Add(go.name + ": " + tmpText.text + ClickName(go));
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    // The name that `click` takes for the clickable object that a label sits on (NAME#N for the N-th copy).
    static string ClickName(GameObject label)
    {
        Component clickable = label.GetComponentInParent<UnityEngine.EventSystems.IPointerClickHandler>() as Component;
        if (clickable == null)
        {
            return "";
        }
        int copies = 1;
        foreach (GameObject go in Engine.AllObjects)
        {
            if (go == clickable.gameObject)
            {
                break;
            }
            copies += go.name == clickable.name && go.activeInHierarchy ? 1 : 0;
        }
        return "  [click " + clickable.name + (copies > 1 ? "#" + copies : "") + "]";
    }

    // A text below a canvas group that is faded out is not on the screen.
    static bool Hidden(GameObject go)
    {
        // GetComponentsInParent includes the object itself. Any group at an alpha of 0 or below
        // hides the text, however deep it is nested.
        foreach (CanvasGroup group in go.GetComponentsInParent<CanvasGroup>())
        {
            if (group.alpha <= 0f)
            {
                return true;
            }
        }
        return false;
    }
}
