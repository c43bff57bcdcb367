// Stand-in for Unity (UnityEngine): Transform hierarchy with local/world maths, and RectTransform.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public bool hasChanged { get; set; } = true;

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; hasChanged = true; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            // This scales by lossyScale and then rotates, so the skew Unity's matrix gives under a
            // rotated child of a non-uniformly scaled parent is lost.
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            return Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        }

        public Vector3 TransformVector(Vector3 v)
        {
            return rotation * Vector3.Scale(lossyScale, v);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => children.Count;

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent || p != null && (p == this || p.IsChildOf(this)))
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            hasChanged = true;
            if (gameObject != null)
            {
                foreach (var mb in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Engine.Send(mb, "OnTransformParentChanged");
                }
                gameObject.RefreshTree();
            }
        }

        public bool IsChildOf(Transform p)
        {
            return this == p || _parent != null && _parent.IsChildOf(p);
        }

        internal void MoveTo(Transform other)
        {
            other._localPosition = _localPosition;
            other._localRotation = _localRotation;
            other._localScale = _localScale;
            other._parent = _parent;
            other.children = children;
            if (_parent != null)
            {
                _parent.children[_parent.children.IndexOf(this)] = other;
            }
            foreach (var c in children)
            {
                c._parent = other;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsFirstSibling()
        {
            // With no parent this does nothing, while Unity reorders the root objects of the
            // scene.
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Insert(0, this);
            }
        }

        public void SetAsLastSibling()
        {
            if (_parent != null)
            {
                // With no parent this does nothing, while Unity reorders the root objects of the
                // scene.
                _parent.children.Remove(this);
                _parent.children.Add(this);
            }
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.name == part);
            }
            return t;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        internal bool PathEndsWith(string path)
        {
            var parts = path.Trim('/').Split('/');
            var t = this;
            for (var i = parts.Length - 1; i >= 0; i--, t = t._parent)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }
            return !path.StartsWith("/") || t == null;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        private Vector2 ParentSize
        {
            get
            {
                var p = parent as RectTransform;
                return p == null ? Vector2.zero : new Vector2(p.rect.width, p.rect.height);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                var p = parent as RectTransform;
                if (p == null)
                {
                    return Vector2.zero;
                }
                var r = p.rect;
                return new Vector2(
                    r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                    r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                var a = value + AnchorReference;
                localPosition = new Vector3(a.x, a.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                var w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                var h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }
    }
}
