// Stand-in for Unity's Object (UnityEngine): the base of every engine object, with Unity's null
// check on destroyed objects (operator overloads and implicit bool), Instantiate and Destroy.
using System;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextInstanceId;

        [NonSerialized] private int m_InstanceId = ++s_NextInstanceId;
        [NonSerialized] private string m_Name;
        [NonSerialized] internal bool m_Destroyed;

        /// <summary>The object's name; a component shares its GameObject's name.</summary>
        public virtual string name
        {
            get { return m_Name ?? string.Empty; }
            set { m_Name = value; }
        }

        /// <summary>False once the object is destroyed, as Unity's native side would say.</summary>
        internal bool IsAlive
        {
            get { return !m_Destroyed; }
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, other as Object);
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (rhsNull)
            {
                return !lhs.IsAlive;
            }
            if (lhsNull)
            {
                return !rhs.IsAlive;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        /// <summary>A copy of an asset that is not a GameObject or component (material, sprite...).</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextInstanceId;
            copy.m_Destroyed = false;
            return copy;
        }

        /// <summary>A copy placed under parent; worldPositionStays keeps the original's world pose.</summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)SceneObjects.Clone(original, parent, worldPositionStays);
        }

        /// <summary>Destroys the object at the end of the current frame (or after t seconds).</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            SceneObjects.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null)
            {
                return;
            }
            SceneObjects.DestroyNow(obj);
        }
    }
}
