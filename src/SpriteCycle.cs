/*
 * Lays sprites end to end and shifts them by a scroll position, wrapping each around the row's
 * total width so the strip repeats endlessly, in the editor too.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SpriteCycle : MonoBehaviour
{
    public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
    [Range(0, 1)]
    public float offset;
    float totalWidth = 1;
    float mPosition = 0;

    public float position
    {
        get
        {
            return mPosition;
        }
        set
        {
            var scaleX = transform.localScale.x;
            mPosition = value;
            if (scaleX > 0)
            {
                // Dividing by the x scale turns world distance into local units; a zero or
                // negative scale skips it.
                mPosition /= scaleX;
            }

            // Set sprite spacing
            Vector3 pos = Vector3.zero;
            totalWidth = 0;
            for (int i = 0; i < spriteRenderers.Count; ++i)
            {
                var sprite = spriteRenderers[i];
                if (sprite && sprite.sprite)
                {
                    sprite.transform.localPosition = pos;
                    pos.x += sprite.sprite.bounds.size.x;
                    totalWidth += sprite.sprite.bounds.size.x;
                }
            }

            // Adjust to position
            var localP = mPosition % totalWidth;
            for (int i = 0; i < spriteRenderers.Count; ++i)
            {
                var sprite = spriteRenderers[i];
                if (sprite && sprite.sprite)
                {
                    // Two sprites 2 wide give totalWidth 4; position 5 gives localP 1, moving the
                    // sprites from 0 and 2 to 1 and 3.
                    var p = sprite.transform.localPosition + Vector3.right * localP;
                    // A sprite fully past the left edge jumps forward one row length; one past the
                    // right end jumps back.
                    if (p.x <= -sprite.sprite.bounds.size.x)
                    {
                        p.x += totalWidth;
                    }
                    else if (p.x > totalWidth)
                    {
                        p.x -= totalWidth;
                    }

                    // offset slides the whole strip left by that fraction of its width.
                    p.x -= offset * totalWidth;

                    sprite.transform.localPosition = p;
                }
            }
        }
    }

    void Awake()
    {
        position = 0;
    }

    void OnValidate()
    {
        position = 0;
    }
}
