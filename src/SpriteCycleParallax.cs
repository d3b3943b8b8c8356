/*
 * Drives a SpriteCycle from a target, by default the main camera, scaling its x into endless
 * scrolling and its y into this object's height for parallax.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteCycle))]
public class SpriteCycleParallax : MonoBehaviour
{
    public Transform target;
    public Vector2 factor;
    SpriteCycle spriteCicle;

    void Awake()
    {
        spriteCicle = GetComponent<SpriteCycle>();
    }

    void Start()
    {
        if (!target && Camera.main)
        {
            target = Camera.main.transform;
        }
    }

    void Update()
    {
        if (target && spriteCicle)
        {
            // X: (Infinite Scroll)
            spriteCicle.position = target.position.x * factor.x;
            // Y:
            var p = transform.localPosition;
            // Y is set outright from the target, not added to.
            p.y = target.position.y * factor.y;
            transform.localPosition = p;
        }
    }
}
