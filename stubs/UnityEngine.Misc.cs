// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, Application, Debug, Screen, Social, attributes, and plain state holders for rendering, sound, particles and physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Marks a private field as serialized.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>Inspector range of a field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    /// <summary>Key/value settings kept in PlayerPrefs.txt (JSON) under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Data
        {
            get
            {
                if (FilePath != loadedFrom)
                {
                    loadedFrom = FilePath;
                    data = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
                }
                return data;
            }
        }

        /// <summary>
        /// Ints are kept as text and parsed on read, so a key set with SetString to a number is
        /// also readable by GetInt; Unity returns the default when the stored type differs.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static bool HasKey(string key) => Data.ContainsKey(key);

        /// <summary>
        /// Every set writes the whole JSON file at once, while Unity writes to disk only on Save or
        /// on quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Data[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Data.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }

        public static void Save()
        {
            var d = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(d));
        }
    }

    /// <summary>The application: data folder, network state, opening addresses.</summary>
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "JellyRunner") : p;
            }
        }

        /// <summary>
        /// Always true, unlike Unity, where it is false outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Settable here for tests; in Unity it is read-only and reports the device's real
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    /// <summary>Logs to the console.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>A phone screen in portrait.</summary>
    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 portrait size, unlike Unity, which gives the real window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>The platform's leaderboards: logs.</summary>
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("ReportScore: " + score + " to " + board);
            // The callback always gets true, while Unity passes the platform's real result.
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI() => Console.WriteLine("ShowLeaderboardUI");
    }

    /// <summary>Editor gizmos: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>Scene render settings (state only).</summary>
    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
    }

    /// <summary>A shader, found by name (placeholder).</summary>
    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>A material: a main colour and named colours.</summary>
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Material() { }
        /// <summary>
        /// The shader is ignored and the material starts with no colours.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source) { colors = new Dictionary<string, Color>(source.colors); name = source.name; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.white;
        internal override Object Copy() => new Material(this);
    }

    /// <summary>A renderer: materials and shadow mode (nothing is drawn).</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        [SerializeField]
        private Material[] m_Materials = new Material[1];
        bool ownMaterial;

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }.Concat(m_Materials.Skip(1)).ToArray(); }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

        /// <summary>This renderer's own copy of the shared material (made on first use, as Unity does).</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) sharedMaterial = sharedMaterial == null ? new Material() : Instantiate(sharedMaterial);
                ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    /// <summary>A mesh renderer.</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>A camera: keeps its target texture; Render draws nothing.</summary>
    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
        public void ResetAspect() { }
    }

    /// <summary>A particle system: keeps whether it plays.</summary>
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        void Set(bool withChildren, bool playing, bool paused)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                p.isPlaying = playing;
                p.isPaused = paused;
            }
        }

        public void Play(bool withChildren = true) => Set(withChildren, true, false);
        public void Stop(bool withChildren = true) => Set(withChildren, false, false);
        public void Pause(bool withChildren = true) => Set(withChildren, false, true);
        /// <summary>
        /// Does nothing, unlike Unity, which removes live particles.
        /// </summary>
        public void Clear(bool withChildren = true) { }
    }

    /// <summary>A sound clip (placeholder).</summary>
    public sealed class AudioClip : Object
    {
        private AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    /// <summary>A sound source: keeps clip, volume and whether it plays.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>A body: state only (no gravity or forces); it takes part in contacts.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float drag;
        public RigidbodyInterpolation interpolation;
        public Vector3 velocity;
    }

    /// <summary>A collider.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// A collider without its own override gets empty bounds at its transform's position; Unity
        /// uses the real shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>A box collider; its world bounds enclose the transformed box.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }
    }

    /// <summary>A collision as the hit collider's object sees it: the other body.</summary>
    public class Collision
    {
        public Collision(Rigidbody body)
        {
            rigidbody = body;
            gameObject = body.gameObject;
            collider = body.GetComponent<Collider>();
        }

        public Rigidbody rigidbody { get; }
        public GameObject gameObject { get; }
        public Collider collider { get; }
        public Transform transform => gameObject.transform;
    }

    /// <summary>A texture (size only).</summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A 2D texture; pixels are not kept.</summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// No pixels are copied, unlike Unity, which reads from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    /// <summary>A render target.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) => new RenderTexture(width, height, depth);
        public static void ReleaseTemporary(RenderTexture texture) { }
    }

    /// <summary>A sprite (placeholder).</summary>
    public sealed class Sprite : Object
    {
    }
}
