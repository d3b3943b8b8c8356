/*
 * Tints each child renderer of a blood effect with its own shade of bloodColor, then dissolves
 * them together and destroys the object. One MaterialPropertyBlock is shared: each renderer's
 * block is read into it, changed and written back, so per-renderer values are kept without
 * creating material instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodController : MonoBehaviour
{
    public Color bloodColor;
    [SerializeField]
    private List<Renderer> bloodRenderers;
    private MaterialPropertyBlock _propBlock;

    void Awake()
    {
        _propBlock = new MaterialPropertyBlock();
        GetComponentsInChildren<Renderer>(bloodRenderers);

    }
	
	void Start()
    {
        bloodRenderers.ForEach(x => 
        {
            x.GetPropertyBlock(_propBlock);

            // Each renderer gets its own shade of bloodColor, 0.7 to 1 of its brightness.
            float randMag = Random.Range(0.7f, 1f);
            Color shade = bloodColor;
            shade.r *= randMag;
            shade.g *= randMag;
            shade.b *= randMag;
            
            _propBlock.SetColor("_Color", shade);
            x.SetPropertyBlock(_propBlock);
        });

        StartCoroutine(nameof(FadeAwayBlood)); 
    }

    public IEnumerator FadeAwayBlood()
    {
        float dissolveMagnitude = 0;
        
        while(dissolveMagnitude < 1)
        {
            bloodRenderers.ForEach(x => 
            {
               x.GetPropertyBlock(_propBlock);
               _propBlock.SetFloat("_DissolveMagnitude", dissolveMagnitude); 
               x.SetPropertyBlock(_propBlock);
            });

            yield return null;
            // The magnitude is 0 on the first frame and rises 0.03 per frame, so the loop runs
            // about 34 frames before the object is destroyed.
            dissolveMagnitude += 0.03f;
        }

        Destroy(gameObject);
    }
}
