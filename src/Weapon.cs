/*
 * Item asset for weapons that adds a prefab, which hand or hands it needs, an idle animation clip
 * and a hand type.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Items/Equipment/Weapon")]
public class Weapon : Item
{
    [Header("Weapon")]
    public GameObject weaponPrefab;
    public enum WeaponEquipType { MainHand = 0, OffHand, Either, TwoHanded }
    [Space(5)]
    public WeaponEquipType weaponEquipType;
    [Space(5)] 
    public AnimationClip idleAnimation;
    public HandType handType;



}
