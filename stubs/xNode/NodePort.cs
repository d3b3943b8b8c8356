// Stand-in for the xNode package (XNode.NodePort), written from the game's calls: a port keeps its links as
// plain data (the other node and the other port's field name), and both ends of a link know each other.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    [Serializable]
    public class NodePort
    {
        public enum IO
        {
            Input,
            Output
        }

        [Serializable]
        public class PortConnection
        {
            [SerializeField] public string fieldName;
            [SerializeField] public Node node;

            public PortConnection()
            {
            }

            public PortConnection(NodePort port)
            {
                fieldName = port.fieldName;
                node = port.node;
            }

            public NodePort Port
            {
                get { return node == null || string.IsNullOrEmpty(fieldName) ? null : node.GetPort(fieldName); }
            }
        }

        [SerializeField] private string _fieldName;
        [SerializeField] private Node _node;
        [SerializeField] private string _typeQualifiedName;
        [SerializeField] private List<PortConnection> connections = new List<PortConnection>();
        [SerializeField] private IO _direction;
        [SerializeField] private Node.ConnectionType _connectionType;
        [SerializeField] private Node.TypeConstraint _typeConstraint;

        public NodePort()
        {
        }

        public NodePort(FieldInfo fieldInfo, Node node)
        {
            _fieldName = fieldInfo.Name;
            _node = node;
            _typeQualifiedName = fieldInfo.FieldType.AssemblyQualifiedName;
            object[] inputs = fieldInfo.GetCustomAttributes(typeof(Node.InputAttribute), true);
            object[] outputs = fieldInfo.GetCustomAttributes(typeof(Node.OutputAttribute), true);
            if (inputs.Length > 0)
            {
                Node.InputAttribute input = (Node.InputAttribute)inputs[0];
                _direction = IO.Input;
                _connectionType = input.connectionType;
                _typeConstraint = input.typeConstraint;
            }
            else if (outputs.Length > 0)
            {
                Node.OutputAttribute output = (Node.OutputAttribute)outputs[0];
                _direction = IO.Output;
                _connectionType = output.connectionType;
                _typeConstraint = output.typeConstraint;
            }
        }

        public string fieldName
        {
            get { return _fieldName; }
        }

        public Node node
        {
            get { return _node; }
        }

        public IO direction
        {
            get { return _direction; }
        }

        public Node.ConnectionType connectionType
        {
            get { return _connectionType; }
        }

        public Node.TypeConstraint typeConstraint
        {
            get { return _typeConstraint; }
        }

        public Type ValueType
        {
            get { return string.IsNullOrEmpty(_typeQualifiedName) ? null : Type.GetType(_typeQualifiedName, false); }
        }

        public bool IsInput
        {
            get { return _direction == IO.Input; }
        }

        public bool IsOutput
        {
            get { return _direction == IO.Output; }
        }

        public int ConnectionCount
        {
            get { return Links.Count; }
        }

        public bool IsConnected
        {
            get { return ConnectionCount > 0; }
        }

        public NodePort Connection
        {
            get
            {
                foreach (PortConnection link in Links)
                {
                    NodePort port = link.Port;
                    if (port != null)
                    {
                        return port;
                    }
                }
                return null;
            }
        }

        List<PortConnection> Links
        {
            get
            {
                if (connections == null)
                {
                    connections = new List<PortConnection>();
                }
                return connections;
            }
        }

        internal void SetNode(Node owner)
        {
            _node = owner;
        }

        public List<NodePort> GetConnections()
        {
            List<NodePort> result = new List<NodePort>();
            foreach (PortConnection link in Links)
            {
                NodePort port = link.Port;
                if (port != null)
                {
                    result.Add(port);
                }
            }
            return result;
        }

        public NodePort GetConnection(int i)
        {
            return Links[i].Port;
        }

        public bool IsConnectedTo(NodePort port)
        {
            foreach (PortConnection link in Links)
            {
                if (link.node == port.node && link.fieldName == port.fieldName)
                {
                    return true;
                }
            }
            return false;
        }

        public void Connect(NodePort port)
        {
            if (port == null)
            {
                Debug.LogWarning("Cannot connect to null port");
                return;
            }
            if (port == this)
            {
                Debug.LogWarning("Cannot connect port to self.");
                return;
            }
            if (IsConnectedTo(port))
            {
                Debug.LogWarning("Port already connected. ");
                return;
            }
            if (direction == port.direction)
            {
                Debug.LogWarning("Cannot connect two " + (direction == IO.Input ? "input" : "output") + " connections");
                return;
            }
            if (port.connectionType == Node.ConnectionType.Override && port.ConnectionCount != 0)
            {
                port.ClearConnections();
            }
            if (connectionType == Node.ConnectionType.Override && ConnectionCount != 0)
            {
                ClearConnections();
            }
            Links.Add(new PortConnection(port));
            if (!port.IsConnectedTo(this))
            {
                port.Links.Add(new PortConnection(this));
            }
            NodePort output = IsOutput ? this : port;
            NodePort input = IsOutput ? port : this;
            node.OnCreateConnection(output, input);
            port.node.OnCreateConnection(output, input);
        }

        public void Disconnect(NodePort port)
        {
            if (port == null)
            {
                return;
            }
            Links.RemoveAll(link => link.node == port.node && link.fieldName == port.fieldName);
            port.Links.RemoveAll(link => link.node == node && link.fieldName == fieldName);
            node.OnRemoveConnection(this);
            port.node.OnRemoveConnection(port);
        }

        public void ClearConnections()
        {
            foreach (PortConnection link in Links.ToArray())
            {
                NodePort port = link.Port;
                if (port != null)
                {
                    Disconnect(port);
                }
                else
                {
                    Links.Remove(link);
                }
            }
        }

        public object GetOutputValue()
        {
            return IsInput ? null : node.GetValue(this);
        }

        public object GetInputValue()
        {
            NodePort connected = Connection;
            return connected == null ? null : connected.GetOutputValue();
        }

        public T GetInputValue<T>()
        {
            object value = GetInputValue();
            return value is T ? (T)value : default(T);
        }

        internal NodePort CopyFor(Node owner, List<Node> oldNodes, List<Node> newNodes)
        {
            NodePort copy = new NodePort();
            copy._fieldName = _fieldName;
            copy._node = owner;
            copy._typeQualifiedName = _typeQualifiedName;
            copy._direction = _direction;
            copy._connectionType = _connectionType;
            copy._typeConstraint = _typeConstraint;
            if (oldNodes == null)
            {
                return copy;
            }
            foreach (PortConnection link in Links)
            {
                int index = oldNodes.IndexOf(link.node);
                PortConnection moved = new PortConnection();
                moved.fieldName = link.fieldName;
                moved.node = index >= 0 ? newNodes[index] : link.node;
                copy.Links.Add(moved);
            }
            return copy;
        }
    }
}
