/*
 * Loads status effect assets from the Resources folder "StatusEffects" into a static dictionary
 * keyed by exact asset name. The load happens once, on the first lookup or an explicit
 * LoadDatabase call. Lookups return either new copies or the shared assets. The loaded flag is set
 * before ForceLoadDatabase runs, so the ValidateDatabase call inside it does not reload.
 * ClearDatabase resets the flag, so the next lookup reloads.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatusEffectDatabase : MonoBehaviour
{
    public static Dictionary<string, StatusEffect> StatusEffectDictionary;

    static bool isDatabaseLoaded = false;  // Whether or not the database has been loaded yet
    private static void ValidateDatabase() // Load the database if needed
    {
        if (StatusEffectDictionary == null)
        {
            StatusEffectDictionary = new Dictionary<string, StatusEffect>();
        }
        if (!isDatabaseLoaded) { LoadDatabase(); }
    }
    public static void LoadDatabase()  // If database is loaded, does nothing, else load the database
    {
        if (isDatabaseLoaded) { return; }
        isDatabaseLoaded = true;
        ForceLoadDatabase();
    }
    public static void ForceLoadDatabase()  // Loads the database
    {
        ValidateDatabase();

        foreach (var stateEffect in Resources.LoadAll<StatusEffect>("StatusEffects"))
        {
            string id = stateEffect.name;

            // When two assets share a name, the first one loaded is kept.
            if (!StatusEffectDictionary.ContainsKey(id))
            {
                StatusEffectDictionary.Add(id, stateEffect);
            }
        }

        Debug.Log("DONE Loading StatusEffect Database.");
    }
    public static void ClearDatabase()  // Remove and reset our database of items
    {
        isDatabaseLoaded = false;
        StatusEffectDictionary.Clear();
    }

    public static StatusEffect GetStatusEffectInstance(string id)
    {
        ValidateDatabase();

        if (StatusEffectDictionary.ContainsKey(id))
        {
            // Returns a new copy, so edits to it leave the cached asset unchanged, unlike
            // GetStatusEffectRef.
            return Instantiate(StatusEffectDictionary[id]);
        }

        Debug.Log("ERROR: StatusEffect not found in database.");
        return null;
    }

    public static StatusEffect GetStatusEffectRef(string id)
    {
        ValidateDatabase();

        if (StatusEffectDictionary.ContainsKey(id))
        {
            // Returns the shared asset itself; any change made to it is seen by every later lookup
            // and every later copy.
            return StatusEffectDictionary[id];
        }

        Debug.Log("ERROR: StatusEffect not found in database.");
        return null;
    }
}
