// The scenes of the build list, made in code as the scene files would hold them: only the objects and
// references that the scenes' scripts look up.
using UnityEngine;

public static class Scenes
{
    public static void Build(string scene)
    {
        switch (scene)
        {
            case "Main Menu":
                break;
        }
    }
}
