/*
 * Summon skill assets spawn their object through the TargetCast spawning path and then hand the
 * result to its SummonController. The summon's settings stay on this asset for that controller to
 * read.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Summon")]
public class Summon : TargetCast
{
    [Header("Summon Parameters")]
    public SummonType summonType;

    public enum SummonType
    {
        Totem
    }

    public bool bHideStatusBars;
    public int turnDuration;
    [Space(10)]
    public Skill OnKillSkill;
    [Space(10)]
    public bool destroyAndApplyEffectsOnCollision;
    public CellObjectType summonCellObjectType = CellObjectType.DEFAULT;

    [Header("Summon Aura")]
    public Skill auraSkill;
    public int auraRadius;
    public bool isFollowUser;

    [Header("Summon AI")]
    public int detectRange = 1;
    public float moveSpeed = 1;

    public override GameObject SpawnSkillObject(UserController userController, Cell targetCell, PatternNode patternType = PatternNode.Target, bool timedEntityOverride = false, System.Guid? guid = null)
    {
        GameObject summon = base.SpawnSkillObject(userController, targetCell, patternType, timedEntityOverride);

        // Spawning can return null, so initialization runs only for a real object, which must
        // carry a SummonController.
        if (summon)
        {
            SummonController summonController = summon.GetComponent<SummonController>();
            summonController.Initialize(userController, this);
        }

        return summon;
    }
}
