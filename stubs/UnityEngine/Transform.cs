// Part of the Unity engine stand-in: Transform (the hierarchy) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentField) return;
            for (var p = newParent; p != null; p = p.parentField)
                if (p == this) throw new InvalidOperationException("A transform cannot be parented to its own child.");
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = null;
            if (newParent != null) newParent.AttachChild(this, -1);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parentField != null ? parentField.lossyScale : Vector3.one;
                localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (newParent != null && newParent.gameObject.isAsset && !gameObject.isAsset) PlayerLoop.MakeAsset(gameObject);
            bool now = gameObject.activeInHierarchy;
            if (!was && now) OnHierarchyActivated();
            else if (was && !now) DeactivateRecursive();
        }

        internal void AttachChild(Transform child, int index)
        {
            child.parentField = this;
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public int GetSiblingIndex() { return parentField != null ? parentField.children.IndexOf(this) : 0; }

        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parentField) if (t == parent) return true;
            return false;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive = true)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var d in c.SelfAndDescendants(includeInactive)) yield return d;
        }

        internal void OnHierarchyActivated()
        {
            if (gameObject.activeInHierarchy) ActivateRecursive();
        }

        void ActivateRecursive()
        {
            foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToArray()) mb.Activate();
            foreach (var c in children.ToArray()) if (c.gameObject.activeSelf) c.ActivateRecursive();
        }

        internal void OnHierarchyDeactivated() { DeactivateRecursive(); }

        void DeactivateRecursive()
        {
            foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToArray()) mb.Deactivate();
            foreach (var c in children.ToArray()) if (c.gameObject.activeSelf) c.DeactivateRecursive();
        }

        // Coordinates: local values are kept, world values are derived through the parents.
        public virtual Vector3 localPosition
        {
            get { return localPositionField; }
            set { localPositionField = value; }
        }

        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 localEulerAngles
        {
            get { return localRotationField.eulerAngles; }
            set { localRotationField = Quaternion.Euler(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
        }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 world = rotation * Vector3.Scale(lossyScale, p) + position;
            return world;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        internal Vector2 anchoredPositionField;
        internal Vector2 sizeDeltaField = new Vector2(100f, 100f);
        internal Vector2 pivotField = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return anchorMinField; } set { anchorMinField = value; } }
        public Vector2 anchorMax { get { return anchorMaxField; } set { anchorMaxField = value; } }
        public Vector2 anchoredPosition { get { return anchoredPositionField; } set { anchoredPositionField = value; } }
        public Vector2 sizeDelta { get { return sizeDeltaField; } set { sizeDeltaField = value; } }
        public Vector2 pivot { get { return pivotField; } set { pivotField = value; } }

        Rect ParentRect { get { return parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = sizeDeltaField.x + (anchorMaxField.x - anchorMinField.x) * pr.width;
                float h = sizeDeltaField.y + (anchorMaxField.y - anchorMinField.y) * pr.height;
                return new Rect(-pivotField.x * w, -pivotField.y * h, w, h);
            }
        }

        // The local position is the anchor reference point in the parent's rect plus anchoredPosition.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                float ax = Mathf.Lerp(anchorMinField.x, anchorMaxField.x, pivotField.x);
                float ay = Mathf.Lerp(anchorMinField.y, anchorMaxField.y, pivotField.y);
                return new Vector2(pr.xMin + ax * pr.width, pr.yMin + ay * pr.height);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 a = AnchorReference + anchoredPositionField; return new Vector3(a.x, a.y, localPositionField.z); }
            set { anchoredPositionField = (Vector2)value - AnchorReference; localPositionField = new Vector3(0, 0, value.z); }
        }
    }
}
