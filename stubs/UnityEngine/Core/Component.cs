// Stands in for the engine: components, behaviours and the script lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);

        /// <summary>Gives a copied component its own state where a shallow copy would share it.</summary>
        internal virtual void CloneFixup() { }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && gameObject.activeInHierarchy && !gameObject.m_Cloning)
                {
                    if (value) mb.Activate();
                    else mb.Deactivate();
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && gameObject.activeInHierarchy;
    }

    /// <summary>A script. The engine calls its messages (Awake, OnEnable, Start, FixedUpdate, Update,
    /// LateUpdate, OnDisable, OnDestroy, OnCollisionEnter) by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_OnEnabled, m_Started;

        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (s_Messages.TryGetValue((type, message), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == message && (c.GetParameters().Length == 0 || message == "OnCollisionEnter")) { m = c; break; }
            return s_Messages[(type, message)] = m;
        }

        /// <summary>Calls a message if the script has it; an exception is logged, as the engine does.</summary>
        internal object Send(string message, object arg = null)
        {
            MethodInfo m = FindMessage(GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        /// <summary>A fresh script of the same type holding this one's serialized fields (public, or marked
        /// SerializeField); other fields start as a new script's do.</summary>
        internal MonoBehaviour CloneSerialized()
        {
            var copy = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
            // Values are copied by plain assignment, so an array, a list or a serializable class
            // object ends up shared with the source script, where Unity gives the copy its own
            // serialized values; a public field of a type Unity does not serialize, such as a
            // dictionary, is copied too.
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(copy, f.GetValue(this));
            copy.enabled = enabled;
            return copy;
        }

        internal void Activate()
        {
            if (!m_Awoken) { m_Awoken = true; Send("Awake"); }
            if (enabled && !m_OnEnabled && !m_Destroyed && gameObject.activeInHierarchy) { m_OnEnabled = true; Send("OnEnable"); }
        }

        internal void Deactivate()
        {
            if (!gameObject.activeInHierarchy) EngineHost.StopRoutines(this);
            if (m_OnEnabled) { m_OnEnabled = false; Send("OnDisable"); }
        }

        internal void RunStart()
        {
            m_Started = true;
            if (Send("Start") is IEnumerator routine) StartCoroutine(routine);
        }

        /// <summary>OnDisable then OnDestroy, for a script that woke.</summary>
        internal void Teardown()
        {
            if (m_Destroyed) return;
            EngineHost.StopRoutines(this);
            if (m_OnEnabled) { m_OnEnabled = false; Send("OnDisable"); }
            if (m_Awoken) Send("OnDestroy");
            m_Destroyed = true;
            EngineHost.Behaviours.Remove(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.Routines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_Done = true;
        }

        /// <summary>Calls the named method after a delay in seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) => EngineHost.Invokes.Add((this, methodName, Time.time + time));
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of enumerators, resumed by the frame loop.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        float m_ResumeAt;
        int m_ResumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool Ready => Time.frameCount >= m_ResumeFrame && Time.time >= m_ResumeAt;

        /// <summary>Runs to the next yield; nested enumerators run in place.</summary>
        internal void Step()
        {
            while (!m_Done && m_Stack.Count > 0)
            {
                IEnumerator e = m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); break; }
                if (m_Done) return;
                if (!more) { m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator inner) { m_Stack.Push(inner); continue; }
                // Any other yielded value waits only until the next frame, so yielding a Coroutine
                // or an AsyncOperation does not wait for it to finish as it does in Unity.
                m_ResumeFrame = Time.frameCount + 1;
                m_ResumeAt = y is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
                return;
            }
            m_Done = true;
        }
    }
}
