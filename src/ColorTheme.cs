/*
 * Asset holding shared colours for UI states and for combat feedback such as damage, healing,
 * blocks, crits and buffs, all set in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="ColorTheme")]
public class ColorTheme : ScriptableObject
{
    
    [Header("UI Colors")]
    public Color UIDefault;
    public Color UIGrey;
    public Color UIAlert;




    [Header("Combat Colors")]

    public Color damageColor;
    public Color healColor;
    public Color glancingBlowColor;
    public Color dodgedColor;
    public Color blockColor;
    public Color armourColor;
    public Color critColor;
    public Color stunColor;

    [Space(10)]
    public Color buffedColor;
    public Color deBuffedColor;
    

}
