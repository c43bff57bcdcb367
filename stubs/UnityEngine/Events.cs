// Stand-in for Unity (UnityEngine.Events): UnityAction delegates and UnityEvent listener lists, with the persistent calls a
// prefab's data sets (target object, component type, method, argument), invoked before the listeners added in code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string type;
        public string method;
        public string argument;

        internal void Invoke()
        {
            Component component = target ? target.GetComponent(Resources.FindType(type, typeof(Component))) : null;
            MethodInfo info = component?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
            if (info == null)
            {
                Debug.LogError("Persistent call target not found: " + type + "." + method);
                return;
            }
            info.Invoke(component, argument == null ? null : new[] { Convert.ChangeType(argument, info.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) });
        }
    }

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (PersistentCall call in _persistentCalls.ToArray())
            {
                call.Invoke();
            }
            foreach (UnityAction call in _listeners.ToArray())
            {
                call();
            }
        }
    }

    public abstract class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        /// <summary>
        /// Only listeners added in code run here; unlike Unity's generic UnityEvent, this one holds
        /// no persistent calls, so calls set in a prefab's data never fire.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
