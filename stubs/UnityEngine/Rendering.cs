// Stand-in for UnityEngine's rendering (Camera, Renderer family, MeshFilter, Mesh, Material, Shader, Texture,
// Sprite, Light, TextMesh, RenderSettings, Gizmos): plain state the game sets and reads; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    // The stand-in's screen is 1920 x 1080 pixels; the camera is a 60 degree perspective one.
    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity takes these from Screen.width, Screen.height and the camera's own fieldOfView and
        /// nearClipPlane, which can be set. Here they are constants with no setter, so
        /// ScreenPointToRay always works from this screen and lens.
        /// </summary>
        const float ScreenWidth = 1920f, ScreenHeight = 1080f, FieldOfView = 60f, NearClipPlane = 0.3f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tanHalf = (float)System.Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((pos.x / ScreenWidth * 2f - 1f) * tanHalf * ScreenWidth / ScreenHeight, (pos.y / ScreenHeight * 2f - 1f) * tanHalf, 1f);
            Vector3 direction = transform.rotation * local;
            return new Ray(transform.position + direction * NearClipPlane, direction);
        }
    }

    // A renderer's materials are its shared ones; material/materials hand out the renderer's own copies, as Unity does.
    // A renderer nobody gave materials has one blank material (missing art is a blank placeholder).
    public class Renderer : Component
    {
        Material[] _sharedMaterials;
        public bool enabled { get; set; } = true;

        Material[] Shared() => _sharedMaterials ??= new[] { new Material() };
        Material Own(int index)
        {
            Material m = Shared()[index];
            if (m is not null && m._instanceOf != this) _sharedMaterials[index] = m = new Material(m) { _instanceOf = this, name = m.name + " (Instance)" };
            return m;
        }

        public Material material
        {
            get => Shared().Length > 0 ? Own(0) : null;
            set { if (Shared().Length == 0) _sharedMaterials = new Material[1]; _sharedMaterials[0] = value; }
        }
        public Material[] materials
        {
            get
            {
                var own = new Material[Shared().Length];
                for (int i = 0; i < own.Length; i++) own[i] = Own(i);
                return own;
            }
            set => _sharedMaterials = (Material[])value.Clone();
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        List<float> _blendShapeWeights = new List<float>();
        public void SetBlendShapeWeight(int index, float value)
        {
            while (_blendShapeWeights.Count <= index) _blendShapeWeights.Add(0f);
            _blendShapeWeights[index] = value;
        }
        public float GetBlendShapeWeight(int index) => index < _blendShapeWeights.Count ? _blendShapeWeights[index] : 0f;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Texture cookie { get; set; }
    }

    public sealed class Mesh : Object { }
    public sealed class Sprite : Object { Sprite() { } }

    public class Texture : Object
    {
        protected Texture() { }
        public int anisoLevel { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }
    /// <summary>
    /// The only constructor is private, so no Texture2D can be made through this stub, unlike
    /// Unity's, which has public constructors taking a width and height.
    /// </summary>
    public sealed class Texture2D : Texture { Texture2D() { } }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        internal static readonly Shader _blank = new Shader { name = "Standard" };
        Shader() { }

        // the same id for the same name for the life of the process
        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
                return id;
            }
        }
    }

    // The shader's properties as set: floats, colours and texture offsets by property id; the main texture.
    public class Material : Object
    {
        internal Renderer _instanceOf;
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        readonly Dictionary<int, Vector2> _offsets = new Dictionary<int, Vector2>();

        internal Material() { shader = Shader._blank; }
        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            name = source.name;
            foreach (var p in source._floats) _floats[p.Key] = p.Value;
            foreach (var p in source._colors) _colors[p.Key] = p.Value;
            foreach (var p in source._offsets) _offsets[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public float GetFloat(int nameID) => _floats.TryGetValue(nameID, out float v) ? v : 0f;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
        public Color GetColor(string name) => _colors.TryGetValue(Shader.PropertyToID(name), out Color v) ? v : Color.clear;
        public void SetTextureOffset(string name, Vector2 value) => _offsets[Shader.PropertyToID(name)] = value;
        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(Shader.PropertyToID(name), out Vector2 v) ? v : Vector2.zero;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static Color fogColor { get; set; } = Color.grey;
        public static AmbientMode ambientMode { get; set; }
        public static Color ambientSkyColor { get; set; } = Color.grey;
    }

    // The editor's scene drawing: nothing to draw here.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Ray r) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
