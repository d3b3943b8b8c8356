/*
 * Spawns particle effects under this object for each character part and keeps their shape modules
 * bound to whatever equipment renderer that part currently holds. AddBodyParticleSystem
 * instantiates a prefab, points every child system's shape at the part's equipped renderer and
 * records the systems against the container. UpdateParticleSystemShapes re-points them later, and
 * StartAllParticles and StopAllParticles play or stop them in bulk. The dictionary keyed by
 * container is the shared state. A container must be added exactly once before any update, because
 * Dictionary.Add throws on a duplicate key and the indexer throws on a missing one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterParticleParentController : MonoBehaviour
{
    /// <summary>
    /// One entry per registered part container, holding every ParticleSystem found under its
    /// spawned prefab, nested children included.
    /// </summary>
    IDictionary<CharacterPartEquipmentContainer, ParticleSystem[]> characterParticleDictionary = new Dictionary<CharacterPartEquipmentContainer, ParticleSystem[]>();
    public void AddBodyParticleSystem(CharacterPartEquipmentContainer characterPartContainer, GameObject characterParticlePrefab)
    {
        GameObject particleParentPrefab = Instantiate(characterParticlePrefab, transform);
        // Naming the spawned object after the body part makes each part's effect easy to pick out
        // in the hierarchy.
        particleParentPrefab.name = characterPartContainer.bodyPart.ToString();
        ParticleSystem[] particleSystems = particleParentPrefab.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            // ShapeModule is a struct, but it proxies the particle system, so fields set on this
            // copy inside SetParticleShape still change the live system.
            var shapeModule = particleSystem.shape;
            characterPartContainer.currentChildEquipmentPart.SetParticleShape(shapeModule);
        }
        characterParticleDictionary.Add(characterPartContainer, particleSystems);
    }
    /// <summary>
    /// Call this after a part's equipment changes so the particles follow the new renderer; the
    /// container must already be registered or the lookup throws. A part with no equipped child
    /// keeps its shapes.
    /// </summary>
    public void UpdateParticleSystemShapes(CharacterPartEquipmentContainer characterPartContainer)
    {
        Debug.Log(characterPartContainer);
        if (characterPartContainer.currentChildEquipmentPart == null)
        {
            return;
        }
        ParticleSystem[] particleSystems = characterParticleDictionary[characterPartContainer];
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            var shapeModule = particleSystem.shape;
            characterPartContainer.currentChildEquipmentPart.SetParticleShape(shapeModule);
        }
    }
    public void StartAllParticles(List<HumanoidBodyPart> inActiveHandTypes_Inside, List<HumanoidBodyPart> inActiveHandTypes_Outside)
    {
        // Each registered part takes one of three branches: parts with nothing equipped are
        // stopped, parts whose body part appears in either inactive list are stopped, and all
        // others play. For example, a hand listed only in inActiveHandTypes_Outside stops even
        // while it holds equipment.
        foreach (KeyValuePair<CharacterPartEquipmentContainer, ParticleSystem[]> characterParticle in characterParticleDictionary)
        {
            if (characterParticle.Key.currentChildEquipmentPart == null)
            {
                for (int i = 0; i < characterParticle.Value.Length; i++)
                {
                    characterParticle.Value[i].Stop();
                }
                continue;
            }
            if (inActiveHandTypes_Inside.Contains(characterParticle.Key.bodyPart) || inActiveHandTypes_Outside.Contains(characterParticle.Key.bodyPart))
            {
                for (int i = 0; i < characterParticle.Value.Length; i++)
                {
                    characterParticle.Value[i].Stop();
                }
                continue;
            }
            else
            {
                for (int i = 0; i < characterParticle.Value.Length; i++)
                {
                    characterParticle.Value[i].Play();
                }
            }
        }
    }
    public void StopAllParticles()
    {
        // Stops every registered system regardless of equipment state; the registrations are kept,
        // so a later StartAllParticles can play them again.
        foreach(ParticleSystem[] particleSystems in characterParticleDictionary.Values)
        {
            foreach(ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Stop();
            }
        }
    }
}
