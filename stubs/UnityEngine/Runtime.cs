// Stand-in for the Unity engine (not Unity): clock, input, application, settings storage, JSON, resources,
// coroutine yields and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public class Time
    {
        public static float time { get { return Engine.fixedStep ? Engine.time - fixedDeltaTime : Engine.time; } }
        /// <summary>
        /// deltaTime is always the fixed 0.02 seconds here. In Unity it is the measured time of the
        /// last frame.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public enum TouchPhase
    {
        Began,
        Stationary,
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
        internal int frames;
    }

    public class Input
    {
        internal static readonly List<Touch> pendingTouches = new List<Touch>();
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly List<Touch> touches = new List<Touch>();
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }

        internal static void BeginFrame()
        {
            touches.AddRange(pendingTouches);
            _keys.UnionWith(pendingKeys);
            pendingTouches.Clear();
            pendingKeys.Clear();
        }

        internal static void EndFrame()
        {
            // A held touch stays down, Stationary, for the rest of its frames.
            touches.RemoveAll(t => t.frames <= 1);
            for (var i = 0; i < touches.Count; i++) touches[i] = new Touch { position = touches[i].position, phase = TouchPhase.Stationary, frames = touches[i].frames - 1 };
            _keys.Clear();
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public sealed class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.PersistentDataPath); return Host.PersistentDataPath; } }
        public static RuntimePlatform platform { get { return Host.Platform; } }

        /// <summary>
        /// The URL is only recorded on the host, not opened as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }

        public static void Quit()
        {
            Host.QuitCalled = true;
            Engine.quitting = true;
        }
    }

    public sealed class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public sealed class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        /// <summary>
        /// Save does nothing here, and values live only in memory for the run. Unity writes them to
        /// disk.
        /// </summary>
        public static void Save() { }
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Host.DeviceId; } }
    }

    /// <summary>Hands on to System.Text.Json with the fields Unity serializes: public or [SerializeField].</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
        };

        private static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (var f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), _options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, _options); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public sealed class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only a TextAsset loads here, from a .txt file in a Resources folder beside the
            // program. Unity loads any asset type from its Resources folders.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !File.Exists(file)) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61,
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal bool waitFixed;
        internal float resumeAt;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }

        public readonly string tooltip;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
