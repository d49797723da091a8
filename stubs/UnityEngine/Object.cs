// Stand-in for the Unity engine (not Unity): the object model. GameObjects hold components and a Transform
// hierarchy; destroyed objects compare equal to null; Instantiate clones a hierarchy with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _id; }

        public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub. In Unity, assets are destroyed only when
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.Destroy(obj, true); }

        public static void DontDestroyOnLoad(Object target)
        {
            // This stub marks the root of whatever hierarchy the object sits in to be kept. Unity
            // applies DontDestroyOnLoad only to root GameObjects and warns for a child.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.objects)
            {
                if (!Engine.IsLive(go)) continue;
                foreach (var c in go.components)
                {
                    if (type.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Clone(original, parent, false); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Engine.Clone(original, null, true);
            var t = copy is GameObject g ? g.transform : (copy as Component).transform;
            t.position = position;
            t.rotation = rotation;
            Engine.WakeIfLive(t.gameObject);
            return copy;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return exists != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return _id; }
        /// <summary>
        /// A component shows only its name here. Unity adds the type name in parentheses.
        /// </summary>
        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keep;
        internal bool prefab;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.go = this;
            this.components.Add(t);
            Engine.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when a tag that is not defined is
        /// set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool InPrefab { get { return prefab || (transform.parent != null && transform.parent.gameObject.InPrefab); } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            var before = Engine.IsLive(this);
            activeSelfValue = value;
            Engine.LiveChanged(this, before);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (var child in transform.children.ToList()) child.gameObject.Collect(list, includeInactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }

            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in req.types)
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }

            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && Engine.defer == 0 && Engine.IsLive(this)) Engine.Wake(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Engine.Register(c);
        }

        public override string ToString() { return name + " (GameObject)"; }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && Engine.IsLive(go))
                {
                    if (value) Engine.Wake(mb);
                    else Engine.Sleep(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnabled;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Vector3 le;
        internal Vector3 ls = Vector3.one;
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return Mathf.NormalizeAngles(le); } set { le = value; } }
        public Quaternion localRotation { get { return Quaternion.Euler(le); } set { le = value.eulerAngles; } }
        public Transform parent { get { return parentValue; } set { SetParent(value); } }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get { return parentValue == null ? lp : parentValue.TransformPoint(lp); }
            set { lp = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            // World angles here are the plain sum of the parent and local Euler angles. That
            // matches Unity only for rotation about z alone.
            get { return Mathf.NormalizeAngles(parentValue == null ? le : parentValue.eulerAngles + le); }
            set { le = parentValue == null ? value : value - parentValue.eulerAngles; }
        }

        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }

        public Vector3 lossyScale
        {
            get
            {
                if (parentValue == null) return ls;
                var p = parentValue.lossyScale;
                return new Vector3(p.x * ls.x, p.y * ls.y, p.z * ls.z);
            }
        }

        /// <summary>
        /// Only the z rotation is applied here, so points are mapped as in 2D. Unity applies the
        /// full 3D rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            var s = lossyScale;
            var a = eulerAngles.z * Mathf.Deg2Rad;
            float x = point.x * s.x, y = point.y * s.y;
            var p = position;
            return new Vector3(p.x + x * Mathf.Cos(a) - y * Mathf.Sin(a), p.y + x * Mathf.Sin(a) + y * Mathf.Cos(a), p.z + point.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var s = lossyScale;
            var a = -eulerAngles.z * Mathf.Deg2Rad;
            var d = point - position;
            float x = d.x * Mathf.Cos(a) - d.y * Mathf.Sin(a), y = d.x * Mathf.Sin(a) + d.y * Mathf.Cos(a);
            return new Vector3(s.x == 0 ? 0 : x / s.x, s.y == 0 ? 0 : y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
            var before = Engine.IsLive(go);
            parentValue?.children.Remove(this);
            parentValue = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                eulerAngles = euler;
                var p = parent == null ? Vector3.one : parent.lossyScale;
                ls = new Vector3(p.x == 0 ? 0 : scale.x / p.x, p.y == 0 ? 0 : scale.y / p.y, p.z == 0 ? 0 : scale.z / p.z);
            }
            Engine.LiveChanged(go, before);
        }

        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal void ReplaceWith(Transform t)
        {
            t.go = go;
            t.lp = lp;
            t.le = le;
            t.ls = ls;
            t.parentValue = parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = t;
            foreach (var c in children)
            {
                c.parentValue = t;
                t.children.Add(c);
            }
            go.components[0] = t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            // In this stub, anchoredPosition is just the x and y of localPosition. In Unity, it is
            // measured from the anchors.
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
