// Part of the Unity engine stand-in: GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        // Live objects of the scene, in creation order (prefab assets are not among them).
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();

        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool inScene;
        [NonSerialized] Transform transformField;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform), true) { }

        GameObject(string name, Type transformType, bool inScene)
        {
            this.name = name;
            transformField = (Transform)Activator.CreateInstance(transformType, true);
            Attach(transformField);
            if (inScene) OnCreatedInScene();
        }

        internal static GameObject CreateBare(string name, Type transformType)
        {
            return new GameObject(name, transformType, false);
        }

        internal void OnCreatedInScene()
        {
            inScene = true;
            sceneObjects.Add(this);
            foreach (var c in components) if (c is MonoBehaviour mb) PlayerLoop.behaviours.Add(mb);
        }

        public Transform transform { get { return transformField; } }
        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelfField) return false;
                var p = transformField.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (!was && now) transformField.OnHierarchyActivated();
            else if (was && !now) transformField.OnHierarchyDeactivated();
        }

        /// <summary>
        /// Adds only a MeshRenderer; Unity also adds a MeshFilter and a collider fitting the shape.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            return go;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined just gives null here, unlike Unity, which throws a
            // UnityException; otherwise the first active object with that tag, in creation order.
            return sceneObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transformField)) ReplaceTransform(type);
                return transformField;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (inScene && c is MonoBehaviour mb)
            {
                PlayerLoop.behaviours.Add(mb);
                if (activeInHierarchy) mb.Activate();
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
        }

        void ReplaceTransform(Type type)
        {
            var old = transformField;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.gameObjectField = this;
            t.localRotationField = old.localRotationField;
            t.localScaleField = old.localScaleField;
            t.parentField = old.parentField;
            if (t.parentField != null) t.parentField.children[t.parentField.children.IndexOf(old)] = t;
            t.children.AddRange(old.children);
            foreach (var child in t.children) child.parentField = t;
            t.localPosition = old.localPosition;
            components[components.IndexOf(old)] = t;
            transformField = t;
            old.destroyed = true;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        internal Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (var t in transformField.SelfAndDescendants(includeInactive))
                result.AddRange(t.gameObject.components.OfType<T>());
            return result.ToArray();
        }



        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (var t in transformField.SelfAndDescendants(false).ToArray())
                received |= t.gameObject.DeliverMessage(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool DeliverMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                received |= mb.CallMessage(methodName, value);
            return received;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) transformField.OnHierarchyDeactivated();
            var all = transformField.SelfAndDescendants(true).ToList();
            foreach (var t in all)
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    if (mb.awoken) mb.CallMessage("OnDestroy", null);
            transformField.parent?.children.Remove(transformField);
            transformField.parentField = null;
            foreach (var t in all)
            {
                var go = t.gameObject;
                go.destroyed = true;
                go.inScene = false;
                sceneObjects.Remove(go);
                foreach (var c in go.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); PlayerLoop.behaviours.Remove(mb); }
                }
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField?.transform; } }

        public override string name
        {
            get { return gameObjectField != null ? gameObjectField.name : base.name; }
            set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return gameObjectField.tag; }
            set { gameObjectField.tag = value; }
        }

        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }


        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            gameObjectField.BroadcastMessage(methodName, parameter, options);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { gameObjectField.DestroyNow(); return; }
            if (this is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && gameObjectField.activeInHierarchy) mb.CallMessage("OnDisable", null);
                if (mb.awoken) mb.CallMessage("OnDestroy", null);
                mb.StopAllCoroutines();
                PlayerLoop.behaviours.Remove(mb);
            }
            gameObjectField.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                var mb = this as MonoBehaviour;
                if (mb == null || !mb.awoken || gameObject == null || !gameObject.activeInHierarchy) return;
                mb.CallMessage(value ? "OnEnable" : "OnDisable", null);
            }
        }

    }
}
