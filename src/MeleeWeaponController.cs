/*
 * Drives a melee weapon's visuals: slash and stab trails, and a spin. A start call instantiates a
 * trail under the middle or tip point and starts it following this weapon. StopWeaponEffect waits
 * stopDelay seconds and then stops whichever trails exist. StartWeaponSpin rotates the weapon
 * every frame until StopWeaponSpin eases it back to the rotation recorded when the spin began.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class MeleeWeaponController : WeaponControllerBase
{
    [Header("Weapon Trail Prefabs")]
    public GameObject slashWeaponTrail;

    public GameObject stabWeaponTrail;

    [Header("Weapon Trail Positions")]
    public Transform middle;

    public Transform tip;

    [SerializeField]
    private float slashWidth = 2.0f;

    [SerializeField]
    private float stopDelay;

    private Transform transform;

    private GameObject middleTrail;
    private GameObject tipTrail;
    private Quaternion originalRotation;

    private Coroutine currentSpinCoroutine;
    private float rotateSpeed;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        transform = GetComponent<Transform>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    #region Base functions

    public override void StartWeaponEffect(Transform t)
    {
        // Passing false keeps the prefab's offsets relative to the middle point rather than its
        // world position.
        middleTrail = Instantiate(slashWeaponTrail, middle, false);
        middleTrail.GetComponent<LineRenderer>().widthMultiplier = slashWidth;
        middleTrail.GetComponent<CustomTrailRenderer>().StartTrail(transform);
    }
    public override void AlternateStartWeaponEffect()
    {
        tipTrail = Instantiate(stabWeaponTrail, tip);
        tipTrail.GetComponent<CustomTrailRenderer>().StartTrail(transform);
    }

    public override void StopWeaponEffect()
    {
        StartCoroutine(StopWeaponEffectCoroutine());
    }

    public override void StartWeaponSpin(float speed)
    {
        rotateSpeed = speed;
        currentSpinCoroutine = StartCoroutine(StartSpinCoroutine(speed));
    }

    public override void StopWeaponSpin()
    {
        // Needs a prior StartWeaponSpin, since the spin coroutine handle is only set there.
        StopCoroutine(currentSpinCoroutine);
        StartCoroutine(StopSpinCoroutine());
    }
    #endregion

    #region Coroutines
    private IEnumerator StopWeaponEffectCoroutine()
    {
        yield return new WaitForSeconds(stopDelay);
        if (middleTrail)
        {
            middleTrail.GetComponent<CustomTrailRenderer>().StopTrail();
        }
        if (tipTrail)
        {
            tipTrail.GetComponent<CustomTrailRenderer>().StopTrail();
        }
    }

    private IEnumerator StartSpinCoroutine(float speed)
    {
        originalRotation = transform.localRotation;

        while (true)
        {
            // Adds speed degrees around z every frame, so the spin rate follows the frame rate.
            transform.localRotation *= Quaternion.Euler(0, 0, speed);

            yield return null;
        }
    }

    private IEnumerator StopSpinCoroutine()
    {
        while (transform.localRotation != originalRotation)
        {
            // Turns back by at most rotateSpeed degrees per frame, the same step used for
            // spinning, then snaps to the exact start rotation.
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, 
                originalRotation, rotateSpeed);
            yield return null;
        }
        transform.localRotation = originalRotation;
    }
    #endregion

    public override void SetWeaponColor(Color c)
    {
        spriteRenderer.color = c;
    }
}
