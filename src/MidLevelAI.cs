/*
 * Mage enemy with scripted turns. Instead of picking one skill per loop pass, StartAICoroutine
 * chooses a whole routine from its own health and its target's health, yields it, and then ends
 * the turn. Each routine is a fixed or partly random sequence of MoveInRange and TriggerSkill
 * steps, several of which branch on ObstacleCheck. Some routines read a chosen skill's range
 * before moving, so those skills must be assigned once CreateSkillInstances has run.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/MidLevelAI")]
public class MidLevelAI : AI {
    [SerializeField, Header("Skill Refs (Instanced at Run time)")]
    private Skill phase;

    [SerializeField]
    private Skill iceGale;

    [SerializeField]
    private Skill fireball;

    [SerializeField]
    private Skill summonIcewall;

    [SerializeField]
    private Skill summonFirebomb;

    [SerializeField]
    private Skill dodgeBack;

    [SerializeField]
    private Skill dodgeForward;

    [SerializeField]
    private Skill lightningStrike;

    [SerializeField]
    private Skill rest;

    [SerializeField]
    private Skill invigorate;

    [SerializeField]
    private Skill elementalFocus;

    [SerializeField]
    private Skill fireBlast;

    [SerializeField]
    private Skill lowerFireRes;

    [SerializeField]
    private Skill elementalConfusion;

    /// <summary>
    /// Each serialized skill is replaced with the result of InitializeAISkill, and the routines
    /// below use these replaced values.
    /// </summary>
    protected override void CreateSkillInstances() {
        phase = InitializeAISkill(phase);
        iceGale = InitializeAISkill(iceGale);
        fireball = InitializeAISkill(fireball);
        summonIcewall = InitializeAISkill(summonIcewall);
        summonFirebomb = InitializeAISkill(summonFirebomb);
        dodgeBack = InitializeAISkill(dodgeBack);
        dodgeForward = InitializeAISkill(dodgeForward);
        lightningStrike = InitializeAISkill(lightningStrike);
        rest = InitializeAISkill(rest);
        invigorate = InitializeAISkill(invigorate);
        elementalFocus = InitializeAISkill(elementalFocus);
        fireBlast = InitializeAISkill(fireBlast);
        lowerFireRes = InitializeAISkill(lowerFireRes);
        elementalConfusion = InitializeAISkill(elementalConfusion);
    }

    protected override IEnumerator StartAICoroutine() {
        // The target is reset to defaultTarget at the start of every turn, before any routine
        // runs.
        targetController = defaultTarget;

        // At or below half life, the chance to retreat grows as life drops. At 30 percent life the
        // roll is 100 - 30 = 70, so RetreatAndHeal runs about 70 percent of the time, and the
        // remainder splits evenly between LightningCombo and KeepDistant.
        if (!CurrentLifePercent_GreaterThan(50)) {
            if (RNG.PercentChanceRoll(100 - GetCurrentStatPercent(ResourceType.Life))) {
                yield return RetreatAndHeal();
            } else if (RNG.PercentChanceRoll(50)) {
                yield return LightningCombo();
            } else {
                yield return KeepDistant();
            }
        } else if (currentTargetHealth < currentTargetMaxHealth * 0.5f) {
            if (RNG.PercentChanceRoll(50)) {
                yield return RandomCombo();
            } else {
                yield return LightningCombo();
            }
        } else {
            // All three routines are created as iterators here, but an iterator body does not
            // start until it is enumerated. None of their moves or skills run at this call; only
            // an iterator that RandomCoroutine goes on to enumerate acts.
            yield return RandomCoroutine(RandomCombo(), KeepDistant(), DebuffTarget());
        }

        // EndTurn runs after whichever routine was chosen, even if that routine triggered nothing.
        yield return EndTurn();
    }

    IEnumerator RetreatAndHeal() {
        // The icewall is summoned only when ObstacleCheck returns false. The walk to range 3 and
        // the rest happen in both cases.
        if (!ObstacleCheck()) {
            yield return TriggerSkill(summonIcewall, -1, true);
        }

        yield return MoveInRange(3, defaultWalk);

        yield return TriggerSkill(rest);
    }

    public IEnumerator KeepDistant() {
        // A positive empty-space count moves toward range 3 and any other count toward -3. Phase
        // is the movement skill in both cases.
        int emptySpace = CheckEmptySpaceFromTarget();

        if (emptySpace > 0) {
            yield return MoveInRange(3, phase);
        } else {
            yield return MoveInRange(-3, phase);
        }

        // ObstacleCheck is called again after the phase move, so it reflects the new position.
        if (ObstacleCheck()) {
            yield return TriggerSkill(fireBlast);
            yield return TriggerSkill(fireBlast);
            yield return TriggerSkill(RandomSkill(dodgeBack, elementalFocus, invigorate, dodgeForward));
        } else {
            yield return TriggerSkill(RandomSkill(iceGale, fireball));
            // lastSkill is drawn before the move so that its own range decides where to walk
            // before it is triggered.
            Skill lastSkill = RandomSkill(iceGale, elementalFocus, fireball);
            yield return MoveInRange(lastSkill.range, defaultWalk, true);
            yield return TriggerSkill(lastSkill);
        }
    }

    public IEnumerator RandomCombo() {
        // Prepare
        if (RNG.PercentChanceRoll(50)) {
            yield return TriggerSkill(elementalFocus);
        }

        // The obstacle test is made twice in this routine. The second call comes after any phase
        // move made here, so it can return a different result.
        if (ObstacleCheck()) {
            // Check for obstacle before moving in
            if (RNG.PercentChanceRoll(50)) {
                // Get Some Distance
                yield return MoveInRange(-2, phase, true);
            } else {
                // Prepare
                yield return TriggerSkill(elementalFocus);
            }
        }

        if (ObstacleCheck()) {
            // Check for obstacle before moving in
            yield return TriggerSkill(fireBlast);
            yield return TriggerSkill(fireBlast);
            yield return TriggerSkill(RandomSkill(dodgeBack, elementalFocus, invigorate, dodgeForward, elementalConfusion));
        } else {
            // With no obstacle, the opener is either a walk to range 2 followed by a fireBlast, or
            // a random ranged spell cast at its own range. A second random skill is then handled
            // the same way, and an optional walk to range 2 may follow.
            if (RNG.PercentChanceRoll(50)) {
                // Get Closer
                yield return MoveInRange(2, defaultWalk);
                yield return TriggerSkill(fireBlast);
            } else {
                Skill firstSkill = RandomSkill(iceGale, fireball);
                yield return MoveInRange(firstSkill.range, defaultWalk, true);
                yield return TriggerSkill(firstSkill);
            }

            Skill lastSkill = RandomSkill(iceGale, dodgeBack, dodgeForward, fireball, elementalConfusion);
            yield return MoveInRange(lastSkill.range, defaultWalk, true);
            yield return TriggerSkill(lastSkill);
            if (RNG.PercentChanceRoll(50)) {
                yield return MoveInRange(2, defaultWalk);
            }
        }
    }

    public IEnumerator DebuffTarget() {
        // The phase to -2 happens only when an obstacle is detected. The walk to range 3, then
        // focus, icewall and one debuff, always run in that order.
        if (ObstacleCheck()) {
            yield return MoveInRange(-2, phase, true);
        }
        yield return MoveInRange(3, defaultWalk);
        yield return TriggerSkill(elementalFocus);
        yield return TriggerSkill(summonIcewall, -1);
        yield return TriggerSkill(RandomSkill(lowerFireRes, elementalConfusion));
    }

    public IEnumerator LightningCombo() {
        // Focus is triggered before the walk to range 2, so it is in place when lightningStrike
        // fires.
        yield return TriggerSkill(elementalFocus);
        yield return MoveInRange(2, defaultWalk);
        yield return TriggerSkill(lightningStrike);
    }
}
