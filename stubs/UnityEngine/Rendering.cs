// Stand-in for UnityEngine rendering: Camera, Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh, Sprite,
// Texture, Texture2D, RenderTexture, Material, Shader, Graphics and their enums; UnityEngine.Rendering
// (CommandBuffer, CameraEvent, BuiltinRenderTextureType, RenderTargetIdentifier). They keep their state and draw
// nothing. Camera maps points orthographically (camera position at the view centre, orthographicSize = half the
// view height, rotation ignored).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Cameras join a static list when first enabled and leave it when destroyed, and main and
    /// allCameras filter that list. Renderers hold one Material, whose properties sit in a
    /// dictionary keyed by name; integer IDs are turned back into names through Shader's property
    /// table. SpriteRenderer bounds are built from the Sprite's size and pivot in units.
    /// </summary>
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();
        [NonSerialized] readonly List<(CameraEvent, CommandBuffer)> m_Buffers = new List<(CameraEvent, CommandBuffer)>();
        [NonSerialized] bool m_Registered;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; } = true;

        // The main camera: the first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in s_All)
                    if (!c.m_Destroyed && c.isActiveAndEnabled && c.m_GameObject.m_Tag == "MainCamera") return c;
                return null;
            }
        }

        public static Camera[] allCameras => s_All.FindAll(c => !c.m_Destroyed && c.isActiveAndEnabled).ToArray();

        float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public Rect pixelRect => new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        public float aspect
        {
            get => m_Aspect ?? (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f);
            set => m_Aspect = value;
        }

        float? m_Aspect;

        public void ResetAspect() => m_Aspect = null;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = m_GameObject.m_Transform.position;
            float halfH = orthographicSize, halfW = halfH * aspect;
            return new Vector3((position.x - c.x) / (2f * halfW) + 0.5f, (position.y - c.y) / (2f * halfH) + 0.5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var c = m_GameObject.m_Transform.position;
            float halfH = orthographicSize, halfW = halfH * aspect;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * halfW, c.y + (position.y - 0.5f) * 2f * halfH, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var r = pixelRect;
            return ViewportToWorldPoint(new Vector3(r.width > 0 ? (position.x - r.x) / r.width : 0f,
                r.height > 0 ? (position.y - r.y) / r.height : 0f, position.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width > 0 ? (position.x - r.x) / r.width : 0f, r.height > 0 ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) => m_Buffers.Add((evt, buffer));
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) => m_Buffers.Remove((evt, buffer));
        public void RemoveCommandBuffers(CameraEvent evt) => m_Buffers.RemoveAll(b => b.Item1 == evt);
        public void RemoveAllCommandBuffers() => m_Buffers.Clear();
        public int commandBufferCount => m_Buffers.Count;
        public void Render() { }

        internal override void EngineEnable()
        {
            if (m_Registered) return;
            m_Registered = true;
            s_All.Add(this);
        }

        internal override void EngineDestroy() => s_All.Remove(this);
    }

    public class Renderer : Component
    {
        static readonly List<string> s_SortingLayers = new List<string> { "Default" };

        bool m_Enabled = true;
        string m_SortingLayerName = "Default";
        int m_SortingOrder;
        Material m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && m_GameObject.activeInHierarchy;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value;
        }

        // Sorting layers are numbered in the order their names are first met ("Default" = 0).
        public int sortingLayerID
        {
            get
            {
                lock (s_SortingLayers)
                {
                    int i = s_SortingLayers.IndexOf(m_SortingLayerName);
                    if (i < 0)
                    {
                        s_SortingLayers.Add(m_SortingLayerName);
                        i = s_SortingLayers.Count - 1;
                    }
                    return i;
                }
            }
            set
            {
                lock (s_SortingLayers) m_SortingLayerName = value >= 0 && value < s_SortingLayers.Count ? s_SortingLayers[value] : "Default";
            }
        }

        public Material material
        {
            // In Unity this getter gives the renderer its own copy of the shared material; here it
            // returns the same object as sharedMaterial, creating one only when none is set, so
            // changes reach every holder of that material.
            get => m_Material ??= new Material(Shader.Find("Sprites/Default"));
            set => m_Material = value;
        }

        public Material sharedMaterial
        {
            get => m_Material;
            set => m_Material = value;
        }

        public Material[] materials
        {
            get => new[] { material };
            set => m_Material = value != null && value.Length > 0 ? value[0] : null;
        }

        public Material[] sharedMaterials
        {
            get => m_Material != null ? new[] { m_Material } : new Material[0];
            set => m_Material = value != null && value.Length > 0 ? value[0] : null;
        }

        public virtual Bounds bounds
        {
            get
            {
                var t = m_GameObject.m_Transform;
                // Unity gives the world-space box of what is drawn; here every renderer without an
                // override, MeshRenderer included, reports a zero-size box at the object's
                // position.
                return new Bounds(t.position, Vector3.zero);
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = new Color(1f, 1f, 1f, 1f);
        bool m_FlipX, m_FlipY;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }

        // The sprite's rectangle around the object's position, scaled.
        public override Bounds bounds
        {
            get
            {
                var t = m_GameObject.m_Transform;
                if (m_Sprite == null) return new Bounds(t.position, Vector3.zero);
                var s = t.lossyScale;
                var size = m_Sprite.Size;
                var b = m_Sprite.LocalCenter;
                var p = t.position;
                // Unlike Unity, rotation and flipX/flipY are ignored: a 100-pixel sprite at 100
                // pixels per unit and scale 2 gives a 2 x 2 box centred on the position when the
                // pivot is centred.
                return new Bounds(new Vector3(p.x + b.x * s.x, p.y + b.y * s.y, p.z),
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        /// <summary>
        /// In Unity this getter duplicates a shared mesh before handing it out; here it returns the
        /// same Mesh as sharedMesh.
        /// </summary>
        public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        /// <summary>
        /// Unity lets callers set normals; here only RecalculateNormals and Clear can.
        /// </summary>
        public Vector3[] normals { get; private set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];

        public void RecalculateNormals()
        {
            // Unity computes normals from the triangles; here every normal is (0, 0, -1), whatever
            // the geometry.
            normals = new Vector3[vertices.Length];
            for (int i = 0; i < normals.Length; i++) normals[i] = new Vector3(0f, 0f, -1f);
        }

        public void RecalculateBounds() { }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
            colors = new Color[0];
        }
    }

    // A placeholder sprite (from Resources) is 100 x 100 pixels at 100 pixels per unit, pivot at the centre.
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        Vector2 m_Pivot = new Vector2(50f, 50f);
        float m_PixelsPerUnit = 100f;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        // pivot is normalized (0..1) here, as Unity takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite
        {
            m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            m_PixelsPerUnit = pixelsPerUnit > 0 ? pixelsPerUnit : 100f, name = texture != null ? texture.name : ""
        };

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;

        internal Vector2 Size => new Vector2(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit);

        internal Vector2 LocalCenter =>
            new Vector2((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit);

        public Bounds bounds => new Bounds(new Vector3(LocalCenter.x, LocalCenter.y, 0f), new Vector3(Size.x, Size.y, 0f));

        // The quad's corners in local units, relative to the pivot.
        public Vector2[] vertices
        {
            get
            {
                float x0 = -m_Pivot.x / m_PixelsPerUnit, y0 = -m_Pivot.y / m_PixelsPerUnit;
                float x1 = x0 + m_Rect.width / m_PixelsPerUnit, y1 = y0 + m_Rect.height / m_PixelsPerUnit;
                return new[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x0, y0), new Vector2(x1, y0) };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 3, 3, 2, 0 };
    }

    public class Texture : Object
    {
        [NonSerialized] internal int m_Width = 100, m_Height = 100;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;

        Texture2D() : this(100, 100) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            format = textureFormat;
            m_Pixels = new Color[m_Width * m_Height];
        }

        public TextureFormat format { get; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }

        public Color GetPixel(int x, int y) =>
            m_Pixels[Math.Clamp(y, 0, m_Height - 1) * m_Width + Math.Clamp(x, 0, m_Width - 1)];

        public void SetPixels(Color[] colors)
        {
            if (colors != null && colors.Length == m_Pixels.Length) Array.Copy(colors, m_Pixels, colors.Length);
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public sealed class RenderTexture : Texture
    {
        RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
        public bool Create() => true;
        public void Release() { }

        /// <summary>
        /// Unity reuses pooled textures of matching size; here each call makes a new RenderTexture,
        /// and ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetColor(int nameID, Color value) => m_Props[Shader.NameOf(nameID)] = value;
        public Color GetColor(string name) => m_Props.TryGetValue(name, out var v) && v is Color c ? c : new Color(1f, 1f, 1f, 1f);
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetVector(int nameID, Vector4 value) => m_Props[Shader.NameOf(nameID)] = value;
        public Vector4 GetVector(string name) => m_Props.TryGetValue(name, out var v) && v is Vector4 c ? c : default;
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int nameID, float value) => m_Props[Shader.NameOf(nameID)] = value;
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public Texture GetTexture(string name) => m_Props.TryGetValue(name, out var v) ? v as Texture : null;
        public bool HasProperty(string name) => m_Props.ContainsKey(name);

        internal override Object CloneAsset() => new Material(this);
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly List<string> s_PropertyNames = new List<string>();

        Shader() { }

        // Any name gives a (placeholder) shader, the same one each time.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                // Unity returns null for a name it cannot find; here an unknown name is never
                // refused.
                if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_PropertyNames)
            {
                int i = s_PropertyNames.IndexOf(name);
                if (i < 0)
                {
                    s_PropertyNames.Add(name);
                    i = s_PropertyNames.Count - 1;
                }
                // IDs start at 1 in order of first request, and NameOf maps them back; an ID never
                // issued here becomes a "#" name, so properties set through it can't be read by
                // name.
                return i + 1;
            }
        }

        internal static string NameOf(int id)
        {
            lock (s_PropertyNames) return id >= 1 && id <= s_PropertyNames.Count ? s_PropertyNames[id - 1] : "#" + id;
        }

        public bool isSupported => true;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeDepthTexture = 0,
        AfterDepthTexture = 1,
        BeforeForwardOpaque = 10,
        AfterForwardOpaque = 11,
        BeforeImageEffects = 18,
        AfterImageEffects = 19,
        AfterEverything = 20
    }

    public enum BuiltinRenderTextureType
    {
        None = 0,
        CurrentActive = 1,
        CameraTarget = 2
    }

    public struct RenderTargetIdentifier
    {
        internal BuiltinRenderTextureType m_Type;
        internal int m_NameID;
        internal Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type) : this() { m_Type = type; }
        public RenderTargetIdentifier(int nameID) : this() { m_NameID = nameID; }
        public RenderTargetIdentifier(Texture tex) : this() { m_Texture = tex; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);
    }

    // Records its commands; nothing executes them.
    public class CommandBuffer : IDisposable
    {
        readonly List<string> m_Commands = new List<string>();

        public string name { get; set; } = "";
        /// <summary>
        /// A fixed 16 bytes per recorded command, not the size Unity would report.
        /// </summary>
        public int sizeInBytes => m_Commands.Count * 16;

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) =>
            m_Commands.Add($"GetTemporaryRT {nameID} {width}x{height}");

        public void GetTemporaryRT(int nameID, int width, int height) => m_Commands.Add($"GetTemporaryRT {nameID} {width}x{height}");
        public void ReleaseTemporaryRT(int nameID) => m_Commands.Add($"ReleaseTemporaryRT {nameID}");
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => m_Commands.Add("Blit");
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) => m_Commands.Add("Blit " + mat?.name);
        public void SetGlobalVector(string name, Vector4 value) => m_Commands.Add("SetGlobalVector " + name);
        public void SetGlobalColor(string name, Color value) => m_Commands.Add("SetGlobalColor " + name);
        public void SetGlobalFloat(string name, float value) => m_Commands.Add("SetGlobalFloat " + name);
        public void Clear() => m_Commands.Clear();
        public void Release() => m_Commands.Clear();
        public void Dispose() => Release();
    }
}
