/*
 * Drives one combatant on the battle grid and in town. Awake wires up the GameObject's components,
 * Start binds on-screen resource bars, and each turn then runs BeginTurn, skill activation,
 * movement or hit resolution, WaitAndEnableActions and EndTurn. A player picks skills through
 * SkillButton, which checks and spends costs, while an AI instance started in BeginTurn acts for
 * non-players. A skill runs through ActivateSkill, TargetModeTrigger and then an animation event
 * or a direct AnimationTrigger call, and damage flows from GetHit to ChangeHealthPool and on
 * through the block, armour and life bars. Buffs, debuffs and queued reactions sit in dictionaries
 * and queues shared by the hit, turn and cost code, while Update handles death, town walking and
 * object following.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Unity adds a GridInterface automatically when this component is added, and CellIndex,
/// CurrentCell and canBePassed all read through it, so that reference exists by the time Awake
/// caches it.
/// </summary>
[RequireComponent(typeof(GridInterface))]
    public class UserController : MonoBehaviour 
    {
        /// <summary>
        /// Non-summons have this reset to DEFAULT in Start, so a value set on the component only
        /// survives for summons.
        /// </summary>
        [HideInInspector] public CellObjectType cellObjectType = CellObjectType.DEFAULT;
        public float deathForce = 200f;
        /// <summary>
        /// StartObjectFollow clears this flag and EndObjectFollow sets it again, so cell detection
        /// is off while the character trails a followed object.
        /// </summary>
        [HideInInspector] public bool allowCellDetection = true;
        /// <summary>
        /// Set false in KillMe. Update checks it together with the life slider, so the death and
        /// end-of-game path runs once instead of on every frame with zero life.
        /// </summary>
        [HideInInspector] public bool isAlive = true;
        public int CellIndex => gridInterface.cellIndex;
        public Cell CurrentCell 
        {
            get => gridInterface.currentCell;
            set => gridInterface.currentCell = value;
        }

        /// <summary>
        /// Cleared in EndTurnCoroutine, so it holds skill instance IDs only for this user's current
        /// turn.
        /// </summary>
        public HashSet<Guid> skillInstanceIDHitsInCurrentTurn = new HashSet<Guid>();

        /// <summary>
        /// Filled from the slider children found in InitializeResourceSliders. ChangeHealthPool,
        /// SpendResources, HealthPercentCheck and Start index it directly, so a missing Life,
        /// Armour or Block entry throws KeyNotFoundException there, while the helper getters return
        /// a default instead.
        /// </summary>
        public IDictionary<ResourceType, ResourceControllerBase> resourceDictionary =
            new Dictionary<ResourceType, ResourceControllerBase>();
        /// <summary>
        /// Created in Awake around the animator's own controller. ActivateSkill swaps a skill's
        /// clip into the "placeholder" slot and Move swaps the walk clips, without needing a
        /// separate controller per skill.
        /// </summary>
        [HideInInspector] public AnimatorOverrideController animOverride;
        [HideInInspector] public Animator animator;
        [HideInInspector] public Transform transform;
        public string CharacterName => characterStatController.characterSheet.characterName;
       
        [Header("Pre-built AI (Player if none)")]
        [SerializeField] AI aiPresetRef;
        [HideInInspector] public SkillManager skillManager;

        [HideInInspector] public CharacterStatController characterStatController;
        [HideInInspector] public GridInterface gridInterface;
        private GameManager gameManager;
        private CharacterPartController characterPartController;
        
        [Header("Character Data")]
        public AudioClip[] footStepSounds;
        [HideInInspector] public bool disableFootStepSounds = false;
        public AnimationClip defaultWalkForward;
        public AnimationClip defaultWalkBackward;
        
        [Header("AI/Summons/Special Characters")]
        public bool ignoreFlip;
        public bool b_ignoreHitChanceDisplay;
        public bool isObstacle;
        public bool isBackHitImmune;
        public bool isBloodless;
        [HideInInspector] public CharacterCanvasController characterCanvas;
        
        [Header("Hit FX")] 
        public GameObject hitEffectPrefab;
        public GameObject bloodEffectPrefab;
        
        [Header("Hitbox Ref")]
        public Collider2D myHitBox;
        
        [Header("Transform Refs")]
        public Transform characterCenterTransform;
        public Transform projectileLaunchPosition;
        public Transform meleeSlashPosition;
        
        [Header("DEBUG ONLY")]
        public bool isPlayer = false;
        
        /// <summary>
        /// In this class it is only ever set to false, in EndTurnCoroutine. It gates re-enabling
        /// actions after moves, hits and waits, and it makes a second EndTurn call a no-op.
        /// </summary>
        public bool myTurn = true;
        /// <summary>
        /// Counts ActivateSkill calls since BeginTurn reset it to zero. A move blocked by Paralyze
        /// returns before the increment, so it is not counted.
        /// </summary>
        [HideInInspector] public int numberOfActionsThisTurn = 0;
        /// <summary>
        /// Stamped by GenerateNewBattleLogID for each skill use and read by the victim's GetHit, so
        /// every hit from one skill use carries the same battle-log line ID.
        /// </summary>
        private Guid currentUserSkillBattleLogInstanceID;
        /// <summary>
        /// Remembers the line ID this user was last hit under. ChangeHealthPool compares against it
        /// to decide whether a hit starts a new log line or continues the current one.
        /// </summary>
        private Guid currentUserHitBattleLogInstanceID;
        
        public AI aiInstance;

        [Space(10)]
        public int teamID;
        public bool inKnockback = false;
        public Skill currentSkill = null;
        public bool isIgnoreHits = false;
        public bool stunned = false;

        public bool freeSkillCost = false;

        public enum Direction
        {
            LEFT = 0,
            RIGHT = 1,
        }

        public Direction charDirection = Direction.RIGHT;

        /// <summary>
        /// One entry per status effect name in a buff or debuff dictionary. It tracks the icon, the
        /// stack count, the remaining turns and the per-application stack gain that
        /// UpdatePerActionStatusEffects adds back on every action.
        /// </summary>
        public class ActiveEffect
        {
            public IconController UIEffectIcon;
            public StatusEffect statusEffect;
            public int currentStackCount;
            public int stacksPerApplication;
            public float remainingDuration;
            public bool isInfiniteDuration;
            /// <summary>
            /// Flips on every TurnBegin or EndOfTurn pass in ApplyEffectTimings, and the duration
            /// only drops on the pass that clears it, so one full turn costs one point of duration.
            /// </summary>
            public bool turnFlag;

            public ActiveEffect(IconController UIEffectIcon, StatusEffect statusEffect, float remainingDuration, int stacks, int stacksPerApplication,
                bool isInfiniteDuration)
            {
                this.UIEffectIcon = UIEffectIcon;
                this.statusEffect = statusEffect;
                this.remainingDuration = remainingDuration;
                this.currentStackCount = stacks;
                this.stacksPerApplication = stacksPerApplication;
                this.isInfiniteDuration = isInfiniteDuration;
            }
        }
        /// <summary>
        /// Keyed by the StatusEffect asset name. CheckForStatusEffect searches this dictionary
        /// before activeDebuffs, so a name present in both resolves to the buff.
        /// </summary>
        [HideInInspector] public Dictionary<string, ActiveEffect> activeBuffs = new Dictionary<string, ActiveEffect>();
        [HideInInspector] public Dictionary<string, ActiveEffect> activeDebuffs = new Dictionary<string, ActiveEffect>();

        
        /// <summary>
        /// Pairs a queued reaction skill with its icon object, so the icon can be recoloured when
        /// the reaction fires and destroyed when reactions are cleared.
        /// </summary>
        public class ReactionEntry
        {
            public GameObject UIEffectIcon;
            public Reaction reactionSkill;

            public ReactionEntry(GameObject uIEffectIcon, Reaction reactionSkill)
            {
                UIEffectIcon = uIEffectIcon;
                this.reactionSkill = reactionSkill;
            }
        }
        
        /// <summary>
        /// Reactions wait here in arrival order until ApplyNextReaction dequeues them. An
        /// opponent's pending entries make a player's targeted skill wait first in
        /// TargetCastTriggerAfterReaction.
        /// </summary>
        [HideInInspector] public Queue<ReactionEntry> activeReactionQueue = new Queue<ReactionEntry>();
        /// <summary>
        /// Holds reactions that have fired this round. RemoveActivatedReactionEffects reverts their
        /// status effects, where flagged, and empties it at this user's next BeginTurn.
        /// </summary>
        [HideInInspector] public List<ReactionEntry> activatedReactions = new List<ReactionEntry>();
        public List<UserController> usersInAura = new List<UserController>();
        public Queue<MarkerDamageController> markerQueue = new Queue<MarkerDamageController>();

        /// <summary>
        /// Maps a skill ID to the objects that skill has spawned and that are still alive, and for
        /// players the count drives the skill button's object-limit lock.
        /// </summary>
        public IDictionary<string, List<GameObject>> userActiveSkillObjectDictionary;
        /// <summary>
        /// Set in ActivateSkill to the skill's AnimationTrigger, then invoked later through
        /// AnimationTrigger either by an animation event or directly when the skill has no clip.
        /// </summary>
        [HideInInspector] public UnityAction<UserController> nextSkillTrigger;
        /// <summary>
        /// Stored only for players in ActivateSkill. It is paid once in
        /// TargetCastTriggerAfterReaction and then nulled, which is why repeated casts of the same
        /// skill do not pay again.
        /// </summary>
        List<Skill.ResourceDataEntry> nextTargetModeSkillCost;

        [HideInInspector] public Cell targetCell;

        /// <summary>
        /// Kept so an interrupting MoveTrigger can stop the running Move coroutine before starting
        /// a new one. Move nulls it when it arrives.
        /// </summary>
        private Coroutine lastMovementCoroutine;
        
        /// <summary>
        /// Holds the running WaitAndEnableActionsCoroutine, so a new request cancels the earlier
        /// waiter and only one of them re-enables actions.
        /// </summary>
        private List<Coroutine> WaitAndEnableCoroutines = new List<Coroutine>();

        [Header("Town")]
        public float moveSpeed;
        /// <summary>
        /// Update walks toward this point while in town. Start sets it to the starting position, so
        /// the character stands still until something changes it.
        /// </summary>
        [HideInInspector] public Vector3 townWalktarget;
        /// <summary>
        /// Last frame's x, compared in Update to choose facing and the walk animation in town and
        /// while following an object.
        /// </summary>
        float prev_x_pos;
        private bool isUserFollowingObject;
        private Transform followTarget;
        /// <summary>
        /// Saved in StartObjectFollow and lerped back to by ReturnToPositionCoroutine once the
        /// follow ends.
        /// </summary>
        private Vector3 followReturnPosition;

        public bool isSummon => this is SummonController;
        public bool canBePassed => gridInterface.canBePassed;
        /// <summary>
        /// How many more times the current skill should run. ActivateSkill sets it, and
        /// WaitAndEnableActionsCoroutine counts it down and re-triggers the skill until it reaches
        /// one.
        /// </summary>
        private int currentSkillRepeatCount;
        protected SliderController lifeSlider;

        /// <summary>
        /// Caches components before any Start runs. Other objects' Start methods can then read
        /// skillManager, gridInterface and the rest on this user.
        /// </summary>
        private void Awake()
        {
            transform = GetComponent<Transform>();
            userActiveSkillObjectDictionary = new Dictionary<string, List<GameObject>>();
            skillManager = GetComponent<SkillManager>();
            animator = GetComponent<Animator>();
            characterStatController = GetComponent<CharacterStatController>();
            gridInterface = GetComponent<GridInterface>();
            characterPartController = GetComponent<CharacterPartController>();
            // Wrapping the existing controller keeps its states and transitions while letting
            // individual clips be replaced at runtime.
            if (animator)
            {
                animOverride = new AnimatorOverrideController(animator.runtimeAnimatorController);
                animator.runtimeAnimatorController = animOverride;
            }
            

            if (myHitBox)
            {
                // Links the hitbox back to this controller, so collisions on the hitbox object can
                // find the user they belong to.
                myHitBox.GetComponent<UserHitbox>().userController = this;
            }
            else
            {
                Debug.LogError("ERROR: User Controller must have hitbox ref", gameObject);
            }

            if (!characterCenterTransform)
            {
                Debug.LogError("ERROR: User Controller must have characterCenterTransform ref", gameObject);
            }

            // Summons begin with their hitbox off. Move switches it back on when a movement
            // finishes.
            if (isSummon)
            {
                myHitBox.enabled = false;
            }
        }

        /// <summary>
        /// Runs after every Awake, so GameManager.manager and the HUD displays already exist when
        /// this user registers and binds its sliders.
        /// </summary>
        void Start()
        {
            gameManager = GameManager.manager;
            if (!isSummon)
            {
                cellObjectType = CellObjectType.DEFAULT;
                if (isPlayer)
                {
                    gameManager.AddCharacter(gameObject, teamID);
                }
                
                // Player 1 binds to the left HUD display and any other non-summon to the right
                // one. Each display's children of type ResourceControllerBase become this user's
                // resources.
                InitializeResourceSliders(this == GameManager.manager.playerController_1 ? 
                    HUDManager.manager.leftStatusDisplay : HUDManager.manager.rightStatusDisplay);
            }
            else
            {
                InitializeResourceSliders(characterCanvas.worldSpaceSliders.transform);
            }

            // Summons take their bars from their own world-space canvas instead. Either parent
            // must contain a Life controller, or this lookup throws.
            lifeSlider = resourceDictionary[ResourceType.Life] as SliderController;
            
            // Initialize AI if a preset is assigned
            if (aiPresetRef != null)
            {
                InitializeUserAI(aiPresetRef);
            }
            // Stats are updated before resources are refilled, so the refill uses the current
            // maximum values.
            characterStatController.UpdateAllStats(false);
            characterStatController.RefillAllResources(true);
            
            townWalktarget = transform.position;
            prev_x_pos = transform.position.x;

            if (gameManager.b_devMode && isPlayer)
            {
                Debug.Log("DEVMODE: free skill costs enabled");
                freeSkillCost = true;
            }

            // Walk goes on the bar once the resources are filled, so its cost check does not lock it.
            if (isPlayer)
            {
                GameManager.manager.playerController_1.skillManager.ReplaceSkill(0, "Walk");
            }
            
            // Keeps the hitbox at z = 1 while leaving x and y unchanged. FaceCell sets the same
            // depth whenever the character turns.
            myHitBox.transform.position = new Vector3(myHitBox.transform.position.x, myHitBox.transform.position.y, 1f);
        }
        
        /// <summary>
        /// Instantiates a copy of the AI asset, so per-user AI state is not written into the shared
        /// preset, then binds that copy to this user.
        /// </summary>
        public AI InitializeUserAI(AI newAIRef)
        {
            aiInstance = Instantiate(newAIRef);
            aiInstance.InitializeAI(this);
            return aiInstance;
        }

        /// <summary>
        /// Flips the cost bypass and refreshes the skill bar, so buttons locked for lack of
        /// resources unlock or lock again at once.
        /// </summary>
        public bool DebugToggleFreeSkillCosts()
        {
            freeSkillCost = !freeSkillCost;
            HUDManager.manager.UpdateSkillBarResourceLocks();
            return freeSkillCost;
        }

        /// <summary>
        /// Registers every resource controller under the given parent by its resource type.
        /// Dictionary.Add throws if two children share a type. Status bars start hidden and are
        /// shown once a buff, debuff or reaction is added.
        /// </summary>
        protected void InitializeResourceSliders(Transform sliderParent)
        {
            foreach (ResourceControllerBase childResourceController in 
                     sliderParent.GetComponentsInChildren<ResourceControllerBase>())
            {
                resourceDictionary.Add(childResourceController.resourceType, childResourceController);
                childResourceController.user = this;
                
                if (childResourceController is StatusBarController)
                {
                    childResourceController.gameObject.SetActive(false);
                }
            }
        }

        public void FootStepTrigger()
        {
            if (disableFootStepSounds)
            {
                return;
            }
            int randomAudio = UnityEngine.Random.Range(0, footStepSounds.Length - 1);
            GetComponent<AudioSource>().PlayOneShot(footStepSounds[randomAudio]);
        }

        /// <summary>
        /// Tracks an object spawned by a skill under that skill's ID, creating the list on the
        /// first object. Players then get the matching skill button's object-limit lock refreshed
        /// with the new count.
        /// </summary>
        public void AddActiveObjectRecord(string id, GameObject go)
        {
            if (userActiveSkillObjectDictionary.TryGetValue(id, out List<GameObject> goList))
            {
                goList.Add(go);
            }
            else
            {
                userActiveSkillObjectDictionary.Add(id, new List<GameObject>{ go });
            }
            
            // Only the player's left skill bar is searched. When no button carries this skill ID,
            // Find returns null and the lock update is skipped.
            if (isPlayer)
            {
                SkillButtonHandler matchingSkillButton = 
                    HUDManager.LeftSkillBarList.Find(x => x.skillInstance.skillID == id);
                if (matchingSkillButton)
                {
                    matchingSkillButton.UpdateObjectLimitLockedState(userActiveSkillObjectDictionary[id].Count);
                }
            }
        }

        /// <summary>
        /// An unknown skill ID is ignored. Removing the last object leaves an empty list behind
        /// rather than deleting the key, so the button sees a count of zero.
        /// </summary>
        public void RemoveActiveObjectRecord(string id, GameObject go)
        {
            if (!userActiveSkillObjectDictionary.TryGetValue(id, out List<GameObject> goList))
            {
                return;
            }
            goList.Remove(go);
            if (isPlayer)
            {
                SkillButtonHandler matchingSkillButton = 
                    HUDManager.LeftSkillBarList.Find(x => x.skillInstance.skillID == id);
                if (matchingSkillButton)
                {
                    matchingSkillButton.UpdateObjectLimitLockedState(goList.Count);
                }
            }
        }

        /// <summary>
        /// Entry point for the player's skill bar buttons. The cost list is built once and then
        /// either handed to ActivateSkill, which keeps it for the spend, or used to explain the
        /// failure.
        /// </summary>
        public void SkillButton(int skillBarIndex)
        {
            if (GameManager.isEndOfGame)
            {
                Debug.Log("End of battle.");
                return;
            }
            Skill selectedSkill = skillManager.GetSkillInstanceFromSkillBarIndex(skillBarIndex);
            List<Skill.ResourceDataEntry> skillCosts = selectedSkill.GenerateSkillResourceData(this);
            // The free-cost flag only bypasses the check here. SpendResources also returns early
            // when the flag is set, so nothing is deducted.
            if(SkillResourceCheck(skillCosts) || freeSkillCost)
            {
                ActivateSkill(selectedSkill, skillCosts);
            }
            else
            {
                ShowNotEnoughResourceMessage(skillCosts);
            }
        }

        /// <summary>
        /// Refreshes one skill bar button after use or at turn start. Skills not on this player's
        /// bar are ignored, and non-players never reach the HUD code below.
        /// </summary>
        public void UpdateSkillUse(string skillID, int remainingCooldown, bool enableNextMultiStageSkill = true, bool turnBegin = false)
        {
            if(!isPlayer || !skillManager.skillBar.Contains(skillID))
            {
                return;
            }
            
            int skillIndex = skillManager.skillBar.IndexOf(skillID);
            skillManager.skillBarCooldowns[skillIndex] = remainingCooldown;
            SkillButtonHandler btn = HUDManager.LeftSkillBarList[skillIndex];

            Skill skill = skillManager.GetSkillInstanceFromSkillBarIndex(skillIndex);
            // A multi-stage skill swaps itself for its next stage in the same bar slot.
            // UpdateAllCooldowns passes false, so turn-start refreshes never advance a stage.
            if (enableNextMultiStageSkill && skill.nextSkill != null)
            {
                skillManager.ReplaceSkill(skillIndex, skill.nextSkill.skillID);
            }
            
            // A use limit refills to usesPerTurn at turn begin and drops by one per use otherwise.
            // For example, two uses per turn goes 2, 1, 0, and the button is given the count
            // floored at zero.
            if (skill.usesPerTurn > 0)
            {
                if (turnBegin)
                {
                    btn.currentUseCount = skill.usesPerTurn;
                    btn.UpdateUseCountLockedState(skill.usesPerTurn);
                }
                else
                {
                    btn.currentUseCount--;
                    btn.UpdateUseCountLockedState(Mathf.Max(0, btn.currentUseCount));
                }
            }

            // In dev mode every cooldown is shown as zero, so the button stays usable, although
            // the stored cooldown value still holds the real number.
            if (remainingCooldown > 0 && !gameManager.b_devMode)
            {
                btn.UpdateCooldownLockedState(remainingCooldown);
            }
            else
            {
                btn.UpdateCooldownLockedState(0); // turn on row
            }
            
        }

        /// <summary>
        /// A value of 0 clears every cooldown and resets the use counts. Any other value lowers
        /// each cooldown by one, so a skill at 3 shows 2 after BeginTurn passes 1.
        /// </summary>
        public void UpdateAllCooldowns(int value)
        {
            if (!isPlayer)
            {
                return;
            }
            foreach (string skillID in skillManager.skillBar)
            {
                if (value == 0)
                {
                    UpdateSkillUse(skillID, 0, false, true);
                }
                else
                {
                    int skillIndex = skillManager.skillBar.IndexOf(skillID);
                    UpdateSkillUse(skillID, skillManager.skillBarCooldowns[skillIndex] - 1, false, true);
                }
            }
        }

        /// <summary>
        /// Fires the opponent's next queued reaction, then waits roughly as long as its movement
        /// would take. For example, a movement of 2 cells at speed 4, with a cell size of 1, waits
        /// 0.5 seconds. A speed of zero skips the wait.
        /// </summary>
        private IEnumerator WaitForAIReaction()
        {
            Reaction AIReaction = gameManager.playerController_2.GetComponent<UserController>().activeReactionQueue.Peek().reactionSkill;
            float waitTimeMagnitude = AIReaction.speed;
            float waitDisplacementMagnitude = AIReaction.movement * GridSystem.cellSize;
            
            gameManager.playerController_2.ApplyNextReaction();
            
            if (waitTimeMagnitude != 0)
            {
                yield return new WaitForSeconds(Mathf.Abs(waitDisplacementMagnitude / waitTimeMagnitude));
            }
        }

        /// <summary>
        /// Fails on the first cost that cannot be met. Status-effect costs need at least that many
        /// stacks, and a missing effect fails even when its cost is zero.
        /// </summary>
        public bool SkillResourceCheck(List<Skill.ResourceDataEntry> skillCosts) // check if user has enough resources
        {
            for (int i = 0; i < skillCosts.Count; i++)
            {
                if (skillCosts[i].resourceType == ResourceType.StatusEffect)
                {
                    ActiveEffect activeEffect = CheckForStatusEffect(skillCosts[i].statusEffectCost.name);
                    if (activeEffect != null)
                    {
                        if (activeEffect.currentStackCount < skillCosts[i].calculatedCost)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (skillCosts[i].resourceType == ResourceType.Life)
                {
                    // Life must stay above the cost, so a character cannot pay with its last
                    // point. Life 10 against a cost of 10 fails, while Mana 10 against a cost of
                    // 10 passes in the branch below.
                    if (skillCosts[i].currentValue <= skillCosts[i].calculatedCost)
                    {
                        return false;
                    }
                }
                else
                {
                    if (skillCosts[i].currentValue < skillCosts[i].calculatedCost)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one line per unmet cost, joined by newlines, and shows them together as a single
        /// error text.
        /// </summary>
        public void ShowNotEnoughResourceMessage(List<Skill.ResourceDataEntry> skillCosts)
        {
            var text = "";
            for (int i = 0; i < skillCosts.Count; i++)
            {
                string resourceName;
                if (skillCosts[i].resourceType == ResourceType.StatusEffect)
                {
                    resourceName = "stacks of " + skillCosts[i].statusEffectCost.name + " (Status Effect)";
                }
                else
                {
                    resourceName = skillCosts[i].resourceType.ToString();
                }
                
                bool notEnough = false;
                // Mirrors the Life and non-Life comparisons of SkillResourceCheck. Status-effect
                // costs fall into the non-Life branch and compare currentValue instead of stack
                // counts.
                if (skillCosts[i].resourceType == ResourceType.Life)
                {
                    if (skillCosts[i].currentValue <= skillCosts[i].calculatedCost)
                    {
                        notEnough = true;
                    }
                }
                else
                {
                    if (skillCosts[i].currentValue < skillCosts[i].calculatedCost)
                    {
                        notEnough = true;
                    }
                }
                if (notEnough)
                {
                    if (text != "")
                    {
                        text += "\n";
                    }
                    text += "Not enough " + resourceName + ".";
                }
            }
            TextDisplayManager.manager.DisplayErrorText(text);
        }

        /// <summary>
        /// Deducts each cost through the mechanism that owns it: stacks through
        /// ChangeExistingStatusEffectStack, stun through AddStun and everything else through its
        /// resource bar. A null list, as AI callers of ActivateSkill may pass, is a no-op.
        /// </summary>
        public void SpendResources(List<Skill.ResourceDataEntry> skillCosts)
        {
            if (freeSkillCost)
            {
                return;
            }
            if (skillCosts == null)
            {
                return;
            }
            for (int i = 0; i < skillCosts.Count; i++)
            {
                if (skillCosts[i].resourceType == ResourceType.StatusEffect)
                {
                    ChangeExistingStatusEffectStack(
                        -skillCosts[i].calculatedCost, skillCosts[i].statusEffectCost.name);
                }
                else if (skillCosts[i].resourceType == ResourceType.StunAttribute)
                {
                    // The cost is negated, and AddStun ignores values at or below zero, so only a
                    // negative stun cost actually adds stun here.
                    AddStun(
                        -skillCosts[i].calculatedCost, CharacterName, "skill cost");
                }
                else
                {
                    resourceDictionary[skillCosts[i].resourceType].ChangeValue(-skillCosts[i].calculatedCost);
                        
                    // Life costs also show a hit splash and a battle-log entry. A negative Life
                    // cost raises life through ChangeValue and is logged as a heal with its splash
                    // value made positive.
                    if (skillCosts[i].resourceType == ResourceType.Life)
                    {
                        if (skillCosts[i].calculatedCost > 0)
                        {
                            characterCanvas.SetHitSplash(skillCosts[i].calculatedCost);
                            BattleLog.AddDamageLine(
                                CharacterName, CharacterName, 
                                skillCosts[i].calculatedCost, "skill cost", HitType.DEFAULT);
                        }
                        else if (skillCosts[i].calculatedCost < 0)
                        {
                            characterCanvas.SetHitSplash(-skillCosts[i].calculatedCost);
                            BattleLog.AddDamageLine(
                                CharacterName, CharacterName,
                                skillCosts[i].calculatedCost, "skill cost", HitType.HEAL);
                        }
                    }
                }
            }
            // Refreshes the skill bar locks, since the spend may have made other skills
            // unaffordable.
            HUDManager.manager.UpdateSkillBarResourceLocks();
        }

        /// <summary>
        /// Starts a fresh battle-log line and shares its ID through BattleLog.currentLineID. Every
        /// hit of this skill use reaches the victim's GetHit with the same ID and lands on one
        /// line.
        /// </summary>
        public void GenerateNewBattleLogID()
        {
            BattleLog.useNewLine = true;
            currentUserSkillBattleLogInstanceID = Guid.NewGuid();
            BattleLog.currentLineID = currentUserSkillBattleLogInstanceID;
        }

        /// <summary>
        /// Runs for both players and AI. It blocks Paralyzed movement, locks the player's buttons,
        /// records the skill, its pending cost and its repeat count, and then hands control to the
        /// skill itself.
        /// </summary>
        public void ActivateSkill(Skill skill, List<Skill.ResourceDataEntry> skillCosts = null)
        {
            // Blocks moving with paralyze on
            if (skill is Movement || skill.TagCheck("Movement"))
            {
                // Paralyze spends the action: it consumes decrementOnApply stacks and re-enables
                // actions, without counting the action or moving.
                ActiveEffect effect = CheckForStatusEffect("Paralyze");
                if (effect != null)
                {
                    SetStatusEffectSplash(effect.statusEffect.statusCombatText, ColorSelector.colors.stunColor);
                    ChangeExistingStatusEffectStack(-effect.statusEffect.decrementOnApply, "Paralyze");
                    WaitAndEnableActions(bFaceOpponent: true);
                    return;
                }
            }
            
            // Update stance equipment if relevant
            if (characterPartController)
            {
                characterPartController.UpdateEmptyHandsWithSkillUse(skill);    
            }
            
            // first clear the action panel
            if (isPlayer)
            {
                SetInteractableButtons(0);
            }
            
            // Counted only after the Paralyze check, so blocked moves do not add to the action
            // count.
            numberOfActionsThisTurn++;
            
            currentSkill = skill;

            GenerateNewBattleLogID();

            if (isPlayer)
            {
                // Costs are held until the target is confirmed, so a player who backs out of
                // targeting has not paid yet.
                nextTargetModeSkillCost = skillCosts;
            }

            if (skill.animClip)
            {
                // The skill's clip goes into the override's "placeholder" slot. A skill without a
                // clip leaves the previous skill's clip in place, but
                // TargetCastTriggerAfterReaction calls AnimationTrigger directly for it.
                animOverride["placeholder"] = skill.animClip;
            }
            nextSkillTrigger = skill.AnimationTrigger; // the actual trigger gets invoked on animation trigger

            // Repeats driven by a status effect use whole multiples of the consumption cost. For
            // example, 7 stacks at a cost of 3 give 7 / 3 = 2, and a missing effect gives 0.
            if (skill.skillRepeatStatusEffectConsumption != null)
            {
                ActiveEffect statusEffect = CheckForStatusEffect(skill.skillRepeatStatusEffectConsumption.name);
                currentSkillRepeatCount = 
                    statusEffect == null ? 0 : statusEffect.currentStackCount / skill.skillRepeatStatusEffectConsumptionCost;
            }
            else if (currentSkill.repeatCount != 0)
            {
                currentSkillRepeatCount = currentSkill.repeatCount;
            }

            // A player's self-cast skill targets its own cell immediately. Other player skills and
            // all AI skills start through TriggerSkill instead.
            if (isPlayer)
            {
                if (skill.isSelfCast)
                {
                    TargetModeTrigger(skill, CurrentCell);
                }
                else
                {
                    skill.TriggerSkill(this);
                }
            }
            else
            {
                skill.TriggerSkill(this);
            }
        }

        /// <summary>
        /// Per-action stacking and self-inflicted effects are applied before the cast coroutine
        /// starts, so they already count when the skill resolves.
        /// </summary>
        public void TargetModeTrigger(Skill skill, Cell _targetCell)
        {
            UpdatePerActionStatusEffects();
            skill.ApplySelfInflictStatusEffects(gameObject);
            StartCoroutine(TargetCastTriggerAfterReaction(skill, skill.ignoreReactions, _targetCell));
        }

        /// <summary>
        /// Lets the opponent's reaction play out first, then either starts a Movement or pays the
        /// stored cost and fires the skill. Nothing happens when there is no playerController_2.
        /// </summary>
        private IEnumerator TargetCastTriggerAfterReaction(Skill skill, bool ignoreReactions, Cell _targetCell)
        {
            if(!gameManager.playerController_2)
            {
                Debug.LogWarning("No NPC target detected for player.");
                yield break;
            }

            // Only a player's casts wait for reactions, and only when the skill does not ignore
            // them.
            if (isPlayer && gameManager.playerController_2.activeReactionQueue.Count > 0 && !ignoreReactions)
            {
                yield return StartCoroutine(WaitForAIReaction());
            }
            
            targetCell = _targetCell;
            // Movement skills skip the cost, sound and animation steps here and hand control to
            // TriggerMovement.
            if (skill is Movement movement)
            {
                movement.TriggerMovement(this);
            }
            else
            {
                // Cleared after the first spend, so a repeated cast from
                // WaitAndEnableActionsCoroutine finds null and pays nothing.
                if (nextTargetModeSkillCost != null)
                {
                    HUDManager.manager.ResetSkillCostPreviews();
                    SpendResources(nextTargetModeSkillCost);
                }
                nextTargetModeSkillCost = null;
                if (skill.startUpSound != null)
                {
                    GetComponent<AudioSource>().PlayOneShot(skill.startUpSound);
                }

                // Without a clip there is no animation event to call AnimationTrigger, so it is
                // called immediately.
                if (!skill.animClip) // if no animation
                {
                    AnimationTrigger(); // explicit call
                }
                else // animation called and will trigger at a designated time.
                {
                    animator.SetTrigger("skillTrigger");
                }
            }

            // Spawns the user-side trigger effect at the character's centre for both movement and
            // non-movement skills.
            if (skill.userTriggerEffectObject != null)
            {
                InstantiateOnCharacterCenter(skill.userTriggerEffectObject);
            }
        }

        /// <summary>
        /// Runs whatever ActivateSkill last stored in nextSkillTrigger. Before any skill has been
        /// activated it is null, so the Invoke throws.
        /// </summary>
        public void AnimationTrigger()
        {
            nextSkillTrigger.Invoke(this);
        }
        
        /// <summary>
        /// With endTurn set it goes straight to EndTurn and starts no waiter.
        /// </summary>
        public void WaitAndEnableActions(bool endTurn = false, bool bFaceOpponent = true)
        {
            if (endTurn)
            {
                EndTurn();
                return;
            }
            // cancel similar already running coroutines
            WaitAndEnableCoroutines.ForEach(x => StopCoroutine(x));
            // Earlier waiters are stopped first, so overlapping callers such as Move, GetHit and
            // Paralyze only produce one re-enable.
            WaitAndEnableCoroutines.Clear();
            WaitAndEnableCoroutines.Add(StartCoroutine(WaitAndEnableActionsCoroutine(bFaceOpponent)));
        }

        /// <summary>
        /// Waits for a fixed update and half a second, then for knockback and the move, skill and
        /// hit animations to finish. After that it repeats the skill if needed, or faces the
        /// opponent and gives control back to the player's buttons or the AI.
        /// </summary>
        public IEnumerator WaitAndEnableActionsCoroutine(bool bFaceOpponent = true)
        {
            yield return new WaitForFixedUpdate(); // to flush input
            yield return new WaitForSeconds(0.5f);
            if (animator)
            {
                // Layer 0 carries movement and skill states and layer 1 carries the hit reaction.
                // Each wait also covers the transition back to Idle or Empty, so the next action
                // does not start mid-blend.
                yield return new WaitUntil(() => !inKnockback);
                yield return new WaitUntil(() => 
                    !animator.GetCurrentAnimatorStateInfo(0).IsName("MoveForward -> Idle") && 
                    !animator.GetCurrentAnimatorStateInfo(0).IsName("MoveForward"));
                yield return new WaitUntil(() =>
                    !animator.GetCurrentAnimatorStateInfo(0).IsName("MoveBackward -> Idle") &&
                    !animator.GetCurrentAnimatorStateInfo(0).IsName("MoveBackward"));
                yield return new WaitUntil(() =>
                    !animator.GetCurrentAnimatorStateInfo(0).IsName("skillAnim -> Idle") && 
                    !animator.GetCurrentAnimatorStateInfo(0).IsName("skillAnim"));
                yield return new WaitUntil(() =>
                    !animator.GetCurrentAnimatorStateInfo(1).IsName("getHit -> Empty") &&
                    !animator.GetCurrentAnimatorStateInfo(1).IsName("getHit"));
                // The last wait also accepts Stunned, so a character stunned mid-action does not
                // hang here.
                yield return new WaitUntil(() =>
                    animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") ||
                    animator.GetCurrentAnimatorStateInfo(0).IsName("Stunned"));
            }
            
            // Each finished run consumes one set of stacks. With a count of 3 the skill
            // re-triggers at 3 and at 2, and at 1 the count is cleared: three runs in total and
            // three consumptions.
            if (currentSkillRepeatCount > 0)
            {
                if (currentSkill.skillRepeatStatusEffectConsumption)
                {
                    ChangeExistingStatusEffectStack(
                        -currentSkill.skillRepeatStatusEffectConsumptionCost,
                        currentSkill.skillRepeatStatusEffectConsumption.name
                    );
                }
                // Re-triggering ends this coroutine. The next run's own Move or
                // WaitAndEnableActions call starts a fresh waiter.
                if (currentSkillRepeatCount != 1)
                {
                    TargetModeTrigger(currentSkill, targetCell);
                    currentSkillRepeatCount--;
                    yield break;
                }
                
                currentSkillRepeatCount = 0;
            }

            // Waits until no character in GameManager's list is still being knocked back, so
            // control is never returned while someone is mid-flight.
            yield return new WaitUntil(() => !gameManager.characterList.Exists(x => x.inKnockback));
            
            currentSkill = null;
            
            if (bFaceOpponent)
            {
                FaceOpponent();
            }
            
            // Control only comes back if it is still this user's turn. A turn ended in the
            // meantime leaves the buttons or the AI paused.
            if (isPlayer)
            {
                if (myTurn)
                {
                    SetInteractableButtons(1);
                }
            }
            else
            {
                // Unpausing lets the AI choose its next action. An AI user without an instance
                // just stops here.
                if (aiInstance && myTurn)
                {
                    aiInstance.AIPause = false;
                }
            }
        }
        
        // Instigate movement
        public void MoveTrigger(Vector3 target, float speed, AnimationClip[] animationOverride = null, float jumpSpeed = 0,
            bool ignoreImmovable = false, bool isInterrupt = false, bool isKnockback = false, bool fade = false)
        {
            // An active Immovable effect cancels this move unless ignoreImmovable is set, and each
            // cancelled move uses up one stack. At zero stacks the effect is removed.
            ActiveEffect immovableEffect = CheckForStatusEffect("Immovable");
            if (immovableEffect != null && !ignoreImmovable)
            {
                SetStatusEffectSplash("Immovable", Color.blue);
                immovableEffect.currentStackCount--;
                if (immovableEffect.currentStackCount <= 0)
                {
                    RemoveActiveEffect("Immovable");
                }
            }
            else
            {
                // An interrupting move stops the running Move and clears both walk flags, so its
                // arrival cleanup does not run for the abandoned path.
                if (isInterrupt && lastMovementCoroutine != null && animator)
                {
                    StopCoroutine(lastMovementCoroutine);
                    animator.SetBool("moveForward", false);
                    animator.SetBool("moveBackward", false);
                }
                lastMovementCoroutine = StartCoroutine(Move(target, speed, animationOverride, jumpSpeed, isKnockback, fade));
            }
        }
        
        // Move to target cell
        public IEnumerator Move(Vector3 cellTarget, float speed, AnimationClip[] movementAnimationOverride, 
            float jumpSpeed, bool isKnockback, bool fade = false)
        {
            // Both points are pinned to the ground height from GridSystem, so the path runs along
            // the floor apart from the jump arc applied in the loop.
            Vector3 currentPosition = new Vector3(transform.position.x, GridSystem.GetScaledGroundYOffset(this),
                transform.position.z);
            cellTarget = new Vector3(cellTarget.x, GridSystem.GetScaledGroundYOffset(this), transform.position.z);
    
            // A move to the same x finishes at once but still re-enables actions, so the turn does
            // not stall.
            if (currentPosition.x == cellTarget.x)
            {
                WaitAndEnableActions(bFaceOpponent: true);
                yield break;
            }
            // inKnockback stays true until arrival. The waiters in WaitAndEnableActionsCoroutine
            // and EndTurn timings depend on it.
            if (isKnockback)
            {
                inKnockback = isKnockback;
            }

            if (fade)
            {
                yield return characterPartController.FadeAllSprites(isFadeOut:true);
                disableFootStepSounds = true;
            }
            
            // The walk clips are only swapped when both defaults exist. Each override slot falls
            // back to its default when the given array entry is null, and index 1 must exist in
            // any array passed.
            if (defaultWalkForward && defaultWalkBackward)
            {
                if (movementAnimationOverride != null)
                {
                    animOverride[defaultWalkForward.name] = movementAnimationOverride[0] ?? defaultWalkForward;
                    animOverride[defaultWalkBackward.name] = movementAnimationOverride[1] ?? defaultWalkBackward;
                }
                else
                {
                    animOverride[defaultWalkForward.name] = defaultWalkForward;
                    animOverride[defaultWalkBackward.name] = defaultWalkBackward;
                }
            }

            string animationID = "";
            if (animator)
            {
                if (currentSkill is Movement movementCast)
                {
                    animator.SetFloat("moveAnimSpeed", movementCast.speed / 5f);
                }
                // Forward or backward is relative to facing. A right-facing character moving to
                // larger x walks forward, while a left-facing one walks backward.
                if (charDirection == Direction.RIGHT)
                {
                    if (cellTarget.x > transform.position.x)
                    {
                        animationID = "moveForward";
                        animator.SetBool("moveForward", true);
                    }
                    else
                    {
                        animationID = "moveBackward";
                        animator.SetBool("moveBackward", true);
                    }
                }
                else
                {
                    if (cellTarget.x > transform.position.x)
                    {
                        animationID = "moveBackward";
                        animator.SetBool("moveBackward", true);
                    }
                    else
                    {
                        animationID = "moveForward";
                        animator.SetBool("moveForward", true);
                    }
                }
            }

            // The sign is +1 for moves toward larger x and -1 otherwise, and MovementEndTrigger
            // receives it at arrival.
            int movementDirection = (int)Mathf.Sign(cellTarget.x - transform.position.x);

            // Movement skills that hit at the end turn to face their travel direction, unless this
            // move is a knockback.
            if (!isKnockback && currentSkill is Movement && 
                (currentSkill as Movement).b_willHitAtEnd) // Change direction if helpful for movement code
            {
                if (movementDirection > 0) // moving right
                {
                    ChangeDirection(Direction.RIGHT);
                }
                else
                {
                    ChangeDirection(Direction.LEFT);
                }
            }

            // Half the horizontal distance. From x = 0 to x = 4 the midpoint is 2, so the
            // character rises by jumpSpeed while 2 or more units remain and sinks afterwards.
            float midpoint = Mathf.Abs((cellTarget.x - transform.position.x) / 2);
            float startHeight = transform.position.y;
            var TOL = new Vector3(0.01f, 0, 0);
            
            while(currentPosition.x != cellTarget.x)
            {
                transform.position = Vector3.MoveTowards(transform.position, cellTarget, Time.deltaTime * speed);
                
                // In the second half the character sinks at 9.8 units per second but is clamped at
                // its starting height, so it never drops below where it took off.
                if (Mathf.Abs(currentPosition.x - cellTarget.x) < midpoint)
                {
                    transform.position -= new Vector3(0, 9.8f * Time.deltaTime, 0);
                    transform.position = new Vector3(transform.position.x, 
                        Mathf.Clamp(transform.position.y, startHeight, 20f), transform.position.z);
                }
                else if (jumpSpeed > 0)
                {
                    transform.position += new Vector3(0, jumpSpeed * Time.deltaTime, 0);
                }
                currentPosition = transform.position;
                // The walk animation flag is cleared once within one unit of the target, before
                // arrival, so the animator can blend back toward idle.
                if (currentPosition.x >= cellTarget.x - 1f && currentPosition.x <= cellTarget.x + 1f) // turn off start anim here
                {
                    if (animator)
                    {
                        animator.SetBool(animationID, false);
                    }
                }
                // Within 0.01 units the character snaps onto the target. That exact equality also
                // ends the while loop after this frame.
                if (currentPosition.x >= (cellTarget - TOL).x && currentPosition.x <= (cellTarget + TOL).x) // done
                {
                    transform.position = cellTarget;
                    currentPosition = cellTarget;
                    // Knockback and Movement exits are exclusive: a knockback arrival only clears
                    // inKnockback and never calls the skill's MovementEndTrigger.
                    if (isKnockback) // knockback exit cleanup
                    {
                        inKnockback = false;
                    }
                    else if (currentSkill is Movement movement) // Movement exit cleanup
                    {
                        movement.MovementEndTrigger(this, movementDirection);
                    }

                    lastMovementCoroutine = null;
                    myHitBox.enabled = true;
                    if (!GameManager.IsInTown)
                    {
                        FaceOpponent();
                    }

                    if (fade)
                    {
                        disableFootStepSounds = false;
                        characterPartController.FadeIn();
                    }

                    // Actions are re-enabled only on this user's own turn. A character knocked
                    // back during the opponent's turn just lands.
                    if (myTurn)
                    {
                        WaitAndEnableActions();
                    }
                }
                yield return null;
            }

            // Resets the walk playback speed that a Movement skill set from its speed divided by 5
            // at the start.
            if (animator)
            {
                animator.SetFloat("moveAnimSpeed", 1f);
            }
        }

        /// <summary>
        /// Raw damage is mitigated by the stat controller before anything is applied. Negative
        /// values arrive here as heals, as BeginTurn's regeneration does.
        /// </summary>
        public void GetHit(float rawDamage, List<Stat> tags, UserController sourceUserController, string sourceName, HitType hitType)
        {
            int damage = characterStatController.CalculateDamageMitigation(tags, rawDamage);
            
            string sourceUserName;
            if (sourceUserController)
            {
                sourceUserName = sourceUserController.CharacterName;
            }
            else
            {
                sourceUserName = "unknown";
            }
            
            // The attacker's current skill ID groups every hit of one skill use on one battle-log
            // line. A hit with no source gets a fresh ID and its own line.
            Guid instanceID;
            if (sourceUserController)
            {
                instanceID = sourceUserController.currentUserSkillBattleLogInstanceID;
            }
            else
            {
                instanceID = Guid.NewGuid();
            }
            ChangeHealthPool(-damage, sourceUserName, 
                sourceName, hitType, instanceID);

            // Only real damage triggers on-hit effects: screen shake on critical hits, status
            // stacks lost per hit, adrenaline gain, blood and the hit animation.
            if (damage > 0)
            {
                if (hitType == HitType.CRITICAL)
                {
                    CinemachineImpulseSource impulseSource = GetComponent<CinemachineImpulseSource>();
                    impulseSource?.GenerateImpulse();
                }
                DecrementStatusEffectStacks();

                if (resourceDictionary.TryGetValue(ResourceType.Adrenaline, 
                        out ResourceControllerBase adrenalineResourceController))
                {
                    (adrenalineResourceController as AdrenalineController).UpdateAdrenaline(characterStatController, true, damage);
                }
                
                // A random offset inside a circle of radius half the character's x scale. A scale
                // of 2 gives an offset of up to 1 unit.
                var bloodSplayRadius = UnityEngine.Random.insideUnitCircle *
                                       Mathf.Abs(transform.localScale.x) / 2f;
                var bloodSplayChange = new Vector3(bloodSplayRadius.x, bloodSplayRadius.y);
                // The loop bound is rolled again on each check, so the number of blood objects
                // varies. Bloodless characters exit before spawning any.
                for (var i = 0; i < UnityEngine.Random.Range(1,4); i++)
                {
                    if (isBloodless)
                    {
                        break;
                    }
                    GameObject newBloodObject = InstantiateOnCharacterCenter(
                        VFXAssetManager.bloodPrefabs[UnityEngine.Random.Range(0, VFXAssetManager.bloodPrefabs.Length)]
                    );
                    if (newBloodObject.GetComponent<BloodController>())
                    {
                        float randomScale = UnityEngine.Random.Range(1f,1.5f);
                        newBloodObject.transform.localScale =
                            new Vector3(randomScale, randomScale, 1f);
                    }
                    // Blood is mirrored in x when facing right, so its splatter direction follows
                    // the character's facing.
                    if (charDirection == Direction.RIGHT)
                    {
                        newBloodObject.transform.localScale = new Vector3(-newBloodObject.transform.localScale.x,
                            newBloodObject.transform.localScale.y, 1f);
                    }
                }

                if (hitEffectPrefab)
                {
                    Instantiate(hitEffectPrefab, bloodSplayChange + characterCenterTransform.position, Quaternion.identity);
                }

                if (animator) // play animation
                {
                    animator.SetTrigger("getHit");
                }
                if (!isBloodless &&
                    UnityEngine.Random.Range(0, 2) == 0 && lifeSlider.currentValue > 0 && bloodEffectPrefab)
                {
                    Instantiate(bloodEffectPrefab, gameObject.transform).transform.position = 
                        characterCenterTransform.transform.position + bloodSplayChange;
                }
            }
            else if (damage >= 0)
            {
                // A fully mitigated hit still refreshes the skill bar locks. Heals, which are
                // negative, skip both branches.
                HUDManager.manager.UpdateSkillBarResourceLocks();
            }

            // Every hit, heal or not, turns the character toward its opponent. On the player's own
            // turn it also restarts the action waiter.
            FaceOpponent();
            
            if (isPlayer && myTurn) // start action loop again
            {
                WaitAndEnableActions();
            }
        }

        /// <summary>
        /// Negative deltas are damage routed through block, armour and then life. Positive deltas
        /// heal life directly. Either way the result is logged and the blood material is updated
        /// from the missing life.
        /// </summary>
        public void ChangeHealthPool(int deltaValue, 
            string sourceUserName, string sourceName, HitType hitType, Guid battleLogLineID)
        {
            // All three bars must exist in resourceDictionary, or these lookups throw before any
            // damage is dealt.
            ResourceControllerBase armourBar = resourceDictionary[ResourceType.Armour];
            ResourceControllerBase lifeBar = resourceDictionary[ResourceType.Life];
            ResourceControllerBase blockBar = resourceDictionary[ResourceType.Block];
            // check if log is of the same instance
            if (currentUserHitBattleLogInstanceID != battleLogLineID)
            {
                // A new line ID starts a new battle-log line, and repeats of the same ID append to
                // the previous one.
                BattleLog.useNewLine = true;
                currentUserHitBattleLogInstanceID = battleLogLineID;
            }
            else
            {
                BattleLog.useNewLine = false;
            }
            BattleLog.AddDamageLine(sourceUserName, CharacterName, 
                deltaValue, sourceName, hitType, null, battleLogLineID);

            // Damage first rolls Block Chance, and the roll only happens while the block bar has
            // any value left.
            if (deltaValue < 0) // Do damage
            {
                int absDeltaValue = Mathf.Abs(deltaValue);
                float remainingDamage = absDeltaValue;
                if (blockBar.currentValue > 0 &&
                    RNG.PercentChanceRoll(Mathf.RoundToInt(
                        characterStatController.GetCurrentStat("Block Chance").GetValueWithMultipliers()
                    )))
                {
                    // With Block Effectiveness 60 and 100 damage, damageBlocked is 100 × 0.4 = 40
                    // and 60 goes against the block bar. Whatever breaks through block, plus the
                    // 40, continues on toward armour and life.
                    float damageBlocked = 
                        absDeltaValue * (1 - characterStatController.GetCurrentStat("Block Effectiveness").GetValueWithMultipliers() / 100);
                    float damageDealtAfterBlock = absDeltaValue - damageBlocked;
                    remainingDamage = ApplyDamageAndCalculateLeftOver(
                        damageDealtAfterBlock, blockBar, armourBar, hitType, sourceUserName, sourceName, battleLogLineID) + damageBlocked;
                    // The splash is tagged as Block only when the block step changed the amount
                    // still to be applied.
                    characterCanvas.SetHitSplash(deltaValue, hitType, remainingDamage != absDeltaValue ? ResourceType.Block : null);
                }
                else
                {
                    characterCanvas.SetHitSplash(deltaValue, hitType);
                }

                // The remaining damage goes against armour, and any overflow carries into life.
                // The leftover that comes back from this call is not used further.
                if (remainingDamage != 0)
                {
                    ApplyDamageAndCalculateLeftOver(remainingDamage, armourBar, lifeBar, hitType, sourceUserName, sourceName, battleLogLineID);
                }
            }

            else if (deltaValue > 0) // Heal
            {
                characterCanvas.SetHitSplash(deltaValue, hitType);
                lifeBar.ChangeValue(deltaValue);
            }
            else
            {
                characterCanvas.SetHitSplash(0, hitType);
            }

            // The blood material strength follows missing life. For example, 30 out of 100 life
            // passes 70 against a maximum of 100.
            CharacterMaterialController material = GetComponent<CharacterMaterialController>();
            if (material)
            {
                material.ChangeBloodCharacterEffectMagnitude(lifeBar.maxValue - lifeBar.currentValue, lifeBar.maxValue);
            }
        }

        /// <summary>
        /// Applies damage to currentBar, spills the unabsorbed share into nextBar, and returns what
        /// nextBar could not hold. Each bar's attribute stat converts raw damage into damage taken.
        /// </summary>
        float ApplyDamageAndCalculateLeftOver(float damage, ResourceControllerBase currentBar, ResourceControllerBase nextBar, 
            HitType hitType, string sourceUserName, string sourceName, Guid? instanceID = null) 
        {
            // currentBar (blockbar or armorbar) will be satisfied, but current health determine how much carry over needed to satisfy next bar, if any
            float leftOverDamage = 0;
            var postRoundDamageToCurrentBar = 0;
            var postRoundDamageToNextBar = 0;

            var absDamage = Mathf.Abs(damage);
            
            // The attribute stat named after the bar's resource type scales the raw damage for
            // this bar.
            float damageToCurrentBar = 
                characterStatController.GetCurrentAttributeStat(currentBar.resourceType.ToString()).GetCalculated_DamageTaken(absDamage);
            
            // The share that breaks through is proportional to the unfilled part. Say 30 raw
            // damage becomes 40 against a bar of 10: 30 × (1 − 10/40) = 22.5 raw damage moves on
            // to the next bar.
            if (currentBar.currentValue < damageToCurrentBar) // current bar will break through
            {
                // figure out how much damage is left for the next bar
                float leftoverDamageThatCurrentBarCannotBlock = absDamage * (1 - currentBar.currentValue / damageToCurrentBar);
                // The spillover is scaled again by the next bar's own attribute, so each bar
                // applies its own damage-taken rules.
                float damageToNextBar = characterStatController
                    .GetCurrentAttributeStat(nextBar.resourceType.ToString())
                    .GetCalculated_DamageTaken(leftoverDamageThatCurrentBarCannotBlock);
                
                if (currentBar.currentValue > 0) // add hit to burn current bar, if not 0
                {
                    BattleLog.AddDamageLine(sourceUserName, CharacterName, (int)currentBar.currentValue, 
                        sourceName, hitType,
                        currentBar.resourceType, instanceID);
                    currentBar.Empty();
                }

                // If the next bar breaks as well, the excess is returned for the caller to carry
                // on. For example, 25 against a next bar of 20 returns 5.
                if (nextBar.currentValue < damageToNextBar) // next bar breaks too, carry over damage
                {
                    leftOverDamage = damageToNextBar - nextBar.currentValue;
                    BattleLog.AddDamageLine(sourceUserName, CharacterName, (int)nextBar.currentValue, 
                        sourceName, hitType, nextBar.resourceType, instanceID);
                    nextBar.Empty();
                }
                else
                {
                    // Damage is rounded before use, and a rounded zero writes no log entry but is
                    // still passed to ChangeValue.
                    postRoundDamageToNextBar = Mathf.RoundToInt(damageToNextBar);
                    if (postRoundDamageToNextBar != 0)
                    {
                        BattleLog.AddDamageLine(sourceUserName, CharacterName, postRoundDamageToNextBar,
                            sourceName, hitType,
                            nextBar.resourceType, instanceID);
                    }
                    nextBar.ChangeValue(-postRoundDamageToNextBar);
                }
            }
            else
            {
                // The hit fits within the current bar, so nothing reaches the next bar and the
                // method returns 0.
                postRoundDamageToCurrentBar = Mathf.RoundToInt(damageToCurrentBar);
                if (postRoundDamageToCurrentBar != 0)
                {
                    BattleLog.AddDamageLine(sourceUserName, CharacterName, postRoundDamageToCurrentBar,
                        sourceName, hitType,
                        currentBar.resourceType, instanceID);
                }
                currentBar.ChangeValue(-postRoundDamageToCurrentBar);
                
            }

            return leftOverDamage;
        }

        /// <summary>
        /// Spawns at the character-centre transform, with no rotation unless one is given. Awake
        /// logs an error when that transform is not assigned.
        /// </summary>
        public GameObject InstantiateOnCharacterCenter(GameObject objectPrefab, Quaternion? rotation = null)
        {
            return Instantiate(objectPrefab, characterCenterTransform.position,
                rotation ?? Quaternion.identity);
        }

        public void SetStatusEffectSplash(string text, Color color)
        {
            characterCanvas.SetStatusEffectSplash(text, color);
        }
        
        /// <summary>
        /// These three getters tolerate a missing resource type: refill does nothing, the value is
        /// 0 and the transform is null.
        /// </summary>
        public void RefillResource(ResourceType resourceType)
        {
            if (resourceDictionary.ContainsKey(resourceType))
            {
                resourceDictionary[resourceType].Refill();
            }
        }
        
        public float GetCurrentResourceValue(ResourceType resourceType)
        {
            if (resourceDictionary.ContainsKey(resourceType))
            {
                return resourceDictionary[resourceType].currentValue;
            }

            return 0;
        }

        public Transform GetResourceTransform(ResourceType resourceType)
        {
            if (resourceDictionary.ContainsKey(resourceType))
            {
                return resourceDictionary[resourceType].transform;
            }

            return null;
        }

        // Effect checks
        public ActiveEffect CheckForStatusEffect(string effectID)
        {
            // Buffs are searched before debuffs. A null result means the effect is not active on
            // this user.
            if (activeBuffs.TryGetValue(effectID, out ActiveEffect buffValue1))
            {
                return buffValue1;
            }
            
            if (activeDebuffs.TryGetValue(effectID, out ActiveEffect debuffValue))
            {
                return debuffValue;
            }

            return null;
        }

        // Add new active effect
        public void AddActiveEffect(StatBase.StatusEffectEntry statusEffectEntry, Skill sourceSkill)
        {
            // Add battlelog line
            BattleLog.AddStatusLine(this, statusEffectEntry.stacksPerApplication, statusEffectEntry.statusEffect);
            
            // Early exit if data invalid
            if (statusEffectEntry.stacksPerApplication == 0 || statusEffectEntry.statusEffect == null)
            {
                // The battle log line above is written before this check, so an invalid entry is
                // still logged.
                string invalidEffectName = statusEffectEntry.statusEffect ? statusEffectEntry.statusEffect.name : "null";
                Debug.LogError("Invalid status effect entry: " +  invalidEffectName + " duration, stacksPerApplication or status effect in " + sourceSkill.displayName);
                return;
            }
            
            // Find buff or debuff dict
            Transform resourceTransform;
            IDictionary<string, ActiveEffect> currEffectDict;
            // The effect's isDebuff flag chooses both the dictionary and the on-screen row for its
            // icon.
            if (statusEffectEntry.statusEffect.isDebuff)
            {
                resourceTransform = GetResourceTransform(ResourceType.Debuff);
                currEffectDict = activeDebuffs;
            }
            else
            {
                resourceTransform = GetResourceTransform(ResourceType.Buff);
                currEffectDict = activeBuffs;
            }

            // A hidden buff or debuff row is shown once an effect is added to it.
            if (resourceTransform)
            {
                resourceTransform.gameObject.SetActive(true);
            }

            var effect = statusEffectEntry.statusEffect;
            
            if (effect.statusGainedCharacterEffect)
            {
                GetComponent<CharacterMaterialController>().PulseMaterialEffect(effect.statusGainedCharacterEffect);
            }
            
            // A first application creates the icon and the entry, and a duration of 0 makes the
            // effect last until its stacks are gone.
            if (!currEffectDict.ContainsKey(effect.name))
            {
                IconController newIconController = Instantiate(HUDManager.manager.iconPrefab,
                        resourceTransform).GetComponent<IconController>();

                newIconController.StatusEffectIconInitialize(effect, sourceSkill.displayName ?? "");
                newIconController.SetStackText(statusEffectEntry.stacksPerApplication);
                // Only set if above 0
                if (statusEffectEntry.duration > 0)
                {
                    newIconController.SetDurationText(statusEffectEntry.duration);
                }
                
                ActiveEffect newActiveEffect = null;
                // stacksPerApplication is stored twice: once as the starting stack count and once
                // as the per-action gain used by UpdatePerActionStatusEffects.
                newActiveEffect = new ActiveEffect(newIconController, effect, statusEffectEntry.duration,
                    statusEffectEntry.stacksPerApplication, statusEffectEntry.stacksPerApplication, statusEffectEntry.duration == 0);
                currEffectDict.Add(effect.name, newActiveEffect);
            }
            else
            {
                // A reapplication keeps the longer duration. Existing 3 turns against a new 2
                // keeps 3, while the icon text shows the new duration.
                ActiveEffect effectEntry = currEffectDict[effect.name];
                // Refresh duration to maximum of new and old
                effectEntry.remainingDuration = Mathf.Max(effectEntry.remainingDuration, statusEffectEntry.duration);
                if (effectEntry.UIEffectIcon)
                {
                    effectEntry.UIEffectIcon.SetDurationText(statusEffectEntry.duration);
                }
                // Stackable effects add the new stacks, and maxStacks limits the result unless it
                // is 0. For example, 3 + 2 with a maximum of 4 gives 4. Non-stackable effects only
                // have their duration refreshed.
                if (effect.canStack)
                {
                    effectEntry.currentStackCount += statusEffectEntry.stacksPerApplication;
                    if (effectEntry.statusEffect.maxStacks != 0)
                    {
                        effectEntry.currentStackCount = Mathf.Clamp(effectEntry.currentStackCount, 0, 
                            effectEntry.statusEffect.maxStacks);
                    }
                    if (effectEntry.UIEffectIcon)
                    {
                        effectEntry.UIEffectIcon.SetStackText(effectEntry.currentStackCount);
                        effectEntry.UIEffectIcon.sourceName = sourceSkill.displayName;
                    }
                }
            }
            // Effects with a character material drive its strength from the current stack count,
            // scaled against the stack count that means full strength.
            if(effect.effectMaterialData.characterEffect != null)
            {
                ActiveEffect effectRef = CheckForStatusEffect(effect.name);
                if(effectRef != null)
                {
                    CharacterMaterialController materialController = GetComponent<CharacterMaterialController>();
                    if (materialController)
                    {
                        int magnitude = effectRef.currentStackCount;
                        materialController.ChangeMaterialEffectMagnitude(effect.effectMaterialData.characterEffect, magnitude, effect.effectMaterialData.maxValueStackCount);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entry and its icon, hides an emptied row, undoes the remaining stacks'
        /// effects and resets any material effect to zero.
        /// </summary>
        public void RemoveActiveEffect(string effectID)
        {
            if (activeBuffs.TryGetValue(effectID, out ActiveEffect effectEntry))
            {
                activeBuffs.Remove(effectID);
                Destroy(effectEntry.UIEffectIcon.gameObject);
                if (activeBuffs.Count <= 0)
                {
                    GetResourceTransform(ResourceType.Buff).gameObject.SetActive(false);
                }
            }
            else if (activeDebuffs.TryGetValue(effectID, out effectEntry))
            {
                activeDebuffs.Remove(effectID);
                Destroy(effectEntry.UIEffectIcon.gameObject);
                if (activeDebuffs.Count <= 0)
                {
                    GetResourceTransform(ResourceType.Debuff).gameObject.SetActive(false);
                }
            }
            // Remaining stacks are undone here. Callers that already removed the stacks, such as
            // ChangeExistingStatusEffectStack, reach this point with zero and skip it.
            if (effectEntry.currentStackCount > 0)
            {
                effectEntry.statusEffect.RemoveEffects(gameObject, effectEntry.currentStackCount);
            }
            var effect = effectEntry.statusEffect;
            
            if(effect.effectMaterialData.characterEffect != null)
            {
                // remove effect
                CharacterMaterialController materialController = GetComponent<CharacterMaterialController>();
                if (materialController)
                {
                    materialController.ChangeMaterialEffectMagnitude(effect.effectMaterialData.characterEffect, 0, 1);
                }
            }
        }

        /// <summary>
        /// Buffs and debuffs are processed as two separate coroutines started together.
        /// </summary>
        public void ApplyEffectTimings(StatBase.TurnTiming timing)
        {
            StartCoroutine(ApplyEffectTimings(activeBuffs, timing));
            StartCoroutine(ApplyEffectTimings(activeDebuffs, timing));
        }
        
        /// <summary>
        /// Applies every effect for the given timing and advances durations on turn boundaries.
        /// Expired or stackless effects are removed after the loop, because removing during a
        /// foreach over a Dictionary would throw.
        /// </summary>
        public IEnumerator ApplyEffectTimings(Dictionary<string,ActiveEffect> effectDict, StatBase.TurnTiming timing)
        {
            // End-of-turn processing waits while the character is stunned. BeginTurn clears the
            // flag before a stunned user ends its turn.
            if (timing == StatBase.TurnTiming.EndOfTurn)
            {
                yield return new WaitUntil(() => !stunned);
            }
            if (timing == StatBase.TurnTiming.Instant)
            {
                Debug.LogError("ERROR: \"Instant\" effect timings should only be called from skills");
            }
            
            List<string> statusList = new List<string>();
            foreach (var keyValuePair in effectDict)
            {
                ActiveEffect entry = keyValuePair.Value;
                // TurnBegin and EndOfTurn both call in, and turnFlag halves the rate. A 2-turn
                // effect goes begin (flag on), end (1 left), begin (flag on), end (0 left,
                // removed).
                if (timing is StatBase.TurnTiming.TurnBegin
                    or StatBase.TurnTiming.EndOfTurn)
                {
                    if (!entry.turnFlag)
                    {
                        entry.turnFlag = true;
                    }
                    else
                    {
                        entry.turnFlag = false;
                        entry.remainingDuration--;
                        entry.UIEffectIcon.SetDurationText(
                            (int)entry.remainingDuration); // update remaining duration
                    }
                }

                // ApplyStatus runs before the expiry check, so an effect still fires on the pass
                // where it runs out.
                entry.statusEffect.ApplyStatus(characterStatController, entry.currentStackCount, timing);
                // Infinite effects, created with duration 0, only end when their stacks reach
                // zero.
                if ((entry.remainingDuration <= 0 && entry.isInfiniteDuration == false) || entry.currentStackCount <= 0)
                {
                    statusList.Add(keyValuePair.Key);
                }
            }

            foreach (var status in statusList)
            {
                RemoveActiveEffect(status);
            }

            yield return null;
        }

        /// <summary>
        /// Runs on each cast from TargetModeTrigger. Per-action stacks are added first so that this
        /// action's PerAction timing already uses the larger counts.
        /// </summary>
        public void UpdatePerActionStatusEffects()
        {
            // apply stacks first so that current turn timing can get benefits
            foreach (var effect in activeBuffs.Values)
            {
                // Each action adds the stacks given at application. An effect applied with 2
                // stacks grows 2, 4, 6 across three actions, with no maxStacks limit here.
                if (effect.statusEffect.stackOnEachAction)
                {
                    effect.currentStackCount += effect.stacksPerApplication;
                    effect.UIEffectIcon.SetStackText(effect.currentStackCount);
                }
            }
            StartCoroutine(ApplyEffectTimings(activeBuffs, StatBase.TurnTiming.PerAction));
            
            foreach (var effect in activeDebuffs.Values)
            {
                if (effect.statusEffect.stackOnEachAction)
                {
                    effect.currentStackCount += effect.stacksPerApplication;
                    effect.UIEffectIcon.SetStackText(effect.currentStackCount);
                }
            }
            StartCoroutine(ApplyEffectTimings(activeDebuffs, StatBase.TurnTiming.PerAction));
        }

        /// <summary>
        /// Changes an existing effect's stacks and applies or undoes the matching amount. A value
        /// of 0 means remove the effect entirely. A missing effect is ignored.
        /// </summary>
        public void ChangeExistingStatusEffectStack(int value, string effectID)
        {
            var effectEntry = CheckForStatusEffect(effectID);
            if (effectEntry != null)
            {
                // The clamp runs only when maxStacks is non-zero, so unlimited effects can go
                // negative before the removal check below.
                effectEntry.currentStackCount += value;
                if (effectEntry.statusEffect.maxStacks != 0)
                {
                    effectEntry.currentStackCount = Mathf.Clamp(effectEntry.currentStackCount, 0, effectEntry.statusEffect.maxStacks);
                }
                effectEntry.UIEffectIcon.SetStackText(effectEntry.currentStackCount);

                // Negative changes undo that many stacks and positive ones apply immediately with
                // Instant timing.
                if (value < 0)
                {
                    effectEntry.statusEffect.RemoveEffects(gameObject, Mathf.Abs(value));
                }
                else if (value > 0)
                {
                    effectEntry.statusEffect.ApplyStatus(characterStatController, value, StatBase.TurnTiming.Instant);
                }
                else
                {
                    // Zero strips every stack. RemoveRandomEffect uses this to cleanse a whole
                    // effect.
                    effectEntry.statusEffect.RemoveEffects(gameObject, effectEntry.currentStackCount);
                    effectEntry.currentStackCount = 0;
                }
                
                // Removal happens after the stack change, so RemoveActiveEffect sees zero stacks
                // and does not undo them a second time.
                if (effectEntry.currentStackCount <= 0) 
                {
                    RemoveActiveEffect(effectID);
                }

                var effect = effectEntry.statusEffect;
                if(effect.effectMaterialData.characterEffect != null)
                {
                    // set effect material appropriately
                    var material = GetComponent<CharacterMaterialController>();
                    if (material)
                    {
                        int magnitude = effectEntry.currentStackCount;
                        material.ChangeMaterialEffectMagnitude(effect.effectMaterialData.characterEffect, magnitude, effect.effectMaterialData.maxValueStackCount);
                    }
                }
            }
        }
        
        /// <summary>
        /// Does nothing when the user has no buffs, debuffs or queued reactions.
        /// </summary>
        public void RemoveRandomEffect(Skill.StatusType type)
        {
            if(activeBuffs.Count == 0 && activeDebuffs.Count == 0 && activeReactionQueue.Count == 0)
            {
                return;
            }
            // Random tries the three pools in random order and drops each empty one, so the chosen
            // type always has entries, given the early exit above.
            if (type == Skill.StatusType.Random) // if random, find a valid effect pool until something is chosen
            {
                var statusTypes = new List<Skill.StatusType>
                {
                    Skill.StatusType.Buff,
                    Skill.StatusType.Debuff,
                    Skill.StatusType.Reaction
                };
                while(statusTypes.Count != 0)
                {
                    type = statusTypes[UnityEngine.Random.Range(0, statusTypes.Count)];
                    if(GetStatusEffectCount(type) > 0)
                    {
                        break;
                    }
                    statusTypes.Remove(type);
                }
            }
            
            // A buff or debuff is picked by a uniform random index over the dictionary's keys and
            // then fully stripped.
            if (type is not Skill.StatusType.Reaction) // buff or debuff
            {
                var dictionaryRef = type is Skill.StatusType.Debuff ?
                    activeDebuffs.Keys : activeBuffs.Keys;
                int numEffects = GetStatusEffectCount(type);
                if (numEffects == 0)
                {
                    return;
                }

                var randIndex = UnityEngine.Random.Range(0, numEffects);
                var target = dictionaryRef.Where((x, index) => index == randIndex).First();
            
                ChangeExistingStatusEffectStack(0, target);
            }
            else // reaction
            {
                if (activeReactionQueue.Count > 0)
                {
                    // The queue is rebuilt without the chosen entry, keeping the order of the
                    // rest.
                    var randReactionIndex = UnityEngine.Random.Range(0, activeReactionQueue.Count);
                    activeReactionQueue = new Queue<ReactionEntry>(activeReactionQueue.Where((x,
                        index) => index != randReactionIndex));
                }
            }
        }

        /// <summary>
        /// Counts for the pools RemoveRandomEffect draws from. Any other status type counts as 0.
        /// </summary>
        public int GetStatusEffectCount(Skill.StatusType type)
        {
            switch (type)
            {
                case Skill.StatusType.Buff:
                    return activeBuffs.Count;
                case Skill.StatusType.Debuff:
                    return activeDebuffs.Count;
                case Skill.StatusType.Reaction:
                    return activeReactionQueue.Count;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Called from GetHit on damage above zero, so each damaging hit wears down effects that
        /// lose stacks when their holder is hit.
        /// </summary>
        public void DecrementStatusEffectStacks()
        {
            DecrementStatusEffectStacksOnTargetHitInDictionary(activeBuffs);
            DecrementStatusEffectStacksOnTargetHitInDictionary(activeDebuffs);
        }

        /// <summary>
        /// Lowers each effect by its decrementOnTargetHit, undoes that many stacks, and removes
        /// emptied effects after the loop, since removing during the foreach would throw.
        /// </summary>
        void DecrementStatusEffectStacksOnTargetHitInDictionary(Dictionary<string, ActiveEffect> activeEffectDict)
        {
            List<string> foundKeys = new List<string>();
            foreach (var ActiveEffectKVPair in activeEffectDict)
            {
                var activeEffect = ActiveEffectKVPair.Value;
                var removalCount = activeEffect.statusEffect.decrementOnTargetHit;
                if (removalCount > 0)
                {
                    activeEffect.currentStackCount -= removalCount;
                    activeEffect.UIEffectIcon.SetStackText(activeEffect.currentStackCount);
                    activeEffect.statusEffect.RemoveEffects(gameObject, removalCount);

                    if (activeEffect.currentStackCount <= 0)
                    {
                        foundKeys.Add(ActiveEffectKVPair.Key);
                    }
                }
            }

            foreach (var key in foundKeys)
            {
                RemoveActiveEffect(key);
            }
        }

        /// <summary>
        /// Ignored without a stun meter or for values of zero or less. The value is scaled by the
        /// stun attribute before being added and logged.
        /// </summary>
        public void AddStun(int stunValue, string sourceUserName, string sourceName)
        {
            if (!resourceDictionary.TryGetValue(ResourceType.StunAttribute, 
                    out ResourceControllerBase stunResourceController) || stunValue <= 0)
            {
                return;
            }

            int calculatedStunValue = characterStatController
                .GetCurrentAttributeStat(ResourceType.StunAttribute.ToString())
                .GetCalculated_DamageTaken(stunValue);

            characterCanvas.SetHitSplash(calculatedStunValue, HitType.STUN);
            // Stun is appended to the current battle-log line rather than starting a new one.
            BattleLog.useNewLine = false;
            BattleLog.AddDamageLine(sourceUserName, CharacterName,
                calculatedStunValue, sourceName, HitType.STUN, ResourceType.StunAttribute);
            
            stunResourceController.ChangeValue(calculatedStunValue);

            // A full meter sets stunned. BeginTurn then clears it and ends that turn immediately,
            // so the stun costs the user its next turn.
            if (stunResourceController.currentValue >= stunResourceController.maxValue)
            {
                this.SetStatusEffectSplash("Stunned!", ColorSelector.colors.stunColor);
                
                // get stunned
                stunned = true;
                if (animator)
                {
                    animator.SetBool("stunTrigger", true);
                }
            }
        }

        /// <summary>
        /// Queues a reaction with a new icon on the reaction row. Non-player icons are hidden, so
        /// the player cannot see the opponent's pending reactions.
        /// </summary>
        public void AddReaction(Reaction reactionSkill)
        {
            Transform resourceTransform = GetResourceTransform(ResourceType.Reaction);
            resourceTransform.gameObject.SetActive(true);
            GameObject icon = Instantiate(HUDManager.manager.iconPrefab, resourceTransform);
            bool hideIcon = false;
            if (!isPlayer)
            {
                hideIcon = true;
            }
            icon.GetComponent<IconController>().ReactionIconInitialize(reactionSkill, hideIcon);
            
            ReactionEntry reactionEntry = 
                new ReactionEntry(icon, reactionSkill);

            activeReactionQueue.Enqueue(reactionEntry);
        }

        /// <summary>
        /// Fires the oldest queued reaction, marks its icon red and keeps it in activatedReactions
        /// until this user's next BeginTurn. An empty queue does nothing.
        /// </summary>
        public void ApplyNextReaction()
        {
            if (activeReactionQueue.Count == 0)
            {
                return;
            }
            ReactionEntry reactionEntry = activeReactionQueue.Peek();
            
            activeReactionQueue.Dequeue();
            
            reactionEntry.reactionSkill.ReactionTrigger(this);
            
            reactionEntry.UIEffectIcon.GetComponent<Image>().color = Color.red;
            activatedReactions.Add(reactionEntry);
        }

        /// <summary>
        /// At turn begin, reverts the status effects of fired reactions flagged for same-turn
        /// removal, destroys every icon on the reaction row, and clears both the queue and the
        /// fired list.
        /// </summary>
        private void RemoveActivatedReactionEffects()
        {
            Transform resourceTransform = GetResourceTransform(ResourceType.Reaction);
            if (resourceTransform == null)
            {
                return;
            }
            foreach (var reactionEntry in activatedReactions)
            {
                if (reactionEntry.reactionSkill.removeEffectsOnSameTurn)
                {
                    foreach (var statusEffectEntry in reactionEntry.reactionSkill.statusEffects)
                    {
                        ChangeExistingStatusEffectStack(
                            -statusEffectEntry.stacksPerApplication, statusEffectEntry.statusEffect.name);

                    }
                }
            }
            // Every child of the row is destroyed, which includes icons of reactions that were
            // queued but never fired.
            foreach(var reactionEntry in resourceTransform)
            {
                Destroy((reactionEntry as Transform).gameObject);
            }
            activeReactionQueue.Clear();
            activatedReactions.Clear();
            resourceTransform.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Order matters here. Regeneration and the block refill come before the turn-begin effect
        /// timings, and reaction cleanup and the stun check come before control is handed out.
        /// </summary>
        public void BeginTurn()
        {
            BattleLog.AddLine(
                HUDManager.GetTextWithColor("Begin Turn " + GameManager.manager.turnCount + ": " + CharacterName,
                    ColorSelector.colors.UIGrey));
            gameManager.BeginTurnUpdateFloorEffects(gameObject);
            // Gives regeneration its own battle-log line ID, separate from this user's previous
            // skill.
            currentUserSkillBattleLogInstanceID = Guid.NewGuid();
            // Regeneration enters as negative raw damage. A negative amount after mitigation
            // becomes a heal through ChangeHealthPool.
            GetHit(-characterStatController.GetCurrentStat("Life Regeneration").GetValueWithMultipliers()
                , null, this, "Base Regeneration", HitType.HEAL);
            // Block comes back every turn begin, while stamina and mana are refilled at the end of
            // the turn.
            RefillResource(ResourceType.Block); // block
            FaceOpponent();
            
            numberOfActionsThisTurn = 0;

            ApplyEffectTimings(StatBase.TurnTiming.TurnBegin);
            RemoveActivatedReactionEffects(); // remove current turns applied reaction effects
            // A stunned user loses this turn. The flag is cleared first, so the EndOfTurn timings
            // do not wait on it.
            if (stunned)
            {
                stunned = !stunned;
                EndTurn();
                return;
            }
            // Players get cooldowns lowered by one and their buttons unlocked. Non-players hand
            // control to the AI, which must be set.
            if (isPlayer)
            {
                UpdateAllCooldowns(1);
                SetInteractableButtons(1);
            }
            else
            {
                aiInstance.StartAI(); // next steps for AI
            }
        }
        
        /// <summary>
        /// Runs through a coroutine so the EndOfTurn timings can wait out a stun.
        /// </summary>
        public void EndTurn()
        {
            StartCoroutine(EndTurnCoroutine());
        }

        private IEnumerator EndTurnCoroutine()
        {
            // Guards against double ends, for example WaitAndEnableActions and a stun both ending
            // the turn.
            if (!myTurn)
            {
                // already ended
                yield break;
            }
            if (isPlayer)
            {
                SetInteractableButtons(0);
            }
           
            // Clears the skill instance IDs, so next turn's hits are tracked afresh.
            skillInstanceIDHitsInCurrentTurn.Clear();
            
            // update AP stuff
            myTurn = false;
            
            // Stamina and mana are refilled at turn end, so they are full again when this user's
            // next turn begins.
            RefillResource(ResourceType.Stamina);
            RefillResource(ResourceType.Mana);
            if (isPlayer)
            {
                HUDManager.manager.UpdateSkillBarResourceLocks();
            }

            // Effect timings start before GameManager passes the turn, but they run as coroutines,
            // so the handover does not wait for them.
            ApplyEffectTimings(StatBase.TurnTiming.EndOfTurn);

            gameManager.EndTurn(this);
            
            yield return null;
        }

        /// <summary>
        /// Empty in this class. Subclasses can override it to react to hitbox collisions.
        /// </summary>
        public virtual void OnHitBoxCollide(UserHitbox otherHitbox)
        {
        }

        /// <summary>
        /// Switches the body to a ragdoll, disables the hitbox and animator, clears this user's
        /// GameManager slot, removes the character and destroys the object. Subclasses may extend
        /// it.
        /// </summary>
        public virtual void KillMe()
        {
            if (isPlayer)
            {
                ArenaCameraController.ManualLock();
            }
            
            // enable ragdoll
            if (characterPartController)
            {
                characterPartController.LoadRagdoll();
            }

            myHitBox.enabled = false;
            
            isAlive = false;

            if (animator)
            {
                animator.enabled = false;
            }

            // Clearing the slot lets other code such as FaceOpponent and
            // TargetCastTriggerAfterReaction see that this side has no character.
            if (this == gameManager.playerController_1)
            {
                gameManager.playerController_1 = null;
            }
            else if (this == gameManager.playerController_2)
            {
                gameManager.playerController_2 = null;
            }

            // Hide UI
            if (!isPlayer && GameManager.RemainingNPCOpponentCheck())
            {
                // Icons are destroyed only while NPC opponents remain.
                foreach (var activeBuff in activeBuffs.Values)
                {
                    Destroy(activeBuff.UIEffectIcon.gameObject);
                }  
                foreach (var activeDebuff in activeDebuffs.Values)
                {
                    Destroy(activeDebuff.UIEffectIcon.gameObject);
                }  
                while (activeReactionQueue.Count > 0)
                {
                    Destroy(activeReactionQueue.Dequeue().UIEffectIcon);
                }  
                foreach (var activatedReaction in activatedReactions)
                {
                    Destroy(activatedReaction.UIEffectIcon);
                }
            }

            // The character is unregistered before its GameObject is destroyed.
            GameManager.manager.RemoveCharacter(this);
            Destroy(gameObject);
        }
        
        // change control set based on whether this is the active character or not
        public void SetInteractableButtons(int state)
        {
            // 1 enables the battle controls and any other value disables them. Calls for
            // non-players do nothing.
            if (isPlayer)
            {
                if (state == 1)
                {
                    gameManager.SetInteractableButtons(true);
                }
                else
                {
                    gameManager.SetInteractableButtons(false);
                }
            }
        }

        /// <summary>
        /// +1 when facing right and -1 when facing left, for multiplying forward offsets along x.
        /// </summary>
        public int GetForwardSign()
        {
            if(charDirection == UserController.Direction.RIGHT) return 1;
            else return -1;
        }

        /// <summary>
        /// Facing is a y rotation of the whole transform: 0° for left and 180° for right. Town
        /// walking in Update sets the same pair directly.
        /// </summary>
        public void ChangeDirection(Direction newDirection)
        {
            if (newDirection == Direction.LEFT) // set char to face left
            {
                charDirection = Direction.LEFT;
                transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
            else // set char to face right
            {
                charDirection = Direction.RIGHT;
                transform.localRotation = Quaternion.Euler(0, 180, 0);
            }
        }

        /// <summary>
        /// An equal cell index counts as facing left.
        /// </summary>
        public void FaceCell(int targetCellIndex)
        {
            if (CellIndex < targetCellIndex)
            {
                ChangeDirection(Direction.RIGHT);
            }
            else
            {
                ChangeDirection(Direction.LEFT);
            }
            // Moves the hitbox to the character's x and y at depth 1, the same depth Start sets.
            myHitBox.transform.position = new Vector3(transform.position.x, transform.position.y, 1f);
        }

        /// <summary>
        /// Players face playerController_2 and AI users face their AI's target. With ignoreFlip
        /// set, or with no opponent, the facing is left unchanged.
        /// </summary>
        public void FaceOpponent()
        {
            if (ignoreFlip)
            {
                return;
            }
            if (isPlayer)
            {
                if (gameManager.playerController_2)
                {
                    FaceCell(gameManager.playerController_2.CellIndex);
                }
            }
            else
            {
                if (aiInstance && aiInstance.targetController)
                {
                    FaceCell(aiInstance.targetController.CellIndex);
                }
            }
        }

        /// <summary>
        /// True when life is strictly above the given percent of its maximum. For example, 30 out
        /// of 100 at 25% is true, and at 30% it is false.
        /// </summary>
        public bool HealthPercentCheck(int percent)
        {
            return resourceDictionary[ResourceType.Life].currentValue >
                   resourceDictionary[ResourceType.Life].maxValue * percent / 100;
        }
        
        // Follow shenanigans for multiple selection skill use
        public void StartObjectFollow(Transform target)
        {
            // Remembers where to return to and disables cell detection until EndObjectFollow,
            // while Update pulls the character toward the target.
            followReturnPosition = transform.position;
            isUserFollowingObject = true;
            allowCellDetection = false;
            followTarget = target;
        }

        /// <summary>
        /// Ends the follow, stops the forward walk and starts the 0.3-second slide back to the
        /// saved position.
        /// </summary>
        public void EndObjectFollow()
        {
            isUserFollowingObject = false;
            allowCellDetection = true;
            if (animator)
            {
                animator.SetBool("moveForward", false);
            }
            StartCoroutine(ReturnToPositionCoroutine());
            followTarget = null;
        }

        /// <summary>
        /// Lerps over 0.3 seconds from ground height at the current x toward the saved return
        /// position, playing the backward walk meanwhile.
        /// </summary>
        IEnumerator ReturnToPositionCoroutine()
        {
            float duration = 0.3f; // time it'll take to return
            float timer = 0.0f;
            Vector3 initPosition = new Vector3(transform.position.x,
                GridSystem.GetScaledGroundYOffset(this), transform.position.z);
            if(animator) animator.SetBool("moveBackward", true);
            // The loop exits once timer reaches the duration, and the last frame it sets uses
            // timer / duration below 1.
            while (timer < duration)
            {
                transform.position = Vector3.Lerp(initPosition, followReturnPosition, timer / duration);
                timer += Time.deltaTime;
                yield return null;
            }
            if(!inKnockback && animator) animator.SetBool("moveBackward", false);
        }

        /// <summary>
        /// Players rebuild their skill instances, and AI users have the AI recalculate its skills.
        /// </summary>
        public void DebugRebuildSkills()
        {
            if (isPlayer)
            {
                skillManager.DebugRebuildAndAddAllSkillInstances();
            }
            else
            {
                if (aiInstance)
                {
                    aiInstance.RecalculateAISkills();
                }
            }
        }

        /// <summary>
        /// Each frame checks for death, then either walks toward the town target or, in battle,
        /// trails a followed object.
        /// </summary>
        void Update()
        {
            // die if life is depleted
            if (lifeSlider && lifeSlider.currentValue <= 0 && isAlive && !HUDManager.isSkillCostPreviewEnabled)
            {
                // Death ends the game: a dying player passes false to EndGame and any other user
                // passes true. It is skipped while skill cost previews are shown.
                KillMe();
                
                if (isPlayer)
                {
                    gameManager.EndGame(false);
                }
                else
                {
                    gameManager.EndGame(true);
                }
            }
            
            // walking animation for town
            if (GameManager.IsInTown)
            {
                // Facing and the walk animation come from comparing with last frame's x, so any
                // outside change to townWalktarget turns the character automatically.
                if (prev_x_pos < transform.position.x)
                {
                    animator.SetBool("moveForward", true);
                    transform.localRotation = Quaternion.Euler(0, 180, 0);
                    charDirection = Direction.RIGHT;
                }
                else if (prev_x_pos > transform.position.x)
                {
                    animator.SetBool("moveForward", true);
                    transform.localRotation = Quaternion.Euler(0, 0, 0);
                    charDirection = Direction.LEFT;
                }
                else
                {
                    animator.SetBool("moveForward", false);
                }

                prev_x_pos = transform.position.x;
                // Moves at a constant moveSpeed toward the town target.
                transform.position = Vector3.MoveTowards(transform.position, townWalktarget, moveSpeed * Time.deltaTime);
            }
            else
            {
                // Following requires an animator, since these calls use it without a null check.
                if (isUserFollowingObject && followTarget)
                {
                    animator.SetBool("moveForward", true);
                    prev_x_pos = transform.position.x;
                    // When the target's scale is smaller than the character's, the character keeps
                    // its own height. Otherwise it sits 1.5 times its x scale below the target.
                    float followYOffset = followTarget.lossyScale.x < transform.localScale.x ? 
                        transform.position.y : 
                        followTarget.position.y - 1.5f * transform.localScale.x;

                    // Speed is 20 times the horizontal gap, so it eases in. A 2-unit gap moves at
                    // 40 units per second and slows as the gap shrinks.
                    transform.position = Vector3.MoveTowards(transform.position, 
                        new Vector3(followTarget.position.x, followYOffset, transform.position.z),
                        Time.deltaTime * 20f * 
                        Mathf.Abs(followTarget.position.x - transform.position.x));

                    // The forward walk stops once the character moved 0.05 units or less this
                    // frame.
                    if (Mathf.Abs(prev_x_pos - transform.position.x) <= 0.05f)
                    {
                        animator.SetBool("moveForward", false);
                    }
                }
            }
        }
    }
