// The start: does Unity's part for the game's scripts on the engine stand-in. It sets the data paths, loads
// a build scene, feeds standard input as keyboard and pointer commands and runs frames.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = null;
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".arena-game");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene" && i + 1 < args.Length)
            {
                scene = args[++i];
            }
            else if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else if (args[i] == "--ai-vs-ai")
            {
                GamePlayer.aiVsAi = true;
            }
            else if (args[i] == "--demo")
            {
                GamePlayer.demoMode = true;
            }
        }
        GamePlayer.Boot(GamePlayer.FindAssets(), data, scene);
        string line;
        while (!GamePlayer.quit && (line = Console.ReadLine()) != null)
        {
            GamePlayer.Run(line);
        }
        if (!GamePlayer.quit)
        {
            GamePlayer.RunUntilIdle(GamePlayer.frameLimit);
        }
        return 0;
    }
}
