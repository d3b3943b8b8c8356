/*
 * Animates a 2D bow: a three-point LineRenderer draws the string between two bone tips, and two IK
 * targets bend the limbs. StartWeaponEffect makes LateUpdate pull the string's middle point to the
 * given hand and push both IK targets outward each frame. StopWeaponEffect ends that and eases
 * string and limbs back to the rest positions cached in Awake. Update hides the string when the
 * sprite is nearly transparent, and SetWeaponColor tints the materials and matches the string's
 * alpha.
 */
using System.Collections;
using UnityEngine;
using Anima2D;

public class BowWeaponController : WeaponControllerBase
{
    private MaterialPropertyBlock m_PropBlock;
    /// <summary>
    /// Created on first use and reused for every material, since each loop pass refills it from
    /// that material first.
    /// </summary>
    private MaterialPropertyBlock propBlock
    {
        get
        {
            if (m_PropBlock == null)
            {
                m_PropBlock = new MaterialPropertyBlock();
            }
            return m_PropBlock;
        }
    }

    public LineRenderer stringRenderer;
    public GameObject upperLimbIK;
    public GameObject lowerLimbIK;
    public Bone2D upperBone;
    public Bone2D lowerBone;

    
    private bool isStringMoving;
    private Vector3 bowStringOriginalPosition;
    private Vector3 upperLimbIKOriginalPosition;
    private Vector3 lowerLimbIKOriginalPosition;
    private SpriteMeshInstance spriteMeshInstance;
    private void Awake()
    {
        // Rest positions are captured once here, so the string and IK targets must be in their
        // rest pose when the object wakes.
        bowStringOriginalPosition = stringRenderer.GetPosition(1);
        upperLimbIKOriginalPosition = upperLimbIK.transform.localPosition;
        lowerLimbIKOriginalPosition = lowerLimbIK.transform.localPosition;
        spriteMeshInstance = GetComponent<SpriteMeshInstance>();
    }

    public override void StartWeaponEffect(Transform t)
    {
        StartStringMovement(t);
    }

    public override void StopWeaponEffect()
    {
        StopStringMovement();
    }

    private Transform bowStringHand;
    private Coroutine returnCoroutine;
    private void StartStringMovement(Transform _bowStringHand)
    {
        if (returnCoroutine != null)
        {
            StopCoroutine(returnCoroutine);
        }
        isStringMoving = true;
        bowStringHand = _bowStringHand;
    }
    
    private void StopStringMovement()
    {
        isStringMoving = false;
        // StopStringMovement clears the flag first so LateUpdate stops pulling the string while it
        // eases back; an earlier return still running is stopped first.
        if (returnCoroutine != null)
        {
            StopCoroutine(returnCoroutine);
        }
        returnCoroutine = StartCoroutine(MoveBowToOriginalPositionCoroutine());
    }

    private IEnumerator MoveBowToOriginalPositionCoroutine()
    {
        float t = 0;
        while (t < 1)
        {
            // The lerp factor t × 5 reaches 1 after about 0.2 seconds, snapping each position to
            // rest; the loop keeps assigning them until t reaches 1.
            t += Time.deltaTime;
            stringRenderer.SetPosition(1, Vector3.Lerp(stringRenderer.GetPosition(1), 
                bowStringOriginalPosition, t * 5));
            upperLimbIK.transform.localPosition = Vector3.Lerp(upperLimbIK.transform.localPosition, 
                upperLimbIKOriginalPosition, t * 5);
            lowerLimbIK.transform.localPosition = Vector3.Lerp(lowerLimbIK.transform.localPosition, 
                lowerLimbIKOriginalPosition, t * 5);
            yield return null;
        }
    }

    private void Update ()
    {
        // At 0.1 alpha or below the string is hidden and the rest of Update is skipped.
        if (spriteMeshInstance.color.a <= 0.1f)
        {
            stringRenderer.gameObject.SetActive(false);
            return;
        }

        if (!stringRenderer.gameObject.activeSelf)
        {
            stringRenderer.gameObject.SetActive(true);
        }
    }

    private void LateUpdate()
    {
        // The string ends follow the bone tips every frame, converted into the renderer's local
        // space.
        stringRenderer.SetPosition(0, stringRenderer.transform.InverseTransformPoint(upperBone.endPosition));
        stringRenderer.SetPosition(2, stringRenderer.transform.InverseTransformPoint(lowerBone.endPosition));
        
        if (isStringMoving && bowStringHand)
        {
            stringRenderer.SetPosition(1, stringRenderer.transform.InverseTransformPoint(bowStringHand.position));
            // The IK targets move 0.05 along x every frame while drawing, so the bend grows with
            // the number of frames the draw lasts.
            upperLimbIK.transform.localPosition += new Vector3(0.05f, 0, 0);
            lowerLimbIK.transform.localPosition += new Vector3(0.05f, 0, 0);
        }
    }
    
    public override void SetWeaponColor(Color c)
    {
        for (int i = 0; i < spriteMeshInstance.cachedRenderer.sharedMaterials.Length; i++)
        {
            spriteMeshInstance.cachedRenderer.GetPropertyBlock(propBlock, i);
            propBlock.SetColor("_Color", c);
            spriteMeshInstance.cachedRenderer.SetPropertyBlock(propBlock, i);
        }

        // The gradient is edited and assigned back so the renderer takes the new alpha; its
        // colours are left as they were.
        Gradient gradient = stringRenderer.colorGradient;
        GradientAlphaKey[] alphaKeys = gradient.alphaKeys;

        for (int i = 0; i < alphaKeys.Length; i++)
        {
            alphaKeys[i].alpha = c.a;
        }

        gradient.alphaKeys = alphaKeys;
        stringRenderer.colorGradient = gradient;
    }
}
