using System.Collections.Generic;
using UnityEngine;

public class SkillDatabase : MonoBehaviour
{
    static IDictionary<string, Skill> skillDictionary;

    static bool isDatabaseLoaded = false;  // Whether or not the database has been loaded yet
    private static void ValidateDatabase() // Load the database if needed
    {
        if (skillDictionary == null)
        {
            skillDictionary = new Dictionary<string, Skill>();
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

        foreach (var skill in Resources.LoadAll<Skill>("Skills"))
        {
            // Set skill id names to lowercase
            string id = skill.name.ToLower();
            // Ids are stored in lowercase, and GetSkillInstance lowercases the id it is given to
            // match.
            skill.skillID = id;

            if (!skillDictionary.ContainsKey(id))
            {
                skillDictionary.Add(id, skill);
            }
        }
    }
    public static void ClearDatabase()  // Remove and reset our database of items
    {
        isDatabaseLoaded = false;
        skillDictionary?.Clear();
    }

    /// <summary>
    /// Does not load the database, so it throws if no load has happened yet.
    /// </summary>
    public static Skill[] GetAllSkills()
    {
        Skill[] skills = new Skill[skillDictionary.Count];
        skillDictionary.Values.CopyTo(skills, 0);
        return skills;
    }

    public static Skill GetSkillInstance(string id) // returns a skill from a database
    {
        ValidateDatabase();

        if (skillDictionary.TryGetValue(id.ToLower(), out Skill skill))
        {
            // Returns a new copy each time; the stored asset is never handed out.
            return Instantiate(skill);
        }

        Debug.Log("ERROR: Skill " + id + " not found in database.");
        return null;
    }
}
