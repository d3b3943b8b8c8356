/*
 * Base for each equippable body-part piece: bodyPart chooses its container, and the abstract
 * members expose renderer, materials, colour, sorting layer and particle shape.
 */
using UnityEngine;
using UnityEngine.Serialization;

public abstract class CharacterPartBase : MonoBehaviour
{
    public HumanoidBodyPart bodyPart;

    public abstract Renderer GetRenderer();
    public abstract void SetParticleShape(ParticleSystem.ShapeModule shapeModule);
    public abstract void SetMaterials(Material[] materials);
    public abstract Color GetColor();
    public abstract void SetColor(Color color);
    public abstract void SetSpriteLayer(int layer);
}
