// Stands in for the engine: game objects, their components and activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_KeepOnLoad;
        internal bool m_Cloning;
        bool m_ActiveSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineHost.Objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get; private set; }
        /// <summary>
        /// Any int is kept, where Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in its
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) ActiveChanged(!was);
        }

        /// <summary>Runs Awake/OnEnable (or OnDisable) down the hierarchy after its active state flipped.</summary>
        internal void ActiveChanged(bool active)
        {
            if (m_Destroyed || m_Cloning) return;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    if (active) mb.Activate();
                    else mb.Deactivate();
                }
            foreach (Transform child in transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) child.gameObject.ActiveChanged(active);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(type);
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in req.Types)
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogWarning($"Can't add component '{type.Name}' to {name} because such a component is already added to the game object!");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                // A RectTransform takes the plain Transform's place.
                t.TakeOver(transform);
                m_Components.Remove(transform);
                transform.m_Destroyed = true;
                transform = t;
            }
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !m_Cloning) mb.Activate();
            return c;
        }

        void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform) m_Components.Insert(0, c);
            else m_Components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.Behaviours.Add(mb);
            if (c is Collider col) Physics.Colliders.Add(col);
            if (c is Rigidbody rb) Physics.Bodies.Add(rb);
        }

        /// <summary>Removes one component now, running OnDisable/OnDestroy on a script.</summary>
        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb) mb.Teardown();
            c.m_Destroyed = true;
            m_Components.Remove(c);
            if (c is Collider col) Physics.Colliders.Remove(col);
            if (c is Rigidbody rb) Physics.Bodies.Remove(rb);
        }

        /// <summary>Destroys the object, its children and its components now.</summary>
        internal void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.Teardown();
            foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.DestroyNow();
            transform.SetParent(null, false);
            foreach (Component c in m_Components.ToArray()) RemoveComponent(c);
            m_Destroyed = true;
            EngineHost.Objects.Remove(this);
        }

        /// <summary>Copies this object and its children without running any script message.</summary>
        internal GameObject CloneShallow(Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(name) { layer = layer, tag = tag, m_ActiveSelf = m_ActiveSelf, m_Cloning = true };
            map[this] = go;
            map[transform] = go.transform;
            go.transform.CopyPose(transform);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in m_Components)
            {
                if (c is Transform) continue;
                Component copy = c is MonoBehaviour mb ? mb.CloneSerialized() : (Component)c.MemberwiseCloneObject();
                copy.CloneFixup();
                map[c] = copy;
                go.Attach(copy);
            }
            foreach (Transform child in transform.m_Children) child.gameObject.CloneShallow(go.transform, map);
            return go;
        }

        /// <summary>Ends a clone: the copies come alive as a fresh object would.</summary>
        internal void EndClone(Transform root)
        {
            m_Cloning = false;
            foreach (Transform child in transform.m_Children) child.gameObject.EndClone(root);
            if (transform == root && activeInHierarchy) ActiveChanged(true);
        }

        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T t = GetComponent<T>();
            if (t != null) return t;
            foreach (Transform child in transform.m_Children)
            {
                t = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (t != null) return t;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            foreach (Transform child in transform.m_Children) child.gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube }
}
