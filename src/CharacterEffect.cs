/*
 * Asset pairing a material with a particle prefab for a character effect.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character/CharacterEffect")]
public class CharacterEffect : ScriptableObject
{
    public Material material;

    public GameObject characterParticlePrefab;
}
