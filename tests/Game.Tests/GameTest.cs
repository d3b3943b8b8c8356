/*
 * Shared harness for the engine test collection. Boot gives each test fresh captured error and log
 * writers, a new temporary data folder and the AI-vs-AI flag, then starts the scene through
 * GamePlayer and runs the given number of frames. Run forwards commands one at a time, and
 * AssertNoErrors fails with the captured error text as its message. Parallel runs are turned off
 * because all of this state is static.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots a scene through the start program's own code, in a fresh data folder, and keeps what the game logs.
public static class GameTest
{
    public static StringWriter errors = new StringWriter();
    public static StringWriter log = new StringWriter();
    public static string dataFolder;

    public static void Boot(string scene, int frames = 30, bool aiVsAi = false)
    {
        errors = new StringWriter();
        log = new StringWriter();
        Console.SetError(errors);
        Console.SetOut(log);
        // A new GUID-named folder on every boot keeps saves written by earlier tests out of each
        // run.
        dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        GamePlayer.aiVsAi = aiVsAi;
        GamePlayer.Boot(GamePlayer.FindAssets(), dataFolder, scene);
        GamePlayer.Frames(frames);
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            GamePlayer.Run(command);
        }
    }

    public static void AssertNoErrors()
    {
        Assert.True(errors.ToString() == "", errors.ToString());
    }
}
