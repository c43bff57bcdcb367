// Stand-in for Unity (UnityEngine): Component, Behaviour and MonoBehaviour with their messages and coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        // Read-only as in Unity, so code that copies a component's writable properties leaves it alone.
        public GameObject gameObject => holder;

        internal GameObject holder;

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set
            {
                if (gameObject != null)
                {
                    gameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        internal virtual void Refresh()
        {
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public Component GetComponentInParent(Type type) => gameObject.GetComponentInParent(type);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Refresh();
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enableSent;
        internal bool started;

        /// <summary>
        /// While a scene is being built (Engine.suspended above zero), no Awake, OnEnable or
        /// OnDisable goes out here; Engine.Build sends them after the build by refreshing the new
        /// objects, whereas Unity sends Awake and OnEnable as each active object is created.
        /// </summary>
        internal override void Refresh()
        {
            if (destroyed || gameObject == null || gameObject.isAsset || Engine.suspended > 0)
            {
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                Engine.StopCoroutines(this);
            }
            else if (!awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
            }
            var want = isActiveAndEnabled && !destroyed;
            if (want != enableSent)
            {
                enableSent = want;
                Engine.Send(this, want ? "OnEnable" : "OnDisable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
    }
}
