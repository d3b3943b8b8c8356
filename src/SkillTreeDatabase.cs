using System.Collections.Generic;
using UnityEngine;

public class SkillTreeDatabase : MonoBehaviour
{
    public static IDictionary<string, SkillTree> skillTreeDictionary;

    static bool isDatabaseLoaded = false;  // Whether or not the database has been loaded yet
    private static void ValidateDatabase() // Load the database if needed
    {
        if (skillTreeDictionary == null)
        {
            skillTreeDictionary = new Dictionary<string, SkillTree>();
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

        foreach (var skillTree in Resources.LoadAll<SkillTree>("SkillTrees"))
        {
            string id = skillTree.name;
            // The id is the exact asset name; lookups do not lowercase it.
            skillTree.id = skillTree.name; // Should always already be lower case

            if (!skillTreeDictionary.ContainsKey(id))
            {
                skillTreeDictionary.Add(id, skillTree);
            }
        }
    }
    public static void ClearDatabase()  // Remove and reset our database of items
    {
        isDatabaseLoaded = false;
        skillTreeDictionary.Clear();
    }

    /// <summary>
    /// Returns the shared asset rather than a copy, so resetting it changes the tree for every
    /// holder.
    /// </summary>
    public static SkillTree GetSkillTreeRef(string id, bool resetTree)
    {
        ValidateDatabase();

        if (skillTreeDictionary.TryGetValue(id, out SkillTree skillTree))
        {
            if (resetTree)
            {
                // Reset state of tree
                foreach (SkillGraph.PassiveNode node in skillTree.nodes)
                {
                    // The node with ID 1 always stays allocated as the root; every other node is
                    // cleared, and transition nodes also lose their link.
                    if (node.ID == 1)
                    {
                        node.isAllocated = true;
                    }
                    else
                    {
                        node.isAllocated = false;
                        if (node is SkillGraph.TransitionNode)
                        {
                            (node as SkillGraph.TransitionNode).isLinked = false;
                            (node as SkillGraph.TransitionNode).linkedNode = null;
                        }
                    }
                }
            }

            return skillTree;
        }

        Debug.Log("ERROR: SkillTree not found in database.");
        return null;
    }
}
