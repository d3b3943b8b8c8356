// The start program's engine side: boots the stand-in, builds the scenes' objects (see Scenes) and turns
// command lines into keyboard and pointer input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GamePlayer
{
    public static bool aiVsAi;
    public static bool quit;
    public static int frameLimit = 3000;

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

    public static void Boot(string dataPath, string persistentPath, string scene)
    {
        Engine.Reset();
        quit = false;
        Application.dataPath = dataPath;
        Application.persistentDataPath = persistentPath;
        Directory.CreateDirectory(persistentPath);
        Engine.sceneBuilder = Scenes.Build;
        int index = scene == null ? 0 : Array.IndexOf(Engine.buildScenes, scene);
        if (index < 0)
        {
            throw new ArgumentException("No scene named " + scene + " in the build list");
        }
        Engine.LoadSceneNow(index);
        Engine.Step();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !quit; i++)
        {
            Engine.Step();
            quit = Application.quitRequested;
        }
    }

    public static void RunUntilIdle(int limit)
    {
        for (int i = 0; i < limit && Engine.Busy && !quit; i++)
        {
            Frames(1);
        }
    }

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
                Frames(argument.Length > 0 ? int.Parse(argument) : 1);
                return;
            case "quit":
                quit = true;
                return;
            case "screen":
                Console.Out.WriteLine(Screen());
                return;
        }
        KeyCode key;
        if (Enum.TryParse(command, out key))
        {
            Input.PressKey(key);
            Frames(1);
            return;
        }
        Debug.LogError("Unknown command: " + line);
    }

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
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                lines.Add(go.name + ": " + text.text);
            }
        }
        return string.Join(Environment.NewLine, lines);
    }
}
