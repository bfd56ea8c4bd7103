// Stands in for the Unity engine's camera, renderers, audio and animator. Clips and sprites are named blank placeholders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 16f / 9f;

        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class MeshRenderer : Behaviour
    {
        public string sortingLayerName;
        public int sortingOrder;
    }

    /// <summary>Prints each clip that it starts, as the player would hear it.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float dopplerLevel = 1;
        public float spatialBlend;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (isPlaying) Engine.Print("Sound: " + clip.name);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot) { Engine.Print("Sound: " + oneShot.name); }
    }

    /// <summary>Keeps its bools, and sends the scene's animation events: a method sent to this object a set time
    /// after a bool turns true or a trigger is set.</summary>
    public class Animator : Behaviour
    {
        public struct TimedEvent
        {
            public string parameter;
            public float delay;
            public string method;
        }

        public List<TimedEvent> events = new List<TimedEvent>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        internal IEnumerable<string> TrueBools { get { return bools.Where(b => b.Value).Select(b => b.Key); } }

        public bool GetBool(string name) { return bools.TryGetValue(name, out var value) && value; }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was) Play(name);
        }

        public void SetTrigger(string name) { Play(name); }

        void Play(string parameter)
        {
            foreach (var e in events.Where(e => e.parameter == parameter))
                Engine.Schedule(e.delay, this, () => gameObject.SendMessage(e.method));
        }
    }
}
