// Stands in for the engine: the base of every engine object, its lifetime and the "destroyed == null" rule.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_Id = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public HideFlags hideFlags { get; set; }

        public override int GetHashCode() => m_Id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        static bool Alive(Object o) => (object)o != null && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        /// <summary>Destroys at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (Alive(obj)) EngineHost.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (GameObject go in EngineHost.Objects)
            {
                if (go is T g && go.activeInHierarchy) return g;
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (c is T t && (!(c is Behaviour b) || b.enabled)) return t;
            }
            return null;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => Clone(original, parent, instantiateInWorldSpace);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Clone(original, null, false);
            ((copy as GameObject)?.transform ?? (copy as Component)?.transform)?.SetPositionAndRotation(position, rotation);
            return copy;
        }

        /// <summary>Copies a game object (or a component's object) with its children and components;
        /// references inside the copied hierarchy point at the copies. Scripts wake once it is placed.</summary>
        static T Clone<T>(T original, Transform parent, bool worldStays) where T : Object
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Anything that is neither a game object nor a component is copied member by
                // member, so reference-typed fields such as lists stay shared with the original;
                // Unity copies the serialized data instead.
                var plain = (Object)original.MemberwiseCloneObject();
                plain.name = original.name + "(Clone)";
                return (T)plain;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = src.CloneShallow(null, map);
            copy.name = src.name + "(Clone)";
            copy.transform.SetPositionAndRotation(src.transform.position, src.transform.rotation);
            copy.transform.SetParent(parent, worldStays);
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            copy.EndClone(copy.transform);
            return (T)map[original];
        }

        internal object MemberwiseCloneObject()
        {
            var o = (Object)MemberwiseClone();
            o.m_Id = ++s_NextId;
            return o;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            // Every instance field that points into the copied hierarchy is redirected to its
            // copy, private and non-serialized ones included; Unity remaps only serialized fields.
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object v && map.TryGetValue(v, out Object to))
                        f.SetValue(c, to);
        }
    }

    [Flags]
    public enum HideFlags { None = 0, DontSave = 52 }
}
