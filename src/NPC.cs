using UnityEngine;


[CreateAssetMenu(menuName = "NPC/NPC")]
public class NPC : ScriptableObject
{
    //id = lowercase name of this file, displayName for UI
    [HideInInspector] public string id { get { return this.name.ToLower(); } }
    public string displayName;
    public DialogueTree dialogueTree;
}
