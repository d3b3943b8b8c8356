using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemAffixDatabase : MonoBehaviour
{
    /// <summary>
    /// There is one dictionary and one loaded flag per AffixGroup, indexed by (int)group, so the
    /// group enum must have no more than 5 values.
    /// </summary>
    public static Dictionary<string, Affix>[] affixGroupDictionaries = new Dictionary<string, Affix>[(int)Affix.AffixGroup.NUM_AFFIXGROUP];
    public static bool[] dictionaryLoadedStates = new bool[(int)Affix.AffixGroup.NUM_AFFIXGROUP];

    private static void ValidateDatabase(Affix.AffixGroup group) // Load the database if needed
    {
        // Initialize dictionary if needed
        if (affixGroupDictionaries[(int)group] == null)
        {
            affixGroupDictionaries[(int)group] = new Dictionary<string, Affix>();
        }

        // If the dictionary is not already loaded, load it.
        if (!dictionaryLoadedStates[(int)group]) 
        {
            LoadDatabase(group);
        }
    }
    /// <summary>
    /// Marks each group as loaded and reloads it, whatever its current state.
    /// </summary>
    public static void LoadDatabase() // If database has not been loaded, load that dictionary
    {
        for (int i = 0; i < affixGroupDictionaries.Length; i++)
        {
            dictionaryLoadedStates[i] = true;
            ForceLoadDatabase((Affix.AffixGroup)i);
        }
    }
    public static void LoadDatabase(Affix.AffixGroup group) // If database is loaded, does nothing, else load the database
    {
        // Checks if any dictionaries have not been loaded, if they are all loaded, then do nothing.
        if (Array.Exists(dictionaryLoadedStates, state => (!state) == true))
        {
            dictionaryLoadedStates[(int)group] = true;
            ForceLoadDatabase(group);
        }
    }
    public static void ForceLoadDatabase(Affix.AffixGroup group) // Loads the database
    {
        ValidateDatabase(group);

        // The folder is named by letter: group 0 reads "ItemAffix/A", group 1 reads "ItemAffix/B",
        // and so on.
        string groupDictionaryPath = "ItemAffix/" + Convert.ToChar((int)group + 65);
        foreach (var itemAffix in Resources.LoadAll<Affix>(groupDictionaryPath))
        {
            string id = itemAffix.name;

            if (!affixGroupDictionaries[(int)group].ContainsKey(id))
            {
                affixGroupDictionaries[(int)group].Add(id, itemAffix);
            }
        }
    }
    /// <summary>
    /// Throws if this group's dictionary has never been created.
    /// </summary>
    public static void ClearDatabase(Affix.AffixGroup group) // Remove and reset our database of items
    {
        dictionaryLoadedStates[(int)group] = false;
        affixGroupDictionaries[(int)group].Clear();
    }

    /// <summary>
    /// Returns a new copy that the caller can change; GetAffixRef returns the shared asset.
    /// </summary>
    public static Affix GetAffix(string id, Affix.AffixGroup group) // Creates instance of affix from the database and returns it
    {
        ValidateDatabase(group);

        if (affixGroupDictionaries[(int)group].TryGetValue(id, out Affix affix))
        {
            return Instantiate(affix);
        }

        Debug.Log("ERROR: Affix Not Found.");
        return null;
    }
    public static Affix GetAffixRef(string id, Affix.AffixGroup group) // Returns the reference to an affix from the database 
    {
        ValidateDatabase(group);

        if (affixGroupDictionaries[(int)group].TryGetValue(id, out Affix affix))
        {
            return affix;
        }

        Debug.Log("ERROR: Affix Not Found.");
        return null;
    }
}
