// Should store all kinds of user set/adjustable settings from the options menu

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the default key list alongside the user's rebinds.
/// </summary>
[System.Serializable]
class PlayerSettings
{
    public List<KeyCode> defaultKeys;
    public List<KeyCode> userKeybinds;
}
