// Stand-in for the Unity engine (not Unity): the player loop. It sends the script messages by reflection,
// runs Invoke and coroutines on a fixed-step clock, destroys at the end of the frame and loads scenes
// through the builders the host registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int defer;
        internal static bool inFrame;
        internal static int frame;
        internal static float time;
        // While FixedUpdate runs, Time.time is the fixed time, which trails the frame's time as in Unity.
        internal static bool fixedStep;
        internal static string pendingScene;
        internal static bool quitting;
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        internal static bool IsLive(GameObject go)
        {
            return (object)go != null && !go.destroyed && go.activeInHierarchy && !go.InPrefab;
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider2D col) colliders.Add(col);
            if (c is Rigidbody2D body) bodies.Add(body);
            if (c is Camera cam) cameras.Add(cam);
        }

        internal static void Unregister(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) behaviours.Remove(mb);
            if (c is Collider2D col) colliders.Remove(col);
            if (c is Rigidbody2D body) bodies.Remove(body);
            if (c is Camera cam) cameras.Remove(cam);
        }

        // ---- messages ----

        internal static bool Send(Component target, string message, object arg = null)
        {
            var type = target.GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                }
                _messages[(type, message)] = method;
            }
            if (method == null) return false;

            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException ex)
            {
                Host.errors.Add(ex.InnerException);
                Console.Error.WriteLine("Exception in " + type.Name + "." + message + ": " + ex.InnerException);
            }
            return true;
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            if (!IsLive(go)) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.destroyed) Send(mb, message, arg);
            }
        }

        // ---- activation ----

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !IsLive(mb.gameObject)) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnabled && !mb.destroyed && IsLive(mb.gameObject))
            {
                mb.onEnabled = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Sleep(MonoBehaviour mb)
        {
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Send(mb, "OnDisable");
        }

        internal static void WakeIfLive(GameObject go)
        {
            if (defer > 0 || !IsLive(go)) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
            foreach (var child in go.transform.children.ToList()) WakeIfLive(child.gameObject);
        }

        private static void SleepTree(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                Sleep(mb);
                coroutines.RemoveAll(c => c.owner == (object)mb);
            }
            foreach (var child in go.transform.children.ToList()) SleepTree(child.gameObject);
        }

        internal static void LiveChanged(GameObject go, bool before)
        {
            var now = IsLive(go);
            if (before && !now) SleepTree(go);
            else if (!before && now) WakeIfLive(go);
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, bool now)
        {
            if (obj == null) return;
            // Inside a frame, as in Unity, the object lives until the frame ends; a call the host
            // makes between frames takes effect at once.
            if (!now && inFrame)
            {
                if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
                return;
            }
            if (obj is GameObject go) DestroyObject(go);
            else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
            else obj.destroyed = true;
        }

        private static void DestroyObject(GameObject go)
        {
            if (go.destroyed) return;
            if (IsLive(go)) SleepTree(go);
            var tree = new List<GameObject>();
            Gather(go, tree);
            foreach (var g in tree)
            {
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                }
            }
            go.transform.parentValue?.children.Remove(go.transform);
            go.transform.parentValue = null;
            foreach (var g in tree)
            {
                g.destroyed = true;
                objects.Remove(g);
                foreach (var c in g.components) Unregister(c);
                invokes.RemoveAll(i => i.owner.go == g);
                coroutines.RemoveAll(c => c.owner.go == g);
            }
        }

        private static void Gather(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.children) Gather(child.gameObject, list);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                if (mb.awoken) Send(mb, "OnDestroy");
                invokes.RemoveAll(i => i.owner == (object)mb);
                coroutines.RemoveAll(co => co.owner == (object)mb);
            }
            c.go.components.Remove(c);
            Unregister(c);
        }

        // ---- cloning ----

        internal static T Clone<T>(T original, Transform parent, bool holdWake) where T : Object
        {
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null) return original;
            var map = new Dictionary<Object, Object>();
            defer++;
            GameObject copy;
            try
            {
                copy = CloneTree(root, map);
                copy.name = root.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                }
            }
            finally
            {
                defer--;
            }
            if (!holdWake) WakeIfLive(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeSelfValue = source.activeSelfValue, hideFlags = source.hideFlags };
            if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
            copy.transform.lp = source.transform.lp;
            copy.transform.le = source.transform.le;
            copy.transform.ls = source.transform.ls;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentValue = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var engine = typeof(Engine).Assembly;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(MonoBehaviour)) continue;
                    // Unity serializes and rebuilds each value, but here a list, a non-Object
                    // array or a plain class instance in a user field is shared by the original
                    // and the copy. Only engine collections are copied one level deep, and Object
                    // references into the cloned tree are remapped.
                    var serialized = (t.Assembly == engine && !f.IsDefined(typeof(NonSerializedAttribute)))
                        || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);
                    if (!serialized) continue;
                    var value = f.GetValue(from);
                    if (t.Assembly == engine && value is ICollection && f.FieldType.IsGenericType) value = Activator.CreateInstance(f.FieldType, value);
                    f.SetValue(to, Remap(value, map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
            if (value is Events.UnityEvent e) return e.Copy(map);
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        // ---- the player loop ----

        internal static void Frame()
        {
            inFrame = true;
            try
            {
                frame++;
                // Each frame moves the clock on by exactly 0.02 seconds and runs FixedUpdate
                // exactly once, so frame 50 has time 1.0; Unity uses real elapsed time and may run
                // zero or several fixed steps in one frame.
                time = (float)(frame * 0.02);
                Input.BeginFrame();
                RunStarts();
                fixedStep = true;
                ForEachLive("FixedUpdate");
                fixedStep = false;
                Physics2D.Simulate(Time.fixedDeltaTime);
                StepCoroutines(true);
                RunStarts();
                ForEachLive("Update");
                RunInvokes();
                StepCoroutines(false);
                ForEachLive("LateUpdate");
            }
            finally
            {
                inFrame = false;
            }
            EndFrame();
        }

        private static void EndFrame()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var o in list) Destroy(o, true);
            }
            Input.EndFrame();
            if (quitting)
            {
                quitting = false;
                foreach (var mb in behaviours.ToList())
                {
                    if (!mb.destroyed && IsLive(mb.gameObject)) Send(mb, "OnApplicationQuit");
                }
            }
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        private static void RunStarts()
        {
            foreach (var mb in behaviours.ToList())
            {
                if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed && IsLive(mb.gameObject))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        private static void ForEachLive(string message)
        {
            foreach (var mb in behaviours.ToList())
            {
                if (mb.started && mb.enabled && !mb.destroyed && IsLive(mb.gameObject)) Send(mb, message);
            }
        }

        private static void RunInvokes()
        {
            foreach (var call in invokes.Where(i => i.due <= time).OrderBy(i => i.due).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed && IsLive(call.owner.gameObject)) Send(call.owner, call.method);
            }
        }

        private static void StepCoroutines(bool afterFixed)
        {
            foreach (var co in coroutines.ToList())
            {
                if (!coroutines.Contains(co) || co.frame == frame || co.waitFixed != afterFixed || co.resumeAt > time) continue;
                if (co.owner.destroyed || !IsLive(co.owner.gameObject))
                {
                    coroutines.Remove(co);
                    continue;
                }
                Step(co);
            }
        }

        internal static void Step(Coroutine co)
        {
            co.frame = frame;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception ex)
            {
                Host.errors.Add(ex);
                Console.Error.WriteLine("Exception in coroutine of " + co.owner.GetType().Name + ": " + ex);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(co);
                return;
            }
            var current = co.routine.Current;
            co.waitFixed = current is WaitForFixedUpdate;
            // Any other yielded value, including a nested IEnumerator or Coroutine, waits one
            // frame and resumes after Update. Unity would wait for a nested routine to finish, and
            // WaitForEndOfFrame would resume after LateUpdate.
            co.resumeAt = current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            if (inFrame)
            {
                pendingScene = name;
                return;
            }
            // An unregistered name throws here; Unity logs an error instead of throwing.
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("No scene registered as " + name);
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) Destroy(go, true);
            defer++;
            try
            {
                build();
            }
            finally
            {
                defer--;
            }
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) WakeIfLive(go);
        }

        internal static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) Destroy(go, true);
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            bodies.Clear();
            cameras.Clear();
            invokes.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            scenes.Clear();
            pendingScene = null;
            quitting = false;
            Physics2D.contacts.Clear();
        }
    }
}
