/*
 * Shows an NPC's skills as icons that start hidden and are revealed one at a time by skill ID.
 * canvasGroup is static so the static ToggleWindow can be called by the HUD's P key; the last
 * instance to wake owns it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HUDExtensionMethods;

public class NPCStatDisplayController : MonoBehaviour
{
    public Transform npcStatContentParent;
    public Transform npcSkillContentParent;
    public Button xButton;

    private static CanvasGroup canvasGroup;

    private IDictionary<string, IconController> aiSkills;

    private void Awake()
    {
        xButton.onClick.AddListener(() => ToggleWindow());
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Each call starts a new dictionary, and a skill ID appearing twice in the collection makes
    /// Add throw.
    /// </summary>
    public void InitializeHiddenAISkills(ICollection<Skill> skills)
    {
        aiSkills = new Dictionary<string, IconController>();

        foreach (var skill in skills)
        {
            IconController icon = Instantiate(HUDManager.manager.iconPrefab, npcSkillContentParent).GetComponent<IconController>();
            aiSkills.Add(skill.skillID, icon);
            icon.SkillIconInitialize(skill, true);
        }
    }

    public void RevealSkill(Skill skill)
    {
        // Must follow InitializeHiddenAISkills, since aiSkills is null until then.
        if (aiSkills.TryGetValue(skill.skillID, out IconController icon))
        {
            icon.RevealIcon();
        }
        else
        {
            Debug.LogError("ERROR: skill \"" + skill.skillID + "\" not found to reveal.");
        }
    }

    public static void ToggleWindow()
    {
        // Uses interactable as the open flag and flips it.
        canvasGroup.SetState(!canvasGroup.interactable);
    }
}
