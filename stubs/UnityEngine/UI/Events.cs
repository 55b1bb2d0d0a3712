// Stands in for the engine: UnityEngine.Events (persistent-free events) and UnityEngine.Serialization.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listener list shared by the event types.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<System.Delegate> m_Calls = new List<System.Delegate>();

        /// <summary>Calls a snapshot, so a listener may add or remove listeners.</summary>
        internal IEnumerable<System.Delegate> Calls => m_Calls.ToArray();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls) call(arg0);
        }
    }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
