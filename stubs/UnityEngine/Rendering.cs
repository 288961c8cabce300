// Stand-in for UnityEngine's rendering types (Unity engine): Renderer, MeshRenderer, Material, Texture, Texture2D,
// Light, ParticleSystem, RenderSettings, DynamicGI. Plain state, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] HashSet<Material> owned;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }

        // Reading material(s) gives this renderer its own copy of each shared material, once.
        public Material material
        {
            get => shared.Length > 0 ? Own(0) : null;
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++) Own(i);
                return (Material[])shared.Clone();
            }
            set => shared = (Material[])value.Clone();
        }
        Material Own(int i)
        {
            Material m = shared[i];
            if (m == null || (owned != null && owned.Contains(m))) return m;
            m = new Material(m) { name = m.name + " (Instance)" };
            (owned ??= new HashSet<Material>()).Add(m);
            shared[i] = m;
            return m;
        }

        // The world box of a unit cube under the transform.
        public Bounds bounds => Physics.WorldBox(transform, Vector3.zero, Vector3.one);

        // Inside the main camera's view.
        public bool isVisible
        {
            get
            {
                // Only the main camera is tested here; Unity counts a renderer as visible when any
                // camera, the scene view included, sees it.
                if (!enabled || destroyed || !go.activeInHierarchy) return false;
                Camera cam = Camera.main;
                return cam != null && cam.Sees(bounds);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { color = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public void SetColor(string name, Color color) => colors[name] = color;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public Texture() { }
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        readonly int w, h;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = Math.Max(1, width);
            h = Math.Max(1, height);
            format = textureFormat;
            pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }

        public override int width { get => w; set { } }
        public override int height { get => h; set { } }
        public TextureFormat format { get; }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// The mip level is ignored and the full-size pixels come back; Unity returns the smaller
        /// array of that level.
        /// </summary>
        public Color[] GetPixels(int miplevel) => GetPixels();
        /// <summary>
        /// The mip level is ignored here as well, so the full-size pixels are always the ones
        /// written.
        /// </summary>
        public void SetPixels(Color[] colors, int miplevel) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void Apply() { }
        public Color GetPixel(int x, int y) => pixels[Wrap(y, h) * w + Wrap(x, w)];

        // Bilinear sample at texel centres, repeating at the edges.
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
        static int Wrap(int i, int n) => ((i % n) + n) % n;
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float bounceIntensity { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class DynamicGI
    {
        /// <summary>
        /// Does nothing here; in Unity it schedules an update of the environment lighting.
        /// </summary>
        public static void UpdateEnvironment() { }
    }
}
