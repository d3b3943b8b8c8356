/*
 * Abstract base for item assets: display name, description, icon, a two-slot size, the item type
 * and base stats, plus an ID hidden from the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Item : StatBase
{
    public enum ItemType { HELMET, BOOTS, BODY, GLOVES, ACCESORY, RING, AMULET, BELT, SWORD, AXE, WAND, STAFF, BOW, SHIELD, POTION, DAGGER, SPEAR,  ITEMTYPE_NUM };

    public string displayName = "MISSING";
    public string description;
    public Sprite icon;
    public int[] size = new int[2];
    public ItemType itemType;

    [HideInInspector] public string baseItemID;
   
    [Header("Base Item Stats")]
    public List<PassiveEntry> baseStats;

}
