/*
 * Runs the world-space canvas that follows one character and shows floating combat numbers,
 * status-effect text, hit and effect chance, cost text and status sliders. SetHitSplash only
 * enqueues a coroutine. QueueScheduler, started in Awake, runs those coroutines one at a time, so
 * each new number is placed knowing where the earlier ones are. Each placed splash searches
 * outward in a spiral for a spot that overlaps no active splash. FadeOutAndDestroy pops, holds,
 * fades and removes both hit and status splashes. Once the character is gone, LateUpdate destroys
 * the canvas after every queued and active hit splash has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

public class CharacterCanvasController : MonoBehaviour
{
    [Header("Icons")]
    public Sprite armourIcon, blockIcon;

    [Space(10)]    
    public GameObject HitSplashParent, StatusEffectTextParent, hitChanceIndicator, costIndicator, worldSpaceSliders;

    [Space(10)]
    public float hitSplashTextWait = 2f;
    /// <summary>
    /// Holds the text RectTransforms of hit splashes currently on screen. CreateHitSplash uses them
    /// for overlap tests, and FadeOutAndDestroy removes each entry when its splash is destroyed.
    /// </summary>
    public List<RectTransform> activeHitSplashTextTransforms = new List<RectTransform>();
    /// <summary>
    /// The character's position minus its center point, captured in Initialize, so LateUpdate can
    /// keep the canvas on the center as the character moves.
    /// </summary>
    Vector3 targetPositionOffset;

    Queue<IEnumerator> hitSplashQueue = new Queue<IEnumerator>();
    /// <summary>
    /// Maps each live status-effect splash to its running fade coroutine, so a repeated status text
    /// can restart the existing splash's timer.
    /// </summary>
    IDictionary<HitSplashController, Coroutine> statTextCoroutines = new Dictionary<HitSplashController, Coroutine>();

    [Header("Debug")]
    public UserController userController;

    private void Awake()
    {
        StartCoroutine(QueueScheduler());
    }

    public void Initialize(UserController _userController)
    {
        userController = _userController;

        SummonController summonController = userController as SummonController;

        if (summonController != null && summonController.summonSkill.isFollowUser)
        {
            // A summon that follows its summoner borrows the summoner's center, so its canvas sits
            // on the summoner.
            userController.characterCenterTransform = summonController.summonerUserController.characterCenterTransform;
        }

        targetPositionOffset = userController.transform.position - userController.characterCenterTransform.position;

        //basic components

        worldSpaceSliders.GetComponent<CanvasGroup>().alpha = 0;

        if (userController is SummonController && !(userController as SummonController).summonSkill.bHideStatusBars)
        {
            StartCoroutine(WaitAndSetSliderPosition(userController as SummonController));
        }

    }
    IEnumerator WaitAndSetSliderPosition(SummonController summonController)
    {
        var displayPositionOverride = summonController.summonDisplayPositionOverride;

        if (displayPositionOverride != null)
        {
            // Waits until the end of the frame before moving the sliders to the override position,
            // then makes them visible.
            yield return new WaitForEndOfFrame();

            worldSpaceSliders.GetComponent<RectTransform>().position = displayPositionOverride.position;
        }

        worldSpaceSliders.GetComponent<CanvasGroup>().alpha = 1;

    }
    public void SetHitSplash(int damage, HitType hitType = HitType.DEFAULT, ResourceType? resourceType = null)
    {

        // The number is shown without sign, so a heal of -12 and damage of 12 both read "12". The
        // hit type's color tells them apart.
        string hitSplashText = Mathf.Abs(damage).ToString();

        Sprite sprite = null;

        if (resourceType != null)
        {
            if (resourceType == ResourceType.Block)
            {
                sprite = blockIcon;
            }
        }

        Color textColor = Color.black;

        int fontSize = 85;

        switch (hitType)
        {
            case HitType.DEFAULT:

                textColor = ColorSelector.colors.damageColor;

                break;

            case HitType.CRITICAL:

                fontSize = 90;

                textColor = ColorSelector.colors.critColor;

                break;

            case HitType.DODGED:

                textColor = ColorSelector.colors.dodgedColor;

                hitSplashText = "<size=42>Dodged</size>\n" + hitSplashText;

                break;

            case HitType.GLANCING:

                textColor = ColorSelector.colors.glancingBlowColor;

                fontSize = 75;

                break;

            case HitType.HEAL:

                textColor = ColorSelector.colors.healColor;

                break;

            case HitType.STUN:

                textColor = ColorSelector.colors.stunColor;

                hitSplashText = "<size=42>Stun</size>\n" + hitSplashText;

                break;
        }
        // Only queued here. QueueScheduler creates the splash once every earlier one has been
        // positioned.
        hitSplashQueue.Enqueue(CreateHitSplash(hitSplashText, textColor, fontSize, sprite)); 
    }
    public void SetStatusEffectSplash(string text, Color? color = null, int fontSize = 45)
    {
        foreach (HitSplashController hitSplash in statTextCoroutines.Keys)
        {
            // If the same status text is already showing, its fade is restarted instead of adding
            // a duplicate line.
            if (hitSplash.displayText.text == text)
            {
                StopCoroutine(statTextCoroutines[hitSplash]);
                statTextCoroutines[hitSplash] = StartCoroutine(FadeOutAndDestroy(hitSplash));
                return;
            }
        }

        HitSplashController hitSplashController = Instantiate(HUDManager.manager.hitSplashPrefab, StatusEffectTextParent.transform).GetComponent<HitSplashController>();

        Text uiText = hitSplashController.displayText;

        uiText.text = text;
        uiText.fontSize = fontSize;

        uiText.color = color ?? Color.grey;

        statTextCoroutines.Add(hitSplashController, StartCoroutine(FadeOutAndDestroy(hitSplashController)));
    }

    IEnumerator CreateHitSplash(string text, Color color, int fontSize, Sprite spriteIcon = null)
    {
        GameObject hitSplashInstance = Instantiate(HUDManager.manager.hitSplashPrefab, HitSplashParent.transform);

        RectTransform hitSplashInstanceTransform = hitSplashInstance.GetComponent<RectTransform>();

        HitSplashController hitSplashInstanceController = hitSplashInstance.GetComponent<HitSplashController>();

        RectTransform hitSplashTextTransform = hitSplashInstanceController.displayText.GetComponent<RectTransform>();

        hitSplashInstance.name = text;

        Text uiText = hitSplashInstanceController.displayText;

        uiText.text = text;
        uiText.fontSize = fontSize;

        uiText.color = color;

        if (spriteIcon)
        {
            hitSplashInstanceController.icon.gameObject.SetActive(true);

            hitSplashInstanceController.icon.sprite = spriteIcon;
        }

        activeHitSplashTextTransforms.Add(hitSplashTextTransform);

        // Forces a layout rebuild, and then the end-of-frame wait below lets sizes settle, so the
        // overlap tests use the text's real size.
        LayoutRebuilder.ForceRebuildLayoutImmediate(hitSplashTextTransform);

        yield return new WaitForEndOfFrame();

        int increment = 5;

        // Set the distance between the rings of the spiral
        float spiralPoint = Random.Range(5f, 15f);

        // creating a variable to see if the while loop needs to repeat
        bool generatePosition = false;

        // going from the center (0f) and moving outward
        float spiralLimit = 0f;

        // Each ring tries angles 0, 5, 10 … 360 degrees and stops at the first position where this
        // splash overlaps no other active splash. The inner break leaves generatePosition false,
        // and the ring loop then ends too.
        while (spiralLimit <= 2000f)
        {
            // check angles in 360 degrees
            for (int i = 0; i <= 360; i++)
            {
                // resetting generate position
                generatePosition = false;

                // only check angles that are multiples of the increment
                if (i % increment == 0)
                {
                    // setting the position vector according to this angle
                    hitSplashInstanceTransform.localPosition = new Vector2(spiralLimit * Mathf.Cos(i * Mathf.Deg2Rad), spiralLimit * Mathf.Sin(i * Mathf.Deg2Rad));

                    // check for overlap against all other spawned texts
                    foreach (RectTransform rectTrans in activeHitSplashTextTransforms)
                    {
                        // if its checking against itself, don't count as a failure
                        if (rectTrans == hitSplashTextTransform) continue;

                        if (RectOverlapCheck(hitSplashTextTransform, rectTrans))
                        {
                            generatePosition = true;
                            break;
                        }
                    }

                    if (!generatePosition)
                    {
                        break;
                    }
                }

                // at the center only one angle needs to be checked
                if (spiralLimit == 0f) break;
            }

            if (!generatePosition) break;

            // When no free spot exists up to radius 2000, the splash keeps the last position it
            // tried.
            if (spiralLimit + spiralPoint > 2000f)
            {
                Debug.Log("ERROR: vacant space for hit splash not found");
            }
            spiralLimit += spiralPoint;
        }
        // With two or three splashes, the whole group is shifted by the negative mean of their
        // positions so it stays centred on the character. A single splash or more than three
        // leaves the group at the origin.
        if (activeHitSplashTextTransforms.Count <= 3 && activeHitSplashTextTransforms.Count != 1)
        {
            Vector3 averagePosition = Vector3.zero;
            foreach (RectTransform rectTrans in activeHitSplashTextTransforms)
            {
                averagePosition += rectTrans.parent.parent.GetComponent<RectTransform>().localPosition;
            }
            averagePosition /= activeHitSplashTextTransforms.Count;
            HitSplashParent.GetComponent<RectTransform>().localPosition = -averagePosition;
        }
        else
        {
            HitSplashParent.GetComponent<RectTransform>().localPosition = Vector3.zero;
        }

        // The fade runs on its own and is not waited on. The scheduler therefore moves to the next
        // queued splash while this one is still visible.
        StartCoroutine(FadeOutAndDestroy(hitSplashInstanceController));

        yield return null;
    }

    // Checking to see if the boundaries of the rect overlaps with the boundaries of another rect
    private bool RectOverlapCheck(RectTransform rectTrans1, RectTransform rectTrans2)
    {
        return WorldRect(rectTrans1).Overlaps(WorldRect(rectTrans2));
    }

    // Getting the world coordinates of a rect
    private Rect WorldRect(RectTransform rectTransform)
    {
        Vector2 sizeDelta = rectTransform.sizeDelta;
        float rectTransformWidth = sizeDelta.x * rectTransform.lossyScale.x;
        float rectTransformHeight = sizeDelta.y * rectTransform.lossyScale.y;

        Vector3 position = rectTransform.position;
        // Assumes a centred pivot. The width and height each get 0.5 extra, so splashes that only
        // just touch still count as overlapping.
        return new Rect(position.x - rectTransformWidth / 2f, position.y - rectTransformHeight / 2f, rectTransformWidth + 0.5f, rectTransformHeight + 0.5f);
    }

    IEnumerator QueueScheduler()
    {
        while (true)
        {
            if (hitSplashQueue.Count > 0)
            {
                // Waiting on each dequeued coroutine means only one splash is placed at a time.
                yield return StartCoroutine(hitSplashQueue.Dequeue());
            }
            else
            {
                yield return null;
            }
        }
    }
    IEnumerator FadeOutAndDestroy(HitSplashController hitSplashController)
    {
        Text hitSplashText = hitSplashController.displayText;

        RectTransform hitSplashControllerTransform = hitSplashController.GetComponent<RectTransform>();

        if (!userController)
        {
            // Once the character is gone, its sliders are removed and splashes linger only one
            // second, so the canvas can finish and destroy itself sooner.
            Destroy(worldSpaceSliders);
            hitSplashTextWait = 1;
        }
        // The splash type is recognised by its text color. Dodged and glancing hits skip the pop,
        // and critical hits pop to twice the size of others.
        if (hitSplashText.color != ColorSelector.colors.dodgedColor && hitSplashText.color != ColorSelector.colors.glancingBlowColor)
        {
            float scale = (hitSplashText.color == ColorSelector.colors.critColor) ? 4f : 2f;

            // The scale follows sin from 0 up to its peak and back toward 0 in steps of 0.1 rad,
            // about 32 frames, then snaps back to 1.
            for (float amount = 0; amount < Mathf.PI; amount += 0.1f)
            {
                float val = Mathf.Sin(amount) * scale;

                hitSplashControllerTransform.localScale = new Vector3(val, val);
                yield return null;
            }

            hitSplashControllerTransform.localScale = Vector3.one;
        }

        yield return new WaitForSeconds(hitSplashTextWait);

        Color textC = hitSplashText.color;
        Color iconC = hitSplashController.icon.color;

        textC.a = 1;
        hitSplashText.color = textC;

        float scale2 = 1f;

        // Each frame the splash rises one unit and loses 0.05 alpha, so the fade takes about 20
        // frames whatever the frame rate.
        while (scale2 >= 0f)
        {
            hitSplashControllerTransform.anchoredPosition += new Vector2(0, 1);


            textC.a = scale2;
            hitSplashText.color = textC;
            if (hitSplashController.icon.sprite != null)
            {
                iconC.a = scale2;
                hitSplashController.icon.color = iconC;
            }

            yield return null;

            scale2 -= 0.05f;
        }

        // A splash is in one of two trackers: hit splashes by their text transform, status
        // splashes by their controller. Whichever tracker holds it is cleared and the object is
        // destroyed.
        if (activeHitSplashTextTransforms.Remove(hitSplashController.displayText.GetComponent<RectTransform>()))
        {
            Destroy(hitSplashController.gameObject);
        }
        else if (statTextCoroutines.Remove(hitSplashController))
        {
            Destroy(hitSplashController.gameObject);
        }
    }
    public void SetHitChanceText(Skill targetModeSkill, int hitChance, int statusChance)
    {
        string hitChanceText = "";

        if (targetModeSkill.CheckHitChanceEligibility())
        {
            // Chances are clamped to 0–100 for display. For example, 130 shows as "100%".
            hitChance = Mathf.Clamp(hitChance, 0, 100);

            hitChanceText += "Hit Chance: <size=50><b>" + hitChance + "%</b></size>";
        }

        if (targetModeSkill.CheckSkillEffectChanceEligibility())
        {
            statusChance = Mathf.Clamp(statusChance, 0, 100);

            if (hitChanceText != "")
            {
                hitChanceText += "\n";
            }
            hitChanceText += "Effect Chance: <size=50><b>" + statusChance + "%</b></size>";
        }

        // The indicator is only switched on when at least one chance applies to the skill.
        if (hitChanceText != "")
        {
            hitChanceIndicator.SetActive(true);
            hitChanceIndicator.GetComponent<Text>().text = hitChanceText;
        }
    }
    public void CloseHitChanceText()
    {
        hitChanceIndicator.SetActive(false);
    }
    public void SetCostText(string s)
    {
        costIndicator.SetActive(true);
        costIndicator.GetComponent<Text>().text = s;
    }
    public void CloseCostText()
    {
        costIndicator.SetActive(false);
    }
    void LateUpdate()
    {
        if (userController)
        {
            Vector3 position = userController.transform.position - targetPositionOffset;
            transform.position = position;
        }
        else
        {
            // After the character is gone, the canvas destroys itself only once no hit splash is
            // queued or still on screen.
            if (hitSplashQueue.Count == 0 && activeHitSplashTextTransforms.Count == 0)
            {
                Destroy(gameObject);
            }
        }
    }

}
