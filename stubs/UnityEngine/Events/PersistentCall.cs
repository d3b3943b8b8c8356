// Stand-in for the Unity engine's UnityEngine.Events package (listeners set in the inspector), written from
// the game's calls: a call names a target object and a method, and is invoked by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    [Serializable]
    public class ArgumentCache
    {
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;
    }

    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode = PersistentListenerMode.EventDefined;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();
        [SerializeField] internal UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;

        public Object target
        {
            get { return m_Target; }
        }

        public string methodName
        {
            get { return m_MethodName; }
        }

        internal void Invoke(object[] eventArguments)
        {
            if (m_CallState == UnityEventCallState.Off || m_Target == null || string.IsNullOrEmpty(m_MethodName))
            {
                return;
            }
            object[] arguments;
            switch (m_Mode)
            {
                case PersistentListenerMode.EventDefined:
                    arguments = eventArguments;
                    break;
                case PersistentListenerMode.Void:
                    arguments = new object[0];
                    break;
                case PersistentListenerMode.Object:
                    arguments = new object[] { m_Arguments.m_ObjectArgument };
                    break;
                case PersistentListenerMode.Int:
                    arguments = new object[] { m_Arguments.m_IntArgument };
                    break;
                case PersistentListenerMode.Float:
                    arguments = new object[] { m_Arguments.m_FloatArgument };
                    break;
                case PersistentListenerMode.String:
                    arguments = new object[] { m_Arguments.m_StringArgument };
                    break;
                default:
                    arguments = new object[] { m_Arguments.m_BoolArgument };
                    break;
            }
            MethodInfo method = FindMethod(m_Target.GetType(), m_MethodName, arguments);
            if (method == null)
            {
                Debug.LogError("Invalid method " + m_MethodName + " on " + m_Target.name + " for a persistent listener");
                return;
            }
            try
            {
                method.Invoke(m_Target, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static MethodInfo FindMethod(Type type, string name, object[] arguments)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = m.GetParameters();
                    if (parameters.Length != arguments.Length)
                    {
                        continue;
                    }
                    bool fits = true;
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        if (arguments[i] != null && !parameters[i].ParameterType.IsInstanceOfType(arguments[i]))
                        {
                            fits = false;
                        }
                    }
                    if (fits)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    [Serializable]
    public class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }
}
