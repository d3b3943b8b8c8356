/*
 * Plays a portal effect with a spike. Start randomizes the portal's size, spin, starting angle,
 * twirl and noise. A coroutine then opens the portal, drops the spike, raises it and closes the
 * portal again. Shader values go through one reused MaterialPropertyBlock, so the material asset
 * is not changed. Update spins the portal every frame for the object's whole life.
 */
using System.Collections;
using UnityEngine;

public class DimensionalImpaleController : MonoBehaviour
{
    public Renderer portalRenderer;
    public SpriteMask mask;
    public GameObject spike;

    private MaterialPropertyBlock propBlock;
    private Transform portalTransform;
    private float portalSize;
    private float portalRotationSpeed;

    private void Awake()
    {
        this.propBlock = new MaterialPropertyBlock();
    }

    void Start()
    {
        this.portalSize = Random.Range(0.15f, 0.25f);
        this.portalRotationSpeed = Random.Range(0.5f, 1.5f);
        this.portalTransform = this.portalRenderer.transform;
        // Random.Range with int arguments excludes the upper bound, so the angle is a whole degree
        // from 0 to 359 and twirl and noise are ints below 40 and 80.
        portalTransform.Rotate(new Vector3(0, 0, Random.Range(0, 360)));
        portalRenderer.GetPropertyBlock(this.propBlock);
        this.propBlock.SetFloat("_TwirlMagnitude", Random.Range(30, 40));
        this.propBlock.SetFloat("_NoiseScale", Random.Range(60, 80));
        portalRenderer.SetPropertyBlock(this.propBlock);

        StartCoroutine(PortalStartAnimation());
    }

    public void InitializeSpriteMask(int layer)
    {
        this.spike.GetComponent<SpriteRenderer>().sortingOrder = layer;
        this.mask.frontSortingOrder = layer + 1;
        // Puts the mask's range one sorting order on either side of the spike, so the mask covers
        // the spike's order.
        this.mask.backSortingOrder = layer - 1;
    }

    IEnumerator PortalStartAnimation()
    {
        // Expand portal outwards until portal radius is reached
        for (float i = 0f; i <= portalSize; i += 0.01f)
        {
            this.propBlock.SetFloat("_DissolveRadius", i);
            portalRenderer.SetPropertyBlock(this.propBlock);
            yield return null;
        }

        // Spikes falling animation
        Transform spikeTransform = this.spike.transform;
        // Moves 0.3 per frame until local x is at or below zero, so the spike can stop slightly
        // past zero.
        while (spikeTransform.localPosition.x > 0f)
        {
            spikeTransform.localPosition -= new Vector3(0.3f, 0f, 0f);
            yield return null;
        }

        // Spikes rising animation
        yield return new WaitForSeconds(0.5f);
        while (spikeTransform.localPosition.x < 2.2f)
        {
            spikeTransform.localPosition += new Vector3(0.1f, 0, 0);
            yield return null;
        }

        // Shrink portal until 0
        for (float i = portalSize; i > 0f; i -= 0.01f)
        {
            this.propBlock.SetFloat("_DissolveRadius", i);
            portalRenderer.SetPropertyBlock(this.propBlock);
            yield return null;
        }
        // The shrink loop stops once the radius is at or below 0.01, so zero is set here
        // explicitly.
        this.propBlock.SetFloat("_DissolveRadius", 0f);
        portalRenderer.SetPropertyBlock(this.propBlock);
    }

    // Update is called once per frame
    void Update()
    {
        this.portalTransform.Rotate(new Vector3(0, 0, this.portalRotationSpeed));
    }
}
