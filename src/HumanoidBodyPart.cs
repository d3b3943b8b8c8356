/// <summary>
/// Body part containers of a humanoid character; the names are also the names of their objects.
/// </summary>
public enum HumanoidBodyPart
{
    HEAD,
    UPPERTORSO,
    HAND_INSIDE,
    HAND_INSIDE_GRIP,
    HAND_INSIDE_OPEN,
    HAND_OUTSIDE,
    HAND_OUTSIDE_GRIP,
    HAND_OUTSIDE_OPEN,
    WEAPON_INSIDE,
    WEAPON_OUTSIDE
}
