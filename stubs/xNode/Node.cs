// Stand-in for the xNode package (XNode.Node), written from the game's calls: a node's ports are made from its
// fields marked [Input] or [Output] and found by field name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        public enum ShowBackingValue
        {
            Never,
            Unconnected,
            Always
        }

        public enum ConnectionType
        {
            Multiple,
            Override
        }

        public enum TypeConstraint
        {
            None,
            Inherited,
            Strict,
            InheritedInverse,
            InheritedAny
        }

        static readonly Dictionary<Type, List<FieldInfo>> portFields = new Dictionary<Type, List<FieldInfo>>();

        [SerializeField] public NodeGraph graph;
        [SerializeField] public Vector2 position;
        [SerializeField] private List<NodePort> ports = new List<NodePort>();

        public IEnumerable<NodePort> Ports
        {
            get
            {
                UpdatePorts();
                return new List<NodePort>(ports);
            }
        }

        public IEnumerable<NodePort> Outputs
        {
            get
            {
                List<NodePort> found = new List<NodePort>();
                foreach (NodePort port in Ports)
                {
                    if (port.IsOutput)
                    {
                        found.Add(port);
                    }
                }
                return found;
            }
        }

        public IEnumerable<NodePort> Inputs
        {
            get
            {
                List<NodePort> found = new List<NodePort>();
                foreach (NodePort port in Ports)
                {
                    if (port.IsInput)
                    {
                        found.Add(port);
                    }
                }
                return found;
            }
        }

        static List<FieldInfo> GetPortFields(Type type)
        {
            List<FieldInfo> fields;
            if (portFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Node); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(InputAttribute), true) || field.IsDefined(typeof(OutputAttribute), true))
                    {
                        fields.Add(field);
                    }
                }
            }
            portFields[type] = fields;
            return fields;
        }

        // Makes a port for every [Input]/[Output] field that has none yet, and ties every port to this node.
        public void UpdatePorts()
        {
            if (ports == null)
            {
                ports = new List<NodePort>();
            }
            foreach (FieldInfo field in GetPortFields(GetType()))
            {
                NodePort port = ports.Find(p => p != null && p.fieldName == field.Name);
                NodePort.IO direction = field.IsDefined(typeof(InputAttribute), true) ? NodePort.IO.Input : NodePort.IO.Output;
                if (port != null && port.direction != direction)
                {
                    port.ClearConnections();
                    ports.Remove(port);
                    port = null;
                }
                if (port == null)
                {
                    ports.Add(new NodePort(field, this));
                }
            }
            ports.RemoveAll(p => p == null);
            foreach (NodePort port in ports)
            {
                port.SetNode(this);
            }
        }

        public NodePort GetPort(string fieldName)
        {
            UpdatePorts();
            return ports.Find(p => p.fieldName == fieldName);
        }

        public NodePort GetOutputPort(string fieldName)
        {
            NodePort port = GetPort(fieldName);
            return port != null && port.IsOutput ? port : null;
        }

        public NodePort GetInputPort(string fieldName)
        {
            NodePort port = GetPort(fieldName);
            return port != null && port.IsInput ? port : null;
        }

        public bool HasPort(string fieldName)
        {
            return GetPort(fieldName) != null;
        }

        public T GetInputValue<T>(string fieldName, T fallback = default(T))
        {
            NodePort port = GetPort(fieldName);
            if (port != null && port.IsConnected)
            {
                return port.GetInputValue<T>();
            }
            return fallback;
        }

        public virtual object GetValue(NodePort port)
        {
            Debug.LogWarning("No GetValue(NodePort port) override defined for " + GetType());
            return null;
        }

        public virtual void OnCreateConnection(NodePort from, NodePort to)
        {
        }

        public virtual void OnRemoveConnection(NodePort port)
        {
        }

        public void ClearConnections()
        {
            foreach (NodePort port in Ports)
            {
                port.ClearConnections();
            }
        }

        // Gives this node, a copy, ports like the original's, with links to nodes of the copied graph (no links
        // when no node lists are given).
        internal void CopyPortsFrom(Node original, List<Node> oldNodes, List<Node> newNodes)
        {
            ports = new List<NodePort>();
            foreach (NodePort port in original.Ports)
            {
                ports.Add(port.CopyFor(this, oldNodes, newNodes));
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;
            public bool dynamicPortList;
            public TypeConstraint typeConstraint;

            public InputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected, ConnectionType connectionType = ConnectionType.Multiple, TypeConstraint typeConstraint = TypeConstraint.None, bool dynamicPortList = false)
            {
                this.backingValue = backingValue;
                this.connectionType = connectionType;
                this.dynamicPortList = dynamicPortList;
                this.typeConstraint = typeConstraint;
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;
            public bool dynamicPortList;
            public TypeConstraint typeConstraint;

            public OutputAttribute(ShowBackingValue backingValue = ShowBackingValue.Never, ConnectionType connectionType = ConnectionType.Multiple, TypeConstraint typeConstraint = TypeConstraint.None, bool dynamicPortList = false)
            {
                this.backingValue = backingValue;
                this.connectionType = connectionType;
                this.dynamicPortList = dynamicPortList;
                this.typeConstraint = typeConstraint;
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class CreateNodeMenuAttribute : Attribute
        {
            public string menuName;
            public int order;

            public CreateNodeMenuAttribute(string menuName)
            {
                this.menuName = menuName;
            }

            public CreateNodeMenuAttribute(string menuName, int order)
            {
                this.menuName = menuName;
                this.order = order;
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeTintAttribute : Attribute
        {
            public Color color;

            public NodeTintAttribute(float r, float g, float b)
            {
                color = new Color(r, g, b);
            }

            public NodeTintAttribute(byte r, byte g, byte b)
            {
                color = new Color(r / 255f, g / 255f, b / 255f);
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeWidthAttribute : Attribute
        {
            public int width;

            public NodeWidthAttribute(int width)
            {
                this.width = width;
            }
        }
    }
}
