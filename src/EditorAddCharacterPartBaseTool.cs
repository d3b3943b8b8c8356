/*
 * Provides inspector context-menu commands that bulk-edit the renderers beneath this object. Each
 * command gathers matching components with GetComponentsInChildren, which searches this object and
 * its active descendants. The commands add equipment-part components to each SpriteRenderer or
 * Anima2D SpriteMeshInstance, add part containers, convert sprite-renderer parts into containers,
 * and toggle renderer visibility.
 */
using Anima2D;
using UnityEngine;

public class EditorAddCharacterPartBaseTool : MonoBehaviour
{
    /// <summary>
    /// Appears in this component's context menu in the inspector and adds one
    /// SpriteRendererEquipmentPart per SpriteRenderer found.
    /// </summary>
    [ContextMenu("Add SpriteRendererBodyPart")]
    public void AddSpriteRendererBodyPart()
    {
        var SpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite_renderer in SpriteRenderers)
        {
            var component = sprite_renderer.gameObject.AddComponent<SpriteRendererEquipmentPart>();
        }
    }

    [ContextMenu("Add CharacterPart")]
    public void AddCharacterPart()
    {
        var SpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite_renderer in SpriteRenderers)
        {
            var component = sprite_renderer.gameObject.AddComponent<CharacterPartEquipmentContainer>();
        }
    }

    [ContextMenu("Add SpriteMeshInstanceBodyPart")]
    public void AddSpriteMeshInstanceBodyPart()
    {
        var SpriteRenderers = GetComponentsInChildren<SpriteMeshInstance>();
        foreach (var sprite_renderer in SpriteRenderers)
        {
            var component = sprite_renderer.gameObject.AddComponent<SpriteMeshInstanceEquipmentPart>();
        }
    }

    [ContextMenu("Convert SpriteRenderer To CharacterPart")]
    public void ConvertSpriteRendererToCharacterPart()
    {
        var spriteRendererParts = GetComponentsInChildren<SpriteRendererEquipmentPart>();
        foreach (var spriteRendererPart in spriteRendererParts)
        {
            // The body part is copied across before the old component is removed, because it is
            // read from that component.
            var characterPart = spriteRendererPart.gameObject.AddComponent<CharacterPartEquipmentContainer>();
            characterPart.bodyPart = spriteRendererPart.bodyPart;

            // DestroyImmediate is used because these commands run in the editor, where Destroy is
            // not allowed outside play mode.
            DestroyImmediate(spriteRendererPart);
        }
    }

    [ContextMenu("Disable SpriteRenderers")]
    public void DisableSpriteRenderers()
    {
        // Only the renderer is toggled; the GameObjects stay active, so their other components
        // keep running.
        var SpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite_renderer in SpriteRenderers)
        {
            sprite_renderer.enabled = false;
        }
    }

    [ContextMenu("Enable SpriteRenderers")]
    public void EnableSpriteRenderers()
    {
        var SpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite_renderer in SpriteRenderers)
        {
            sprite_renderer.enabled = true;
        }
    }
}
