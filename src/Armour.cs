/*
 * Item asset for armour that adds a reference to an armour prefab.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Items/Equipment/Armour")]
public class Armour : Item
{
    public GameObject armourPrefab;

}
