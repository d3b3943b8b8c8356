/*
 * Affix asset that also references one skill of its own.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Items/SkillAffix")]
public class SkillAffix : Affix
{
    public Skill skill;
}
