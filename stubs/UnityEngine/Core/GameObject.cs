// Stand-in for the engine's GameObject: a named node holding components, with activation and look-ups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keptOnLoad;
        internal bool placeholder;
        internal bool asset;
        internal int sceneHandle;
        Transform cachedTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Headless.Register(this);
            cachedTransform = new Transform();
            Attach(cachedTransform);
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool rectTransform, bool asset)
        {
            this.name = name;
            this.asset = asset;
            if (!asset)
                Headless.Register(this);
            cachedTransform = rectTransform ? new RectTransform() : new Transform();
            Attach(cachedTransform);
        }

        public Transform transform
        {
            get { return cachedTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag not defined in its tag
        /// manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active || asset)
                    return false;
                var parent = cachedTransform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public SceneManagement.Scene scene
        {
            get { return SceneManagement.SceneManager.SceneOf(this); }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            bool wasActive = activeInHierarchy;
            active = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
                Lifecycle.HierarchyActivationChanged(this, isActive);
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            if (component is Transform t)
                cachedTransform = t;
        }

        internal void ReplaceTransform(Transform t)
        {
            components.Remove(cachedTransform);
            t.CopyFrom(cachedTransform);
            Attach(t);
            components.Remove(t);
            components.Insert(0, t);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (!(cachedTransform is RectTransform) && componentType == typeof(RectTransform))
                    ReplaceTransform(new RectTransform());
                return cachedTransform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (needed != null && GetComponent(needed) == null)
                        AddComponent(needed);
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            // Authoring a prefab, the editor points a new Selectable at the Graphic of its object (Selectable.Reset).
            if (asset && component is UI.Selectable selectable && selectable.targetGraphic == null)
                selectable.targetGraphic = GetComponent<UI.Graphic>();
            Placeholders.Fill(component);
            if (activeInHierarchy)
                Lifecycle.Added(component);
            return component;
        }

        internal Component Lookup(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public Component GetComponent(Type type)
        {
            var found = Lookup(type);
            // Unity's GetComponent never adds a component, but here a placeholder object creates a
            // missing concrete component on request and returns it.
            if (found == null && placeholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
                found = AddComponent(type);
            return found;
        }

        public T GetComponent<T>()
        {
            var found = GetComponent(typeof(T));
            return found == null ? default(T) : (T)(object)found;
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = GetComponentInChildren(typeof(T), includeInactive);
            return found == null ? default(T) : (T)(object)found;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            // A placeholder stands for an object whose children the scene would hold, active or not: it answers as GetComponent does.
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault()
                ?? (placeholder ? GetComponent(type) : null);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found.ToArray();
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                return;
            found.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            foreach (var child in go.transform.children.ToArray())
                Collect(child.gameObject, type, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentsInParent<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        /// <summary>
        /// The options are ignored, so nothing is logged when no script has the method, whereas
        /// Unity logs an error for RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
                Lifecycle.Call(c, methodName, value);
        }

        /// <summary>
        /// The options are ignored here, as in SendMessage.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>())
                Lifecycle.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                var root = Headless.Live().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                var found = root == null ? null : root.transform.Find(string.Join("/", parts.Skip(1)));
                return parts.Length == 1 ? root : found?.gameObject;
            }
            return Headless.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Headless.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
