// Stand-in for Unity's scene (UnityEngine): the live GameObjects and behaviours, adding and
// cloning components, activation (Awake, OnEnable, OnDisable), Destroy at the end of the frame
// (OnDestroy) and placeholder objects for prefabs that have no file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static partial class SceneObjects
    {
        private partial struct PendingDestroy
        {
            internal Object Target;
            internal float Time;
        }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component component in go.m_Components)
                {
                    component.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroys.Clear();
        }

        // ---- activation --------------------------------------------------------------------

        /// <summary>Runs a change of the hierarchy or of active flags, then calls Awake/OnEnable/OnDisable
        /// on the behaviours under root whose state it changed.</summary>
        internal static void ChangeHierarchy(Transform root, Action change)
        {
            change();
            Sync(root);
        }

        internal static void Sync(Transform root)
        {
            List<GameObject> objects = new List<GameObject>();
            CollectObjects(root, objects);
            foreach (GameObject go in objects)
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null)
                    {
                        SyncBehaviour(behaviour);
                    }
                }
            }
        }

        private static void CollectObjects(Transform t, List<GameObject> objects)
        {
            objects.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children)
            {
                CollectObjects(child, objects);
            }
        }

        internal static void RefreshEnabled(Behaviour behaviour)
        {
            MonoBehaviour mono = behaviour as MonoBehaviour;
            if (mono != null && mono.m_GameObject != null)
            {
                SyncBehaviour(mono);
            }
        }

        /// <summary>Brings a behaviour's calls in line with its object's state: Awake once the object is
        /// active in the scene, OnEnable/OnDisable as it starts or stops running; coroutines stop
        /// when the object goes inactive.</summary>
        private static void SyncBehaviour(MonoBehaviour behaviour)
        {
            if (behaviour.m_Destroyed || behaviour.m_Ending || behaviour.m_GameObject == null)
            {
                return;
            }
            GameObject go = behaviour.m_GameObject;
            bool live = go.activeInHierarchy && go.InScene;
            if (live && !behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Lifecycle.Call(behaviour, "Awake");
                live = !behaviour.m_Destroyed && go.activeInHierarchy && go.InScene;
            }
            bool running = live && behaviour.enabled;
            if (running && !behaviour.m_EnabledCalled)
            {
                behaviour.m_EnabledCalled = true;
                Lifecycle.Call(behaviour, "OnEnable");
            }
            else if (!running && behaviour.m_EnabledCalled)
            {
                behaviour.m_EnabledCalled = false;
                Lifecycle.Call(behaviour, "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                CoroutineRunner.StopAll(behaviour);
            }
        }

        // ---- components ----------------------------------------------------------------------

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform))
            {
                return null;
            }
            if (type == typeof(RectTransform))
            {
                return MakeRectTransform(go);
            }
            // Only the first type named by each RequireComponent is added here. Unity's attribute
            // can name up to three types and adds every one that is missing.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponentNoStandIn(require.m_Type0) == null)
                {
                    AddComponent(go, require.m_Type0);
                }
            }
            Component component = NewComponent(type);
            Attach(go, component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                SyncBehaviour(behaviour);
            }
            return component;
        }

        /// <summary>
        /// A new component of the type as Unity makes one: by its parameterless constructor, or,
        /// for a class with only constructors that take parameters, without calling them (its Awake
        /// finds its fields); the classes below it that have one still set the object up.
        /// </summary>
        private static Component NewComponent(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null)
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            Component component = (Component)RuntimeHelpers.GetUninitializedObject(type);
            Type baseType = type.BaseType;
            while (baseType.GetConstructor(flags, null, Type.EmptyTypes, null) == null)
            {
                baseType = baseType.BaseType;
            }
            baseType.GetConstructor(flags, null, Type.EmptyTypes, null).Invoke(component, null);
            return component;
        }

        private static void Attach(GameObject go, Component component)
        {
            component.m_GameObject = go;
            go.m_Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                s_Behaviours.Add(behaviour);
            }
        }

        /// <summary>Turns the object's plain Transform into a RectTransform (as adding a UI part does).</summary>
        private static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform)
            {
                return null;
            }
            RectTransform rect = new RectTransform();
            rect.TakeOver(old);
            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            old.m_Destroyed = true;
            return rect;
        }

        /// <summary>On a placeholder, the component asked for and missing: added when it can be (a
        /// graphic asked for as such is an Image, a renderer a MeshRenderer; a text has a font, as a
        /// prefab's text has: Unity's default one).</summary>
        internal static Component AddStandIn(GameObject go, Type type)
        {
            if (type == typeof(UI.Graphic) || type == typeof(UI.MaskableGraphic))
            {
                type = typeof(UI.Image);
            }
            else if (type == typeof(Renderer))
            {
                type = typeof(MeshRenderer);
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || typeof(Transform).IsAssignableFrom(type))
            {
                return null;
            }
            Component component = AddComponent(go, type);
            if (component is UI.Text)
            {
                ((UI.Text)component).font = new Font { name = "Arial" };
            }
            return component;
        }

        internal static void CollectComponents(Transform t, Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in t.m_GameObject.m_Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    found.Add(component);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in t.m_Children)
            {
                CollectComponents(child, type, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0)
                {
                    return;
                }
            }
        }

        // ---- finding ---------------------------------------------------------------------------

        internal static GameObject FindByName(string name)
        {
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in s_Objects)
                {
                    if (go.m_Transform.m_Parent == null && go.name == first && go.InScene)
                    {
                        Transform found = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
                        if (found != null && found.m_GameObject.activeInHierarchy)
                        {
                            return found.m_GameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in s_Objects)
            {
                if (go.name == name && go.activeInHierarchy && go.InScene)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>The components of the type on the objects of the scene, in creation order.</summary>
        internal static List<Component> FindComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (GameObject go in s_Objects)
            {
                if (go.InScene)
                {
                    foreach (Component component in go.m_Components)
                    {
                        if (type.IsInstanceOfType(component))
                        {
                            found.Add(component);
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub. Unity's
        /// FindGameObjectsWithTag throws for such a tag.
        /// </summary>
        internal static GameObject[] FindWithTag(string tag)
        {
            return s_Objects.FindAll(go => go.tag == tag && go.activeInHierarchy && go.InScene).ToArray();
        }

        internal static int RootIndex(Transform t)
        {
            int index = 0;
            foreach (GameObject go in s_Objects)
            {
                if (go.m_Transform == t)
                {
                    return index;
                }
                if (go.m_Transform.m_Parent == null)
                {
                    index++;
                }
            }
            return -1;
        }

        // ---- placeholders ----------------------------------------------------------------------

        /// <summary>A blank prefab asset (not in the scene) standing for a prefab path without a file.</summary>
        internal static GameObject CreatePlaceholderPrefab(string name)
        {
            GameObject go = new GameObject(name, true);
            go.m_Placeholder = true;
            go.m_IsAsset = true;
            RectTransform rect = (RectTransform)go.m_Transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return go;
        }

        internal static Transform AddPlaceholderChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name, true);
            go.m_Placeholder = true;
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
            RectTransform rect = (RectTransform)go.m_Transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return go.m_Transform;
        }

        // ---- destroying ------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_PendingDestroys.Add(new PendingDestroy { Target = obj, Time = UnityEngine.Time.time + Math.Max(0f, t) });
        }

        /// <summary>Destroys what Destroy asked for and is due (the end of the frame), also what an
        /// OnDestroy asks for meanwhile, so that nothing destroyed this frame sees the next.</summary>
        internal static void ProcessDestroys()
        {
            List<PendingDestroy> due;
            while ((due = s_PendingDestroys.FindAll(p => p.Time <= UnityEngine.Time.time)).Count > 0)
            {
                s_PendingDestroys.RemoveAll(p => p.Time <= UnityEngine.Time.time);
                foreach (PendingDestroy pending in due)
                {
                    DestroyNow(pending.Target);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                DestroyComponent(component);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                if (behaviour.m_Ending)
                {
                    return;
                }
                behaviour.m_Ending = true;
                DisableForEnd(behaviour);
                EndBehaviour(behaviour);
            }
            if (component.m_GameObject != null)
            {
                component.m_GameObject.m_Components.Remove(component);
            }
            component.m_Destroyed = true;
        }

        private static void DisableForEnd(MonoBehaviour behaviour)
        {
            if (behaviour.m_EnabledCalled)
            {
                behaviour.m_EnabledCalled = false;
                Lifecycle.Call(behaviour, "OnDisable");
            }
        }

        private static void EndBehaviour(MonoBehaviour behaviour)
        {
            CoroutineRunner.StopAll(behaviour);
            CoroutineRunner.CancelInvoke(behaviour, null);
            if (behaviour.m_Awoken)
            {
                Lifecycle.Call(behaviour, "OnDestroy");
            }
            behaviour.m_Destroyed = true;
            s_Behaviours.Remove(behaviour);
        }

        /// <summary>Destroys the object and everything under it: OnDisable on all the running
        /// behaviours, then OnDestroy, then the objects are gone (== null).</summary>
        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Ending)
            {
                return;
            }
            List<GameObject> objects = new List<GameObject>();
            CollectObjects(go.m_Transform, objects);
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject o in objects)
            {
                o.m_Ending = true;
                foreach (Component component in o.m_Components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && !behaviour.m_Ending)
                    {
                        behaviour.m_Ending = true;
                        behaviours.Add(behaviour);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                DisableForEnd(behaviour);
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                EndBehaviour(behaviour);
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            foreach (GameObject o in objects)
            {
                o.m_Destroyed = true;
                foreach (Component component in o.m_Components)
                {
                    component.m_Destroyed = true;
                }
                s_Objects.Remove(o);
            }
        }

        // ---- cloning ---------------------------------------------------------------------------

        /// <summary>Instantiate: a copy of the original. A GameObject (or a component's GameObject) is
        /// copied with its children and components; references between the copied parts point into
        /// the copy; the copy's behaviours get Awake/OnEnable once it is placed.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if ((object)original == null || !original.IsAlive)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component originalComponent = original as Component;
            GameObject originalObject = original as GameObject ?? (originalComponent != null ? originalComponent.m_GameObject : null);
            if (originalObject == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject clone = CloneObjects(originalObject.m_Transform, map).m_GameObject;
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = originalObject.name + "(Clone)";
            Transform t = clone.m_Transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldPositionStays)
                {
                    t.rotation = originalObject.m_Transform.rotation;
                    t.position = originalObject.m_Transform.position;
                }
            }
            Sync(t);
            return originalComponent != null ? map[originalComponent] : clone;
        }

        private static Transform CloneObjects(Transform source, Dictionary<Object, Object> map)
        {
            GameObject from = source.m_GameObject;
            GameObject to = new GameObject(from.name, source is RectTransform);
            to.m_ActiveSelf = from.m_ActiveSelf;
            to.m_Placeholder = from.m_Placeholder;
            to.layer = from.layer;
            to.tag = from.tag;
            map[from] = to;
            map[source] = to.m_Transform;
            foreach (Component component in from.m_Components)
            {
                if (!(component is Transform))
                {
                    Component copy = NewComponent(component.GetType());
                    Attach(to, copy);
                    map[component] = copy;
                }
            }
            foreach (Transform child in source.m_Children)
            {
                Transform childCopy = CloneObjects(child, map);
                childCopy.m_Parent = to.m_Transform;
                to.m_Transform.m_Children.Add(childCopy);
            }
            return to.m_Transform;
        }

        private static readonly object NotCopied = new object();

        /// <summary>Copies the fields Unity would save (public or [SerializeField], not [NonSerialized]).</summary>
        private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    object value = CopyValue(field.GetValue(source), map, depth);
                    if (value != NotCopied)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
            {
                return value;
            }
            if (depth > 7 || value is Delegate)
            {
                return NotCopied;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = CopyValue(array.GetValue(i), map, depth + 1);
                    if (item == NotCopied)
                    {
                        return NotCopied;
                    }
                    copy.SetValue(item, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object item = CopyValue(element, map, depth + 1);
                    if (item == NotCopied)
                    {
                        return NotCopied;
                    }
                    list.Add(item);
                }
                return list;
            }
            // The copy gets a new, empty event. This also drops the persistent listeners that
            // Unity's Instantiate copies from the original.
            if (value is UnityEventBase)
            {
                // listeners added by code are not saved with an object
                return Activator.CreateInstance(type, true);
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopySerializedFields(value, copy, map, depth + 1);
                return copy;
            }
            return NotCopied;
        }

        private sealed partial class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
