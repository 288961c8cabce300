// Stand-in for UnityEngine.Object (Unity engine): names, Unity's "fake null", Destroy, DontDestroyOnLoad, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        /// <summary>
        /// Equals is reference equality here, so a destroyed object is not Equal to null, unlike
        /// Unity, whose Equals gives the same answer as its == operator.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static implicit operator bool(Object exists) => Alive(exists);
        public static bool operator ==(Object x, Object y)
        {
            bool xn = ReferenceEquals(x, null), yn = ReferenceEquals(y, null);
            if (xn && yn) return true;
            if (yn) return x.destroyed;
            if (xn) return y.destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        public static void Destroy(Object obj) { if (Alive(obj)) Engine.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A target that is not a root marks its whole root here; Unity instead warns that
            // DontDestroyOnLoad works only for root GameObjects and does not keep the object.
            if (Alive(go)) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, position, rotation);

        internal Object ShallowCopy()
        {
            var c = (Object)MemberwiseClone();
            c.id = ++nextId;
            c.destroyed = false;
            return c;
        }
    }

    // Deep copy of a GameObject hierarchy for Instantiate. Fields of the game's scripts are copied as
    // Unity serializes them (public, of a serializable type); fields of stand-in components (this
    // assembly) are all copied. References to objects inside the copied hierarchy point at the copy.
    internal static class Cloner
    {
        static readonly Assembly StubAssembly = typeof(Object).Assembly;
        sealed class Skip { public static readonly Skip Value = new Skip(); }

        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A ScriptableObject or other object outside a GameObject is copied with
                // MemberwiseClone, so its lists, arrays and class-typed fields stay shared with
                // the original, unlike Unity, which copies them through serialization.
                Object copy = original is Material m ? new Material(m) : original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root;
            Engine.suspend++;
            try
            {
                root = CloneObject(src, null, map, pairs);
                foreach (var (from, to) in pairs) CopyFields(from, to, from.GetType(), map, 0);
                root.name = src.name + "(Clone)";
                Transform st = src.transform, rt = root.transform;
                rt.lp = position ?? st.position;
                rt.lr = rotation ?? st.rotation;
                rt.ls = st.par == null ? st.ls : st.lossyScale;
            }
            finally { Engine.suspend--; }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, GameObject parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_Active = src.m_Active;
            map[src] = go;
            map[src.transform] = go.transform;
            Transform st = src.transform, t = go.transform;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (parent != null) { t.par = parent.transform; parent.transform.kids.Add(t); }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in st.kids.ToArray()) CloneObject(child.gameObject, go, map, pairs);
            return go;
        }

        // Copies the fields declared from `type` up to (not including) Component.
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool stub = f.DeclaringType.Assembly == StubAssembly;
                    // Private fields of the game's scripts marked SerializeField are skipped here,
                    // unlike Unity, which copies them.
                    if (!stub && !(f.IsPublic && UnitySerializable(f.FieldType))) continue;
                    object v = CopyValue(f.GetValue(from), map, depth, stub);
                    if (!(v is Skip)) f.SetValue(to, v);
                }
            }
        }

        static bool IsSystemType(Type t) => t.Namespace != null && t.Namespace.StartsWith("System");

        static bool UnitySerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && !IsSystemType(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }
        static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && UnitySerializable(t);

        static object CopyValue(object v, Dictionary<object, object> map, int depth, bool stub)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            // An object reached twice stays shared in the copy, while Unity's serialization gives
            // each field holding a plain serializable class its own copy.
            if (map.TryGetValue(v, out object done)) return done;
            if (depth > 7) return Skip.Value;
            if (v is Array a)
            {
                if (a.Rank != 1) return stub ? a.Clone() : Skip.Value;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, depth + 1, stub);
                    if (!(e is Skip)) na.SetValue(e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map, depth + 1, stub);
                    nl.Add(c is Skip ? null : c);
                }
                return nl;
            }
            if (IsSystemType(t)) return Skip.Value;
            bool copyAll = stub || t.Assembly == StubAssembly;
            if (!copyAll && !UnitySerializable(t)) return Skip.Value;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            CopyFields(v, copy, t, map, depth + 1);
            return copy;
        }
    }
}
