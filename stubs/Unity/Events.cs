// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and a runtime-listener UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.RemoveAll(c => c.Equals(call));

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}
