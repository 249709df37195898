// Stand-in for Unity's UnityEngine.Object (the engine is not available here): destroyed objects compare equal to null,
// Destroy is deferred to the end of the frame, Instantiate clones whole GameObject trees.

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        internal bool destroyPending;
        internal bool dying;            // being destroyed: its OnDisable/OnDestroy are running

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyPending) return;
            obj.destroyPending = true;
            Scene.pendingDestroys.Add(obj);
        }

        /// <summary>
        /// Does nothing here, whereas in Unity it keeps the target alive across scene loads;
        /// Scene.Clear destroys every root object whether or not it was passed here.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Scene.FindAll(typeof(T))) return (T)o;
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, position, rotation);
        }
    }
}
