// Stand-in for Unity's rendering, audio, animation and UI components (UnityEngine, UnityEngine.UI,
// UnityEngine.Events). Nothing is drawn or played: the components keep their state for the scripts and
// for the host's `show`.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        internal Sprite(string name) => this.name = name;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public string sortingLayerName { get; set; } = "Default";
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// In this stub isPlaying stays true until Stop, even with no clip or after the clip's
        /// length; in Unity it is false without a clip and turns false when a non-looping clip
        /// ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>
    /// Keeps the bools. An animation event set by the scene on a bool sends its function to the object
    /// once the clip's length has passed after the bool turned true.
    /// </summary>
    public class Animator : Behaviour
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private Dictionary<string, (string function, float length)> events = new Dictionary<string, (string, float)>();
        private List<(string function, float left)> due = new List<(string, float)>();

        internal void AddEvent(string boolName, string function, float clipLength) => events[boolName] = (function, clipLength);

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            // The event is queued only when the bool goes from false to true, so setting it true
            // again while it is still true queues nothing.
            if (value && !was && events.TryGetValue(name, out var e)) due.Add((e.function, e.length));
        }

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        internal void Tick(float dt)
        {
            for (int i = 0; i < due.Count; i++)
            {
                (string function, float left) = due[i];
                due[i] = (function, left - dt);
            }
            foreach (var fired in due.Where(d => d.left <= 0).ToList())
            {
                due.Remove(fired);
                gameObject.SendMessage(fired.function);
            }
        }

        internal override Component CloneTo(GameObject owner)
        {
            var copy = (Animator)base.CloneTo(owner);
            copy.bools = new Dictionary<string, bool>(bools);
            copy.events = new Dictionary<string, (string, float)>(events);
            copy.due = new List<(string, float)>();
            return copy;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        private float fill = 1f;
        public float fillAmount { get => fill; set => fill = System.Math.Clamp(value, 0f, 1f); }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}
