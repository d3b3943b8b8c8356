/*
 * Defines the data a skill is built from and the shared steps that carry out one hit.
 * CalculateSkillData has SkillDamageData.CalulateDamage turn the designer's base values and the
 * user's stats into the hidden "adjusted" fields. ApplyDamageAndEffects later reads those fields,
 * so they must be recalculated before a hit if the user's stats have changed.
 * ShotgunCheckAndApplySkill chooses which parts of a hit apply when one skill object strikes the
 * same target again. CalculateResourceCostEntry prices each resource cost; those prices feed cost
 * lists and resource-spent bonus damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Skill : StatBase
{
    [HideInInspector]
    public string skillID;
    /// <summary>
    /// Shown in battle log lines and passed as the source name to every GetHit call.
    /// </summary>
    public string displayName = "MISSING";
    public string description = "";
    public bool enableInDemo;
    /// <summary>
    /// In ApplyDamageAndEffects, a skill without damage writes a "uses" line to the battle log
    /// unless this is set.
    /// </summary>
    public bool hideFromSelection;
    public bool secondarySkill;

    [Header("Skill Data")]
    public Sprite icon;
    public AnimationClip animClip;
    [Space(10)]
    public AudioClip startUpSound;
    public AudioClip triggerSound;
    public AudioClip onHitSound;
    [Space(10)]
    public GameObject skillObject;
    public GameObject userTriggerEffectObject;
    [Space(10)]
    public HandType handOverride;
    [Space(10)]
    public List<Stat> tags;
    public int range = 1;
    public int radius;
    public int cooldown;
    public int usesPerTurn;
    public int skillObjectCountLimit;
    /// <summary>
    /// Passed to WaitAndEnableActions at the end of ApplyDamageAndEffects.
    /// </summary>
    public bool endsTurn;
    public bool ignoreReactions;

    [Header("AI Settings")]
    public bool b_AlwaysMoveToExactRange;

    [Header("Skill Repeat")]
    public int repeatCount;
    public int skillRepeatStatusEffectConsumptionCost = 1;
    public StatusEffect skillRepeatStatusEffectConsumption;

    [Header("Ally Check")]
    public bool hitNonAllies = true;
    public bool hitAllies;
    public bool hitSelf;
    public float hitDelay;

    [Header("Multi Hit")]
    public int hitCount = 1;

    [Space(5)]
    public bool isChanneled;
    public AnimationClip channelingAnimation;

    [Header("Multi Skill (Duplicates not supported)")]
    public Skill nextSkill;

    [Header("Weapon Requirements")]
    public List<Item.ItemType> allowedWeapons;

    [Header("Targeting")]
    public bool isSelfCast;
    public bool cellMustBeEmpty;

    [Header("Cascade Targeting")]
    public bool isCascade;
    public bool isCascadeBothSides;
    [Tooltip("Maximum skill objects to spawn (Default: 0 means unlimited)")]
    public int maxCascadeSkillObjectCount;
    public float cascadeDelay;

    [Header("Skill Pattern (cascade targeting only)")]
    public PatternNode[] skillPattern;

    [Header("Cost")]
    public ResourceEntry[] resourceCosts;

    [Header("Status Effects Data")]
    public List<StatusEffectEntry> statusEffects;
    public List<StatusEffectEntry> selfInflictStatusEffects;
    public StatusEffectRemoveEntry[] statusEffectRemoveEntries;

    public int patternRandomPercentChance = 50;

    public GameObject floorEffect;
    [Header("Floor Effect")]
    public int floorEffectPercentChance = 100;

    [Header("Effects")]
    public bool alwaysApplyEffects;
    /// <summary>
    /// Decides whether effects apply on repeat hits by the same skill instance. See
    /// ShotgunCheckAndApplySkill.
    /// </summary>
    public bool effectShotgunning = true;
    /// <summary>
    /// A back hit also needs a damaging hit that connects, a user other than the target, the same
    /// facing, and a target that is not back-hit immune.
    /// </summary>
    public bool canBackHit = true;

    [Header("Knockback")]
    public int knockback;
    public int knockbackSpeed = 8;

    [Header("Dodge")]
    public float targetDodgeEffectiveness = 100;
    public float targetEffectDodgeEffectiveness = 100;

    /// <summary>
    /// The adjusted values are written by SkillDamageData.CalulateDamage and read when hits are
    /// applied. A skill whose min and max damage are both 0 skips the whole damage branch.
    /// </summary>
    [HideInInspector]
    public int minAdjustedDamage;
    [HideInInspector]
    public int maxAdjustedDamage;
    [HideInInspector]
    public float adjustedSkillAccuracyPercent;
    [HideInInspector]
    public float adjustedPercentCritChance;
    [HideInInspector]
    public float adjustedPercentCritDamage;
    [HideInInspector]
    public int adjustedHealOnHit;
    [HideInInspector]
    public float adjustedPercentLeechOnHit;

    [HideInInspector]
    public int minAdjustedHeal;
    [HideInInspector]
    public int maxAdjustedHeal;

    [HideInInspector]
    public int minAdjustedStun;
    [HideInInspector]
    public int maxAdjustedStun;

    [Header("Damage")]
    public bool alwaysHit;
    /// <summary>
    /// Decides whether damage applies on repeat hits by the same skill instance. See
    /// ShotgunCheckAndApplySkill.
    /// </summary>
    public bool damageShotgunning = true;
    public SkillDamageData damageData;

    [Header("Other")]
    public CustomSkillDataEntry[] customSkillData;

    /// <summary>
    /// Priced result for one resource cost. currentValue holds the user's current amount, or the
    /// effect's stack count, and calculatedCost is already rounded; Refill costs come out negative.
    /// </summary>
    public class ResourceDataEntry
    {
        public ResourceType resourceType;
        public StatusEffect statusEffectCost;

        public float currentValue;
        public int calculatedCost;

        public ResourceDataEntry(GameObject user, ResourceType resourceType, StatusEffect statusEffectCost, float currentValue, int calculatedCost)
        {
            this.statusEffectCost = statusEffectCost;
            this.resourceType = resourceType;
            this.currentValue = currentValue;
            this.calculatedCost = calculatedCost;
        }
    }

    [Serializable]
    public class SkillDamageData
    {
        [Header("Damage")]
        public int minBaseDamage;
        public int maxBaseDamage;

        [Header("Accuracy")]
        public float baseSkillAccuracyPercent;

        [Header("Crit")]
        public float baseCritChance;
        public float baseCritDamagePercent;

        [Header("Healing")]
        public int minBaseHeal;
        public int maxBaseHeal;
        [Space(5)]
        public int baseHealOnHit;
        public float basePercentLeechOnHit;

        [Header("Stun")]
        public int minBaseStun;
        public int maxBaseStun;

        [Header("Resource Cost")]
        public SpentResourceDamage[] spentResourceDamages;

        /// <summary>
        /// Writes every adjusted field on the skill from the user's current stats. Damage is the
        /// flat min and max from the skill's DamageStat plus the summed cost of each spent-resource
        /// entry. For example, costs of 10 and a flat minimum of 5 give a minimum of 15. Heals are
        /// scaled by the "Healing" attribute and stun by the "Stun" damage stat.
        /// </summary>
        public void CalulateDamage(UserController userController, Skill skill)
        {
            CharacterStatController userStatController = userController.characterStatController;
            DamageStat skillDamageStat = DamageStat.CreateSkillDamageStatData(userStatController, skill);

            SpentResourceDamage[] spentResourceDamages = skill.damageData.spentResourceDamages;
            float resourceSpentDamage = 0;
            if (spentResourceDamages != null)
            {
                for (int i = 0; i < spentResourceDamages.Length; i++)
                {
                    // Each listed resource type must also appear in resourceCosts, because
                    // GetResourceTypeData returns null for a type it cannot find.
                    resourceSpentDamage += skill.GetResourceTypeData(userController, spentResourceDamages[i].resourceType).calculatedCost;
                }
            }

            skill.minAdjustedDamage = Mathf.RoundToInt(resourceSpentDamage + skillDamageStat.GetCalculated_MinFlatDamage());
            skill.maxAdjustedDamage = Mathf.RoundToInt(resourceSpentDamage + skillDamageStat.GetCalculated_MaxFlatDamage());

            skill.adjustedPercentCritChance = skillDamageStat.GetCalculated_CriticalChance();
            skill.adjustedPercentCritDamage = skillDamageStat.GetCalculated_CriticalDamageMultiplier();
            skill.adjustedSkillAccuracyPercent = skillDamageStat.GetCalculated_Accuracy();

            AttributeStat healingModifier = userStatController.GetCurrentAttributeStat("Healing");

            // Heal-on-hit and leech come from the skill's DamageStat, not from this object's base
            // fields, and are then scaled by the Healing attribute.
            skill.adjustedHealOnHit = Mathf.RoundToInt(healingModifier.GetValueWithMultipliersFromBaseValue(skillDamageStat._healOnHit));
            skill.adjustedPercentLeechOnHit = healingModifier.GetValueWithMultipliersFromBaseValue(skillDamageStat._percentLeechOnHit);

            skill.minAdjustedHeal = Mathf.RoundToInt(healingModifier.GetValueWithMultipliersFromBaseValue(minBaseHeal));
            skill.maxAdjustedHeal = Mathf.RoundToInt(healingModifier.GetValueWithMultipliersFromBaseValue(maxBaseHeal));

            DamageStat stunModifier = userStatController.GetCurrentDamageStat("Stun");

            skill.minAdjustedStun = Mathf.RoundToInt(stunModifier.GetValueWithMultipliersFromBaseValue(minBaseStun));
            skill.maxAdjustedStun = Mathf.RoundToInt(stunModifier.GetValueWithMultipliersFromBaseValue(maxBaseStun));
        }
    }

    [Serializable]
    public struct SpentResourceDamage
    {
        public ResourceType resourceType;
        public float multiplier;
    }

    /// <summary>
    /// Category used by StatusEffectRemoveEntry to pick what RemoveRandomEffect strips from the
    /// target.
    /// </summary>
    public enum StatusType
    {
        Buff,
        Debuff,
        Random,
        Reaction
    }

    /// <summary>
    /// Passed to SpawnSkillObject and listed in skillPattern for cascade targeting.
    /// </summary>
    public enum PatternNode
    {
        Empty,
        Target,
        Random
    }

    /// <summary>
    /// Numeric scales a flat value by the cost stat. Percentage takes a share of the resource's
    /// maximum. All takes whatever is current. Refill gives back the maximum as a negative cost.
    /// </summary>
    public enum CostType
    {
        Numeric,
        Percentage,
        All,
        Refill
    }

    [Serializable]
    public struct StatusEffectRemoveEntry
    {
        public StatusType statusType;
        public int value;
    }

    [Serializable]
    public class CustomSkillDataEntry
    {
        public string toolTipText;
        public int value;
    }

    /// <summary>
    /// An AI user fires straight at its stored targetCell. A player instead puts the grid into
    /// target mode with this skill, so the target is chosen later.
    /// </summary>
    public virtual void TriggerSkill(UserController user)
    {
        //Moved if here instead of grid manager code to allow custom override versions
        if (!user.isPlayer)
        {
            user.TargetModeTrigger(this, user.targetCell);
        }
        else
        {
            GridSystem.manager.targetModeSkill = this;
            GridSystem.manager.SetTargetMode(true);
        }
    }

    /// <summary>
    /// Resolves tagID through StatDatabase and returns true if any tag is that same stat reference.
    /// </summary>
    public bool TagCheck(string tagID)
    {
        return tags.Exists(x => x == StatDatabase.GetStatRef(tagID));
    }

    public bool SkillAllyAndSelfHitCheck(UserController user, UserController target)
    {
        if (hitNonAllies && !GameManager.SameTeamCheck(user, target))
        {
            return true;
        }
        else if (hitAllies && GameManager.SameTeamCheck(user, target))
        {
            return true;
        }
        else if (hitSelf && user == target)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Entries with zero duration, zero stacks or no effect are logged and skipped, so one bad
    /// entry does not stop the rest. Valid entries are recorded as active on the user before the
    /// status is applied.
    /// </summary>
    public void ApplySelfInflictStatusEffects(GameObject user)
    {
        UserController userController = user.GetComponent<UserController>();

        if (selfInflictStatusEffects.Count > 0)
        {
            foreach (StatusEffectEntry statusEffectEntry in selfInflictStatusEffects)
            {
                if (statusEffectEntry.duration == 0 || statusEffectEntry.stacksPerApplication == 0 || statusEffectEntry.statusEffect == null)
                {
                    Debug.LogError("Invalid status effect entry: " + (statusEffectEntry.statusEffect != null ? statusEffectEntry.statusEffect.name : "null") + " duration, stacksPerApplication or status effect in" + displayName + " is invalid. Whoops.");
                    continue;
                }

                userController.AddActiveEffect(statusEffectEntry, this);
                statusEffectEntry.statusEffect.ApplyStatus(user.GetComponent<CharacterStatController>(), statusEffectEntry.stacksPerApplication, TurnTiming.Instant);
                if (this is Reaction)
                {
                    userController.AddActiveEffect(statusEffectEntry, this); //Tag it so it won't trigger when applying damage or new effects
                }
            }
        }
    }

    /// <summary>
    /// Each concrete skill type supplies what happens at its animation's trigger point.
    /// </summary>
    public abstract void AnimationTrigger(UserController user);

    /// <summary>
    /// Resolves one hit in a fixed order. Effects are removed and self-heal is applied first. A
    /// single dodge roll then follows, and damage, effects and stun all reuse it. The HUD refresh
    /// and action re-enable come last. Either controller being missing logs an error and applies
    /// nothing.
    /// </summary>
    protected void ApplyDamageAndEffects(
        UserController userController,
        UserController targetController,
        bool enableDamage = true,
        bool enableEffects = true,
        bool enableNextMove = true,
        bool enableKnockback = true)
    {
        if (!targetController || !userController)
        {
            Debug.LogError("Target or User controller not found by skill effect.");
            return;
        }

        CharacterStatController targetStatController = targetController.GetComponent<CharacterStatController>();
        CharacterStatController userStatController = userController.GetComponent<CharacterStatController>();

        // Removal runs before the dodge roll, so it happens even when the hit is dodged.
        foreach (StatusEffectRemoveEntry entry in statusEffectRemoveEntries)
        {
            for (int i = 0; i < entry.value; i++)
            {
                targetController.RemoveRandomEffect(entry.statusType);
            }
        }

        if (minAdjustedHeal != 0 || maxAdjustedHeal != 0)
        {
            // The heal goes to the user, not the target, as negative damage. The upper bound is
            // raised by 1 because the integer Random.Range excludes its maximum: min 3 and max 5
            // roll 3 to 5.
            userController.GetHit(-UnityEngine.Random.Range(minAdjustedHeal, maxAdjustedHeal + 1), tags, userController, displayName, HitType.HEAL);
        }

        HitType hitType = HitType.DEFAULT;
        float dodgeChanceProduction = targetStatController.GetCurrentStat("Dodge").GetValueWithMultipliers();

        // A negative Dodge stat always counts at full strength, whatever targetDodgeEffectiveness
        // is.
        float dodgeEffectiveness = dodgeChanceProduction < 0f ? 100 : targetDodgeEffectiveness;

        int dodgeChance = Mathf.RoundToInt(dodgeChanceProduction * (dodgeEffectiveness / 100f));

        if (alwaysHit)
        {
            dodgeChance = 0;
        }

        // This one roll is reused for damage, status effects, knockback and stun.
        bool hitConnects = !RNG.PercentChanceRoll(dodgeChance);

        if (enableDamage && (minAdjustedDamage != 0 || maxAdjustedDamage != 0))
        {
            float skillDamage = 0;
            int appliedDamage;

            if (hitConnects)
            {
                // Failing the accuracy roll still lands a glancing hit at half of a normal roll.
                // For example, a 4 to 8 range gives 2 to 4.
                if (RNG.PercentChanceRoll(Mathf.RoundToInt(adjustedSkillAccuracyPercent)))
                {
                    if (RNG.PercentChanceRoll(Mathf.RoundToInt(adjustedPercentCritChance)))
                    {
                        hitType = HitType.CRITICAL;
                        // A crit ignores the range and scales maxAdjustedDamage by the multiplier,
                        // so 10 × 1.5 gives 15. The multiplier is floored at -100.
                        skillDamage = maxAdjustedDamage * Mathf.Max(-100, adjustedPercentCritDamage);
                    }
                    else
                    {
                        skillDamage = UnityEngine.Random.Range(minAdjustedDamage, maxAdjustedDamage + 1);
                    }
                }
                else
                {
                    hitType = HitType.GLANCING;
                    skillDamage = UnityEngine.Random.Range(minAdjustedDamage, maxAdjustedDamage + 1) * 0.5f;
                }

                if (onHitSound)
                {
                    AudioController.FadeOutAndPlayOneShot(targetController.GetComponent<AudioSource>(), onHitSound, 1);
                }

                // Shatter consumes up to 5 Chill stacks for extra damage. With 3 stacks and a
                // shatter value of 4, that is 4 × 3 = 12, dealt as a separate GetHit before the
                // main one.
                if (tags.Exists(x => x.name == "Shatter"))
                {
                    int chillAmountConsumed = 5;
                    UserController.ActiveEffect chill = targetController.CheckForStatusEffect("Chill");

                    if (chill != null)
                    {
                        DamageStat shatterStat = userStatController.GetCurrentStat("Shatter") as DamageStat;
                        float shatterDamage = DamageStat.CreateAndCalculateSecondaryDamageData(userController.GetComponent<CharacterStatController>(), shatterStat).GetValueWithMultipliers() * Mathf.Min(chillAmountConsumed, chill.currentStackCount);
                        targetController.GetHit(shatterDamage, tags, userController, displayName, hitType);
                        targetController.ChangeExistingStatusEffectStack(chillAmountConsumed, "Chill");
                    }
                }

                if (userController != targetController && userController.charDirection == targetController.charDirection && !targetController.isBackHitImmune && canBackHit)
                {
                    targetController.SetStatusEffectSplash("Back Hit", ColorSelector.colors.damageColor);
                }
            }
            else
            {
                hitType = HitType.DODGED;
            }

            // A dodged hit still calls GetHit with 0 damage and the DODGED type, so the target can
            // show it.
            targetController.GetHit(skillDamage, tags, userController, displayName, hitType);

            //healingCalculation
            appliedDamage = 0;

            // Leech is a percent of the rolled skillDamage, before anything the target does with
            // it. For example, 20 damage at 10% returns 2. Flat heal-on-hit below is added even
            // when the hit was dodged.
            if (adjustedPercentLeechOnHit > 0)
            {
                appliedDamage += Mathf.RoundToInt(skillDamage * adjustedPercentLeechOnHit / 100);
            }

            if (adjustedHealOnHit > 0)
            {
                appliedDamage += adjustedHealOnHit;
            }

            if (appliedDamage > 0)
            {
                userController.GetHit(-appliedDamage, tags, userController, displayName, HitType.HEAL);
            }

            // Summons never build adrenaline. Other users feed the rolled damage to their
            // adrenaline resource when it is an AdrenalineController.
            if (!userController.isSummon)
            {
                if (userController.resourceDictionary[ResourceType.Adrenaline] is AdrenalineController)
                {
                    AdrenalineController userAdrenalineController = (AdrenalineController)userController.resourceDictionary[ResourceType.Adrenaline];
                    userAdrenalineController.UpdateAdrenaline(userController.characterStatController, false, skillDamage);
                }
            }
        }
        else if(!hideFromSelection)
        {
            BattleLog.AddLine($"{userController.CharacterName} uses {displayName}", false, false);
        }

        // Runs only for skills with status effects or knockback. The knockback and each status
        // entry roll effect dodge separately. alwaysApplyEffects skips both the hit check and
        // effect dodge.
        if (enableEffects && CheckSkillEffectChanceEligibility())
        {
            if (hitConnects || alwaysApplyEffects)
            {
                int effectDodgeChance = 0;
                if (!alwaysApplyEffects)
                {
                    effectDodgeChance = Mathf.RoundToInt(targetStatController.GetCurrentStat("StatusEffectDodge").GetValueWithMultipliers() * (targetEffectDodgeEffectiveness / 100f));
                }

                if (knockback != 0 && enableKnockback)
                {
                    if (!RNG.PercentChanceRoll(effectDodgeChance))
                    {
                        targetController.GetComponent<GridInterface>().KnockbackTrigger(knockback, knockbackSpeed, userController.GetComponent<GridInterface>().cellIndex);
                    }
                    else
                    {
                        BattleLog.AddLine($"{targetController.CharacterName} dodges {knockback} knockback from {userController.CharacterName}", true, false);
                        targetController.SetStatusEffectSplash("Dodged Knockback", ColorSelector.colors.dodgedColor);
                    }
                }

                if (statusEffects.Count > 0)
                {
                    foreach (StatusEffectEntry statusEffectEntry in statusEffects)
                    {
                        if (!RNG.PercentChanceRoll(effectDodgeChance))
                        {
                            statusEffectEntry.statusEffect.ApplyStatus(targetController.characterStatController, statusEffectEntry.stacksPerApplication, TurnTiming.Instant);
                            targetController.AddActiveEffect(statusEffectEntry, this);
                        }
                        else
                        {
                            targetController.SetStatusEffectSplash("Dodged " + statusEffectEntry.statusEffect.name, ColorSelector.colors.dodgedColor);
                        }
                    }
                }
            }
            else
            {
                // A missed skill with no damage never reached the damage branch, so the dodge is
                // reported here.
                if (minAdjustedDamage == 0 && maxAdjustedDamage == 0)
                {
                    targetController.GetHit(0, tags, userController, displayName, HitType.DODGED); // added for consistency with avoid damage
                }
            }
        }

        if (enableEffects)
        {
            if (hitConnects || alwaysApplyEffects)
            {
                // Stun does not need status effects or knockback. Both bounds at 0 roll Range(0,
                // 1), which is always 0.
                targetController.AddStun(UnityEngine.Random.Range(minAdjustedStun, maxAdjustedStun + 1), targetController.CharacterName, userController.CharacterName);
            }
        }



        // Resource lock states on the skill bar can change after any hit involving a player.
        if (userController.isPlayer || targetController.isPlayer)
        {
            HUDManager.manager.UpdateSkillBarResourceLocks();
        }

        if (enableNextMove)
        {
            userController.WaitAndEnableActions(endsTurn);
        }
    }
    /// <summary>
    /// True when the skill has anything for the effects branch of ApplyDamageAndEffects to apply.
    /// </summary>
    public bool CheckSkillEffectChanceEligibility()
    {
        return statusEffects.Count > 0 || knockback != 0;
    }

    /// <summary>
    /// True when the skill deals damage or heals.
    /// </summary>
    public bool CheckHitChanceEligibility()
    {
        return minAdjustedDamage != 0 || maxAdjustedDamage != 0 || minAdjustedHeal != 0 || maxAdjustedHeal != 0;
    }

    /// <summary>
    /// The first hit of a skill object's instance ID on a target applies everything and records
    /// that ID on the target. Later hits by the same ID apply damage and effects only where
    /// damageShotgunning and effectShotgunning allow. Projectile hits never re-enable actions from
    /// here. A missing target does nothing.
    /// </summary>
    public void ShotgunCheckAndApplySkill(GameObject skillObject, UserController userController, UserController targetController, bool enableNextMove, bool enableKnockback = true)
    {
        if (!targetController)
        {
            return;
        }

        if (this is Projectile)
        {
            enableNextMove = false;
        }

        // A melee self-hit lands without damage or effects and re-enables actions.
        if (this is Melee && userController == targetController)
        {
            ApplyDamageAndEffects(userController, targetController, enableDamage: false, enableEffects: false, enableNextMove: true, enableKnockback: true);
            return;
        }

        if (skillObject)
        {
            if (targetController.skillInstanceIDHitsInCurrentTurn.Contains(skillObject.GetComponent<DamageController>().skillInstanceID))
            {
                ApplyDamageAndEffects(userController, targetController, damageShotgunning, effectShotgunning, enableNextMove, enableKnockback);
            }
            else
            {
                targetController.skillInstanceIDHitsInCurrentTurn.Add(skillObject.GetComponent<DamageController>().skillInstanceID);
                ApplyDamageAndEffects(userController, targetController, enableDamage: true, enableEffects: true, enableNextMove, enableKnockback);
            }
        }
        else
        {
            ApplyDamageAndEffects(userController, targetController, enableDamage: true, enableEffects: true, enableNextMove, enableKnockback);
        }
    }

    /// <summary>
    /// Runs sanity checks, then recalculates the adjusted values. If a player is hovering this
    /// skill's button, the tooltip is closed and reopened so it shows the new numbers.
    /// </summary>
    public virtual void CalculateSkillData(UserController userController)
    {
        if (hitCount > 1)
        {
            if (!damageShotgunning || !effectShotgunning)
            {
                Debug.Log("ERROR: hit count greater than one and shotgunning not enabled");
            }
        }

        if (isChanneled)
        {
            if (!channelingAnimation)
            {
                Debug.LogError("Channel animation not set on channeling skill: " + skillID);
            }
        }

        damageData.CalulateDamage(userController, this);

        if (ToolTipManager.manager.toolTipObject && userController.isPlayer)
        {
            SkillButtonHandler skillButtonHandler = ToolTipManager.manager.toolTipObject.GetComponent<SkillButtonHandler>();
            if (skillButtonHandler)
            {
                Skill currentSkill = userController.GetComponent<SkillManager>().GetSkillInstanceFromSkillBarIndex(skillButtonHandler.skillIndex);
                // Matching is by skillID, so the tooltip refreshes for the skill bar's own
                // instance of this skill.
                if (skillButtonHandler.hovered && currentSkill.skillID == skillID)
                {
                    ToolTipManager.manager.CloseToolTip();
                    ToolTipManager.manager.AssignSkillToolTip(skillButtonHandler.gameObject, currentSkill);
                }
            }
        }
    }

    /// <summary>
    /// Prices each entry in resourceCosts, keeping the same order.
    /// </summary>
    public List<ResourceDataEntry> GenerateSkillResourceData(UserController user, int multiplier = 1)
    {
        List<ResourceDataEntry> resourceDataEntries = new List<ResourceDataEntry>();

        for (int i = 0; i < resourceCosts.Length; i++)
        {
            ResourceEntry resourceEntry = resourceCosts[i];
            resourceDataEntries.Add(CalculateResourceCostEntry(user, resourceEntry, multiplier));
        }

        return resourceDataEntries;
    }

    /// <summary>
    /// If several costs share the type, the last one wins, because the loop does not stop at the
    /// first match. A type with no entry logs an error and returns null.
    /// </summary>
    public ResourceDataEntry GetResourceTypeData(UserController user, ResourceType resourceType, int multiplier = 1)
    {
        ResourceEntry resourceEntry = null;
        for (int i = 0; i < resourceCosts.Length; i++)
        {
            if (resourceCosts[i].resourceType == resourceType)
            {
                resourceEntry = resourceCosts[i];
            }
        }

        if (resourceEntry == null)
        {
            Debug.LogError("Could not find " + resourceType.ToString() + " resource in " + skillID + " for resource spent damage");
            return null;
        }
        else
        {
            return CalculateResourceCostEntry(user, resourceEntry, multiplier);
        }
    }

    /// <summary>
    /// Reads the maximum and current values from the user's resource, or the current stack count of
    /// the cost's status effect for both (0 if the effect is absent). The chosen CostType then
    /// turns them into a cost. The multiplier only applies to Numeric costs; other types log an
    /// error when it is not 1.
    /// </summary>
    public ResourceDataEntry CalculateResourceCostEntry(UserController user, ResourceEntry resourceEntry, int multiplier = 1)
    {
        if (multiplier != 1)
        {
            if (resourceEntry.costType != CostType.Numeric)
            {
                Debug.LogError("ERROR: movement skill cost must be numeric.");
            }
        }

        if (resourceEntry.resourceType == ResourceType.StatusEffect)
        {
            if (resourceEntry.statusEffectCost == null)
            {
                Debug.LogErrorFormat("ERROR: Skill cost set to status effect type, but no status effect set. ({0})", resourceEntry.statusEffectCost);
            }
        }
        else
        {
            if (resourceEntry.statusEffectCost != null)
            {
                Debug.LogWarningFormat("WARNING: Skill cost has status effect cost but is not set to status effect resource type. ({0})", resourceEntry.statusEffectCost);
            }
        }

        float denominator = 0; //max resource
        float numerator = 0; //current resource

        if (resourceEntry.statusEffectCost == null)
        {
            denominator = user.resourceDictionary[resourceEntry.resourceType].maxValue;
            numerator = user.resourceDictionary[resourceEntry.resourceType].currentValue;
        }
        else
        {
            UserController.ActiveEffect activeEffect = user.CheckForStatusEffect(resourceEntry.statusEffectCost.name);
            if (activeEffect != null)
            {
                denominator = activeEffect.currentStackCount;
                numerator = activeEffect.currentStackCount;
            }
        }

        float calculatedCost = 0;

        CostType costType = resourceEntry.costType;
        float value = resourceEntry.value;
        switch (costType)
        {
            case CostType.Numeric:
            case CostType.Percentage:
                // The cost stat is looked up by the resource type's name and must report that same
                // id, or the cost stays 0.
                AttributeStat resourceCostStat = user.GetComponent<CharacterStatController>().GetCurrentAttributeStat(resourceEntry.resourceType.ToString());
                if (resourceCostStat != null)
                {
                    if (resourceCostStat.id == resourceEntry.resourceType.ToString())
                    {
                        calculatedCost = costType == CostType.Numeric ? 
                            Mathf.Round(resourceCostStat.GetResourceCostValueWithBase(value * multiplier)) //resources are numeric
                            : Mathf.Round(resourceCostStat.GetResourceCostValueWithBase(value) / 100 * denominator); //resources are a percentage
                    }
                }
                else
                {
                    Debug.LogError("ERROR: resource stats not found in stat instance");
                }

                break;
            case CostType.All:
                calculatedCost = numerator;
                break;

            case CostType.Refill:
                calculatedCost = -denominator;
                break;
        }

        // currentValue carries the numerator, so callers can compare the cost against what the
        // user has.
        return new ResourceDataEntry(user.gameObject, resourceEntry.resourceType, resourceEntry.statusEffectCost, numerator, Mathf.RoundToInt(calculatedCost));
    }

    /// <summary>
    /// Turning channeling on binds channelingAnimation to the override slot before setting the
    /// animator flag. Turning it off only clears the flag.
    /// </summary>
    public void SetChannelingState(UserController user, bool state)
    {
        if (state)
        {
            user.animOverride["placeholder_channeling"] = channelingAnimation;
        }
        user.animator.SetBool("isChanneling", state);
    }

    /// <summary>
    /// The base skill spawns nothing and returns null. Spawning types override this.
    /// </summary>
    public virtual GameObject SpawnSkillObject(UserController user, Cell targetCell, PatternNode patternType = PatternNode.Target, bool timedEntityOverride = false, Guid? guid = default)
    {
        return null;
    }
}
