// Stand-in for Unity's GameObject (UnityEngine): name, layer, tag, active state, the component
// list and the transform hierarchy; placeholder objects (from prefab paths) make missing parts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        /// <summary>Made from a prefab path that has no file: Find and GetComponent fill in what is missing.</summary>
        [NonSerialized] internal bool m_Placeholder;
        /// <summary>A prefab asset (not in the scene): its behaviours get no calls until it is instantiated.</summary>
        [NonSerialized] internal bool m_IsAsset;
        /// <summary>Being destroyed (its OnDisable/OnDestroy calls are running).</summary>
        [NonSerialized] internal bool m_Ending;
        [NonSerialized] private int m_Layer;
        [NonSerialized] private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            SceneObjects.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf)
                {
                    return false;
                }
                Transform parent = m_Transform.m_Parent;
                return parent == null || parent.m_GameObject.activeInHierarchy;
            }
        }

        /// <summary>In the scene (not part of a prefab asset).</summary>
        internal bool InScene
        {
            get { return !m_Transform.root.m_GameObject.m_IsAsset; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            SceneObjects.ChangeHierarchy(m_Transform, () => m_ActiveSelf = value);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return SceneObjects.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component component = GetComponentNoStandIn(type);
            if (component == null && m_Placeholder)
            {
                component = SceneObjects.AddStandIn(this, type);
            }
            return component;
        }

        internal Component GetComponentNoStandIn(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>The object's own components of the type (none are made on a placeholder).</summary>
        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in m_Components)
            {
                if (component is T)
                {
                    found.Add((T)(object)component);
                }
            }
            return found.ToArray();
        }

        public Component GetComponent(string type)
        {
            foreach (Component component in m_Components)
            {
                if (component.GetType().Name == type)
                {
                    return component;
                }
            }
            return null;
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
            List<Component> found = new List<Component>();
            SceneObjects.CollectComponents(m_Transform, type, includeInactive, found, true);
            if (found.Count > 0)
            {
                return found[0];
            }
            return m_Placeholder ? SceneObjects.AddStandIn(this, type) : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>
        /// On a placeholder that has none, an engine part (layout, graphic, renderer...) asked for is
        /// filled in as one stand-in on the object; the game's own scripts are not.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            SceneObjects.CollectComponents(m_Transform, typeof(T), includeInactive, found, false);
            if (found.Count == 0 && m_Placeholder && typeof(T).Namespace != null && typeof(T).Namespace.StartsWith("UnityEngine"))
            {
                Component standIn = SceneObjects.AddStandIn(this, typeof(T));
                if (standIn != null)
                {
                    found.Add(standIn);
                }
            }
            return found.ConvertAll(c => (T)(object)c).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in t.m_GameObject.m_Components)
                {
                    if (component is T)
                    {
                        return (T)(object)component;
                    }
                }
            }
            return default(T);
        }

        /// <summary>Calls the named method on every behaviour of this object that has one.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in m_Components.ToArray())
            {
                if (component is MonoBehaviour)
                {
                    Lifecycle.CallByName((MonoBehaviour)component, methodName, value);
                }
            }
        }

        /// <summary>Finds an active object of the scene by name, or by path from a root ("a/b").</summary>
        public static GameObject Find(string name)
        {
            return SceneObjects.FindByName(name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return SceneObjects.FindWithTag(tag);
        }
    }
}
