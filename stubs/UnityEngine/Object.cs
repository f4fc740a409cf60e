// Stand-in for Unity's Object: names, null-equality of destroyed objects, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        static bool Dead(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = Dead(a), bn = Dead(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (Dead(obj)) return;
            Host.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (Dead(obj)) return;
            Host.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }
    }

    /// <summary>Copies a hierarchy as Unity's Instantiate does: serialized fields copied, references inside the copy remapped.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is Material) return new Material((Material)original);
            // Instantiate of a Texture2D returns the same texture here, while Unity returns a new
            // copy.
            if (original is Texture2D) return original;
            // An original that is not a GameObject, Component, Material or Texture2D fails this
            // cast, while Unity also clones assets such as a ScriptableObject.
            GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(srcGo, null, map);
            copy.m_name = srcGo.m_name + "(Clone)";
            if (position.HasValue)
            {
                copy.transform.localPosition = position.Value;
                copy.transform.localRotation = rotation.Value;
            }
            else
            {
                copy.transform.localPosition = srcGo.transform.position;
                copy.transform.localRotation = srcGo.transform.rotation;
            }
            copy.transform.localScale = srcGo.transform.localScale;
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            }
            Host.Wake(copy);
            return map[original];
        }

        static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_name, parent == null);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null)
            {
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
                go.transform.localPosition = src.transform.localPosition;
                go.transform.localRotation = src.transform.localRotation;
                go.transform.localScale = src.transform.localScale;
            }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
                CopyObjects(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            bool builtIn = src.GetType().Namespace == "UnityEngine";
            if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.Name == "started" || f.Name == "awoken") continue;
                    if (!builtIn && !Serialized(f)) continue;
                    f.SetValue(dst, Value(f.GetValue(src), map, builtIn));
                }
            }
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized) return false;
            if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) return SerializableType(f.FieldType);
            return false;
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return SerializableType(t.GetElementType());
            // Nested arrays and lists pass this test through the recursion, while Unity does not
            // serialize an array or list of arrays or lists.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsGenericType) return false;
            // Any struct passes here, with or without [Serializable], while Unity serializes a
            // user struct only when it is marked [Serializable].
            return t.IsSerializable || t.IsValueType;
        }

        static object Value(object v, Dictionary<Object, Object> map, bool builtIn)
        {
            if (v == null) return null;
            if (v is Object)
            {
                Object mapped;
                if (map.TryGetValue((Object)v, out mapped)) return mapped;
                if (builtIn && v is Material) return new Material((Material)v);
                return v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Value(a.GetValue(i), map, builtIn), i);
                return b;
            }
            if (v is IList && t.IsGenericType)
            {
                var b = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)v) b.Add(Value(o, map, builtIn));
                return b;
            }
            // A struct value is returned as it is, so Object references inside it are not remapped
            // to the copy, unlike Unity's Instantiate.
            if (builtIn || !t.IsSerializable || t.IsValueType) return v;
            object copy = Activator.CreateInstance(t, true);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(copy, Value(f.GetValue(v), map, false));
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
