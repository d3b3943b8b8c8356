/*
 * Keeps a scrolling battle log built from a fixed pool of 200 text lines created in Start. The
 * first 200 new entries fill the pool in index order; after that each new entry takes the line at
 * the head of a queue, the oldest one, moves it to the bottom of the list and re-enqueues it, so
 * the log rolls over without creating objects. An entry can instead be a sub line, added as sub
 * text to, or replacing the main text of, the current bottom line. AddDamageLine, AddStatusLine
 * and AddKnockBackLine format entries and route them through AddLine, which relies on the static
 * fields set in Awake.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class BattleLog : MonoBehaviour
{
    [SerializeField]
    private GameObject battleLogObject; //needed to get canvas group for toggling window
    private static RectTransform rectTransform;
    [SerializeField]
    private Scrollbar _scrollbar; //used for auto scroll
    private static Scrollbar scrollbar;
    [SerializeField]
    private RectTransform _battleLogTextTransform;
    private static RectTransform battleLogTextTransform;
    private static CanvasGroup canvasGroup;

    private static List<TextLineController> lineList; //stores list of all lines
    private static Queue<TextLineController> lineQueue; // used for fetching active lines + re-enqueue after move to bottom
    private static IDictionary<string, TextLineController> existingInstancelineDict; //used for fetching instances of lines to update sublinetext

    private static TextLineController currentBottomLine;

    /// <summary>
    /// Index of the next unused pool line before pooling starts; when it reaches linePoolCount the
    /// log switches to queue rotation.
    /// </summary>
    private static int currentLineIndex;
    private const int linePoolCount = 200;
    private static bool isLinePooling;

    public static bool useNewLine; // flag used for batching damage from spells, dots, and hots
    public static Guid currentLineID;//stores lineId set by damage data

    void Awake()
    {
        // In town the object is deactivated before its static state is built, so its Start does
        // not run and no lines are pooled.
        if (GameManager.IsInTown)
        {
            gameObject.SetActive(false);
            return;
        }

        lineList = new List<TextLineController>();
        lineQueue = new Queue<TextLineController>();
        existingInstancelineDict = new Dictionary<string, TextLineController>();
        currentLineIndex = 0;
        isLinePooling = false;

        rectTransform = transform.GetChild(0) as RectTransform;

        scrollbar = _scrollbar;

        battleLogTextTransform = _battleLogTextTransform;

        canvasGroup = battleLogObject.GetComponent<CanvasGroup>();
        // The window starts hidden and ignoring input; ToggleWindow flips these three values
        // together.
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    void Start()
    {
        // lineList of battle log
        for (int i = 0; i < linePoolCount; i++)
        {
            // Lines are parented under the text transform in creation order, so pool order matches
            // display order until rotation begins.
            TextLineController textLine = Instantiate(HUDManager.manager.textLinePrefab, battleLogTextTransform).GetComponent<TextLineController>();
            
            lineQueue.Enqueue(textLine);
            lineList.Add(textLine);

            textLine.InitializeTextLine(scrollbar, true, true, i%2==0, false);
        }

        // Both opening entries are ordinary main lines, so they take pool slots 0 and 1.
        AddLine("Begin Battle.\n");
        AddLine(HUDManager.GetTextWithColor("Begin Turn " + GameManager.manager.turnCount + ": " + GameManager.currentTurnUser.CharacterName, ColorSelector.colors.UIGrey));
    }

    public static void AddLine(string line, bool isSubLine = false, bool isMainLine = false)
    {
        // The scrollbar only hosts the coroutine. Unity runs a coroutine up to its first yield at
        // once, so the text is written during this call and only the frame wait comes later.
        scrollbar.StartCoroutine(AddLineAndAutoScroll(line, isSubLine, isMainLine));
    }

    private static IEnumerator AddLineAndAutoScroll(string line, bool isSubLine, bool isMainLine)
    {
        if (isLinePooling)
        {
            // During pooling a sub line needs an existing bottom line; without one it is written
            // as a new line instead.
            if (isSubLine && currentBottomLine)
            {
                if (isMainLine)
                {
                    currentBottomLine.UpdateMainText(line, string.Format("[{0:HH}:{0:mm}:{0:ss}]", DateTime.Now));
                }
                else
                {
                    currentBottomLine.AddSubText(line);
                }
            }
            else
            {
                // The head of the queue is the least recently used line; enqueuing it again at the
                // back and making it the last sibling puts it at the bottom of the log, so the
                // 201st entry reuses the line that held the first.
                TextLineController nextBottomLine = lineQueue.Dequeue();
                // Lines written during player 1's turn use the alternate colour, all others the
                // default.
                if(GameManager.currentTurnUser == GameManager.manager.playerController_1)
                {
                    nextBottomLine.UseAltColor();
                }
                else
                {
                    nextBottomLine.UseDefaultColor();
                }

                lineQueue.Enqueue(nextBottomLine);

                nextBottomLine.rectTransform.SetAsLastSibling();
                currentBottomLine = nextBottomLine;

                // Resetting the recycled line clears its old main and sub text before the new main
                // text goes in.
                nextBottomLine.ResetLine();
                nextBottomLine.UpdateMainText(line, string.Format("[{0:HH}:{0:mm}:{0:ss}]", DateTime.Now));
            }
        }
        else
        {
            // Before pooling, sub lines go to currentBottomLine, the most recently filled pool
            // line.
            if (isSubLine && lineList.Count > 0)
            {
                if (isMainLine && currentBottomLine)
                {
                    currentBottomLine.UpdateMainText(line, string.Format("[{0:HH}:{0:mm}:{0:ss}]", DateTime.Now));
                }
                else
                {
                    currentBottomLine.AddSubText(line);
                }
            }
            else
            {
                if(GameManager.currentTurnUser == GameManager.manager.playerController_1)
                {
                    lineList[currentLineIndex].UseAltColor();
                }
                else
                {
                    lineList[currentLineIndex].UseDefaultColor();
                }

                currentBottomLine = lineList[currentLineIndex];
                lineList[currentLineIndex].UpdateMainText(line, string.Format("[{0:HH}:{0:mm}:{0:ss}]", DateTime.Now));
                // After the entry at index 199 the index reaches 200, and the check below switches
                // to pooling for the next entry.
                currentLineIndex++;
            }

            if (!isLinePooling && currentLineIndex == linePoolCount)
            {
                isLinePooling = true;
                Debug.Log("Start Pooling");
            }
        }

        yield return null;
    }

    public static void AddDamageLine(string userName, string targetName, int damageDelta, string sourceName, HitType hitType, ResourceType? resourceType = null, Guid? instanceID = null)
    {
        // A null resourceType makes a main line: with useNewLine set it becomes a new entry,
        // otherwise it replaces the bottom line's main text. Any resource type makes a sub line
        // appended to the bottom line.
        bool isSubLine = false;
        bool isMainLine = false;
        isMainLine = !resourceType.HasValue;

        if (!useNewLine || !isMainLine)
        {
            isSubLine = true;
        }

        string lineText = null;
        switch (hitType)
        {
            case HitType.GLANCING:
            case HitType.CRITICAL:
            case HitType.DEFAULT:
                // Reached only for sub lines with a resource type, e.g. damageDelta -5 on Block
                // gives "takes 5 Block damage" in the block colour; resource types other than
                // Block and Armour keep the damage colour.
                if (isSubLine && !isMainLine)
                {
                    Color hpPercentColor = ColorSelector.colors.damageColor;
                    string hpPercentString = HUDManager.GetTextWithColor(Mathf.Abs(damageDelta).ToString() + " damage", hpPercentColor);

                    if (resourceType != null)
                    {
                        if (resourceType == ResourceType.Block)
                        {
                            hpPercentColor = ColorSelector.colors.blockColor;
                        }
                        else if (resourceType == ResourceType.Armour)
                        {
                            hpPercentColor = ColorSelector.colors.armourColor;
                        }

                        hpPercentString = HUDManager.GetTextWithColor(Mathf.Abs(damageDelta).ToString() + " " + resourceType.ToString() + " damage", hpPercentColor);
                        lineText = targetName + " takes " + hpPercentString;
                    }
                }
                else
                {
                    string suffixString = "";
                    Color textColor = ColorSelector.colors.damageColor;

                    if (hitType == HitType.CRITICAL)
                    {
                        suffixString = " critical";
                        textColor = ColorSelector.colors.critColor;
                    }
                    else if (hitType == HitType.GLANCING)
                    {
                        suffixString = " glancing blow";
                        textColor = ColorSelector.colors.glancingBlowColor;
                    }

                    // Main lines show the magnitude of damageDelta with a suffix and colour chosen
                    // by hit type.
                    lineText = userName + " deals " + HUDManager.GetTextWithColor(Mathf.Abs(damageDelta).ToString() + suffixString + " damage", textColor) + " to " + targetName + " using " + sourceName; ;
                }
                break;

            case HitType.DODGED:
                lineText = targetName + HUDManager.GetTextWithColor(" dodges", ColorSelector.colors.dodgedColor) + " hit from " + userName + "'s " + sourceName;
                break;

            case HitType.HEAL:
                // Heal amounts print damageDelta with its sign, unlike the damage and stun cases,
                // which use its absolute value.
                lineText = targetName + " is healed for " + HUDManager.GetTextWithColor(damageDelta.ToString(), ColorSelector.colors.healColor) + " by " + userName + " using " + sourceName;
                break;

            case HitType.STUN:
                lineText = targetName + " takes " + HUDManager.GetTextWithColor(Mathf.Abs(damageDelta).ToString() + " stun", ColorSelector.colors.stunColor);
                break;
        }

        if (lineText != null)
        {
            AddLine(lineText, isSubLine, isMainLine);
        }
    }

    public static void AddStatusLine(UserController target, int stackCount, StatusEffect sourceStatusEffect)
    {
        Color effectColor = sourceStatusEffect.isDebuff ? ColorSelector.colors.deBuffedColor : ColorSelector.colors.buffedColor;

        // Status and knockback entries are always sub lines appended to the current bottom line.
        AddLine(target.CharacterName + " gains " + HUDManager.GetTextWithColor("(" + stackCount + ") " + sourceStatusEffect.name, effectColor), true);
    }

    public static void AddKnockBackLine(UserController target, int oldCellIndex, int newCellIndex)
    {
        AddLine(string.Format("{0} is pushed from cell {1} to cell {2}", target.CharacterName, oldCellIndex.ToString(), newCellIndex.ToString()), true);
    }

    public static void ToggleWindow() // bound to log button
    {
        // Alpha toggles between 0 and 1, and raycast blocking and interactivity flip with it; they
        // stay in step because Awake starts all three off.
        canvasGroup.alpha = canvasGroup.alpha == 0f ? 1f : 0f;
        canvasGroup.blocksRaycasts = !canvasGroup.blocksRaycasts;
        canvasGroup.interactable = !canvasGroup.interactable;
    }

    public void XButtonTrigger() // binded to X button of battle window
    {
        ToggleWindow();
    }
}
