// Part of the plain stand-in of the Unity engine for this project.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] uv0 = new Vector2[0], uv1 = new Vector2[0];
        Color[] col = new Color[0];
        Vector4[] tan = new Vector4[0];
        List<int[]> subs = new List<int[]> { new int[0] };
        Bounds b;

        public Mesh() { }
        internal override Object CloneAsset() { var m = (Mesh)base.CloneAsset(); m.subs = new List<int[]>(subs); return m; }

        T[] Set<T>(T[] old, T[] value, string what)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != v.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return old;
            }
            return (T[])value.Clone();
        }
        int MaxIndex() { int m = -1; foreach (var s in subs) foreach (var i in s) if (i > m) m = i; return m; }

        public Vector3[] vertices
        {
            get => (Vector3[])v.Clone();
            set
            {
                var a = value ?? new Vector3[0];
                if (MaxIndex() >= a.Length)
                {
                    Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                    return;
                }
                if (a.Length != v.Length) { n = new Vector3[0]; uv0 = new Vector2[0]; uv1 = new Vector2[0]; col = new Color[0]; tan = new Vector4[0]; }
                v = (Vector3[])a.Clone();
                RecalculateBounds();
            }
        }
        public int vertexCount => v.Length;
        public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = Set(n, value, "normals"); }
        public Vector4[] tangents { get => (Vector4[])tan.Clone(); set => tan = Set(tan, value, "tangents"); }
        public Vector2[] uv { get => (Vector2[])uv0.Clone(); set => uv0 = Set(uv0, value, "uv"); }
        public Vector2[] uv2 { get => (Vector2[])uv1.Clone(); set => uv1 = Set(uv1, value, "uv2"); }
        public Color[] colors { get => (Color[])col.Clone(); set => col = Set(col, value, "colors"); }
        public Color32[] colors32
        {
            get => Array.ConvertAll(col, c => (Color32)c);
            set => colors = value == null ? null : Array.ConvertAll(value, c => (Color)c);
        }
        public int[] triangles
        {
            get { var l = new List<int>(); foreach (var s in subs) l.AddRange(s); return l.ToArray(); }
            set { if (Check(value)) { subs = new List<int[]> { (int[])value.Clone() }; } }
        }
        bool Check(int[] t)
        {
            if (t == null) { Debug.LogError("Failed setting triangles. The array is null."); return false; }
            if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return false; }
            foreach (var i in t)
                if (i < 0 || i >= v.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + v.Length);
                    return false;
                }
            return true;
        }
        public int subMeshCount
        {
            get => subs.Count;
            set { if (value < 1) value = 1; while (subs.Count < value) subs.Add(new int[0]); if (subs.Count > value) subs.RemoveRange(value, subs.Count - value); }
        }
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= subs.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            if (Check(triangles)) subs[submesh] = (int[])triangles.Clone();
        }
        public int[] GetTriangles(int submesh) => (int[])subs[submesh].Clone();
        public int[] GetIndices(int submesh) => GetTriangles(submesh);
        public Bounds bounds { get => b; set => b = value; }
        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            v = new Vector3[0]; n = new Vector3[0]; uv0 = new Vector2[0]; uv1 = new Vector2[0]; col = new Color[0]; tan = new Vector4[0];
            subs = new List<int[]> { new int[0] }; b = new Bounds();
        }
        public void RecalculateBounds()
        {
            if (v.Length == 0) { b = new Bounds(); return; }
            var bb = new Bounds(v[0], Vector3.zero);
            foreach (var p in v) bb.Encapsulate(p);
            b = bb;
        }
        public void RecalculateNormals()
        {
            var acc = new Vector3[v.Length];
            foreach (var s in subs)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    int a = s[i], c = s[i + 1], d = s[i + 2];
                    var fn = Vector3.Cross(v[c] - v[a], v[d] - v[a]);
                    acc[a] += fn; acc[c] += fn; acc[d] += fn;
                }
            for (int i = 0; i < acc.Length; i++) acc[i] = acc[i].normalized;
            n = acc;
        }
        /// <summary>
        /// Both calls do nothing in this stub, unlike Unity, where Optimize reorders the mesh's
        /// triangles and vertices for the GPU.
        /// </summary>
        public void Optimize() { }
        public void MarkDynamic() { }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        bool own;
        public Mesh sharedMesh { get => shared; set { shared = value; own = false; } }
        public Mesh mesh
        {
            get
            {
                if (!own || shared == null)
                {
                    var m = shared != null ? (Mesh)shared.CloneAsset() : new Mesh();
                    if (shared != null) m.name = shared.name + " Instance";
                    shared = m; own = true;
                }
                return shared;
            }
            set { shared = value; own = true; }
        }
        internal override void AfterClone() { if (shared != null) { shared = (Mesh)shared.CloneAsset(); own = true; } }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[1];
        bool own;
        bool on = true;
        public bool enabled { get => on; set => on = value; }
        /// <summary>
        /// isVisible only mirrors enabled here, unlike Unity, where it is true only while some
        /// camera actually sees the renderer.
        /// </summary>
        public bool castShadows { get; set; } = true; public bool receiveShadows { get; set; } = true; public bool isVisible => on;
        /// <summary>
        /// This always gives a zero-size box at the transform's position, unlike Unity, which gives
        /// the world-space box around the renderer's geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        void Own()
        {
            if (own) return;
            if (mats.Length == 0) mats = new Material[1];
            for (int i = 0; i < mats.Length; i++)
                mats[i] = mats[i] != null ? new Material(mats[i]) { name = mats[i].name + " (Instance)" } : new Material();
            own = true;
        }
        public Material material { get { Own(); return mats[0]; } set { Own(); mats[0] = value; } }
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; own = false; } }
        public Material[] materials { get { Own(); return (Material[])mats.Clone(); } set { mats = (Material[])(value ?? new Material[0]).Clone(); own = true; } }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])(value ?? new Material[0]).Clone(); own = false; } }
        internal override void AfterClone()
        {
            mats = (Material[])mats.Clone();
            for (int i = 0; i < mats.Length; i++) mats[i] = mats[i] != null ? new Material(mats[i]) : new Material();
            own = true;
        }
    }
    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name that is not null yields a Shader, made once and then reused, unlike Unity,
        /// which gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { objName = name };
            return s;
        }
        /// <summary>
        /// Both are fixed values here; in Unity they depend on the shader and the hardware.
        /// </summary>
        public bool isSupported => true; public int renderQueue => 2000;
    }

    public class Material : Object
    {
        Shader sh;
        Dictionary<string, Color> cols = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> texs = new Dictionary<string, Texture>();
        Dictionary<string, Vector4> vecs = new Dictionary<string, Vector4>();
        public Material() { sh = Shader.Find("Diffuse"); }
        /// <summary>
        /// The source text is ignored and the material gets the "Diffuse" shader, whereas Unity
        /// built a shader from these contents.
        /// </summary>
        public Material(string contents) : this() { }
        public Material(Shader shader) { sh = shader; }
        public Material(Material source) { objName = source.objName; CopyPropertiesFromMaterial(source); sh = source.sh; renderQueue = source.renderQueue; }
        internal override Object CloneAsset() { var m = new Material(this); m.objName = objName; return m; }

        public Shader shader { get => sh; set => sh = value; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public void SetColor(string propertyName, Color c) => cols[propertyName] = c;
        public Color GetColor(string propertyName) => cols.TryGetValue(propertyName, out var c) ? c : propertyName == "_Color" ? Color.white : Color.clear;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out var f) ? f : 0f;
        public void SetInt(string propertyName, int value) => SetFloat(propertyName, value);
        public int GetInt(string propertyName) => (int)GetFloat(propertyName);
        public void SetVector(string propertyName, Vector4 v) => vecs[propertyName] = v;
        public Vector4 GetVector(string propertyName) => vecs.TryGetValue(propertyName, out var v) ? v : Vector4.zero;
        public void SetTexture(string propertyName, Texture t) => texs[propertyName] = t;
        public Texture GetTexture(string propertyName) => texs.TryGetValue(propertyName, out var t) ? t : null;
        public void SetTextureOffset(string propertyName, Vector2 o) => vecs[propertyName + "_ST_O"] = o;
        public Vector2 GetTextureOffset(string propertyName) => vecs.TryGetValue(propertyName + "_ST_O", out var v) ? (Vector2)v : Vector2.zero;
        public void SetTextureScale(string propertyName, Vector2 s) => vecs[propertyName + "_ST_S"] = s;
        public Vector2 GetTextureScale(string propertyName) => vecs.TryGetValue(propertyName + "_ST_S", out var v) ? (Vector2)v : Vector2.one;
        public bool HasProperty(string propertyName) => propertyName == "_Color" || propertyName == "_MainTex" || cols.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || texs.ContainsKey(propertyName) || vecs.ContainsKey(propertyName);
        public void CopyPropertiesFromMaterial(Material m)
        {
            cols = new Dictionary<string, Color>(m.cols); floats = new Dictionary<string, float>(m.floats);
            texs = new Dictionary<string, Texture>(m.texs); vecs = new Dictionary<string, Vector4>(m.vecs);
        }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear; public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1; public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] px;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = Math.Max(0, width); h = Math.Max(0, height); this.format = format; px = new Color[w * h]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.px = (Color[])px.Clone(); return t; }
        public TextureFormat format { get; private set; }
        /// <summary>
        /// This is always 1, even when mipmap is true, whereas Unity counts the texture's mip
        /// levels.
        /// </summary>
        public int mipmapCount => 1;
        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever wrapMode says, while Unity
        /// repeats them when the wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => w == 0 || h == 0 ? Color.clear : px[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = c; }
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            var a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            var b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }
        public Color[] GetPixels() => (Color[])px.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != px.Length) { Debug.LogError("SetPixels: array size does not match texture size"); return; }
            px = (Color[])colors.Clone();
        }
        public Color32[] GetPixels32() => Array.ConvertAll(px, c => (Color32)c);
        public void SetPixels32(Color32[] colors) => SetPixels(colors == null ? null : Array.ConvertAll(colors, c => (Color)c));
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int width, int height) { w = width; h = height; px = new Color[w * h]; return true; }
        public byte[] EncodeToPNG() => Png.Encode(w, h, (x, y) => px[(h - 1 - y) * w + x]);
    }

    public class TextAsset : Object
    {
        readonly string t;
        public TextAsset(string text) { t = text ?? ""; }
        public string text => t; public byte[] bytes => Encoding.UTF8.GetBytes(t);
        public override string ToString() => t;
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class TextMesh : Component
    {
        public string text { get; set; } = ""; public Color color { get; set; } = Color.white; public float characterSize { get; set; } = 1f;
        public int fontSize { get; set; } public TextAnchor anchor { get; set; } public TextAlignment alignment { get; set; }
        public float lineSpacing { get; set; } = 1f; public float tabSize { get; set; } = 4f;
        public float offsetZ { get; set; } public bool richText { get; set; } = true;
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point; public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f; public float spotAngle { get; set; } = 30f; public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f; public float nearClipPlane { get; set; } = 0.3f; public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; } public float orthographicSize { get; set; } = 5f; public float depth { get; set; }
        public int cullingMask { get; set; } = -1; public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// This always covers the whole screen and ignores rect, unlike Unity, where pixelRect
        /// follows the camera's viewport rect.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        public int pixelWidth => Screen.width; public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public static Camera main
        {
            get
            {
                foreach (var g in Engine.all)
                    if (g.tag == "MainCamera" && g.InScene && g.activeInHierarchy)
                        foreach (var c in g.comps) if (c is Camera cam && cam.en && !cam.destroyed) return cam;
                return null;
            }
        }
        public static Camera[] allCameras => Array.ConvertAll(Engine.FindAll(typeof(Camera), false).FindAll(o => ((Camera)o).en).ToArray(), o => (Camera)o);

        float Focal => pixelHeight * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float w = pixelWidth, h = pixelHeight;
            if (orthographic) return new Vector3(w / 2f + l.x / (orthographicSize * aspect) * w / 2f, h / 2f + l.y / orthographicSize * h / 2f, l.z);
            float z = Mathf.Abs(l.z) < 1e-7f ? 1e-7f : l.z, f = Focal;
            return new Vector3(w / 2f + l.x * f / z, h / 2f + l.y * f / z, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float w = pixelWidth, h = pixelHeight;
            Vector3 l = orthographic
                ? new Vector3((s.x - w / 2f) / (w / 2f) * orthographicSize * aspect, (s.y - h / 2f) / (h / 2f) * orthographicSize, s.z)
                : new Vector3((s.x - w / 2f) * s.z / Focal, (s.y - h / 2f) * s.z / Focal, s.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(ViewportToScreenPoint(v));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    }

    public class GUIElement : Behaviour
    {
        public bool HitTest(Vector3 screenPosition) => GetScreenRect().Contains(screenPosition);
        /// <summary>
        /// The base rect is empty, so HitTest is false for every GUIText here, unlike Unity, where
        /// a GUIText's rect covers its text.
        /// </summary>
        public virtual Rect GetScreenRect() => new Rect();
    }

    public class GUIText : GUIElement
    {
        Material mat;
        public string text { get; set; } = "";
        public Material material { get => mat ??= new Material(); set => mat = value; }
        public Color color { get; set; } = Color.white; public int fontSize { get; set; } public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; } public Vector2 pixelOffset { get; set; }
        public float lineSpacing { get; set; } = 1f; public float tabSize { get; set; } = 4f; public bool richText { get; set; } = true;
        internal override void AfterClone() { if (mat != null) mat = new Material(mat); }
    }

    public class GUITexture : GUIElement
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f); public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
        /// <summary>
        /// pixelInset is used as it stands, without the transform's position and scale that Unity
        /// adds to it.
        /// </summary>
        public override Rect GetScreenRect() => pixelInset;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; } public static Color ambientLight { get; set; } public static bool fog { get; set; }
        public static Color fogColor { get; set; } public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; } public static float fogEndDistance { get; set; }
        static RenderSettings() => Reset();
        internal static void Reset()
        {
            skybox = null; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f;
        }
    }
}
