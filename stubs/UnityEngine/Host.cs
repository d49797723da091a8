// Stand-in for the Unity engine (not Unity): the host API. This is the stand-in's own, small interface through
// which a start program or a test plays the engine's part: frames, screen, input, scenes, prefabs, fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Exception> errors = new List<Exception>();

        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitCalled { get; set; }
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        public static string DeviceId { get; set; } = "device-" + Environment.MachineName;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>Exceptions thrown by script messages and coroutines, which Unity would log and go on.</summary>
        public static IReadOnlyList<Exception> Errors { get { return errors; } }

        /// <summary>Destroys every object, kept ones too, and clears settings, input and scenes; the clock runs on.</summary>
        public static void Reset()
        {
            Engine.Reset();
            PlayerPrefs.values.Clear();
            Input.pendingTouches.Clear();
            Input.touches.Clear();
            Input.pendingKeys.Clear();
            OpenedUrls.Clear();
            QuitCalled = false;
            errors.Clear();
            Screen.width = 800;
            Screen.height = 480;
            Random.rng = new System.Random(0);
        }

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        public static void Frame() { Engine.Frame(); }

        public static void RunFrames(int count)
        {
            for (var i = 0; i < count; i++) Engine.Frame();
        }

        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Time.fixedDeltaTime - 1e-3)); }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>One touch at that screen pixel from the next frame on, held down for that many frames.</summary>
        public static void Tap(Vector2 screenPosition, int frames = 1) { Input.pendingTouches.Add(new Touch { position = screenPosition, frames = frames }); }

        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        /// <summary>Takes the object and its children out of the scene: no messages; Instantiate brings copies in.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        /// <summary>Sets a field by name whatever its access, as a scene load sets serialized fields.</summary>
        public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

        public static T Get<T>(object target, string field) { return (T)Field(target, field).GetValue(target); }

        private static FieldInfo Field(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
