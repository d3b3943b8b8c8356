/*
 * Item asset for jewellery that adds nothing to the base Item.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items/Equipment/Jewellery")]
public class Jewellery : Item
{
  
}
