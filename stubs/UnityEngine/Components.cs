// Stands in for the Unity engine: the components, physics queries, input, time, saved settings
// and console that the game's scripts call. Nothing is drawn; sound is a line on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
    }

    public class Camera : Component
    {
        // The first live camera.
        public static Camera main
        {
            // Takes the first camera on any active object, whereas Unity's Camera.main looks for
            // an enabled camera tagged MainCamera.
            get { return Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class AudioClip : Object { }

    /// <summary>
    /// The stand-in's speaker: Play prints the clip's name.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            // isPlaying stays true once set, whereas Unity clears it when a clip that does not
            // loop ends.
            isPlaying = true;
            Console.WriteLine("play " + clip.name);
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetInteger(string name, int value) { integers[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty here, so nothing is emitted, unlike Unity's ParticleSystem.Play.
        /// </summary>
        public void Play() { }
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        public Color startColor, endColor;
        public float startWidth, endWidth;
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
    }

    public enum QueryTriggerInteraction { Ignore }

    /// <summary>
    /// Queries against the sphere colliders of live objects on the layers in the mask.
    /// </summary>
    public static class Physics
    {
        static IEnumerable<SphereCollider> Colliders(int layerMask)
        {
            return Engine.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<SphereCollider>()).ToArray();
        }

        // The nearest hit of a sphere moved along the direction.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            foreach (SphereCollider c in Colliders(layerMask))
            {
                Vector3 m = origin - c.transform.position;
                float b = Vector3.Dot(m, d);
                float disc = b * b - Vector3.Dot(m, m) + (c.radius + radius) * (c.radius + radius);
                float t = disc < 0 ? -1 : -b - MathF.Sqrt(disc);
                if (t >= 0 && t <= maxDistance)
                {
                    maxDistance = t;
                    Vector3 normal = (origin + d * t - c.transform.position).normalized;
                    hitInfo = new RaycastHit { point = c.transform.position + normal * c.radius, normal = normal, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Only sphere colliders count, and their radius is not scaled by the transform as
            // Unity scales it.
            return Colliders(layerMask).Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray();
        }
    }

    public enum KeyCode { Space, C, LeftControl }

    public static class Input
    {
        // True for a key that the host pressed for this frame.
        public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 0.05 s here; in Unity deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime = 0.05f;
        public static float time;
    }

    public static class Application
    {
        public static bool isEditor;
    }

    public static class Debug
    {
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
    }

    /// <summary>
    /// Kept in a small text file beside the program, one "key=value" a line.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, int> Read()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        }

        public static bool HasKey(string key) { return Read().ContainsKey(key); }
        /// <summary>
        /// A missing key throws KeyNotFoundException here, while Unity's GetInt returns 0.
        /// </summary>
        public static int GetInt(string key) { return Read()[key]; }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        // SetInt writes through.
        public static void Save() { }
    }
}
