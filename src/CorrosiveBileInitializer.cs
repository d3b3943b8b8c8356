/*
 * Randomizes a bile debris object's scale, starting rotation, spin rate and tint when it is set
 * up. Each frame it spins the mesh and moves the drip particles to the object's position. The drip
 * particles are unparented at setup, so they follow only by position and are not scaled or rotated
 * with the debris. On destroy they are stopped rather than destroyed.
 */
using UnityEngine;

public class CorrosiveBileInitializer : SkillSecondaryInitializerBase {
    [Space(10)]
    public MeshRenderer meshRenderer;
    public ParticleSystem dripParticles;

    public float angularVelocityRange = 50f;

    [Space(10)]
    public Color randomColorMultiplier1;
    public Color randomColorMultiplier2;

    private Transform meshRendererTransform;
    private Transform dripParticlesTransform;

    private float angularVelocity;

    public override void InitializeSkillSecondary() {

        // taking drip particles transform off parented transform
        dripParticles.transform.SetParent(null);

        TrailRenderer tr = GetComponent<TrailRenderer>();

        meshRendererTransform = meshRenderer.transform;
        dripParticlesTransform = dripParticles.transform;

        // Scale is multiplied by a random factor between 0.5 and 2.
        transform.localScale *= Random.Range(0.5f, 2f);
        meshRendererTransform.rotation *= Quaternion.Euler(0f, 0f, Random.Range(0, 360));
        // The spin is in degrees per frame, positive or negative, up to angularVelocityRange.
        angularVelocity = Random.Range(-angularVelocityRange, angularVelocityRange);

        // change color on debris and strip of trail renderer
        var randomColorLerp = Color.Lerp(randomColorMultiplier1, randomColorMultiplier2, Random.Range(0f, 1f));

        // A property block tints only this renderer; the base colour is read from the shared
        // material and multiplied by the random tint.
        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        meshRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetColor("_Color", meshRenderer.sharedMaterial.GetColor("_Color") * randomColorLerp);
        meshRenderer.SetPropertyBlock(propertyBlock);

        Gradient trailRenderderGradient = tr.colorGradient;
        GradientColorKey[] keys = trailRenderderGradient.colorKeys;
        // Only the first colour key of the trail is tinted; the edited keys are written back into
        // the gradient, and the gradient onto the trail.
        keys[0].color = keys[0].color * randomColorLerp;
        trailRenderderGradient.SetKeys(keys, trailRenderderGradient.alphaKeys);
        tr.colorGradient = trailRenderderGradient;
    }

    private void OnDestroy() {
        // The drip particles may already be gone by the time this object is destroyed.
        if (dripParticles) {
            dripParticles.Stop();
        }
    }

    private void Update() {
        // Needed every frame because the drip particles no longer have this object as parent.
        dripParticlesTransform.position = transform.position;
        meshRendererTransform.rotation *= Quaternion.Euler(0f, 0f, angularVelocity);
    }
}
