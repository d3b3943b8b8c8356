/*
 * Adapts an Anima2D SpriteMeshInstance to the CharacterPartBase interface, so equipment code can
 * recolour it, swap its materials, set its sort order and emit particles from it. Particle shapes
 * use its cached renderer as a skinned mesh. Colour goes to a weapon controller on the same object
 * when one exists.
 */
using Anima2D;
using UnityEngine;

[RequireComponent(typeof(SpriteMeshInstance))]
public class SpriteMeshInstanceEquipmentPart : CharacterPartBase
{
    private SpriteMeshInstance spriteMeshInstance;

    void Awake()
    {
        spriteMeshInstance = GetComponent<SpriteMeshInstance>();
        spriteMeshInstance.OnWillRenderObject();
    }

    public override Renderer GetRenderer()
    {
        return spriteMeshInstance.cachedRenderer;
    }

    public override Color GetColor()
    {
        return spriteMeshInstance.color;
    }

    public override void SetColor(Color color)
    {
        // When a weapon controller is on this object it receives the colour, and the mesh colour
        // is left alone.
        if(GetComponent<WeaponControllerBase>() is WeaponControllerBase weaponController)
        {
            weaponController.SetWeaponColor(color);
        }
        else
        {
            spriteMeshInstance.color = color;
        }
    }

    public override void SetMaterials(Material[] materials)
    {
        spriteMeshInstance.sharedMaterials = materials;
    }

    public override void SetParticleShape(ParticleSystem.ShapeModule shapeModule)
    {
        // Clearing the sprite target first means a shape bound earlier by a sprite-renderer part
        // does not keep its old target.
        shapeModule.spriteRenderer = null;
        shapeModule.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
        // The as cast yields null if the cached renderer is not a SkinnedMeshRenderer, leaving the
        // shape with no mesh.
        shapeModule.skinnedMeshRenderer = spriteMeshInstance.cachedRenderer as SkinnedMeshRenderer;
        // Particles keep their own colour instead of sampling the mesh's vertex colours.
        shapeModule.useMeshColors = false;
    }

    public override void SetSpriteLayer(int layer)
    {
        spriteMeshInstance.sortingOrder = layer;
    }
}
