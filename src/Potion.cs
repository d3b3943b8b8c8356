/*
 * Item asset whose use activates one skill on the user, passing null as the second argument.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items/Equipment/Potion")]
public class Potion : Item
{
    [Header("Potion Effect")]
    public Skill potionEffect;

    public void ApplyPotion(UserController userController)
    {
        userController.ActivateSkill(potionEffect, null);
    }
 
}
