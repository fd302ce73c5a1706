// Stand-in for the Unity engine: only the members that src/ calls, plus the engine's part that the
// example and the tests play (GameObject, AddComponent, audio clips and Engine.Frame). It renders
// and plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        /// <summary>
        /// Prints (1, 2, 3) for whole numbers in this stub, unlike Unity, which prints a fixed
        /// number of decimals.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
    }

    public struct Color
    {
        /// <summary>
        /// Has no alpha here, unlike Unity's Color, whose three-argument constructor sets alpha to
        /// 1.
        /// </summary>
        public float r, g, b;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug { }

    public class PropertyAttribute : Attribute { }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type requiredType;
        public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class GameObject
    {
        public string name;
        /// <summary>
        /// Transform is a plain field here, not a component, so GetComponent&lt;Transform&gt;()
        /// gives null, unlike Unity, where every GameObject carries a Transform component.
        /// </summary>
        public Transform transform = new Transform();
        readonly List<Component> components = new List<Component>();

        public GameObject(string name) { this.name = name; }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.requiredType.IsInstanceOfType)) AddComponent(required.requiredType);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.Add(behaviour);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Step(routine);

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }

    public class AudioClip
    {
        float[] samples;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { samples = new float[lengthSamples * channels] };

        // Reads from offsetSamples on, wrapping round to the clip's start as a looping clip does.
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) data[i] = samples[(offsetSamples + i) % samples.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, samples, offsetSamples, data.Length);
            return true;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        /// <summary>
        /// Nothing advances timeSamples in this stub, unlike Unity, where it moves on while the
        /// clip plays; only Play, which resets it to 0, or direct assignment changes it.
        /// </summary>
        public int timeSamples;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; timeSamples = 0; }
        public void Stop() => isPlaying = false;
    }

    /// <summary>The engine's frame loop: Engine.Frame plays one frame of the given length.</summary>
    public static class Engine
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(IEnumerator routine, float resumeAt, int frame)> routines = new List<(IEnumerator, float, int)>();
        static int frame;

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            behaviour.Send("Awake");
        }

        // Runs a coroutine up to its next yield; it waits for at least the next frame.
        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f), frame));
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var behaviour in behaviours.Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in behaviours.ToList()) behaviour.Send("Update");
            foreach (var waiting in routines.Where(r => r.frame < frame && r.resumeAt <= Time.time).ToList())
            {
                routines.Remove(waiting);
                Step(waiting.routine);
            }
        }

        /// <summary>Empties the scene and sets the clock back, as loading a new scene does.</summary>
        public static void Reset()
        {
            behaviours.Clear();
            routines.Clear();
            Time.time = 0f;
            frame = 0;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public UnityEngine.Color color;
    }
}
