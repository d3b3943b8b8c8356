// Stand-in for the Unity engine's GameObject, written from the game's calls: components, children through
// its Transform, active state and tags.
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal Scene ownerScene;

        /// <summary>
        /// Any string is accepted here, while Unity's tag setter throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ownerScene = Engine.activeScene;
            AddComponentInternal(typeof(Transform), false);
            Engine.Register(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool isRectTransform)
        {
            this.name = name;
            ownerScene = Engine.activeScene;
            AddComponentInternal(isRectTransform ? typeof(RectTransform) : typeof(Transform), false);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return ownerScene; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, wasActive);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal Component AddComponentInternal(Type type, bool wake)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.name = name;
            component.owner = this;
            components.Add(component);
            if (wake)
            {
                Engine.ComponentAdded(component);
            }
            return component;
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    Transform old = transform;
                    RectTransform rect = (RectTransform)Activator.CreateInstance(type, true);
                    rect.name = name;
                    rect.owner = this;
                    rect.localPosition = old.localPosition;
                    rect.localRotation = old.localRotation;
                    rect.localScale = old.localScale;
                    rect.parentTransform = old.parentTransform;
                    rect.children.AddRange(old.children);
                    foreach (Transform child in old.children)
                    {
                        child.parentTransform = rect;
                    }
                    if (old.parentTransform != null)
                    {
                        old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
                    }
                    components[0] = rect;
                }
                return transform;
            }
            return AddComponentInternal(type, true);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (!component.destroyed && component is T c)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        /// <summary>
        /// Inactive objects on the way up are searched here too, while Unity's parameterless
        /// GetComponentInParent returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Inactive parents are included here as well, while Unity's parameterless
        /// GetComponentsInParent leaves inactive ones out.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                found.AddRange(t.gameObject.GetComponents<T>());
            }
            return found.ToArray();
        }

        /// <summary>
        /// The name is compared whole, so a name with '/' matches only an object named exactly
        /// that, while Unity reads such a name as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (Object o in Engine.FindObjects(typeof(GameObject)))
            {
                if (o.name == name)
                {
                    return (GameObject)o;
                }
            }
            return null;
        }
    }
}
