/*
 * Runs per-character material effects, such as the blood overlay, as extra materials shared by
 * every equipped body part, and fades each effect's _EffectMagnitude shader value per renderer.
 * Each effect gets one slot in a material array that grows as effects are added, and that slot
 * number is the material index used for its property blocks. Magnitude changes are queued as
 * coroutines, and a scheduler started in Awake runs them one at a time, so a later change waits
 * for earlier fades to finish. When a part gets new equipment, the scheduler restarts and every
 * stored magnitude is queued again so the new renderer receives it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CharacterPartController))]
public class CharacterMaterialController : MonoBehaviour
{
    /// <summary>
    /// Registered first by InitializeBaseMaterial; unlike other effects, it is never handed to
    /// RemoveCharacterEffect when its magnitude reaches zero.
    /// </summary>
    public CharacterEffect bloodOverlay;

    /// <summary>
    /// index is the effect's slot in materialInstances. magnitudeValue and magnitudeMaxValue keep
    /// the last raw value and maximum requested, so they can be replayed onto newly equipped parts.
    /// </summary>
    private class CharacterMaterialEntry
    {
        public int index;
        public float magnitudeValue;
        public float magnitudeMaxValue = 1f;
        public CharacterParticleParentController particleParentController;

        public CharacterMaterialEntry(int index, CharacterParticleParentController particleParentController)
        {
            this.index = index;
            this.particleParentController = particleParentController;
        }
    }

    private IDictionary<CharacterEffect, CharacterMaterialEntry> characterMaterialDictionary =
        new Dictionary<CharacterEffect, CharacterMaterialEntry>();

    private CharacterPartController characterPartController;
    /// <summary>
    /// Starts empty and is replaced by a copy one slot longer for each new effect, then assigned to
    /// every equipped part.
    /// </summary>
    private Material[] materialInstances = new Material[0];

    public Queue<IEnumerator> effectQueue = new Queue<IEnumerator>();

    /// <summary>
    /// Starts one queued routine and waits until it finishes before dequeuing the next; when the
    /// queue is empty it checks again next frame.
    /// </summary>
    private IEnumerator QueueScheduler()
    {
        while (true)
        {
            if (effectQueue.Count > 0)
            {
                yield return StartCoroutine(effectQueue.Dequeue());
            }
            else
            {
                yield return null;
            }
        }
    }

    private void Awake()
    {
        characterPartController = GetComponent<CharacterPartController>();
        StartCoroutine(QueueScheduler());
    }

    public void InitializeBaseMaterial()
    {
        AddCharacterEffect(bloodOverlay);
    }

    public void InitializeCharacterPartMaterialsForNewEquipment(
        CharacterPartEquipmentContainer characterPartContainer)
    {
        // Stopping every coroutine on this component also ends any fade in progress, including
        // fades queued by CharacterPartController. The running routine was already dequeued, so it
        // is not resumed, but waiting entries stay queued for the new scheduler.
        StopAllCoroutines();
        StartCoroutine(QueueScheduler());
        characterPartContainer.currentChildEquipmentPart.SetMaterials(materialInstances);
        // Queues each effect's last raw value and maximum again, so the newly equipped renderer
        // gets every effect's magnitude.
        foreach (var characterMaterialEntryPair in characterMaterialDictionary)
        {
            ChangeMaterialEffectMagnitude(characterMaterialEntryPair.Key,
                characterMaterialEntryPair.Value.magnitudeValue, characterMaterialEntryPair.Value.magnitudeMaxValue);

            if (characterMaterialEntryPair.Key.characterParticlePrefab)
            {
                characterMaterialEntryPair.Value.particleParentController.UpdateParticleSystemShapes(
                    characterPartContainer);
            }
        }
    }

    void UpdateAllCharacterMaterials()
    {
        foreach (var partEquipmentContainer in characterPartController.characterRendererDictionary.Values)
        {
            if (partEquipmentContainer.currentChildEquipmentPart != null)
            {
                partEquipmentContainer.currentChildEquipmentPart.SetMaterials(materialInstances);
            }
        }
    }

    void AddCharacterEffect(CharacterEffect characterEffect)
    {
        CharacterMaterialEntry characterMaterialEntry;
        if (characterMaterialDictionary.TryGetValue(characterEffect, out characterMaterialEntry))
        {
            // An entry whose index is not -1 already has its slot, so a repeat call does nothing.
            if (characterMaterialEntry.index != -1)
            {
                return;
            }
            characterMaterialEntry.index = AddToMaterialArray(characterEffect);
        }
        else
        {
            // The slot is taken before the entry is added to the dictionary. AddToMaterialArray
            // appends only for effects not yet in it, so swapping these steps would leave the
            // effect without a material.
            var materialsArrayIndex = AddToMaterialArray(characterEffect);
            
            var effectParticleGO = new GameObject(
                GetComponent<UserController>().CharacterName + "effect: " + characterEffect,
                typeof(CharacterParticleParentController));
            
            characterMaterialDictionary.Add(characterEffect,
                new CharacterMaterialEntry(materialsArrayIndex, effectParticleGO.GetComponent<CharacterParticleParentController>()));

            if (characterEffect.characterParticlePrefab)
            {
                var particleController = effectParticleGO.GetComponent<CharacterParticleParentController>();
                foreach (var partEquipmentContainer in characterPartController.characterRendererDictionary
                    .Values)
                {
                    if (partEquipmentContainer.currentChildEquipmentPart != null)
                    {
                        particleController.AddBodyParticleSystem(partEquipmentContainer, characterEffect.characterParticlePrefab);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the effect's slot. For an unknown effect, the material is appended to a copy one
    /// slot longer: with one material present, the new array has length 2 and the effect gets index
    /// 1. In either case, every part is given the array again.
    /// </summary>
    int AddToMaterialArray(CharacterEffect characterEffect)
    {
        int materialIndex = -1;
        if (characterMaterialDictionary.TryGetValue(characterEffect, out var characterMaterialEntry))
        {
            materialIndex = characterMaterialEntry.index;
        }
        else
        {
            var newArray = new Material[materialInstances.Length + 1];
            materialInstances.CopyTo(newArray, 0);
            materialIndex = newArray.Length - 1;
            newArray[materialIndex] = characterEffect.material;
            materialInstances = newArray;
        }

        UpdateAllCharacterMaterials();
        return materialIndex;
    }

    /// <summary>
    /// Leaves the entry and its slot in place, so the effect's index stays valid for later changes.
    /// It only reassigns the shared array.
    /// </summary>
    void RemoveCharacterEffect(CharacterEffect characterEffect)
    {
        UpdateAllCharacterMaterials();
    }

    public void ChangeMaterialEffectMagnitude(CharacterEffect characterEffect, float value,
        float maxValue = 1f, bool isInstant = false)
    {
        effectQueue.Enqueue(ChangeMaterialEffectMagnitudeCoroutine(characterEffect, value, maxValue, isInstant));
    }

    public void ChangeBloodCharacterEffectMagnitude(float value, float maxValue = 1f)
    {
        effectQueue.Enqueue(ChangeMaterialEffectMagnitudeCoroutine(bloodOverlay, value, maxValue));
    }

    /// <summary>
    /// Queues a fade up to full strength, then an instant drop to zero. The drop waits for the fade
    /// to end.
    /// </summary>
    public void PulseMaterialEffect(CharacterEffect characterEffect)
    {
        ChangeMaterialEffectMagnitude(characterEffect, 1f, 1f);
        ChangeMaterialEffectMagnitude(characterEffect, 0f, 1f, true);
    }

    IEnumerator ChangeMaterialEffectMagnitudeCoroutine(CharacterEffect characterEffect, float value,
        float maxValue = 1f, bool isInstant = false)
    {
        // Registers the effect on first use, so callers never need to add it beforehand.
        AddCharacterEffect(characterEffect);
        // Value 30 with maxValue 60 gives 0.5, and value 90 with maxValue 60 is clamped to 1.
        var effectMagnitude = Mathf.Clamp(value / maxValue, 0f, 1f);

        if (characterMaterialDictionary.TryGetValue(characterEffect, out var characterMaterialEntry))
        {
            // Raw values are stored rather than the ratio, so the same call can be queued again
            // for new equipment.
            characterMaterialEntry.magnitudeValue = value;
            characterMaterialEntry.magnitudeMaxValue = maxValue;
            if (characterEffect.characterParticlePrefab)
            {
                // Particles run while the raw value is positive. The lists passed in name the hand
                // parts currently hidden.
                if (value > 0)
                {
                    characterMaterialEntry.particleParentController.StartAllParticles(
                        characterPartController.inActiveHandTypes_Inside,
                        characterPartController.inActiveHandTypes_Outside);
                }
                else
                {
                    characterMaterialEntry.particleParentController.StopAllParticles();
                }
            }

            // Every part fades in parallel; the last part's fade is awaited first, then every other
            // part's, so the queue moves on only when all fades end.
            int i = 0;
            var partFades = new List<Coroutine>();
            foreach (var partEquipmentContainer in characterPartController.characterRendererDictionary.Values)
            {
                if (i == characterPartController.characterRendererDictionary.Count - 1)
                {
                    yield return StartCoroutine(ChangeFloatProperyValue(partEquipmentContainer.GetRenderer(),
                        characterMaterialEntry.index, effectMagnitude, isInstant));
                }
                else
                {
                    partFades.Add(StartCoroutine(ChangeFloatProperyValue(partEquipmentContainer.GetRenderer(),
                        characterMaterialEntry.index, effectMagnitude, isInstant)));
                }

                i++;
            }

            foreach (var partFade in partFades)
            {
                yield return partFade;
            }

            // Only after all parts finish fading is a zero-strength effect other than the blood
            // overlay handed to RemoveCharacterEffect.
            if (effectMagnitude == 0 && characterEffect != bloodOverlay)
            {
                RemoveCharacterEffect(characterEffect);
            }
        }
        else
        {
            Debug.LogError("ERROR: Could not find material " + characterEffect + " on character.");
        }
    }

    IEnumerator ChangeFloatProperyValue(Renderer renderer, int materialIndex, float newValue,
        bool isInstant = false)
    {
        // Nothing happens for a missing renderer, as with an empty container, or for too few
        // material slots: index 2 needs at least three.
        if (!renderer || renderer.sharedMaterials.Length < materialIndex + 1)
        {
            yield break;
        }

        string propertyMagnitude = "_EffectMagnitude";
        var propBlock = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(propBlock, materialIndex);
        // The start value comes from the slot's own block. propBlock is then reloaded from the
        // renderer-wide block, and that is what gets written back to the slot with each new value.
        var oldValue = propBlock.GetFloat(propertyMagnitude);
        renderer.GetPropertyBlock(propBlock);

        if (!isInstant)
        {
            if (oldValue < newValue)
            {
                // The loop stops at least 0.01 short of the target so the final assignment lands
                // exactly on it. From 0 to 0.5 it writes 0, 0.02 … 0.48 over about 25 frames, then
                // sets 0.5.
                for (float x = oldValue; x < newValue - .01f; x += .02f)
                {
                    propBlock.SetFloat(propertyMagnitude, x);
                    renderer.SetPropertyBlock(propBlock, materialIndex);
                    yield return null;
                }
            }
            else if (oldValue > newValue)
            {
                for (float x = oldValue; x > newValue + .01f; x -= .02f)
                {
                    propBlock.SetFloat(propertyMagnitude, x);
                    renderer.SetPropertyBlock(propBlock, materialIndex);
                    yield return null;
                }
            }
        }

        propBlock.SetFloat(propertyMagnitude, newValue);
        renderer.SetPropertyBlock(propBlock, materialIndex);
    }
}
