/*
 * Runs a summoned unit for the caster of a Summon skill; Initialize must run first to link it to
 * its summoner, spawn an optional aura and a HUD icon, register it with the game manager and set
 * its turn countdown. At each end of turn, SummonEndTurnTrigger lets its AI act, waits until
 * isWaitingForAI is cleared, then counts down and kills the summon at zero. A collision, the
 * countdown or life reaching zero in Update each lead to KillMe. KillMe runs once and starts a
 * coroutine that fires the on-kill skill, dissolves the sprites, removes aura effects and records,
 * then calls the base kill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonController : UserController
{
    [Header("Summon Only")]
    public bool hasShaderEffect;
    public Transform summonDisplayPositionOverride;

    [Header("Debug")]
    public bool isWaitingForAI;

    /// <summary>
    /// Update does nothing until Initialize finishes, because it reads summonSkill and
    /// userTransform.
    /// </summary>
    private bool isInitialized;
    /// <summary>
    /// Set once by KillMe so the kill coroutine starts only once and later collisions are ignored.
    /// </summary>
    private bool isKilled;
    /// <summary>
    /// False when the skill's turnDuration is 0, which means the summon never expires by countdown.
    /// </summary>
    private bool useTurnDuration;
    private int remainingTurnDuration;

    [HideInInspector]
    public UserController summonerUserController;
    [HideInInspector]
    public Summon summonSkill;

    public List<GameObject> currentFloorEffectList = new List<GameObject>();

    private GameObject summonIconDisplay;
    private GameObject auraInstance;
    private Transform userTransform;
    private GameObject summonIconInstance;

    /// <summary>
    /// Filled only when hasShaderEffect is set, and the despawn effect walks only this list.
    /// </summary>
    private List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();

    public void Initialize(UserController _summonderUserController, Summon _summonSkill)
    {
        transform = GetComponent<Transform>();
        summonerUserController = _summonderUserController;
        userTransform = summonerUserController.transform;
        summonSkill = _summonSkill;

        if (summonSkill.auraSkill) 
        {
            auraInstance = Instantiate(summonSkill.auraSkill.skillObject, transform.position, Quaternion.identity);
            auraInstance.GetComponent<AuraController>().Initialize(gameObject, summonSkill.auraSkill, summonSkill.auraRadius);
        }

        // Player 1's summons show on the left HUD display; any other summoner's summons show on
        // the right.
        if (summonerUserController == GameManager.manager.playerController_1)
        {
            summonIconInstance = Instantiate(HUDManager.manager.iconPrefab, HUDManager.manager.leftSummonsDisplay);
        }
        else
        {
            summonIconInstance = Instantiate(HUDManager.manager.iconPrefab, HUDManager.manager.rightSummonsDisplay);           
        }

        summonIconInstance.GetComponent<IconController>().SkillIconInitialize(summonSkill, false, summonSkill.turnDuration, 0);
        summonIconDisplay = summonIconInstance;

        teamID = summonerUserController.teamID;
        GameManager.manager.AddCharacter(gameObject, teamID, true);
        summonerUserController.AddActiveObjectRecord("summon", gameObject);

        remainingTurnDuration = _summonSkill.turnDuration;
        // For example, turnDuration 3 gives three end-of-turn triggers before death, and 0 turns
        // the countdown off.
        useTurnDuration = remainingTurnDuration == 0 ? false : true;
        GetComponent<CharacterStatController>().RefillAllResources();

       // used to set the defualt material property of the summon to be dissolved. will not work if the summon
       // has a script modifiying the flame property
        if (hasShaderEffect)
        {
            SpriteRenderer[] subSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sr in subSpriteRenderers)
            {
                spriteRenderers.Add(sr);
                StartCoroutine(StartSpawnEffect(sr));
            }
            
        }

        // The on-kill skill's data is computed from the summoner now, so KillMeCoroutine can spawn
        // it later.
        if (summonSkill.OnKillSkill)
        {
            summonSkill.OnKillSkill.CalculateSkillData(summonerUserController);
        }

        cellObjectType = summonSkill.summonCellObjectType;

        myHitBox.enabled = true;

        // Following summons take the summoner's center transform and grid interface, so the
        // on-kill spawn cell is the summoner's current cell.
        if (summonSkill.isFollowUser)
        {
            characterCenterTransform = summonerUserController.characterCenterTransform;
            gridInterface = summonerUserController.gridInterface;
        }
       
        isInitialized = true;
    }

    public override void OnHitBoxCollide(UserHitbox otherHitbox)
    {
        // Collisions do nothing unless the skill detonates on collision, and nothing after death.
        if (summonSkill.destroyAndApplyEffectsOnCollision == false || isKilled)
            return;

        // A hitbox with no user controller still kills the summon without applying effects, while
        // a user that fails the ally and self check leaves it alive.
        if (otherHitbox.userController)
        {
            if (summonSkill.SkillAllyAndSelfHitCheck(summonerUserController, otherHitbox.userController) == false)
                return;
         
            summonSkill.ShotgunCheckAndApplySkill(null, summonerUserController, otherHitbox.userController, false);
        }

        KillMe();
    }

    public override void KillMe()
    {
        if (isKilled)
            return;
        isKilled = true;
        StartCoroutine(KillMeCoroutine());
    }

    private IEnumerator KillMeCoroutine()
    {
        if (summonSkill.OnKillSkill)
        {
            yield return new WaitForEndOfFrame();

            if (summonSkill.OnKillSkill.knockback > 0)
                Debug.LogWarning("WARNING: Knockback not fully supported for OnKill Skills");

            GameObject skillObject = summonSkill.OnKillSkill.SpawnSkillObject(summonerUserController, gridInterface.currentCell, Skill.PatternNode.Target);
            
            // Unless the skill can hit its caster, the spawned object ignores collisions with the
            // summoner.
            if (summonSkill.OnKillSkill.hitSelf == false)
                Physics2D.IgnoreCollision(summonerUserController.myHitBox, skillObject.GetComponent<Collider2D>());
        }

        // The dissolve is awaited so the summon fades out before its records are removed and it is
        // destroyed.
        if (hasShaderEffect)
            yield return StartDeSpawnEffect();

        if (auraInstance)
        {
            foreach (UserController user in usersInAura)
                auraInstance.GetComponent<AuraController>().RemoveAuraEffects(user);

            Destroy(auraInstance);
        }

        summonerUserController.RemoveActiveObjectRecord("summon", gameObject);
        Destroy(summonIconDisplay);
        isWaitingForAI = false;
        StopAllCoroutines();
        base.KillMe();
    }

    private IEnumerator StartSpawnEffect(SpriteRenderer renderer)
    {
        // A random delay of up to 0.5 seconds staggers each child's fade-in.
        yield return new WaitForSeconds(Random.Range(0, 0.5f));
        MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(propBlock);
        // Steps of 0.03 per frame take about 34 frames and stop near 0.99, so the value is pinned
        // to exactly 1 afterwards.
        for (float i = 0; i <= 1; i += 0.03f)
        {
            propBlock.SetFloat("_EffectMagnitude", i);
            renderer.SetPropertyBlock(propBlock);
            yield return null;
        }

        propBlock.SetFloat("_EffectMagnitude", 1);
        renderer.SetPropertyBlock(propBlock);
    }

    private IEnumerator StartDeSpawnEffect()
    {
        // Renderers dissolve one after another, so the total time grows with the number of
        // children, about 34 frames each.
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
            sr.GetPropertyBlock(propBlock);

            for (float i = 1; i >= 0; i -= 0.03f)
            {
                propBlock.SetFloat("_EffectMagnitude", i);
                sr.SetPropertyBlock(propBlock);
                yield return null;
            }

            propBlock.SetFloat("_EffectMagnitude", 0f);
            sr.SetPropertyBlock(propBlock);
        }
    }

    public IEnumerator SummonStartTurnTriggerCoroutine()
    {
        yield return null;
   
    }

    public void SummonEndTurnTrigger()
    {
        StartCoroutine(SummonEndTurnTriggerCoroutine());
    }

    public IEnumerator SummonEndTurnTriggerCoroutine()
    {
        // Only summons with an AI act, and myTurn marks this as their turn.
        if (aiInstance)
        {
            myTurn = true;
            isWaitingForAI = true;
            aiInstance.StartAI();
        }

        // Waits until the AI is finished running
        yield return new WaitUntil(() => isWaitingForAI == false);

        if (useTurnDuration)
        {
            // For example, with a duration of 2 the first end turn leaves 1 and the second reaches
            // 0, starts KillMe, and then shows 0 on the icon.
            remainingTurnDuration--;

            if (remainingTurnDuration == 0)
                KillMe();

            summonIconInstance.GetComponent<IconController>().SetDurationText(remainingTurnDuration);
        }

        myTurn = false;
        yield return null;
    }

    private void Update()
    {
        if (!isInitialized)
            return;

        if (summonSkill.isFollowUser && summonerUserController)
        {
            // Only x moves, and the speed scales with the horizontal gap, so the summon eases in:
            // a gap of 4 with moveSpeed 2 at 60 fps moves about 0.133 units per frame.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(userTransform.position.x, transform.position.y, transform.position.z), (Time.deltaTime * summonSkill.moveSpeed * Mathf.Abs(userTransform.position.x - transform.position.x)));
        }

        // Death from lost life is skipped while a skill cost preview is on, and isAlive is cleared
        // so this triggers only once.
        if (lifeSlider.currentValue <= 0 && isAlive && !HUDManager.isSkillCostPreviewEnabled)
        {
            isAlive = false;
            KillMe();
        }
    }

    /// <summary>
    /// The wait flag and the turn flag are cleared so anything waiting on them sees them reset when
    /// the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        isWaitingForAI = false;
        myTurn = false;
        StopAllCoroutines();        
    }
}
