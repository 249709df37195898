// Stand-in for Unity's Instantiate (the engine is not available here): clones a GameObject tree with its components
// and their field values; references to objects inside the tree point at their clones, outside references are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly HashSet<Type> engineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform)
        };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion rotation)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> originals = new List<Component>();
            GameObject clone = Build(root, map, originals, true);
            clone.name = root.name + "(Clone)";
            foreach (Component c in originals) CopyFields(c, map[c], c.GetType(), map);

            Vector3 world = root.transform.position;
            clone.transform.SetParent(parent, false);
            // With worldPositionStays, only the world position is put back; Unity also keeps the
            // original's world rotation and scale.
            if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation; }
            else if (worldPositionStays) clone.transform.position = world;
            clone.constructing = false;
            Scene.Refresh(clone);
            return (Object)map[original];
        }

        static GameObject Build(GameObject source, Dictionary<object, object> map, List<Component> originals, bool isRoot)
        {
            GameObject go = new GameObject(source.name);
            go.constructing = isRoot;
            go.activeValue = source.activeSelf;
            map[source] = go;
            ((RectTransform)go.transform).CopyFrom((RectTransform)source.transform);
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component copy = go.AddComponentSilently(c.GetType());
                if (c is Behaviour) ((Behaviour)copy).enabledSelf = ((Behaviour)c).enabledSelf;
                map[c] = copy;
                if (!(c is Transform)) originals.Add(c);
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                Transform t = Build(child.gameObject, map, originals, false).transform;
                t.parentInternal = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        // Copies the fields declared below the engine's own bases (for components) or all fields (plain objects).
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            // Unlike Unity's Instantiate, which copies only serialized fields, this copies every
            // field declared below the engine bases, including private non-serialized fields,
            // delegates and C# events, with delegates rebound to the clones.
            for (Type t = type; t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is decimal || v is MemberInfo) return v;
            if (v is Delegate) return Rebind((Delegate)v, map);
            if (v is YieldInstruction || v is IEngineWaitable) return v;
            if (map.TryGetValue(v, out mapped)) return mapped;
            bool system = type.Namespace != null && type.Namespace.StartsWith("System");
            if (type.IsValueType)
            {
                if (system) return v;
                object box = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, box, type, map);
                return box;
            }
            if (type.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (system) return CopyCollection(v, type, map);
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            map[v] = obj;
            CopyFields(v, obj, type, map);
            return obj;
        }

        // Lists, dictionaries, sets and queues go into new containers; other system objects are shared.
        static object CopyCollection(object v, Type type, Dictionary<object, object> map)
        {
            if (!type.IsGenericType || type.Namespace != "System.Collections.Generic") return v;
            object copy;
            if (v is IList)
            {
                IList list = (IList)(copy = Activator.CreateInstance(type));
                map[v] = copy;
                foreach (object o in (IList)v) list.Add(CopyValue(o, map));
                return copy;
            }
            object comparer = type.GetProperty("Comparer") != null ? type.GetProperty("Comparer").GetValue(v) : null;
            if (v is IDictionary)
            {
                IDictionary dict = (IDictionary)(copy = Activator.CreateInstance(type, comparer));
                map[v] = copy;
                foreach (DictionaryEntry e in (IDictionary)v) dict.Add(CopyValue(e.Key, map), CopyValue(e.Value, map));
                return copy;
            }
            Type item = type.GetGenericArguments()[0];
            IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
            foreach (object o in (IEnumerable)v) items.Add(CopyValue(o, map));
            copy = comparer != null ? Activator.CreateInstance(type, items, comparer) : Activator.CreateInstance(type, items);
            map[v] = copy;
            return copy;
        }

        // A listener on an object of the tree (or a lambda capturing one) is bound to the clone.
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate inv in d.GetInvocationList())
            {
                object target = inv.Target, mapped;
                if (target != null && map.TryGetValue(target, out mapped)) target = mapped;
                else if (target != null && IsClosure(target.GetType())) target = CopyClosure(target, map);
                Delegate one = ReferenceEquals(target, inv.Target) ? inv : Delegate.CreateDelegate(inv.GetType(), target, inv.Method);
                result = Delegate.Combine(result, one);
            }
            return result;
        }

        static bool IsClosure(Type t) { return t.IsDefined(typeof(CompilerGeneratedAttribute)) && t.Name.Contains("DisplayClass"); }

        // A copy of a lambda's captured variables with the captured objects of the tree pointed at their clones.
        static object CopyClosure(object closure, Dictionary<object, object> map)
        {
            object mapped;
            if (map.TryGetValue(closure, out mapped)) return mapped;
            bool changed = false;
            object copy = RuntimeHelpers.GetUninitializedObject(closure.GetType());
            foreach (FieldInfo f in closure.GetType().GetFields(Fields))
            {
                object v = f.GetValue(closure), nv = v;
                if (v is Object && map.TryGetValue(v, out mapped)) nv = mapped;
                else if (v != null && IsClosure(v.GetType())) nv = CopyClosure(v, map);
                changed |= !ReferenceEquals(v, nv);
                f.SetValue(copy, nv);
            }
            if (!changed) return closure;
            map[closure] = copy;
            return copy;
        }
    }
}
