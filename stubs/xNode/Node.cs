// Stand-in for the xNode package (XNode.Node), written from the game's calls: a node knows its graph and its
// place in the graph editor.
using UnityEngine;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        public NodeGraph graph;
        public Vector2 position;
    }
}
