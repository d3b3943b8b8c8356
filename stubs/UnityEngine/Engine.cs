// Stand-in for the Unity engine's player loop, written from what the game's scripts rest on: the lifecycle
// messages in Unity's order, coroutines, timed invokes, destruction at the end of the frame and scene loads.
// The start program (player/) calls Step once a frame and builds each scene's objects in sceneBuilder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly string[] buildScenes = { "Main Menu", "Town", "arenatest1" };
        public static Action<string> sceneBuilder;
        public static int frameCount;

        internal static Scene activeScene = new Scene(-1);
        internal static readonly Scene keptScene = new Scene(-2);
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<Component> awakened = new HashSet<Component>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static List<Component> deferredWake;
        static int pendingScene = -1;
        static AsyncOperation pendingOperation;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(objects))
            {
                go.destroyed = true;
                foreach (Component component in go.components)
                {
                    component.destroyed = true;
                }
            }
            objects.Clear();
            Resources.Unload();
            awakened.Clear();
            pendingStart.Clear();
            started.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            pendingScene = -1;
            pendingOperation = null;
            deferredWake = null;
            activeScene = new Scene(-1);
            frameCount = 0;
            Time.Reset();
            Input.Reset();
        }

        public static IEnumerable<GameObject> AllObjects
        {
            get { return new List<GameObject>(objects); }
        }

        public static bool Busy
        {
            get { return coroutines.Count > 0 || invokes.Count > 0 || pendingScene >= 0 || pendingDestroy.Count > 0; }
        }

        // Building: objects made between BeginBuild and EndBuild wake together at the end, as a loaded scene or
        // an instantiated prefab does, so that the builder can wire their fields first.
        public static void BeginBuild()
        {
            if (deferredWake == null)
            {
                deferredWake = new List<Component>();
            }
        }

        public static void EndBuild()
        {
            List<Component> toWake = deferredWake;
            deferredWake = null;
            if (toWake == null)
            {
                return;
            }
            foreach (Component component in toWake)
            {
                if (!component.destroyed && component.gameObject.activeInHierarchy)
                {
                    Wake(component);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void ComponentAdded(Component component)
        {
            if (deferredWake != null)
            {
                deferredWake.Add(component);
            }
            else if (component.gameObject.activeInHierarchy)
            {
                Wake(component);
            }
        }

        static void Wake(Component component)
        {
            if (!awakened.Contains(component))
            {
                awakened.Add(component);
                CallMessage(component, "Awake");
                if (component.destroyed || !component.gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            Behaviour behaviour = component as Behaviour;
            if (behaviour != null && behaviour.enabledFlag)
            {
                CallMessage(component, "OnEnable");
                if (!started.Contains(behaviour) && !pendingStart.Contains(behaviour))
                {
                    pendingStart.Add(behaviour);
                }
            }
        }

        static void Sleep(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            if (behaviour != null && behaviour.enabledFlag && awakened.Contains(component))
            {
                CallMessage(component, "OnDisable");
            }
            if (component is MonoBehaviour)
            {
                StopAllCoroutines((MonoBehaviour)component);
            }
        }

        static void Collect(GameObject go, List<Component> into)
        {
            into.AddRange(go.components);
            foreach (Transform child in new List<Transform>(go.transform.children))
            {
                Collect(child.gameObject, into);
            }
        }

        // A tree whose active state in the hierarchy changed (SetActive, a new parent) wakes or sleeps.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (wasActive == isActive)
            {
                return;
            }
            List<Component> components = new List<Component>();
            CollectActive(go, components);
            foreach (Component component in components)
            {
                if (component.destroyed)
                {
                    continue;
                }
                if (isActive)
                {
                    ComponentAdded(component);
                }
                else
                {
                    Sleep(component);
                }
            }
        }

        static void CollectActive(GameObject go, List<Component> into)
        {
            into.AddRange(go.components);
            foreach (Transform child in new List<Transform>(go.transform.children))
            {
                if (child.gameObject.active)
                {
                    CollectActive(child.gameObject, into);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour.owner == null || !behaviour.gameObject.activeInHierarchy || !awakened.Contains(behaviour))
            {
                return;
            }
            if (behaviour.enabledFlag)
            {
                Wake(behaviour);
            }
            else
            {
                CallMessage(behaviour, "OnDisable");
            }
        }

        static MethodInfo FindMethod(Type type, string method)
        {
            string key = type.FullName + ":" + method;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[key] = found;
            return found;
        }

        internal static void CallAssetMessage(Object asset, string method)
        {
            MethodInfo m = FindMethod(asset.GetType(), method);
            if (m != null)
            {
                try
                {
                    m.Invoke(asset, new object[0]);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        public static object CallMessage(Component component, string method, object argument = null)
        {
            MethodInfo m = FindMethod(component.GetType(), method);
            if (m == null)
            {
                return null;
            }
            try
            {
                object result = m.Invoke(component, m.GetParameters().Length == 1 ? new object[] { argument } : new object[0]);
                if (result is IEnumerator && component is MonoBehaviour && (method == "Start" || method.StartsWith("On")))
                {
                    StartCoroutine((MonoBehaviour)component, (IEnumerator)result);
                    return null;
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        public static void SendMessageToObject(GameObject go, string method, object argument = null)
        {
            foreach (Component component in new List<Component>(go.components))
            {
                if (component is MonoBehaviour && !component.destroyed && ((Behaviour)component).enabledFlag)
                {
                    CallMessage(component, method, argument);
                }
            }
        }

        // Coroutines
        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                coroutine.done = true;
                return coroutine;
            }
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        public static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
                coroutines.Remove(routine);
            }
        }

        public static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in new List<Coroutine>(coroutines))
            {
                if (c.owner == owner && c.stack.Count > 0 && c.stack.ToArray()[c.stack.Count - 1] == routine)
                {
                    StopCoroutine(owner, c);
                }
            }
        }

        public static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in new List<Coroutine>(coroutines))
            {
                if (c.owner == owner && c.methodName == methodName)
                {
                    StopCoroutine(owner, c);
                }
            }
        }

        public static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in new List<Coroutine>(coroutines))
            {
                if (c.owner == owner)
                {
                    StopCoroutine(owner, c);
                }
            }
        }

        static bool Waiting(Coroutine c, string phase)
        {
            object wait = c.waitFor;
            if (wait == null)
            {
                return phase != "Update";
            }
            if (wait is WaitForSeconds)
            {
                return phase != "Update" || Time.time < c.waitUntilTime;
            }
            if (wait is WaitForFixedUpdate)
            {
                return phase != "Fixed";
            }
            if (wait is WaitForEndOfFrame)
            {
                return phase != "End";
            }
            if (wait is Coroutine)
            {
                return phase != "Update" || !((Coroutine)wait).done;
            }
            if (wait is AsyncOperation)
            {
                return phase != "Update" || !((AsyncOperation)wait).isDone;
            }
            if (wait is CustomYieldInstruction)
            {
                return phase != "Update" || ((CustomYieldInstruction)wait).keepWaiting;
            }
            return phase != "Update";
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    coroutines.Remove(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    coroutines.Remove(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    c.stack.Push((IEnumerator)current);
                    continue;
                }
                c.waitFor = current;
                if (current is WaitForSeconds)
                {
                    c.waitUntilTime = Time.time + ((WaitForSeconds)current).seconds;
                }
                else if (current is CustomYieldInstruction && !((CustomYieldInstruction)current).keepWaiting)
                {
                    c.waitFor = null;
                }
                return;
            }
        }

        static void RunCoroutines(string phase)
        {
            foreach (Coroutine c in new List<Coroutine>(coroutines))
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy))
                    {
                        c.done = true;
                        coroutines.Remove(c);
                    }
                    continue;
                }
                if (c.startFrame == frameCount && phase != "End" && c.waitFor == null)
                {
                    continue;
                }
                if (!Waiting(c, phase))
                {
                    c.waitFor = null;
                    Advance(c);
                }
            }
        }

        // Invoke
        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            invokes.RemoveAll(i => i.owner == owner);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in new List<InvokeEntry>(invokes))
            {
                if (!entry.owner)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (Time.time >= entry.time)
                {
                    if (entry.repeat < 0f)
                    {
                        invokes.Remove(entry);
                    }
                    else
                    {
                        entry.time = Time.time + Mathf.Max(entry.repeat, Time.deltaTime);
                    }
                    CallMessage(entry.owner, entry.method);
                }
            }
        }

        // Destruction
        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<Component> components = new List<Component>();
                Collect(go, components);
                Physics2D.ExitDestroyed(components);
                bool active = go.activeInHierarchy;
                foreach (Component component in components)
                {
                    if (active && component.gameObject.activeInHierarchy)
                    {
                        Sleep(component);
                    }
                }
                foreach (Component component in components)
                {
                    if (awakened.Contains(component))
                    {
                        CallMessage(component, "OnDestroy");
                    }
                }
                foreach (Component component in components)
                {
                    Forget(component);
                    component.gameObject.destroyed = true;
                    objects.Remove(component.gameObject);
                }
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                return;
            }
            Component single = obj as Component;
            if (single != null)
            {
                // Destroying a Transform does nothing here. Unity also leaves it in place, but it
                // logs an error saying a Transform cannot be destroyed.
                if (single is Transform)
                {
                    return;
                }
                if (single.gameObject.activeInHierarchy)
                {
                    Sleep(single);
                }
                if (awakened.Contains(single))
                {
                    CallMessage(single, "OnDestroy");
                }
                Forget(single);
                single.gameObject.components.Remove(single);
                return;
            }
            obj.destroyed = true;
        }

        static void Forget(Component component)
        {
            component.destroyed = true;
            awakened.Remove(component);
            Behaviour behaviour = component as Behaviour;
            if (behaviour != null)
            {
                pendingStart.Remove(behaviour);
                started.Remove(behaviour);
            }
            if (component is MonoBehaviour)
            {
                StopAllCoroutines((MonoBehaviour)component);
                CancelInvoke((MonoBehaviour)component);
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.ownerScene = keptScene;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in new List<GameObject>(objects))
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component) && !component.destroyed)
                    {
                        found.Add(component);
                    }
                }
            }
            return found;
        }

        // Instantiate
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceObject == null)
            {
                Object copy = ObjectCopier.CopyAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            bool outer = deferredWake == null;
            BeginBuild();
            GameObject clone = ObjectCopier.CopyTree(sourceObject);
            clone.name = sourceObject.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            if (outer)
            {
                EndBuild();
            }
            if (original is Component)
            {
                return clone.GetComponent(original.GetType());
            }
            return clone;
        }

        internal static void AddCopy(GameObject go)
        {
            objects.Add(go);
            go.ownerScene = activeScene;
            if (deferredWake != null)
            {
                deferredWake.AddRange(go.components);
            }
        }

        // Scenes
        internal static AsyncOperation RequestScene(int buildIndex)
        {
            pendingScene = buildIndex;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        public static void LoadSceneNow(int buildIndex)
        {
            foreach (GameObject go in new List<GameObject>(objects))
            {
                if (!go.destroyed && go.transform.parentTransform == null && go.ownerScene.handle != keptScene.handle)
                {
                    DestroyNow(go);
                }
            }
            activeScene = new Scene(buildIndex);
            BeginBuild();
            try
            {
                if (sceneBuilder != null)
                {
                    sceneBuilder(buildScenes[buildIndex]);
                }
            }
            finally
            {
                EndBuild();
            }
        }

        // One frame, in Unity's order.
        public static void Step()
        {
            Time.Advance();
            foreach (Behaviour behaviour in new List<Behaviour>(pendingStart))
            {
                if (behaviour.destroyed || !behaviour.isActiveAndEnabled || started.Contains(behaviour) || BeingDestroyed(behaviour))
                {
                    continue;
                }
                pendingStart.Remove(behaviour);
                started.Add(behaviour);
                CallMessage(behaviour, "Start");
            }
            // One FixedUpdate call and one physics step run every frame here, whatever
            // Time.deltaTime is. Unity instead runs FixedUpdate zero or more times a frame, so
            // that fixed steps keep pace with elapsed time.
            CallAll("FixedUpdate");
            Physics2D.Simulate(Time.fixedDeltaTime);
            RunCoroutines("Fixed");
            Input.SendMouseMessages();
            CallAll("Update");
            RunCoroutines("Update");
            RunInvokes();
            CallAll("LateUpdate");
            ParticleSystem.Advance();
            RunCoroutines("End");
            foreach (KeyValuePair<Object, float> entry in new List<KeyValuePair<Object, float>>(pendingDestroy))
            {
                if (entry.Value <= Time.time)
                {
                    pendingDestroy.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
            Input.EndFrame();
            frameCount++;
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                AsyncOperation operation = pendingOperation;
                pendingScene = -1;
                LoadSceneNow(scene);
                operation.Finish();
            }
        }

        // A behaviour whose object was passed to Destroy this frame is not started: it never gets a first frame.
        static bool BeingDestroyed(Behaviour behaviour)
        {
            foreach (KeyValuePair<Object, float> entry in pendingDestroy)
            {
                if (entry.Value > Time.time)
                {
                    continue;
                }
                if (ReferenceEquals(entry.Key, behaviour))
                {
                    return true;
                }
                for (Transform t = behaviour.transform; t != null; t = t.parentTransform)
                {
                    if (ReferenceEquals(entry.Key, t.gameObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        static void CallAll(string method)
        {
            foreach (Behaviour behaviour in new List<Behaviour>(started))
            {
                if (!behaviour.destroyed && behaviour.isActiveAndEnabled && behaviour is MonoBehaviour)
                {
                    CallMessage(behaviour, method);
                }
            }
        }
    }
}
