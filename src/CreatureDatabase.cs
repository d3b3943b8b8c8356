/*
 * Caches creature prefabs from the Resources folder "Creatures" and humanoid AI assets from
 * "AI/Humanoid" in static dictionaries keyed by exact asset name. Loading is lazy. Each lookup
 * calls ValidateDatabase, which creates the dictionaries when null and calls LoadDatabase while
 * the loaded flag is false. ClearDatabase empties both dictionaries and resets the flag, so the
 * next lookup loads them again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CreatureDatabase : MonoBehaviour
{
    public static Dictionary<string, GameObject> creatureDictionary;
    public static Dictionary<string, AI> humanoidAIDictionary;

    static bool isDatabaseLoaded = false;  // Whether or not the database has been loaded yet
    private static void ValidateDatabase() // Load the database if needed
    {
        if (creatureDictionary == null)
        {
            creatureDictionary = new Dictionary<string, GameObject>();
            humanoidAIDictionary = new Dictionary<string, AI>();
        }
        if (!isDatabaseLoaded) { LoadDatabase(); }
    }
    public static void LoadDatabase()  // If database is loaded, does nothing, else load the database
    {
        if (isDatabaseLoaded) { return; }
        // The flag is set before loading because ForceLoadDatabase calls ValidateDatabase, which
        // would otherwise call LoadDatabase again and recurse.
        isDatabaseLoaded = true;
        ForceLoadDatabase();
    }
    public static void ForceLoadDatabase()  // Loads the database
    {
        ValidateDatabase();

        foreach (var creature in Resources.LoadAll<GameObject>("Creatures"))
        {
            string id = creature.name;

            // Names are matched case-sensitively; when two assets share a name, the first one
            // loaded is kept and later ones are skipped without a message.
            if (!creatureDictionary.ContainsKey(id))
            {
                creatureDictionary.Add(id, creature);
            }
        }

        foreach (var ai in Resources.LoadAll<AI>("AI/Humanoid"))
        {
            string id = ai.name;

            if (!humanoidAIDictionary.ContainsKey(id))
            {
                humanoidAIDictionary.Add(id, ai);
            }
        }
    }
    public static void ClearDatabase()  // Remove and reset our database of items
    {
        isDatabaseLoaded = false;
        creatureDictionary.Clear();
        humanoidAIDictionary.Clear();
    }

    public static GameObject GetCreaturePrefabRef(string id)
    {
        ValidateDatabase();

        if (creatureDictionary.TryGetValue(id, out GameObject creaturePrefab))
        {
            return creaturePrefab;
        }

        Debug.Log("ERROR: Creature id: " + id + " not found in database.");
        return null;
    }

    public static AI GetHumanoidAIInstance(string id)
    {
        ValidateDatabase();

        if (humanoidAIDictionary.TryGetValue(id, out AI ai))
        {
            // Returns a new copy, so edits to it leave the cached asset unchanged.
            return Instantiate(ai);
        }

        Debug.Log("ERROR: AI id: " + id + " not found in database.");
        return null;
    }

    public static AI GetRandom_HumanoidAIRef()
    {
        ValidateDatabase();
        // The integer Random.Range excludes its upper bound, so with 3 AIs the index is 0, 1 or 2.
        // The shared asset is returned, not a copy.
        return humanoidAIDictionary.Values.ElementAt(Random.Range(0, humanoidAIDictionary.Values.Count));
    }
}
