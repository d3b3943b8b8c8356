using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fades its sprites from solid to dissolved over about 34 frames, then destroys its own
/// GameObject.
/// </summary>
public class BloodController : MonoBehaviour
{
    public Color bloodColor;
    [SerializeField]
    private List<Renderer> bloodRenderers;
    private MaterialPropertyBlock _propBlock;

    void Awake()
    {
        _propBlock = new MaterialPropertyBlock();
        // Fills the serialized list with every Renderer in this object and its children.
        GetComponentsInChildren<Renderer>(bloodRenderers);

    }
	
	void Start()
    {
        bloodRenderers.ForEach(x => 
        {
            x.GetPropertyBlock(_propBlock);

            // bloodColor is scaled in place for each renderer, so darkening compounds; with
            // factors 0.8 then 0.9 the second renderer gets 0.72 of the original brightness.
            float randMag = Random.Range(0.7f, 1f);
            bloodColor.r *= randMag;
            bloodColor.g *= randMag;
            bloodColor.b *= randMag;
            
            _propBlock.SetColor("_Color", bloodColor);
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
            // Steps of 0.03 per frame end the loop after 34 frames, since 34 × 0.03 passes 1.
            dissolveMagnitude += 0.03f;
        }

        Destroy(gameObject);
    }
}
