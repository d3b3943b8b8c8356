// Stand-in for the xNode package (XNode.NodeGraph), written from the game's calls: a graph holds its nodes, and
// Copy makes a graph of copied nodes whose node fields and lists (of the graph and of its nodes) point into
// the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        public virtual Node AddNode(Type type, Vector2? position = null)
        {
            Node node = (Node)CreateInstance(type);
            node.graph = this;
            if (position.HasValue)
            {
                node.position = position.Value;
            }
            nodes.Add(node);
            return node;
        }

        public virtual NodeGraph Copy()
        {
            NodeGraph graph = Instantiate(this);
            Dictionary<Node, Node> copies = new Dictionary<Node, Node>();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] != null)
                {
                    Node node = Instantiate(nodes[i]);
                    node.graph = graph;
                    copies[nodes[i]] = node;
                    graph.nodes[i] = node;
                }
            }
            // xNode's Copy redirects only port connections; here every serialized Node field and
            // top-level list entry of the new graph and its nodes is pointed at the copy instead.
            Remap(graph, copies);
            foreach (Node node in copies.Values)
            {
                Remap(node, copies);
            }
            return graph;
        }

        static void Remap(object target, Dictionary<Node, Node> copies)
        {
            foreach (FieldInfo field in ObjectCopier.SerializedFields(target.GetType()))
            {
                object value = field.GetValue(target);
                Node copy;
                if (value is Node && copies.TryGetValue((Node)value, out copy))
                {
                    field.SetValue(target, copy);
                }
                IList list = value as IList;
                for (int i = 0; list != null && i < list.Count; i++)
                {
                    if (list[i] is Node && copies.TryGetValue((Node)list[i], out copy))
                    {
                        list[i] = copy;
                    }
                }
            }
        }
    }
}
