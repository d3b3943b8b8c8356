/*
 * Assembles a character from body-part containers found among its children and keeps them in one
 * lookup by body part. Armour prefabs are split into parts that replace each container's current
 * part. Weapons are instantiated into a weapon slot, and after each change the material controller
 * reapplies effect materials. The equipped weapons, or a skill's hand override, decide which of
 * the three hand variants shows on each side and which idle clip plays. Weapon effect and spin
 * calls are passed on, whole-body fades are queued on the material controller's effect queue, and
 * the character can be broken into a ragdoll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CharacterMaterialController))]
public class CharacterPartController : MonoBehaviour
{
    public GameObject ragdollPrefab;

    [Header("Default Animations")] public AnimationClip default_idle;

    [Header("Default Equipment")] public Armour Default_Helmet;
    public Armour Default_Gloves;
    public Armour Default_Boots;
    public Armour Default_Body;

    [Header("Weapon Idle Animation Overrides")]
    public AnimationClip main_hand_only_idleOverride;

    public AnimationClip dual_wield_idleOverride;
    public AnimationClip two_hander_idleOverride;

    /// <summary>
    /// One set of three variants per side. ChangeHands keeps exactly one of each set active, and
    /// every variant needs a container.
    /// </summary>
    public static readonly HumanoidBodyPart[] insideHands =
    {
        HumanoidBodyPart.HAND_INSIDE,
        HumanoidBodyPart.HAND_INSIDE_GRIP,
        HumanoidBodyPart.HAND_INSIDE_OPEN
    };

    public static readonly HumanoidBodyPart[] outsideHands =
    {
        HumanoidBodyPart.HAND_OUTSIDE,
        HumanoidBodyPart.HAND_OUTSIDE_GRIP,
        HumanoidBodyPart.HAND_OUTSIDE_OPEN
    };

    /// <summary>
    /// Written by ChangeHands. The inactive lists are cleared and refilled on each call and passed
    /// along when effect particles start.
    /// </summary>
    [Header("Debug Only")] public HumanoidBodyPart activeHand_Inside;
    public HumanoidBodyPart activeHand_Outside;
    public List<HumanoidBodyPart> inActiveHandTypes_Inside;
    public List<HumanoidBodyPart> inActiveHandTypes_Outside;

    /// <summary>
    /// Built in Awake with one container per body part. Every lookup by body part goes through it.
    /// </summary>
    public IDictionary<HumanoidBodyPart, CharacterPartEquipmentContainer> characterRendererDictionary;

    private UserController userController;
    private CharacterMaterialController characterMaterialController;

    private WeaponControllerBase currentMainHandWeapon;
    private WeaponControllerBase currentOffHandWeapon;

    enum HandLayer
    {
        INSIDE,
        OUTSIDE
    };

    private void Awake()
    {
        userController = GetComponent<UserController>();
        characterMaterialController = GetComponent<CharacterMaterialController>();
        characterRendererDictionary = new Dictionary<HumanoidBodyPart, CharacterPartEquipmentContainer>();
        // Inactive children are included so hand variants hidden by ChangeHands still get entries.
        // Add throws if two containers share a bodyPart.
        var characterPartContainers = GetComponentsInChildren<CharacterPartEquipmentContainer>(true);
        foreach (var partContainer in characterPartContainers)
        {
            characterRendererDictionary.Add(partContainer.bodyPart, partContainer);
        }
    }

    private void Start()
    {
        // The blood overlay is registered before any armour is equipped, so every default part
        // receives its material.
        characterMaterialController.InitializeBaseMaterial();
        
        EquipArmour(Default_Helmet);
        EquipArmour(Default_Gloves);
        EquipArmour(Default_Boots);
        EquipArmour(Default_Body);

        UpdateHandsAndIdleAnimation();

        if (!userController.isPlayer)
        {
            userController.aiInstance?.EquipDefaultEquipment();
        }
    }

    /// <summary>
    /// Turns the character into a physics ragdoll. Every container holding a part is moved under a
    /// new object at the character's position, made dynamic, given colliders, and pushed along the
    /// facing direction.
    /// </summary>
    public void LoadRagdoll()
    {
        transform.localScale = Vector3.Scale(transform.localScale, userController.transform.localScale);
        GameObject ragdollInstance = new GameObject(userController.name + " ragdoll");
        ragdollInstance.transform.position = userController.transform.position;

        foreach (var characterBodyPart in characterRendererDictionary.Values)
        {
            // Containers with no child, such as an empty weapon slot, stay in place.
            if (characterBodyPart.transform.childCount < 1) continue;

            // When facing right, the container and its part turn 180 degrees about Y and the joint
            // anchor is rotated to match. Limits of min -30 and max 60 become min -60 and max 30.
            if (userController.charDirection == UserController.Direction.RIGHT)
            {
                characterBodyPart.transform.Rotate(0f, 180f, 0f, Space.Self);
                characterBodyPart.transform.GetChild(0).Rotate(0f, 180f, 0f, Space.Self);
                var hj2d = characterBodyPart.GetComponent<HingeJoint2D>();
                if (hj2d)
                {
                    hj2d.anchor = Quaternion.Euler(0f, 180f, 0f) * hj2d.anchor;
                    var d = hj2d.limits;
                    // Limits are negated and swapped because the mirror reverses the rotation
                    // direction.
                    hj2d.limits = new JointAngleLimits2D {min = -d.max, max = -d.min};
                }
            }

            var rb2D = characterBodyPart.GetComponent<Rigidbody2D>();
            if (rb2D)
            {
                rb2D.bodyType = RigidbodyType2D.Dynamic;
                rb2D.useAutoMass = true;
            }

            characterBodyPart.transform.SetParent(ragdollInstance.transform);
            // Weapon slots are skipped. Other parts get a PolygonCollider2D on their first child,
            // on the Ragdoll layer.
            if (characterBodyPart.bodyPart != HumanoidBodyPart.WEAPON_INSIDE &&
                characterBodyPart.bodyPart != HumanoidBodyPart.WEAPON_OUTSIDE)
            {
                var colliderGo = characterBodyPart.transform.GetChild(0).gameObject;
                colliderGo.AddComponent<PolygonCollider2D>();
                colliderGo.layer = LayerMask.NameToLayer("Ragdoll");
            }
        }

        if (currentMainHandWeapon)
        {
            currentMainHandWeapon.EnableWeaponPhysics();
        }

        if (currentOffHandWeapon)
        {
            currentOffHandWeapon.EnableWeaponPhysics();
        }

        // The UPPERTORSO container must exist and carry a Rigidbody2D. It alone receives the death
        // force along the user's right vector.
        characterRendererDictionary[HumanoidBodyPart.UPPERTORSO].GetComponent<Rigidbody2D>()
            .AddForce(userController.transform.right * userController.deathForce);
    }

    /// <summary>
    /// Idle clip choice: no weapons gives default_idle, and two weapons with a dual override gives
    /// that override. A two-handed main weapon makes both hands grip, may set
    /// two_hander_idleOverride, and returns early, ignoring any off-hand weapon. A one-handed main
    /// weapon alone may set main_hand_only_idleOverride. Any other combination keeps the current
    /// clip, such as the weapon idle just set by EquipWeaponCoroutine.
    /// </summary>
    void UpdateHandsAndIdleAnimation()
    {
        if (!currentMainHandWeapon && !currentOffHandWeapon)
        {
            userController.animOverride["human_idle"] = default_idle;
        }

        if (currentMainHandWeapon && currentOffHandWeapon && dual_wield_idleOverride)
        {
            userController.animOverride["human_idle"] = dual_wield_idleOverride;
        }

        if (currentMainHandWeapon)
        {
            ChangeHands(HandLayer.INSIDE, HumanoidBodyPart.HAND_INSIDE_GRIP);
            if (currentMainHandWeapon.weapon.weaponEquipType == Weapon.WeaponEquipType.TwoHanded)
            {
                ChangeHands(HandLayer.OUTSIDE, HumanoidBodyPart.HAND_OUTSIDE_GRIP);
                if (two_hander_idleOverride)
                {
                    userController.animOverride["human_idle"] = two_hander_idleOverride;
                }

                return;
            }
            else
            {
                if (!currentOffHandWeapon && main_hand_only_idleOverride)
                {
                    userController.animOverride["human_idle"] = main_hand_only_idleOverride;
                }
            }
        }

        // From here, each side grips if it holds a weapon and otherwise shows its plain closed
        // variant.
        if (currentOffHandWeapon)
        {
            ChangeHands(HandLayer.OUTSIDE, HumanoidBodyPart.HAND_OUTSIDE_GRIP);
        }

        if (!currentMainHandWeapon)
        {
            ChangeHands(HandLayer.INSIDE, HumanoidBodyPart.HAND_INSIDE);
        }

        if (!currentOffHandWeapon)
        {
            ChangeHands(HandLayer.OUTSIDE, HumanoidBodyPart.HAND_OUTSIDE);
        }
    }

    /// <summary>
    /// Shows only handTypeTarget among one side's three variants, hides and lists the other two,
    /// and records the shown one as that side's active hand. A target outside the side's set hides
    /// all three.
    /// </summary>
    private void ChangeHands(HandLayer handLayer, HumanoidBodyPart handTypeTarget)
    {
        var inactiveHandList = (handLayer == HandLayer.INSIDE) ? inActiveHandTypes_Inside : inActiveHandTypes_Outside;
        var targetHands = (handLayer == HandLayer.INSIDE) ? insideHands : outsideHands;

        inactiveHandList.Clear();
        foreach (var hand in targetHands)
        {
            var handRenderer = characterRendererDictionary[hand];

            if (hand != handTypeTarget)
            {
                inactiveHandList.Add(hand);
                handRenderer.gameObject.SetActive(false);
            }
            else
            {
                if (handLayer == HandLayer.INSIDE)
                {
                    activeHand_Inside = hand;
                }
                else
                {
                    activeHand_Outside = hand;
                }

                handRenderer.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Changes only empty hands to the skill's hand shape and leaves weapon grips alone.
    /// handOverride must be OPEN, CLOSED or GRIP whenever a hand is empty; any other value leaves
    /// the nullable unset, and .Value throws.
    /// </summary>
    public void UpdateEmptyHandsWithSkillUse(Skill skill)
    {
        HumanoidBodyPart? insideHand = null;
        HumanoidBodyPart? outsideHand = null;
        switch (skill.handOverride)
        {
            case HandType.OPEN:
                insideHand = HumanoidBodyPart.HAND_INSIDE_OPEN;
                outsideHand = HumanoidBodyPart.HAND_OUTSIDE_OPEN;
                break;
            case HandType.CLOSED:
                insideHand = HumanoidBodyPart.HAND_INSIDE;
                outsideHand = HumanoidBodyPart.HAND_OUTSIDE;
                break;
            case HandType.GRIP:
                insideHand = HumanoidBodyPart.HAND_INSIDE_GRIP;
                outsideHand = HumanoidBodyPart.HAND_OUTSIDE_GRIP;
                break;
        }

        if (!currentMainHandWeapon)
        {
            ChangeHands(HandLayer.INSIDE, insideHand.Value);
        }

        if (!currentOffHandWeapon)
        {
            ChangeHands(HandLayer.OUTSIDE, outsideHand.Value);
        }
    }

    public void EquipArmour(Armour armour)
    {
        // A null armour, such as an unset default, changes nothing.
        if (!armour)
        {
            return;
        }

        // The prefab instance only carries the parts. They are moved into the matching containers,
        // and the emptied root is destroyed afterwards.
        var instantiatedArmour = Instantiate(armour.armourPrefab);
        // Only active parts are found. Each part's bodyPart must have a container, or the lookup
        // throws.
        var newCharacterPartsFromEquipmentPrefab = instantiatedArmour
            .GetComponentsInChildren<CharacterPartBase>();
        foreach (var newCharacterPartFromEquipmentPrefab in newCharacterPartsFromEquipmentPrefab)
        {
            var characterPartContainer =
                characterRendererDictionary[newCharacterPartFromEquipmentPrefab.bodyPart];

            // * If character part container has pre-existing child, destroy it.
            if (characterPartContainer.transform.childCount > 0)
            {
                foreach (Transform t in characterPartContainer.transform)
                {
                    // Destroy is deferred until after the current frame's updates, so removing
                    // children here does not disturb the iteration.
                    Destroy(t.gameObject);
                }
            }

            // * Set new character part prefab as child of character part container, instantiate materials array, and initialize visuals
            newCharacterPartFromEquipmentPrefab.transform.SetParent(characterPartContainer.transform, false);
            // The container records the part and sets its sorting order. The material call then
            // assigns the shared effect materials and restarts the material queue, which stops any
            // running effect fade.
            characterPartContainer.InitializeNewBodyPartFromEquipmentPrefab(
                newCharacterPartFromEquipmentPrefab);
            characterMaterialController.InitializeCharacterPartMaterialsForNewEquipment(characterPartContainer);
        }

        Destroy(instantiatedArmour);

        if (armour.itemType == Item.ItemType.GLOVES)
        {
            UpdateHandsAndIdleAnimation();
        }
    }

    public void EquipWeapon(Weapon toBeEquipped, Weapon.WeaponEquipType weaponEquipType)
    {
        if (!toBeEquipped)
        {
            return;
        }

        StartCoroutine(EquipWeaponCoroutine(toBeEquipped, weaponEquipType));
    }

    private IEnumerator EquipWeaponCoroutine(Weapon weaponToBeEquipped, Weapon.WeaponEquipType weaponEquipType)
    {
        // Add equipment prefab to correct equipment container based on weaponSlot.
        HumanoidBodyPart weaponBodyPartID = HumanoidBodyPart.HEAD;
        int weaponSpriteLayer = 0;
        // MainHand and TwoHanded use WEAPON_INSIDE and OffHand uses WEAPON_OUTSIDE. Any other type
        // keeps HEAD, sets no weapon field, and leaves the sprite layer at 0.
        if (weaponEquipType == Weapon.WeaponEquipType.MainHand ||
            weaponEquipType == Weapon.WeaponEquipType.TwoHanded)
        {
            weaponBodyPartID = HumanoidBodyPart.WEAPON_INSIDE;
        }
        else if (weaponEquipType == Weapon.WeaponEquipType.OffHand)
        {
            weaponBodyPartID = HumanoidBodyPart.WEAPON_OUTSIDE;
        }

        // At the end of the frame, objects destroyed earlier in this frame, for example by
        // Unequip, are already gone.
        yield return new WaitForEndOfFrame();
        var weaponPartContainer = characterRendererDictionary[weaponBodyPartID].transform;
        var newWeapon = Instantiate(weaponToBeEquipped.weaponPrefab,
            weaponPartContainer);
        // Dividing by the container's world scale makes the weapon's world scale equal the
        // prefab's local scale: a prefab at 1 under a container at 0.5 gets local scale 2 and
        // world scale 1.
        newWeapon.transform.localScale = new Vector3(newWeapon.transform.localScale.x / weaponPartContainer.transform.lossyScale.x,
            newWeapon.transform.localScale.y / weaponPartContainer.transform.lossyScale.y,
            newWeapon.transform.localScale.z / weaponPartContainer.transform.lossyScale.z);

        newWeapon.transform.position = weaponPartContainer.position;

        // Update wieldedWeapon of corresponding item slot.
        if (weaponBodyPartID == HumanoidBodyPart.WEAPON_INSIDE)
        {
            // The prefab must carry a WeaponControllerBase. Its main-hand or off-hand sprite layer
            // overrides the container's armour sorting order.
            currentMainHandWeapon = newWeapon.GetComponent<WeaponControllerBase>();
            currentMainHandWeapon.Initialize(weaponToBeEquipped, characterMaterialController);
            weaponSpriteLayer = currentMainHandWeapon.mainHandSpriteLayer;
        }
        else if (weaponBodyPartID == HumanoidBodyPart.WEAPON_OUTSIDE)
        {
            currentOffHandWeapon = newWeapon.GetComponent<WeaponControllerBase>();
            currentOffHandWeapon.Initialize(weaponToBeEquipped, characterMaterialController);
            weaponSpriteLayer = currentOffHandWeapon.offHandSpriteLayer;
        }

        // The prefab also needs a CharacterPartBase, which the container records before the shared
        // effect materials are applied.
        var newWeaponController = newWeapon.GetComponent<CharacterPartBase>();
        characterRendererDictionary[weaponBodyPartID].InitializeNewBodyPartFromEquipmentPrefab(newWeaponController, weaponSpriteLayer);
        characterMaterialController.InitializeCharacterPartMaterialsForNewEquipment(characterRendererDictionary[weaponBodyPartID]);
        // The weapon's idle clip is set first. UpdateHandsAndIdleAnimation may then replace it
        // with a two-handed, dual or main-hand-only override.
        userController.animOverride["human_idle"] = weaponToBeEquipped.idleAnimation;
        UpdateHandsAndIdleAnimation();
    }

    /// <summary>
    /// Equips the slot's default, which replaces the current part. Other item types, or a null
    /// default, leave the part unchanged.
    /// </summary>
    public void Unequip(Armour armour)
    {
        switch (armour.itemType)
        {
            case Item.ItemType.HELMET:
                EquipArmour(Default_Helmet);
                break;
            case Item.ItemType.GLOVES:
                EquipArmour(Default_Gloves);
                break;
            case Item.ItemType.BODY:
                EquipArmour(Default_Body);
                break;
            case Item.ItemType.BOOTS:
                EquipArmour(Default_Boots);
                break;
        }
    }

    /// <summary>
    /// MainHand clears the inside weapon slot, and every other value clears the outside one.
    /// </summary>
    public void Unequip(Weapon.WeaponEquipType weaponSlotEquipType)
    {
        if (weaponSlotEquipType == Weapon.WeaponEquipType.MainHand)
        {
            currentMainHandWeapon = null;
            characterRendererDictionary[HumanoidBodyPart.WEAPON_INSIDE].ClearEquipment();
        }
        else
        {
            currentOffHandWeapon = null;
            characterRendererDictionary[HumanoidBodyPart.WEAPON_OUTSIDE].ClearEquipment();
        }

        var weaponPartContainer =
            characterRendererDictionary[weaponSlotEquipType == Weapon.WeaponEquipType.MainHand
                ? HumanoidBodyPart.WEAPON_INSIDE
                : HumanoidBodyPart.WEAPON_OUTSIDE];
        foreach (Transform t in weaponPartContainer.transform)
        {
            Destroy(t.gameObject);
        }

        UpdateHandsAndIdleAnimation();
    }

    /// <summary>
    /// hand selects the weapons: 0 is the main hand, 1 the off hand and 2 both. A main-hand bow
    /// instead receives the HAND_OUTSIDE container's transform and returns, whatever hand is.
    /// </summary>
    public void EnableActiveWeaponEffects(int hand)
    {
        if (currentMainHandWeapon is BowWeaponController bowWeaponController)
        {
            bowWeaponController.StartWeaponEffect(characterRendererDictionary[HumanoidBodyPart.HAND_OUTSIDE]
                .transform);
            return;
        }

        if (hand == 0 || hand == 2)
        {
            if (currentMainHandWeapon)
            {
                currentMainHandWeapon.StartWeaponEffect();
            }
        }

        if (hand == 1 || hand == 2)
        {
            if (currentOffHandWeapon)
            {
                currentOffHandWeapon.StartWeaponEffect();
            }
        }
    }

    public void AlternateEnableActiveWeaponEffects(int hand)
    {
        if (hand == 0 || hand == 2)
        {
            if (currentMainHandWeapon)
            {
                currentMainHandWeapon.AlternateStartWeaponEffect();
            }
        }

        if (hand == 1 || hand == 2)
        {
            if (currentOffHandWeapon)
            {
                currentOffHandWeapon.AlternateStartWeaponEffect();
            }
        }
    }

    public void EnableWeaponSpin(float speed)
    {
        if (currentMainHandWeapon)
        {
            currentMainHandWeapon.StartWeaponSpin(speed);
        }

        if (currentOffHandWeapon)
        {
            currentOffHandWeapon.StartWeaponSpin(speed);
        }
    }

    public void DisableWeaponSpin()
    {
        if (currentMainHandWeapon)
        {
            currentMainHandWeapon.StopWeaponSpin();
        }

        if (currentOffHandWeapon)
        {
            currentOffHandWeapon.StopWeaponSpin();
        }
    }

    public void DisableActiveWeaponEffects(int hand)
    {
        if (hand == 0 || hand == 2)
        {
            if (currentMainHandWeapon)
            {
                currentMainHandWeapon.StopWeaponEffect();
            }
        }

        if (hand == 1 || hand == 2)
        {
            if (currentOffHandWeapon)
            {
                currentOffHandWeapon.StopWeaponEffect();
            }
        }
    }

    /// <summary>
    /// Queued on the material controller, so the fade waits behind pending effect changes and is
    /// cut short if that controller restarts its queue for new equipment.
    /// </summary>
    public void FadeOut()
    {
        characterMaterialController.effectQueue.Enqueue(FadeAllSprites(true));
    }

    public void FadeIn()
    {
        characterMaterialController.effectQueue.Enqueue(FadeAllSprites(false));
    }

    /// <summary>
    /// x steps by 0.1 from 0 while below 1.1, about eleven frames. Mathf.Lerp clamps x, so any
    /// float overshoot still gives the target alpha. Each step passes white at that alpha to
    /// SetColor on every equipped part and to the character canvas's CanvasGroup, which must exist.
    /// </summary>
    public IEnumerator FadeAllSprites(bool isFadeOut)
    {
        var characterCanvasGroup = userController.characterCanvas.GetComponent<CanvasGroup>();
        float startAlpha = 0f;
        float targetAlpha = 1f;
        if (isFadeOut)
        {
            startAlpha = 1f;
            targetAlpha = 0f;
        }

        var p = new MaterialPropertyBlock();
        for (float x = 0; x < 1.1f; x += .1f)
        {
            Color c = new Color(1f, 1f, 1f, Mathf.Lerp(startAlpha, targetAlpha, x));
            foreach (var characterPart in characterRendererDictionary.Values)
            {
                if (characterPart.currentChildEquipmentPart != null)
                {
                    characterPart.currentChildEquipmentPart.SetColor(c);
                }
            }

            characterCanvasGroup.alpha = c.a;
            yield return null;
        }
    }
}
