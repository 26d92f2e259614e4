// Stand-in for Unity's art objects and renderers: Texture, Texture2D, RenderTexture, Sprite, Material,
// Shader, Renderer, SpriteRenderer, MeshRenderer, TrailRenderer, UnityEngine.Rendering.CompareFunction.
// Art is a placeholder that holds its name and size; renderers hold what is set (sprite, colour, sorting,
// materials).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        protected int _width = 8, _height = 8;
        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;
        public TextureFormat format { get; private set; }

        private Texture2D() : this(8, 8) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
            format = textureFormat;
            _pixels = new Color[width * height];
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _width * _height) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array.");
            _pixels = (Color[])colors.Clone();
        }
        /// <summary>
        /// No pixels are uploaded and no mipmaps are built here, unlike Unity's Apply, which sends
        /// the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public bool Resize(int width, int height) { _width = width; _height = height; _pixels = new Color[width * height]; return true; }

        /// <summary>Reads the size of a PNG or JPEG image; the pixels of such art are not decoded (all white).</summary>
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BigEndian(data, 16);
                h = BigEndian(data, 20);
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
                    if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3) { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; break; }
            }
            if (w <= 0 || h <= 0) { Resize(8, 8); return false; }
            Resize(w, h);
            _pixels = Enumerable.Repeat(Color.white, w * h).ToArray();
            return true;
        }
        private static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
    }

    public class RenderTexture : Texture
    {
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        private Shader() { }
        public static Shader Find(string name)
        {
            Shader s;
            // An unknown name makes a new shader here, and the same name gives the same one again.
            // Unity's Shader.Find returns null for a shader it does not have.
            if (!_shaders.TryGetValue(name, out s)) _shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        private Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; _values = new Dictionary<string, object>(source._values); }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_offset", Vector2.zero); } set { _values["_MainTex_offset"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_scale", Vector2.one); } set { _values["_MainTex_scale"] = value; } }

        private T Get<T>(string key, T fallback) { object v; return _values.TryGetValue(key, out v) && v is T t ? t : fallback; }
        public void SetFloat(string name, float value) { _values[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetColor(string name, Color value) { _values[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetTexture(string name, Texture value) { _values[name] = value; }
        // A shader here is a name without source, so it declares no tags.
        public string GetTag(string tag, bool searchFallbacks, string defaultValue = "") { return defaultValue; }
    }

    public class Renderer : Component
    {
        private Material[] _shared = new Material[0];
        private bool _instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The world box the renderer covers: its position alone unless it draws a sprite.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial { get { return _shared.Length > 0 ? _shared[0] : null; } set { _shared = new[] { value }; _instanced = false; } }
        public Material[] sharedMaterials { get { return (Material[])_shared.Clone(); } set { _shared = (Material[])value.Clone(); _instanced = false; } }
        // Reading material(s) gives this renderer its own copies, as Unity does.
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { sharedMaterial = value; _instanced = true; }
        }
        public Material[] materials
        {
            get
            {
                if (!_instanced) { _shared = _shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); _instanced = true; }
                return (Material[])_shared.Clone();
            }
            set { sharedMaterials = value; _instanced = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private static Material _spritesDefault;
        // A new sprite renderer draws with the default sprite material, as Unity's does.
        public SpriteRenderer() { sharedMaterial = _spritesDefault ?? (_spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }); }
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector2 centre = (sprite.rect.size * 0.5f - sprite.pivot) / sprite.pixelsPerUnit;
                // Rotation is left out. The box is the sprite's size times lossyScale about its
                // centre, while Unity's world bounds enclose the rotated sprite.
                return new Bounds(transform.TransformPoint(centre), Vector3.Scale(transform.lossyScale, sprite.rect.size / sprite.pixelsPerUnit));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// No trail points are kept here, so there is nothing to remove. Unity's Clear erases the
        /// trail drawn so far.
        /// </summary>
        public void Clear() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}
