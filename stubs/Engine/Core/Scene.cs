// Stand-in for the part of Unity's player that keeps the scene (the engine is not available here): the objects,
// the script callbacks found by reflection, activation (Awake/OnEnable/OnDisable) and destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();  // awoken, not destroyed
        internal static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The parameterless method of that name declared by the script's class or its script bases, whatever its access.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            methods[(type, name)] = m;
            return m;
        }

        // Calls a script callback; an exception is logged and the loop goes on, as in Unity.
        internal static object Call(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static bool Has(Object target, string name) { return FindMethod(target.GetType(), name) != null; }

        // Brings the callbacks of go and its children in line with their state: Awake on the first activation in the
        // scene, OnEnable/OnDisable when a behaviour starts or stops running; coroutines stop on deactivation (invokes
        // go on, as in Unity; they stop when their object is destroyed).
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed) continue;
                bool live = go.IsLive;
                if (live && !b.awoken)
                {
                    b.awoken = true;
                    if (b is MonoBehaviour) behaviours.Add((MonoBehaviour)b);
                    Call(b, "Awake");
                    live = go.IsLive;
                }
                bool on = live && b.enabled && b.awoken && !b.dying;
                if (on && !b.enabledNotified)
                {
                    b.enabledNotified = true;
                    if (!b.started) pendingStarts.Add(b);
                    Call(b, "OnEnable");
                }
                else if (!on && b.enabledNotified)
                {
                    b.enabledNotified = false;
                    Call(b, "OnDisable");
                }
                if (!live && b is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)b);
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static IEnumerable<Component> FindAll(Type type)
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (go.IsLive)
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed && !c.dying && type.IsInstanceOfType(c)) yield return c;
        }

        // End of frame: the destroys asked for during the frame (and those their OnDestroy asks for).
        internal static void RunDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                go.dying = true;
                Refresh(go);
                CallOnDestroy(go);
                if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
                go.transform.parentInternal = null;
                MarkDestroyed(go);
            }
            else if (comp is Transform) return;
            else if (comp != null)
            {
                comp.dying = true;
                Behaviour b = comp as Behaviour;
                if (b != null)
                {
                    Refresh(comp.gameObject);
                    if (b.awoken) Call(b, "OnDestroy");
                    behaviours.Remove(b as MonoBehaviour);
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour && ((Behaviour)c).awoken) Call(c, "OnDestroy");
            foreach (Transform child in go.transform.children.ToArray()) CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            gameObjects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        internal static void Clear()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parentInternal == null) DestroyNow(go);
            gameObjects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            pendingDestroys.Clear();
        }
    }
}
