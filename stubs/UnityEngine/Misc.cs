// Stand-in for the game engine: time, input, camera, materials, sound and particles. Nothing is
// drawn and nothing is heard: a played clip is reported to the host by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The scaled frame time; inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public enum KeyCode { C, F, Space, Escape }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Held values come back unsmoothed and an unknown axis gives 0 here, unlike Unity, which
        /// smooths by its input settings and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0f;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    /// <summary>
    /// main here takes the first camera found, with no tag check; Unity takes the first enabled
    /// camera tagged MainCamera.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>The first active camera.</summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) => pixels = new Color32[width * height];

        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void Apply()
        {
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(string name) => this.name = name;

        public Material(Material source) : this(source.name)
        {
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out var t) ? t : null;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Engine.Report("sound " + clip?.name);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        Color color = Color.white;

        public MainModule main => new MainModule(this);

        public void Stop() => isPlaying = false;
        public void Play() => isPlaying = true;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public MinMaxGradient startColor
            {
                get => new MinMaxGradient(system.color);
                set => system.color = value.color;
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) => this.color = color;
        }
    }
}
