// Stand-in for the xNode package (XNode.NodeGraph), written from the game's calls: a graph holds its nodes, and
// Copy makes a graph of copied nodes whose links (ports, and node fields or lists of the graph and its nodes)
// point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject
    {
        [SerializeField] public List<Node> nodes = new List<Node>();

        public T AddNode<T>() where T : Node
        {
            return AddNode(typeof(T)) as T;
        }

        public virtual Node AddNode(Type type, Vector2? position = null)
        {
            Node node = (Node)CreateInstance(type);
            node.graph = this;
            if (position.HasValue)
            {
                node.position = position.Value;
            }
            node.UpdatePorts();
            nodes.Add(node);
            return node;
        }

        public virtual Node CopyNode(Node original)
        {
            Node node = Instantiate(original);
            node.graph = this;
            node.CopyPortsFrom(original, null, null);
            nodes.Add(node);
            return node;
        }

        public virtual void RemoveNode(Node node)
        {
            node.ClearConnections();
            nodes.Remove(node);
            Destroy(node);
        }

        public virtual void Clear()
        {
            foreach (Node node in nodes.ToArray())
            {
                if (node != null)
                {
                    Destroy(node);
                }
            }
            nodes.Clear();
        }

        public virtual NodeGraph Copy()
        {
            NodeGraph graph = Instantiate(this);
            graph.nodes = new List<Node>();
            foreach (Node original in nodes)
            {
                if (original == null)
                {
                    graph.nodes.Add(null);
                    continue;
                }
                Node node = Instantiate(original);
                node.graph = graph;
                graph.nodes.Add(node);
            }
            Dictionary<Node, Node> copies = new Dictionary<Node, Node>();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] != null)
                {
                    graph.nodes[i].CopyPortsFrom(nodes[i], nodes, graph.nodes);
                    copies[nodes[i]] = graph.nodes[i];
                }
            }
            Redirect(graph, copies);
            foreach (Node node in graph.nodes)
            {
                if (node != null)
                {
                    Redirect(node, copies);
                }
            }
            return graph;
        }

        static void Redirect(UnityEngine.Object target, Dictionary<Node, Node> copies)
        {
            foreach (FieldInfo field in ObjectCopier.SerializedFields(target.GetType()))
            {
                object value = field.GetValue(target);
                Node node = value as Node;
                Node copy;
                if (node != null)
                {
                    if (copies.TryGetValue(node, out copy))
                    {
                        field.SetValue(target, copy);
                    }
                    continue;
                }
                IList list = value as IList;
                if (list == null)
                {
                    continue;
                }
                for (int i = 0; i < list.Count; i++)
                {
                    node = list[i] as Node;
                    if (node != null && copies.TryGetValue(node, out copy))
                    {
                        list[i] = copy;
                    }
                }
            }
        }
    }
}
