// Stand-in for the Unity engine's scene management, written from the game's calls: the build list
// 0 "Main Menu", 1 "Town", 2 "arenatest1"; a load takes effect at the end of the frame (see Engine).
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public int buildIndex
        {
            get { return handle; }
        }

        public string name
        {
            get { return handle >= 0 ? Engine.buildScenes[handle] : "DontDestroyOnLoad"; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return Engine.activeScene;
        }

        static int IndexOf(string sceneName)
        {
            int index = Array.IndexOf(Engine.buildScenes, sceneName);
            if (index < 0)
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            }
            return index;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(IndexOf(sceneName));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Engine.RequestScene(sceneBuildIndex);
        }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath)
        {
            for (int i = 0; i < Engine.buildScenes.Length; i++)
            {
                // Only a path of the form Assets/Scenes/<name>.unity built from the fixed list
                // matches here, and any other gives -1; Unity matches the scene paths in the build
                // settings.
                if (scenePath == "Assets/Scenes/" + Engine.buildScenes[i] + ".unity")
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
