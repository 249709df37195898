// Stand-in for Unity's UnityEngine.Transform and RectTransform (the engine is not available here): the hierarchy,
// sibling order and a simple position model (world = parent's world + parent's scale * local; rotations kept, not applied).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentInternal;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Vector3 localScaleValue = Vector3.one;
        internal Quaternion localRotationValue = Quaternion.identity;

        internal Transform() { }

        public Transform parent { get { return parentInternal; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentInternal) return;
            Vector3 world = position;
            if (parentInternal != null) parentInternal.children.Remove(this);
            parentInternal = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
            Scene.Refresh(gameObjectInternal);
        }

        /// <summary>
        /// Root objects always report index 0, and SetSiblingIndex ignores them, whereas Unity
        /// orders root transforms within the scene.
        /// </summary>
        public int GetSiblingIndex() { return parentInternal == null ? 0 : parentInternal.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentInternal == null) return;
            List<Transform> list = parentInternal.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.gameObjectInternal.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
        /// <summary>
        /// Reads and writes the local rotation, whereas Unity's rotation is the world rotation
        /// combined with every parent's rotation.
        /// </summary>
        public Quaternion rotation { get { return localRotationValue; } set { localRotationValue = value; } }
        Vector3 lossyScale { get { return parentInternal == null ? localScaleValue : Vector3.Scale(parentInternal.lossyScale, localScaleValue); } }

        public Vector3 position
        {
            get { return parentInternal == null ? localPositionValue : parentInternal.TransformPoint(localPositionValue); }
            set { localPositionValue = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 local) { return position + Vector3.Scale(lossyScale, local); }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 s = lossyScale, d = world - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        // The anchors are taken at the parent's pivot: anchoredPosition is the local x/y.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPositionValue.x, localPositionValue.y); }
            set { localPositionValue = new Vector3(value.x, value.y, localPositionValue.z); }
        }

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size);
        }

        internal void CopyFrom(RectTransform o)
        {
            localPositionValue = o.localPositionValue;
            localScaleValue = o.localScaleValue;
            localRotationValue = o.localRotationValue;
            sizeDelta = o.sizeDelta; pivot = o.pivot;
        }
    }
}
