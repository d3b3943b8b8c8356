using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// Nodes of a SkillTree graph. A node's links are its adjacentNodes, listed on both nodes of a
/// link; the root node has ID 1.
/// </summary>
public static class SkillGraph
{
    public class PassiveNode : Node
    {
        public int ID;
        public string title;
        public PassiveEntry[] passives = new PassiveEntry[0];
        public Skill[] skillAquire = new Skill[0];
        public List<PassiveNode> adjacentNodes = new List<PassiveNode>();

        [HideInInspector] public bool isAllocated;
        [HideInInspector] public bool isVisited;

        /// <summary>
        /// A node can be taken once one of its adjacent nodes is allocated. This only checks; the
        /// caller sets the state.
        /// </summary>
        public bool AllocateNode()
        {
            foreach (PassiveNode node in adjacentNodes)
            {
                if (node.isAllocated)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A node can be given back when every allocated adjacent node still reaches the root
        /// without it. The root is never given back. This only checks; the caller sets the state.
        /// </summary>
        public bool DeallocateNode()
        {
            if (ID == 1)
            {
                return false;
            }

            SkillTree tree = graph as SkillTree;
            foreach (PassiveNode node in adjacentNodes)
            {
                tree.ResetVisitedState();
                if (node.isAllocated && !CheckAdjacentNodesForPath(node, this))
                {
                    tree.ResetVisitedState();
                    return false;
                }
            }

            tree.ResetVisitedState();
            return true;
        }

        /// <summary>
        /// True when a path of allocated nodes leads from startNode to the root of its tree without
        /// passing through excludedNode. Marks the nodes it passes as visited; the tree's
        /// ResetVisitedState must be called before the next search.
        /// </summary>
        public bool CheckAdjacentNodesForPath(PassiveNode startNode, PassiveNode excludedNode)
        {
            if (startNode.ID == 1)
            {
                return true;
            }

            startNode.isVisited = true;
            foreach (PassiveNode node in startNode.adjacentNodes)
            {
                if (node == excludedNode || node.isVisited || !node.isAllocated)
                {
                    continue;
                }

                if (CheckAdjacentNodesForPath(node, excludedNode))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A node that can be linked to a transition node of another tree.
    /// </summary>
    public class TransitionNode : PassiveNode
    {
        public SkillTree.treeSide side;

        [HideInInspector] public bool isLinked;
        [HideInInspector] public TransitionNode linkedNode;
    }
}
