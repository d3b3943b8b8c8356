/*
 * Drives the HUD panel that previews an AI's actions and movement for the current turn and the
 * next one. GenerateNextTurnLimits rolls the next turn's action count and movement count from the
 * AI's limits and shows them as gray icons and text. UpdateAIToNextTurn then moves that preview
 * into the current-turn display and rolls a new preview. Finally it writes the promoted counts
 * back onto the AI. Separate coroutines animate bonus-move icons and briefly fade a used skill's
 * name in and out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AIMoveDisplayController : MonoBehaviour
{
    public static readonly float bonusMoveAnimationTime = 0.5f;

    [SerializeField]
    Transform current_ActionsDisplay;
    [SerializeField]
    Transform nextTurn_ActionsDisplay;
    [SerializeField]
    Text current_MovementCountText, next_MovementCountText;
    [SerializeField]
    Text usedSkillNameText;

    Transform transform;

    void Awake()
    {
        //set vars
        transform = GetComponent<Transform>();
        // The current movement text stays hidden until the first UpdateAIToNextTurn, because there
        // is no current turn to show before then.
        current_MovementCountText.gameObject.SetActive(false);
    }

    public void GenerateNextTurnLimits(AI ai)
    {
        Vector2Int actionLimits = ai.GetTurnActionLimits();
        Vector2Int movementLimits = ai.GetTurnMovementLimits();

        foreach (Transform child in nextTurn_ActionsDisplay) Destroy(child.gameObject);

        // Random.Range with ints excludes the upper bound, so the +1 makes the maximum reachable:
        // limits (1, 3) give 1, 2 or 3 icons.
        int randomAction = Random.Range(actionLimits.x, actionLimits.y + 1);

        for (int i = 0; i < randomAction; i++)
        {
            AddActionIcon(1);
        }

        int randomMove = Random.Range(movementLimits.x, movementLimits.y + 1);
        next_MovementCountText.text = randomMove.ToString();
    }
    public void AddActionIcon(int index, bool isBonusMove = false)
    {
        // Index 0 targets the current-turn row and any other index targets the next-turn preview
        // row.
        GameObject actionObject = Instantiate(HUDManager.manager.iconPrefab, (index == 0) ? current_ActionsDisplay : nextTurn_ActionsDisplay);

        actionObject.GetComponent<Image>().sprite = HUDManager.manager.AIActionIcon;

        if (index != 0)
        {
            actionObject.GetComponent<Image>().color = Color.gray;
        }

        if (isBonusMove)
        {
            StartCoroutine(BonusMoveAnimation(actionObject.transform));
        }
    }

    public void RemoveCurrentActionIcon()
    {
        if(transform.GetChild(0).childCount > 0)
            DestroyImmediate(current_ActionsDisplay.GetChild(0).gameObject);
    }
    public void UpdateAIToNextTurn(AI ai)
    {
        current_MovementCountText.gameObject.SetActive(true);

        // Copies as many icons as the preview row holds into the current row. This runs before
        // GenerateNextTurnLimits clears and refills the preview.
        for (int i = 0; i < nextTurn_ActionsDisplay.childCount; i++)
        {
            AddActionIcon(0);
        }

        // The movement text must be copied before GenerateNextTurnLimits overwrites
        // next_MovementCountText with a fresh roll.
        current_MovementCountText.text = next_MovementCountText.text;

        GenerateNextTurnLimits(ai);

        // The AI's counts are read back from the display, so they match exactly what the player
        // was shown.
        ai.currentMovementCount = int.Parse(current_MovementCountText.text);
        ai.currentActionCount = current_ActionsDisplay.childCount;
    }

    public void SetCurrentMovementCount(int count)
    {
        current_MovementCountText.text = Mathf.Max(count, 0).ToString();
    }

    public void ShowSkillName(string skillName)
    {
        // Starting by name lets StopCoroutine by the same name cancel an earlier run, so a new
        // skill name restarts the timing instead of overlapping it.
        StopCoroutine("ShowSkillNameCoroutine");
        StartCoroutine("ShowSkillNameCoroutine", skillName);
    }

   IEnumerator BonusMoveAnimation(Transform moveIcon)
   {
        float timer = 0;

        while (timer < bonusMoveAnimationTime)
        {
            // The term reduces to 1 - cos(2π·t/T), so the scale rises from 1 at the start to 3 at
            // the midpoint (t = 0.25 s) and back to 1 at the end.
            float scale = 1 + (-Mathf.Sin((6.28f * (timer/bonusMoveAnimationTime)) + 1.57f) * 0.5f + 0.5f) * 2;

            moveIcon.localScale = new Vector3(scale, scale, scale);

            timer += Time.deltaTime;

            yield return null;
        }

        // The icon may have been destroyed while the animation ran, so the final scale reset only
        // happens if it still exists.
        if (moveIcon)
        {
            moveIcon.localScale = Vector3.one;
        }
   }

    IEnumerator ShowSkillNameCoroutine(string skillName)
    {
        usedSkillNameText.text = skillName;

        float timer = 0;
        float timeToFade = 0.1f;

        Color textColor;

        while (timer < timeToFade)
        {
            textColor = usedSkillNameText.color;
            textColor.a = Mathf.Lerp(0, 1, timer / timeToFade);
            usedSkillNameText.color = textColor;

            timer += Time.deltaTime;

            yield return null;
        }

        // The name is held at full alpha for one second between a 0.1 s fade-in and a 0.1 s
        // fade-out.
        yield return new WaitForSeconds(1);

        timer = 0;

        while (timer < timeToFade)
        {
            textColor = usedSkillNameText.color;
            textColor.a = Mathf.Lerp(1, 0, timer / timeToFade);
            usedSkillNameText.color = textColor;

            timer += Time.deltaTime;

            yield return null;
        }

        // Forces alpha to exactly 0, because the last loop step stops short of the end value.
        textColor = usedSkillNameText.color;
        textColor.a = 0;
        usedSkillNameText.color = textColor;
    }
}
