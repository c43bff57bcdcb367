// Stand-in for Unity (UnityEngine): Object with Unity's null, Instantiate, Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }

    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            // Identity hash codes can repeat between two live objects, so these IDs are not sure
            // to be unique, unlike Unity's instance IDs.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.destroyed;
            var bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return other == null ? destroyed : other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, (position, rotation));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, false, (position, rotation));
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.pendingDestroys.Add((obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components of active GameObjects are searched, so asking for GameObject or
            // ScriptableObject types gives null here, unlike Unity, which also returns loaded
            // GameObjects and ScriptableObjects.
            return Engine.LiveObjects()
                .Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components)
                .OfType<T>()
                .FirstOrDefault();
        }
    }

    internal static class Serial
    {
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        private static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);

        public static bool IsPlainClass(Type t) => t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable
            && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        public static Type ElementType(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        private static bool IsSerializable(Type t)
        {
            var e = ElementType(t);
            // Any struct is accepted here, while Unity serializes only its built-in structs and
            // those marked [Serializable], so a clone here keeps values that Unity would reset to
            // default.
            return e != null ? (t.IsArray ? t.GetArrayRank() == 1 : true) && ElementType(e) == null && IsSerializable(e)
                : t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainClass(t);
        }

        public static FieldInfo[] Fields(Type type)
        {
            if (!cache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsCore(t); t = t.BaseType)
                {
                    var engine = t.Assembly == typeof(Object).Assembly;
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType)
                            && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
                }
                cache[type] = fields = list.ToArray();
            }
            return fields;
        }

        public static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        public static void AfterDeserialize(object o, int depth = 0)
        {
            // As in Unity, the serializable classes held in the object's fields get the callback too.
            foreach (var f in depth < 10 ? Fields(o.GetType()) : new FieldInfo[0])
            {
                if (IsPlainClass(f.FieldType) && f.GetValue(o) is object nested)
                {
                    AfterDeserialize(nested, depth + 1);
                }
            }
            try
            {
                (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original is ScriptableObject ? (Object)Serial.New(original.GetType()) : ShallowCopy(original);
                copy.destroyed = false;
                if (original is ScriptableObject)
                {
                    (original as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                    CopyFields(original, copy, map, 0);
                    Serial.AfterDeserialize(copy);
                }
                copy.name = original.name + "(Clone)";
                return copy;
            }
            foreach (var r in source.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
            {
                r.OnBeforeSerialize();
            }
            GameObject clone;
            Engine.suspended++;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
                clone.name = source.name + "(Clone)";
                if (pose.HasValue)
                {
                    clone.transform.position = pose.Value.Item1;
                    clone.transform.rotation = pose.Value.Item2;
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldPositionStays);
                }
                foreach (var r in clone.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
                {
                    Serial.AfterDeserialize(r);
                }
            }
            finally
            {
                Engine.suspended--;
            }
            clone.RefreshTree();
            return map[original];
        }

        private static Object ShallowCopy(Object original)
        {
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            for (var t = copy.GetType(); t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(copy);
                    if (v is Array a)
                    {
                        f.SetValue(copy, a.Clone());
                    }
                    else if (v is ICollection)
                    {
                        var ctor = v.GetType().GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1
                            && c.GetParameters()[0].ParameterType.IsInterface && c.GetParameters()[0].ParameterType.IsInstanceOfType(v));
                        if (ctor != null)
                        {
                            f.SetValue(copy, ctor.Invoke(new[] { v }));
                        }
                    }
                }
            }
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go.SetActive(source.activeSelf);
            map[source] = go;
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
                CopyFields(source.transform, go.transform, map, 0);
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var copy = go.AddComponent(c.GetType(), false);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Serial.Fields(source.GetType()))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
            }
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o)
            {
                return map.TryGetValue(o, out var c) ? c : o;
            }
            // A null field of a serializable plain class stays null in the clone, unlike Unity,
            // whose serializer gives such a field a new instance.
            if (v == null || v is string || v.GetType().IsValueType || depth > 10)
            {
                return v;
            }
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (var i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            var plain = Serial.New(v.GetType());
            CopyFields(v, plain, map, depth + 1);
            return plain;
        }
    }
}
