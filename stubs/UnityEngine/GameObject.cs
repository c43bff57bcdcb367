// Stand-in for Unity (UnityEngine): GameObject with its components, activation and lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset;
        internal bool keepOnLoad;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Objects made while Engine.loadingAssets is above zero count as assets and are kept
            // out of Engine.gameObjects.
            isAsset = Engine.loadingAssets > 0;
            transform = new Transform();
            Attach(transform);
            if (!isAsset)
            {
                Engine.gameObjects.Add(this);
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (var c in components.ToArray())
            {
                c.Refresh();
            }
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.RefreshTree();
            }
        }

        private void Attach(Component c)
        {
            c.holder = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return AddComponent(type, true);
        }

        internal Component AddComponent(Type type, bool required)
        {
            // Only m_Type0 of each RequireComponent is honored, while Unity also adds the types in
            // m_Type1 and m_Type2. Abstract types, the type itself and types already present are
            // passed over.
            foreach (RequireComponent req in (required ? type.GetCustomAttributes(typeof(RequireComponent), true) : new object[0]))
            {
                if (req.m_Type0 != null && !req.m_Type0.IsAbstract && req.m_Type0 != type && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform))
                {
                    return transform;
                }
                var replacement = (Transform)Activator.CreateInstance(type, true);
                transform.MoveTo(replacement);
                components[components.IndexOf(transform)] = replacement;
                replacement.holder = this;
                transform = replacement;
                return replacement;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.Refresh();
            return c;
        }

        internal void Remove(Component c)
        {
            components.Remove(c);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default;
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent(type) : null;
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && (g.name == name || g.transform.PathEndsWith(name)));
        }
    }
}
