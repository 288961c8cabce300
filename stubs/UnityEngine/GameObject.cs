// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags/layers, SendMessage, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool isPrefab;          // root of an asset (Engine.MakePrefab)
        internal bool dontDestroy;       // root survives scene loads
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Engine.objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag that is not defined in the
        /// project's tag list is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.par)
                    if (!t.gameObject.m_Active || t.gameObject.isPrefab) return false;
                return !destroyed;
            }
        }
        // Active ignoring prefab status (used by GetComponent(s)InChildren, which also work on assets).
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.par) if (!t.gameObject.m_Active) return false;
                return true;
            }
        }
        internal bool IsAsset
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.par) if (t.gameObject.isPrefab) return true;
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Engine.Register(c);
        }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, list, false, true);
            return list.Count > 0 ? list[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, false);
            return list.ToArray();
        }
        static bool Collect<T>(GameObject go, List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !go.ActiveChain) return false;
            foreach (Component c in go.components)
                if (!c.destroyed && c is T t) { list.Add(t); if (firstOnly) return true; }
            foreach (Transform child in go.m_Transform.kids.ToArray())
                if (Collect(child.gameObject, list, includeInactive, firstOnly) && firstOnly) return true;
            return false;
        }

        // Calls the method on every MonoBehaviour of the object (disabled ones too), public or private,
        // with the value if it takes one parameter. Inactive objects receive nothing.
        public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);
        public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);

        void Send(string methodName, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && Messages.Call(mb, methodName, value, hasArg)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Active scene objects only, by name or by a/b/c path.
        public static GameObject Find(string name)
        {
            return Engine.FindObject(name, true);
        }
        /// <summary>
        /// A tag that no live, active object carries gives null here, defined or not; Unity throws
        /// for a tag that is not defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }
}
