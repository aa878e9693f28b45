// Stand-in of the Unity engine: renderers, meshes, materials, shaders, textures, lights and render settings, as holders of the values set.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering {
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine {
    public class Shader : Object {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        /// <summary>
        /// This is a settable field that starts at 2000 for every shader; in Unity a shader's
        /// render queue is read-only.
        /// </summary>
        public int renderQueue = 2000;

        /// <summary>
        /// Any name yields a shader here, made on the first call and cached so the same name
        /// returns the same object; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) {
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name) {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { globals[nameID] = value; }
    }

    public class Material : Object {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        int queue = -1;
        internal Renderer owner;
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) {
            name = source.name;
            shader = source.shader;
            queue = source.queue;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
        }
        protected override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }

        public int renderQueue { get { return queue >= 0 ? queue : shader != null ? shader.renderQueue : 2000; } set { queue = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get(Shader.PropertyToID("_MainTex_Offset"), Vector2.zero); } set { properties[Shader.PropertyToID("_MainTex_Offset")] = value; } }
        public Vector2 mainTextureScale { get { return Get(Shader.PropertyToID("_MainTex_Scale"), Vector2.one); } set { properties[Shader.PropertyToID("_MainTex_Scale")] = value; } }

        T Get<T>(int id, T fallback) { return properties.TryGetValue(id, out object v) && v is T t ? t : fallback; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { properties[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { properties[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }
        public void CopyPropertiesFromMaterial(Material mat) {
            properties.Clear();
            foreach (var p in mat.properties) properties[p.Key] = p.Value;
        }

        /// Colours and floats found in both go from start to end; the rest is taken from end.
        public void Lerp(Material start, Material end, float t) {
            foreach (var p in end.properties) {
                start.properties.TryGetValue(p.Key, out object a);
                if (a is Color ca && p.Value is Color cb) properties[p.Key] = Color.Lerp(ca, cb, t);
                else if (a is float fa && p.Value is float fb) properties[p.Key] = Mathf.Lerp(fa, fb, t);
                else properties[p.Key] = p.Value;
            }
        }
    }

    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        /// Coordinates outside the texture repeat, as with Unity's default wrap mode.
        int Index(int x, int y) {
            x = ((x % width) + width) % width; y = ((y % height) + height) % height;
            return y * width + x;
        }
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        /// As in Unity, only the main thread may upload a texture.
        public void Apply() {
            // Beyond this thread check nothing happens, as no pixels are sent to a GPU the way
            // Unity's Apply does.
            if (PlayerLoop.mainThread != null && System.Threading.Thread.CurrentThread != PlayerLoop.mainThread)
                throw new UnityException("Apply can only be called from the main thread.");
        }
    }

    public class RenderTexture : Texture {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        /// <summary>
        /// Frees nothing, since no GPU memory is held here.
        /// </summary>
        public void Release() { }
        /// <summary>
        /// Each call makes a new texture; Unity keeps a pool and can hand back one released earlier
        /// with matching settings.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }

    public class Mesh : Object {
        public Bounds bounds;
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;
        public Mesh mesh {
            get {
                // With no shared mesh this returns null, whereas Unity creates and assigns a new
                // empty mesh.
                if (sharedMesh != null && !meshIsInstance) { sharedMesh = (Mesh)Instantiate(sharedMesh); meshIsInstance = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; meshIsInstance = true; }
        }
        bool meshIsInstance;
    }

    public class Renderer : Component {
        Material[] slots = new Material[0];
        public bool enabled = true;

        public Material sharedMaterial {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { if (slots.Length == 0) slots = new Material[1]; slots[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])slots.Clone(); } set { slots = (Material[])value.Clone(); } }

        /// The renderer's own copy of its first material, made on first use as Unity does.
        public Material material {
            get {
                if (slots.Length == 0) slots = new Material[1];
                return Instanced(0);
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials {
            get {
                for (int i = 0; i < slots.Length; i++) Instanced(i);
                return (Material[])slots.Clone();
            }
            set { slots = (Material[])value.Clone(); }
        }
        Material Instanced(int i) {
            Material m = slots[i];
            if (m == null) m = new Material((Shader)null) { name = "Default-Material" };
            if (m.owner != this) slots[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }

        /// The world box of the mesh (a unit cube without one) through the transform.
        public Bounds bounds {
            get {
                MeshFilter f = GetComponent<MeshFilter>();
                Bounds local = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                Matrix4x4 m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++) {
                    Vector3 e = local.extents;
                    b.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                }
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer {
        Vector3[] points = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }

    public class Light : Behaviour {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public static class RenderSettings {
        public static Rendering.AmbientMode ambientMode = Rendering.AmbientMode.Skybox;
        public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
        public static Color ambientLight { get { return ambientSkyColor; } set { ambientSkyColor = value; } }
        public static float ambientIntensity = 1f;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogStartDistance = 0f;
        public static float fogEndDistance = 300f;
        public static Material skybox;
    }

    public static class Gizmos {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        /// <summary>
        /// Every drawing call here does nothing; in Unity these draw in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
    }
}
