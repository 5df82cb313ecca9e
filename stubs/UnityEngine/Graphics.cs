// Stands in for the Unity engine's meshes, renderers, colliders, physics queries, camera, materials and textures.
using System;
using System.Collections.Generic;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Object
    {
        protected internal virtual Object Copy() => (Object)MemberwiseClone();
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Color[] _colors = new Color[0];
        Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
        Vector4[] _tangents = new Vector4[0];
        int[] _triangles = new int[0];
        public IndexFormat indexFormat = IndexFormat.UInt16;
        public Bounds bounds;

        public Mesh() { name = ""; }
        protected internal override Object Copy()
        {
            Mesh m = (Mesh)MemberwiseClone();
            m.destroyed = false;
            return m;
        }
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        public Vector3[] vertices
        {
            get { return Copy(_vertices); }
            set
            {
                if (indexFormat == IndexFormat.UInt16 && value.Length > 65535) { Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65000 vertices."); return; }
                _vertices = Copy(value);
            }
        }
        public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(_tangents); } set { _tangents = Copy(value); } }
        public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }
        public Color32[] colors32 { get { return _colors.Select(c => (Color32)c).ToArray(); } set { _colors = value.Select(c => (Color)c).ToArray(); } }
        public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(_uv2); } set { _uv2 = Copy(value); } }
        public int[] triangles
        {
            get { return Copy(_triangles); }
            set
            {
                if (value.Any(i => i < 0 || i >= _vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                _triangles = Copy(value);
                RecalculateBounds();
            }
        }
        public int vertexCount => _vertices.Length;
        public int subMeshCount = 1;
        /// <summary>
        /// isReadable is always true in this stub, even after UploadMeshData(true), whereas Unity
        /// reports false once the mesh's CPU-side copy has been released.
        /// </summary>
        public bool isReadable => true;
        public void Clear() { _vertices = new Vector3[0]; _normals = new Vector3[0]; _colors = new Color[0]; _uv = new Vector2[0]; _uv2 = new Vector2[0]; _tangents = new Vector4[0]; _triangles = new int[0]; }
        public void Clear(bool keepVertexLayout) => Clear();
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetNormals(List<Vector3> v) => normals = v.ToArray();
        public void SetColors(List<Color> v) => colors = v.ToArray();
        /// <summary>
        /// Any channel other than 0 writes uv2 in this stub, whereas Unity maps channel 1 to uv2
        /// and channels 2 to 7 to the further UV sets.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); else uv2 = v.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and each call replaces the one triangle list; Unity keeps a
        /// separate triangle list per submesh.
        /// </summary>
        public void SetTriangles(int[] t, int submesh) => triangles = t;
        public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
        /// <summary>
        /// This stub returns every triangle whatever submesh is asked for, whereas Unity returns
        /// only that submesh's indices.
        /// </summary>
        public int[] GetTriangles(int submesh) => triangles;
        public void MarkDynamic() { }
        /// <summary>
        /// This does nothing here, whereas in Unity passing true frees the mesh's CPU-side data so
        /// later reads of its arrays fail.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        /// <summary>
        /// This stub fills the tangents with zero vectors, whereas Unity computes them from the
        /// normals and UVs.
        /// </summary>
        public void RecalculateTangents() { _tangents = new Vector4[_vertices.Length]; }
        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]).normalized;
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh, _shared;
        /// <summary>The first read gives the filter its own copy of a shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (_mesh == null || _mesh != _shared)
                {
                    if (_shared == null) _shared = new Mesh();
                    else { _shared = (Mesh)_shared.Copy(); _shared.name = _shared.name.EndsWith(" Instance") ? _shared.name : _shared.name + " Instance"; }
                    _mesh = _shared;
                }
                return _mesh;
            }
            set { _mesh = _shared = value; }
        }
        public Mesh sharedMesh { get { return _shared; } set { _shared = value; _mesh = null; } }
    }


    public class Renderer : Component
    {
        Material _material;
        bool _own;
        public Material[] sharedMaterials = new Material[1];
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows;
        public int sortingOrder;
        public Material sharedMaterial { get { return _material; } set { _material = value; _own = false; } }
        public Material material
        {
            get
            {
                if (!_own && _material != null) { _material = new Material(_material); _own = true; }
                return _material;
            }
            set { _material = value; _own = true; }
        }
        /// <summary>
        /// This stub gives a one-element array and takes only the first entry on set, whereas Unity
        /// reads and writes every material slot of the renderer.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value.FirstOrDefault(); } }
        public virtual Bounds bounds
        {
            get
            {
                Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = m.bounds, w = new Bounds(transform.TransformPoint(b.min), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    w.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z)));
                return w;
            }
        }
        /// <summary>
        /// Here only the enabled flag and the active state count, whereas in Unity isVisible is
        /// true only while some camera is rendering the object.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
    public class LineRenderer : Renderer { public int positionCount; public float startWidth, endWidth; public Color startColor, endColor; public void SetPosition(int i, Vector3 p) { } public void SetPositions(Vector3[] p) { positionCount = p.Length; } }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// This stub takes the value from the Renderer's bounds, or a zero-size box at the
        /// position, not from the collider's own shape as Unity does.
        /// </summary>
        public Bounds bounds => GetComponent<Renderer>()?.bounds ?? new Bounds(transform.position, Vector3.zero);
    }
    [Flags] public enum MeshColliderCookingOptions { None = 0, CookForFasterSimulation = 2, EnableMeshCleaning = 4, WeldColocatedVertices = 8, UseFastMidphase = 16 }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        public MeshColliderCookingOptions cookingOptions = MeshColliderCookingOptions.CookForFasterSimulation | MeshColliderCookingOptions.EnableMeshCleaning | MeshColliderCookingOptions.WeldColocatedVertices;
    }
    public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }

    public struct RaycastHit
    {
        public Vector3 point, normal, barycentricCoordinate;
        public float distance;
        public int triangleIndex;
        public Collider collider;
        public Transform transform => collider?.transform;
        /// <summary>
        /// This is always null in this stub, whereas Unity gives the Rigidbody that the hit
        /// collider is attached to, if it has one.
        /// </summary>
        public Rigidbody rigidbody => null;
    }
    public class Rigidbody : Component { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitBackfaces;

        /// <summary>Ray-triangle tests against the enabled MeshColliders of active objects, nearest hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit();
            bool any = false;
            float best = maxDistance;
            // This stub tests only MeshColliders, and its convex flag is not used, whereas Unity
            // also hits box, sphere, capsule and other collider types.
            foreach (MeshCollider c in Object.FindObjectsOfType<MeshCollider>())
            {
                if (!c.enabled || c.sharedMesh == null || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                Vector3[] v = c.sharedMesh.vertices;
                int[] t = c.sharedMesh.triangles;
                Transform tr = c.transform;
                Vector3[] w = new Vector3[v.Length];
                for (int i = 0; i < v.Length; i++) w[i] = tr.TransformPoint(v[i]);
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = w[t[i]], b = w[t[i + 1]], cc = w[t[i + 2]];
                    if (!Triangle(ray, a, b, cc, out float d, out float u, out float vv) || d > best) continue;
                    best = d;
                    any = true;
                    Vector3 n = Vector3.Cross(b - a, cc - a).normalized;
                    hit = new RaycastHit { point = ray.GetPoint(d), distance = d, triangleIndex = i / 3, collider = c, normal = n, barycentricCoordinate = new Vector3(1 - u - vv, u, vv) };
                }
            }
            return any;
        }
        /// <summary>
        /// This stub ignores the QueryTriggerInteraction argument and passes on only the mask's
        /// value.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, LayerMask layerMask, QueryTriggerInteraction q) => Raycast(ray, out hit, maxDistance, layerMask.value);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out RaycastHit h, maxDistance, layerMask);
        /// <summary>Casts only its ray; the radius is not used.</summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray, out hit, maxDistance, layerMask);

        static bool Triangle(Ray r, Vector3 a, Vector3 b, Vector3 c, out float d, out float u, out float v)
        {
            d = u = v = 0;
            Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(r.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f) return false;
            if (det < 0 && !queriesHitBackfaces) return false;
            float inv = 1f / det;
            Vector3 s = r.origin - a;
            u = Vector3.Dot(s, p) * inv;
            if (u < 0 || u > 1) return false;
            Vector3 q = Vector3.Cross(s, e1);
            v = Vector3.Dot(r.direction, q) * inv;
            if (v < 0 || u + v > 1) return false;
            d = Vector3.Dot(e2, q) * inv;
            return d >= 0;
        }
    }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new Shader carrying the name, whereas Unity's Shader.Find
        /// returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
        public int renderQueue = 2000;
    }

    /// <summary>Keeps its properties; no shader runs.</summary>
    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue = -1;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material m) { shader = m.shader; name = m.name; renderQueue = m.renderQueue; props = new Dictionary<string, object>(m.props); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        T Get<T>(string n) => props.TryGetValue(n, out object v) && v is T t ? t : default(T);
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => Get<float>(n);
        public void SetInt(string n, int i) => props[n] = (float)i;
        public int GetInt(string n) => (int)Get<float>(n);
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public Vector4 GetVector(string n) => Get<Vector4>(n);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n);
        public void SetMatrix(string n, Matrix4x4 m) => props[n] = m;
        public bool HasProperty(string n) => props.ContainsKey(n);
        public void EnableKeyword(string k) => props["#" + k] = true;
        public void DisableKeyword(string k) => props.Remove("#" + k);
        public bool IsKeywordEnabled(string k) => props.ContainsKey("#" + k);
        public void CopyPropertiesFromMaterial(Material m) => props = new Dictionary<string, object>(m.props);
        public bool SetPass(int pass) => true;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
        public int anisoLevel;
        internal Color[] pixels = new Color[0];
        internal void Resize_(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            Resize_(width, height);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(1, 1, 1, 1);
        }
        protected internal override Object Copy() { Texture2D t = (Texture2D)MemberwiseClone(); t.pixels = (Color[])pixels.Clone(); t.destroyed = false; return t; }
        /// <summary>
        /// This stub builds a new texture on each read, whereas Unity returns one shared built-in
        /// texture.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }
        /// <summary>
        /// This stub clamps out-of-range coordinates whatever the wrapMode is, whereas Unity
        /// repeats them when the wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// This stub picks the nearest pixel with no blending between neighbours, whereas Unity
        /// filters bilinearly.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            Color[] r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32() => pixels.Select(c => (Color32)c).ToArray();
        public void SetPixels(Color[] c) { Array.Copy(c, pixels, Math.Min(c.Length, pixels.Length)); }
        public void SetPixels(int x, int y, int w, int h, Color[] c) { for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, c[j * w + i]); }
        public void SetPixels32(Color32[] c) => SetPixels(c.Select(p => (Color)p).ToArray());
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { Resize_(w, h); return true; }
        public bool Reinitialize(int w, int h) => Resize(w, h);

        /// <summary>Copies from RenderTexture.active into this texture at (dx, dy).</summary>
        public void ReadPixels(Rect source, int dx, int dy)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    Color c = rt != null && sx < rt.width && sy < rt.height ? rt.pixels[sy * rt.width + sx] : Color.black;
                    SetPixel(dx + i, dy + j, c);
                }
        }
        public void ReadPixels(Rect source, int dx, int dy, bool mip) => ReadPixels(source, dx, dy);

        public bool LoadImage(byte[] data)
        {
            try
            {
                using (Image<Rgba32> img = SixLabors.ImageSharp.Image.Load<Rgba32>(data))
                {
                    Resize_(img.Width, img.Height);
                    for (int y = 0; y < img.Height; y++)
                        for (int x = 0; x < img.Width; x++)
                        {
                            Rgba32 p = img[x, img.Height - 1 - y];
                            pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                        }
                }
                return true;
            }
            catch (Exception) { Resize_(8, 8); for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(1, 0, 1); return false; }
        }
        public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);

        Image<Rgba32> ToImage()
        {
            Image<Rgba32> img = new Image<Rgba32>(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    img[x, height - 1 - y] = new Rgba32(c.r, c.g, c.b, format == TextureFormat.RGB24 ? (byte)255 : c.a);
                }
            return img;
        }
        public byte[] EncodeToPNG()
        {
            using (Image<Rgba32> img = ToImage()) using (System.IO.MemoryStream s = new System.IO.MemoryStream()) { img.SaveAsPng(s); return s.ToArray(); }
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            using (Image<Rgba32> img = ToImage()) using (System.IO.MemoryStream s = new System.IO.MemoryStream())
            {
                img.SaveAsJpeg(s, new SixLabors.ImageSharp.Formats.Jpeg.JpegEncoder { Quality = quality });
                return s.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth, antiAliasing = 1;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { Resize_(width, height); this.depth = depth; this.format = format; }
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        public static RenderTexture GetTemporary(int w, int h, int depth = 0) => new RenderTexture(w, h, depth);
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class TextAsset : Object
    {
        public string text = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Blit copies pixels (no shader runs); drawing calls do nothing.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Texture to = (Texture)dest ?? RenderTexture.active;
            if (to == null || source == null) return;
            for (int y = 0; y < to.height; y++)
                for (int x = 0; x < to.width; x++)
                    to.pixels[y * to.width + x] = source.pixels.Length == 0 ? Color.black : source.pixels[Math.Min(y * source.height / to.height, source.height - 1) * source.width + Math.Min(x * source.width / to.width, source.width - 1)];
        }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Blit(source, dest, mat);
        public static void DrawTexture(Rect r, Texture t) { }
        public static void DrawTexture(Rect r, Texture t, Material m) { }
        public static void DrawMeshNow(Mesh m, Matrix4x4 matrix) { }
        public static void CopyTexture(Texture src, Texture dst) => Array.Copy(src.pixels, dst.pixels, Math.Min(src.pixels.Length, dst.pixels.Length));
    }

    public static class GL
    {
        public static Matrix4x4 modelview = Matrix4x4.identity;
        public static void PushMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void LoadProjectionMatrix(Matrix4x4 m) { }
        public static void LoadPixelMatrix() { }
        public static void Clear(bool depth, bool color, Color c) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
        public static void Scale(Vector3 s) { }
        public const int LINES = 1, QUADS = 7, TRIANGLES = 4;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>Real projection; Render fills the target with the background colour.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);
        public bool allowHDR, allowMSAA;
        Matrix4x4? _projection;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
        public int pixelWidth => targetTexture?.width ?? (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture?.height ?? (int)(Screen.height * rect.height);
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        public float aspect => (float)pixelWidth / pixelHeight;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                Matrix4x4 m = new Matrix4x4();
                float n = nearClipPlane, f = farClipPlane;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    m.m00 = 1 / w; m.m11 = 1 / h; m.m22 = -2 / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1;
                }
                else
                {
                    float c = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
                    m.m00 = c / aspect; m.m11 = c; m.m22 = -(f + n) / (f - n); m.m23 = -2 * f * n / (f - n); m.m32 = -1;
                }
                return m;
            }
            set { _projection = value; }
        }
        public void ResetProjectionMatrix() { _projection = null; }
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(p);
            Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
            if (Math.Abs(c.w) < 1e-12f) c.w = 1e-12f;
            return new Vector3((c.x / c.w + 1) / 2 * pixelWidth, (c.y / c.w + 1) / 2 * pixelHeight, -v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float x = s.x / pixelWidth * 2 - 1, y = s.y / pixelHeight * 2 - 1;
            Vector3 near = inv.MultiplyPoint(new Vector3(x, y, -1)), far = inv.MultiplyPoint(new Vector3(x, y, 1));
            Vector3 dir = (far - near).normalized;
            float along = Vector3.Dot(dir, transform.forward);
            Vector3 origin = orthographic ? near : transform.position;
            float dist = orthographic ? s.z - nearClipPlane : s.z;
            return origin + dir * (dist / (along == 0 ? 1 : along));
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z));
        public Ray ScreenPointToRay(Vector3 s)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float x = s.x / pixelWidth * 2 - 1, y = s.y / pixelHeight * 2 - 1;
            Vector3 near = inv.MultiplyPoint(new Vector3(x, y, -1)), far = inv.MultiplyPoint(new Vector3(x, y, 1));
            return new Ray(near, far - near);
        }
        public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z));
        public void Render()
        {
            Texture t = (Texture)targetTexture ?? RenderTexture.active;
            if (t != null) for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = backgroundColor;
        }
    }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1, range = 10, shadowStrength = 1; public LightType type = LightType.Directional; public LightShadows shadows; }

    /// <summary>No compute shaders on this device (SystemInfo.supportsComputeShaders is false).</summary>
    public class ComputeShader : Object
    {
        public int FindKernel(string name) => 0;
        public void SetBuffer(int kernel, string name, ComputeBuffer b) { }
        public void SetInt(string name, int v) { }
        public void SetFloat(string name, float v) { }
        public void SetVector(string name, Vector4 v) { }
        public void Dispatch(int kernel, int x, int y, int z) { }
    }
    public class ComputeBuffer : IDisposable
    {
        Array data;
        public int count, stride;
        public ComputeBuffer(int count, int stride) { this.count = count; this.stride = stride; }
        public void SetData(Array a) { data = (Array)a.Clone(); }
        public void GetData(Array a) { if (data != null) Array.Copy(data, a, Math.Min(a.Length, data.Length)); }
        public void Release() { }
        public void Dispose() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
