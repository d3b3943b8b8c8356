/*
 * Abstract base for weapon visuals: subclasses supply start, stop and colour effects, while
 * Initialize stores the owning weapon and material controller. Alternate effects and spin do
 * nothing by default, so only controllers that override them react.
 */
using UnityEngine;

public abstract class WeaponControllerBase : MonoBehaviour
{
    [HideInInspector]
    public Weapon weapon;

    [Space(10)]
    public int mainHandSpriteLayer = -5;
    public int offHandSpriteLayer = 7;

    [SerializeField]
    private Collider2D weaponCollider = default;
    [SerializeField]
    private Rigidbody2D weaponRigidbody = default;

    protected CharacterMaterialController characterMaterialController;

    public abstract void StartWeaponEffect(Transform t = null);

    public abstract void StopWeaponEffect();

    public abstract void SetWeaponColor(Color c);

    public void Initialize(Weapon _Weapon, CharacterMaterialController _characterMaterialController)
    {
        weapon = _Weapon;
        characterMaterialController = _characterMaterialController;
    }

    public virtual void EnableWeaponPhysics()
    {
        // Switches the weapon to a dynamic body with its collider on, so physics moves it from
        // then on.
        weaponRigidbody.bodyType = RigidbodyType2D.Dynamic;
        weaponCollider.enabled = true;
    }

    public virtual void AlternateStartWeaponEffect() { }

    public virtual void StartWeaponSpin(float speed) { }

    public virtual void StopWeaponSpin() { }
}
