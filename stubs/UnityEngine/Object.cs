// Stand-in for the engine's object model (UnityEngine.Object, Component, Behaviour, GameObject, Transform).
// Objects live in the Engine's lists; destroyed objects compare equal to null, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool dying;
        internal string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// Only the Engine's component list is searched, so a type that is not a Component, such as
        /// GameObject, always gives null here, while Unity also finds game objects of that type.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Engine.components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
                    return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            // Setting this only stores the flag: no OnEnable or OnDisable call follows here,
            // whereas Unity calls them when a behaviour on an active object is switched.
            set { isEnabled = value; }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        bool activeSelfFlag = true;
        Transform trans;

        public GameObject(string name)
        {
            objectName = name;
            Engine.objects.Add(this);
            trans = new Transform();
            trans.owner = this;
            trans.awoken = true;
            comps.Add(trans);
            Engine.components.Add(trans);
        }

        public Transform transform { get { return trans; } }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool active { get { return activeInHierarchy; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag)
                    return false;
                Transform p = trans.parentTransform;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag)
                return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Engine.AwakeSubtree(this);
            else if (was && !now)
                Engine.StopSubtree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            comps.Add(c);
            Engine.components.Add(c);
            if (activeInHierarchy)
                Engine.AwakeComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
            {
                if (!c.destroyed && c is T)
                    return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                return;
            foreach (Component c in go.comps)
            {
                if (!c.destroyed && c is T)
                    found.Add((T)(object)c);
            }
            foreach (Transform child in go.trans.children)
                Collect(child.gameObject, includeInactive, found);
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in comps.ToArray())
            {
                if (!c.destroyed)
                    Engine.CallMessage(c, methodName);
            }
        }

        /// <summary>
        /// The name is compared whole, so a name such as "Parent/Child" finds only an object named
        /// exactly that, whereas Unity walks the hierarchy like a path when the name contains a
        /// slash.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.objectName == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                    return localScl;
                return Vector3.Scale(parentTransform.lossyScale, localScl);
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                    return localPos;
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPos);
            }
            set
            {
                if (parentTransform == null)
                {
                    localPos = value;
                    return;
                }
                Vector3 rel = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPos = Divide(rel, parentTransform.lossyScale);
            }
        }

        public Quaternion rotation
        {
            get
            {
                if (parentTransform == null)
                    return localRot;
                return parentTransform.rotation * localRot;
            }
            set
            {
                if (parentTransform == null)
                    localRot = value;
                else
                    localRot = Quaternion.Inverse(parentTransform.rotation) * value;
            }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scl = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            position = pos;
            rotation = rot;
            localScl = newParent == null ? scl : Divide(scl, newParent.lossyScale);
            bool now = gameObject.activeInHierarchy;
            if (!was && now)
                Engine.AwakeSubtree(gameObject);
            else if (was && !now)
                Engine.StopSubtree(gameObject);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
    }
}
