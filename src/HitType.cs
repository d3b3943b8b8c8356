/// <summary>
/// Lists the ways a hit can resolve, from default and critical to heal and stun.
/// </summary>
public enum HitType
{
    DEFAULT,
    CRITICAL,
    GLANCING,
    DODGED,
    HEAL,
    STUN
}
