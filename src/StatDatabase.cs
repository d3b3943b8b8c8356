using System.Collections.Generic;
using UnityEngine;

public class StatDatabase : MonoBehaviour
{
    public static Dictionary<string, Stat> statDictionary;

    static bool isDatabaseLoaded = false;  // Whether or not the database has been loaded yet
    private static void ValidateDatabase() // Load the database if needed
    {
        if (statDictionary == null)
        {
            statDictionary = new Dictionary<string, Stat>();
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

        foreach (var stat in Resources.LoadAll<Stat>("Stats"))
        {
            // Ids are the exact asset names, with case kept.
            stat.id = stat.name;
            string id = stat.name;

            if (!statDictionary.ContainsKey(id))
            {
                statDictionary.Add(id, stat);
            }
        }

        // makes sure resource types have an accompanying resource stat
        string[] resourceStatNames = System.Enum.GetNames(typeof(ResourceType));
        // Every ResourceType name must match the id of an AttributeStat, otherwise an error is
        // logged; loading still completes.
        foreach (var resource in resourceStatNames)
        {
            if (!statDictionary.TryGetValue(resource, out Stat resourceStat) || !(resourceStat is AttributeStat))
            {
                Debug.LogError("ERROR: ResourceType \"" + resource + "\" must have same string name as an existing AttributeStat ID");
            }
        }
    }

    public static void ClearDatabase()  // Remove and reset our database of items
    {
        isDatabaseLoaded = false;
        statDictionary.Clear();
    }

    /// <summary>
    /// Returns a new copy each time; GetStatRef returns the shared asset.
    /// </summary>
    public static Stat GetStatInstance(string id) // states instances are instantiated every time they are requested because they are viewed as a distinct an unique entity
    {
        ValidateDatabase();

        if (statDictionary.TryGetValue(id, out Stat stat))
        {
            return Instantiate(stat);
        }

        Debug.Log("ERROR: Stat not found in database.");
        return null;
    }

    public static Stat GetStatRef(string id)
    {
        ValidateDatabase();

        if (statDictionary.TryGetValue(id, out Stat stat))
        {
            return stat;
        }

        Debug.Log("ERROR: Stat not found in database.");
        return null;
    }
}
