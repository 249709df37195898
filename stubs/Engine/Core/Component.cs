// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (the engine is not available here):
// the script callbacks are found by reflection and called by the Scene and EngineLoop stand-ins.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectInternal;

        public GameObject gameObject { get { return gameObjectInternal; } }
        public Transform transform { get { return gameObjectInternal.transform; } }
        public override string name { get { return gameObjectInternal.name; } set { gameObjectInternal.name = value; } }

        public Component GetComponent(Type type) { return gameObjectInternal.GetComponent(type); }
        public T GetComponent<T>() { return gameObjectInternal.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObjectInternal.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectInternal.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectInternal.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectInternal.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return gameObjectInternal.GetComponentInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        internal bool awoken, started, enabledNotified;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (gameObjectInternal != null) Scene.Refresh(gameObjectInternal);
            }
        }

        public bool isActiveAndEnabled { get { return enabledSelf && !destroyed && gameObjectInternal.IsLive; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        /// <summary>
        /// Only the named overload exists here; Unity also has a CancelInvoke with no argument,
        /// which cancels every pending Invoke on the behaviour.
        /// </summary>
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
    }
}
