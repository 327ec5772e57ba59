// Stand-in for the Unity engine (UnityEngine): GameObject, a node of the scene tree that holds components.
// Active state (activeSelf / activeInHierarchy with Awake/OnEnable/OnDisable sent as Unity does),
// AddComponent (honours RequireComponent), GetComponent(s) in self/children/parent, Find, tags, layers, scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal Scene m_Scene;
        internal bool m_IsPrefab;
        string m_Tag = "Untagged";

        // activeInHierarchy is kept until the next change of any object's active state, parent, transform or life
        // (each such change counts s_HierarchyChanges up).
        internal static int s_HierarchyChanges;
        int m_ActiveCounted = -1;
        bool m_ActiveInHierarchy;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            if (Engine.s_MakingPrefab > 0)
            {
                m_IsPrefab = true;
                s_HierarchyChanges++;
            }
            else
            {
                m_Scene = SceneManager.GetActiveScene();
                Engine.RegisterGameObject(this);
            }
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Collider2D)
            {
                Physics2D.s_Colliders.Add((Collider2D)c);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return m_Transform.root.gameObject.m_Scene; }
        }

        internal void MoveToScene(Scene s)
        {
            m_Scene = s;
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored as the tag here, whereas Unity reports an error when the tag is
            // not defined in its tag manager.
            set { m_Tag = value; }
        }

        /// <summary>
        /// Any int is stored as the layer here, whereas Unity accepts only layers 0 to 31 and
        /// reports an error for other values.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            // Only the strings are compared here, so a tag that is not defined gives false,
            // whereas Unity reports an error for such a tag.
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_ActiveCounted != s_HierarchyChanges)
                {
                    m_ActiveInHierarchy = !m_Destroyed && m_ActiveSelf && !m_IsPrefab
                        && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);
                    m_ActiveCounted = s_HierarchyChanges;
                }
                return m_ActiveInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            s_HierarchyChanges++;
            bool isActive = activeInHierarchy;
            if (wasActive == isActive)
            {
                return;
            }
            if (isActive)
            {
                Engine.SendActivation(this);
            }
            else
            {
                Engine.SendDeactivation(this);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return EnsureRectTransform();
            }
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && GetComponent(req) == null && !req.IsAbstract)
                    {
                        AddComponent(req);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal RectTransform EnsureRectTransform()
        {
            RectTransform rt = m_Transform as RectTransform;
            if (rt != null)
            {
                return rt;
            }
            rt = new RectTransform();
            m_Transform.CopyTo(rt);
            int index = m_Components.IndexOf(m_Transform);
            rt.m_GameObject = this;
            m_Components[index] = rt;
            Transform old = m_Transform;
            m_Transform = rt;
            old.m_GameObject = null;
            old.m_Destroyed = true;
            s_HierarchyChanges++;
            return rt;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            CollectComponents(typeof(T), false, false, list);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            CollectComponents(type, false, false, list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            // The object it is called on is searched first, active or not; includeInactive is about the children.
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            List<Component> list = new List<Component>();
            CollectComponents(type, includeInactive, true, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectComponents(typeof(T), includeInactive, true, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.gameObject;
                if (includeInactive || go.activeInHierarchy)
                {
                    Component c = go.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        // Collects the live components of the given type on this object and (when deep) its descendants, depth first.
        internal void CollectComponents<T>(Type type, bool includeInactive, bool deep, List<T> into, bool firstOnly = false)
        {
            if (includeInactive || activeInHierarchy || !deep)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        into.Add((T)(object)c);
                        if (firstOnly)
                        {
                            return;
                        }
                    }
                }
            }
            if (!deep)
            {
                return;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.CollectComponents(type, includeInactive, true, into, firstOnly);
                if (firstOnly && into.Count > 0)
                {
                    return;
                }
            }
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    received |= Engine.SendMessageTo(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool path = name.Contains("/");
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (!path)
                {
                    if (go.name == name)
                    {
                        return go;
                    }
                }
                else if (go.m_Transform.m_Parent == null)
                {
                    string p = name.StartsWith("/") ? name.Substring(1) : name;
                    int slash = p.IndexOf('/');
                    if (p.Substring(0, slash) == go.name)
                    {
                        Transform t = go.m_Transform.Find(p.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
            }
            return null;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
