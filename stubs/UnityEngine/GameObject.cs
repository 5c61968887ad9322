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

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform), true) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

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
        public bool activeSelf { get { return activeSelfField; } }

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

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            return go;
        }

        public static GameObject FindWithTag(string tag)
        {
            return sceneObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (var root in sceneObjects.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return sceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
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
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (var t in transformField.SelfAndDescendants(includeInactive))
                result.AddRange(t.gameObject.components.OfType<T>());
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transformField; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = DeliverMessage(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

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
        public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObjectField.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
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

        public bool isActiveAndEnabled { get { return enabledField && gameObject != null && gameObject.activeInHierarchy; } }
    }
}
