/*
 * Ties a skill tree asset to the node objects under this transform and records which of them are
 * allocated, keeping a separate list of allocated transition nodes for each side.
 * GUINodeController.SetNodeState adds to and removes from these lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalSkillTreeReference : MonoBehaviour
{
    public SkillTree tree;

    [Header("DEBUG DISPLAY")]
    public List<GameObject> allocatedNodes;

    public List<GameObject> allocatedTransitionNodes_A;
    public List<GameObject> allocatedTransitionNodes_B;

    [HideInInspector]
    public int slotID;

    private void Awake()
    {
        allocatedNodes = new List<GameObject>();
        allocatedTransitionNodes_A = new List<GameObject>(); 
        allocatedTransitionNodes_B = new List<GameObject>();
    }
    
    public void TreeSetNodeState(int nodeID, bool state)
    {
        // nodeID must match a direct child: a missing node makes FindNodeByID return null, and the
        // GetComponent call then throws.
        FindNodeByID(nodeID).GetComponent<GUINodeController>().SetNodeState(state);
    }

    /// <summary>
    /// Searches the children transform names for the Skill Tree Code + node id   A1  = codeA + 1  
    /// </summary>
    /// <param name="nodeID"></param>
    /// <returns></returns>
    public GameObject FindNodeByID(int nodeID)
    {
        foreach (Transform newNode in transform)
        {
            // Only direct children are checked, so for nodeID 12 a child's name must be the tree
            // id followed by 12.
            if (newNode.name == string.Concat(tree.id, nodeID))
            {
                return newNode.gameObject;
            }
        }

        return null;
    }
} 
