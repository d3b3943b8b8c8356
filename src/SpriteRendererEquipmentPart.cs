/*
 * Adapts a plain SpriteRenderer to the CharacterPartBase interface, in the same way as the
 * sprite-mesh part. Colour goes to a weapon controller when one is attached, materials and sort
 * order go to the renderer, and particle shapes emit from the sprite.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererEquipmentPart : CharacterPartBase
{
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    public override Renderer GetRenderer()
    {
        return spriteRenderer;
    }

    public override Color GetColor()
    {
        return spriteRenderer.color;
    }

    public override void SetColor(Color color)
    {
        if (GetComponent<WeaponControllerBase>() is WeaponControllerBase weaponController)
        {
            weaponController.SetWeaponColor(color);
        }
        else
        {
            spriteRenderer.color = color;
        }
    }

    public override void SetMaterials(Material[] materials)
    {
        // sharedMaterials repoints the renderer at these materials without creating per-renderer
        // copies.
        spriteRenderer.sharedMaterials = materials;
    }

    public override void SetParticleShape(ParticleSystem.ShapeModule shapeModule)
    {
        // Clears any skinned-mesh target left by a sprite-mesh part before the shape type is
        // switched.
        shapeModule.skinnedMeshRenderer = null;
        shapeModule.shapeType = ParticleSystemShapeType.SpriteRenderer;
        shapeModule.spriteRenderer = spriteRenderer;
    }

    public override void SetSpriteLayer(int layer)
    {
        spriteRenderer.sortingOrder = layer;
    }
}
