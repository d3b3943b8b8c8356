/// <summary>
/// The marker an NPC can show: none, a question mark or an exclamation mark.
/// </summary>
public enum NPCStatusIcon
{
    NONE,
    QUESTION,
    EXCLAMATION
}
