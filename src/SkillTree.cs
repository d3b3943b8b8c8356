using UnityEngine;
using XNode;

[CreateAssetMenu(fileName = "New Skill Tree", menuName = "Skill Tree")]
public class SkillTree : NodeGraph
{
    public enum treeSide { A, B }

    public GameObject treeParent;//Parent prefab of a particular skill tree we load from

    public string treePrefabPath
    {
        get
        {
            //Needs to be this directory to work
            return "Assets/Node Graph Systems/Skill Tree XNode/" + treeParent.name + ".prefab";
        }
    }

    [HideInInspector]
    public string id;

    public string displayName;
    public Sprite nodeIcon;
    public Sprite transitionNodeIcon;

    public void ResetVisitedState()
    {
        // Every node is treated as a PassiveNode. Clear these flags before each traversal.
        foreach (SkillGraph.PassiveNode p in nodes)
        {
            p.isVisited = false;
        }
    }
}
