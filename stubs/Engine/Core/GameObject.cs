// Stand-in for Unity's UnityEngine.GameObject (the engine is not available here): components, activation and the
// lifecycle calls that go with them. Every GameObject's transform is a RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefabTemplate;   // root of a template made by EngineLoop.CreatePrefab
        internal bool constructing;     // root of a clone being built by Instantiate
        internal bool activeValue = true;
        RectTransform rectTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            rectTransform = new RectTransform();
            Attach(rectTransform);
            Scene.gameObjects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return rectTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeValue; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = rectTransform; t != null; t = t.parentInternal)
                    if (!t.gameObjectInternal.activeValue) return false;
                return true;
            }
        }

        // In the scene (not a prefab template, not under construction), active and not destroyed.
        internal bool IsLive
        {
            get
            {
                if (destroyed) return false;
                Transform t = rectTransform;
                while (true)
                {
                    GameObject go = t.gameObjectInternal;
                    if (!go.activeValue || go.prefabTemplate || go.constructing || go.dying) return false;
                    if (t.parentInternal == null) return true;
                    t = t.parentInternal;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (activeValue == value) return;
            activeValue = value;
            Scene.Refresh(this);
        }

        void Attach(Component c)
        {
            c.gameObjectInternal = this;
            components.Add(c);
        }

        // Adds a component without lifecycle calls (used by Instantiate while building the clone).
        internal Component AddComponentSilently(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return rectTransform;
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent r = (RequireComponent)a;
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            }
            Component c = AddComponentSilently(componentType);
            if (InTemplate) SerializedDefaults(c);
            Scene.Refresh(this);
            return c;
        }

        bool InTemplate
        {
            get
            {
                for (Transform t = rectTransform; t != null; t = t.parentInternal)
                    if (t.gameObjectInternal.prefabTemplate) return true;
                return false;
            }
        }

        // A script put on a template in the editor has its serialized events and lists made empty,
        // as Unity's serialization gives them, never null.
        static void SerializedDefaults(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.FieldType.Namespace == "UnityEngine.Events" || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))))
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        // The component whose class (or a base class) has that name.
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != null && !c.destroyed; t = t.BaseType)
                    if (t.Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(typeof(T), false, true, found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(typeof(T), true, includeInactive, found);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(typeof(T), true, includeInactive, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = rectTransform; t != null; t = t.parentInternal)
            {
                GameObject go = t.gameObjectInternal;
                if (!includeInactive && !go.activeInHierarchy) continue;
                object c = go.GetComponent(typeof(T));
                if (c != null) return (T)c;
            }
            return default(T);
        }

        void Collect<T>(Type type, bool recurse, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) found.Add((T)(object)c);
            if (!recurse) return;
            foreach (Transform child in rectTransform.children) child.gameObjectInternal.Collect(type, true, includeInactive, found);
        }

        /// <summary>
        /// The whole name must match: a name containing '/' is not followed as a hierarchy path, as
        /// Unity's Find does, and templates and objects under construction are skipped through
        /// IsLive.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Scene.gameObjects)
                if (go.name == name && go.IsLive && !go.destroyed) return go;
            return null;
        }
    }
}
