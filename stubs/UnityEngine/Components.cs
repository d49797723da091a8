// Stand-in for the Unity engine (not Unity): camera, renderers, animator, particles and audio. Nothing is drawn or
// heard; each keeps the state the scripts set so the host can read it. Sprite and AudioClip are blank placeholders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Screen
    {
        /// <summary>
        /// Fixed at 800 by 480 unless the host sets them; Unity reports the real window or display
        /// size.
        /// </summary>
        public static int width { get; internal set; } = 800;
        public static int height { get; internal set; } = 480;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get { return Engine.cameras.FirstOrDefault(c => c.enabled && c.tag == "MainCamera" && Engine.IsLive(c.gameObject)); }
        }

        /// <summary>
        /// Assumes an unrotated orthographic camera looking along +z; Unity applies the camera's
        /// full transform and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(((position.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width,
                ((position.y - c.y) / orthographicSize + 1) / 2 * Screen.height, position.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Sprite(Rect rect, float pixelsPerUnit)
        {
            this.rect = rect;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Rect rect { get; }
        public float pixelsPerUnit { get; }
    }

    public sealed class Animator : Behaviour
    {
        private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private List<string> _triggers = new List<string>();

        public bool isInitialized { get { return gameObject.activeInHierarchy; } }

        /// <summary>The state last played (host API).</summary>
        public string playedState { get; private set; }

        /// <summary>Whether the trigger was set (host API).</summary>
        public bool IsTriggerSet(string name) { return _triggers.Contains(name); }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out var v) && v; }
        /// <summary>
        /// A trigger stays set for good here, since no transition consumes it as one would in
        /// Unity.
        /// </summary>
        public void SetTrigger(string name) { if (!_triggers.Contains(name)) _triggers.Add(name); }
        public void Play(string stateName) { playedState = stateName; }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration { get; set; } = 5;
        public float startDelay { get; set; }
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true) { SetPlaying(true, withChildren); }
        public void Stop(bool withChildren = true) { SetPlaying(false, withChildren); }

        private void SetPlaying(bool value, bool withChildren)
        {
            isPlaying = value;
            if (!withChildren) return;
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this)) p.isPlaying = value;
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Pause or Stop; in Unity it turns false once a non-looping
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }
}
