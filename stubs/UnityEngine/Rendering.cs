// Stand-in for Unity's rendering side: plain holders that keep what the scripts set (materials keep
// colours, floats, vectors and textures by property name), cameras that map screen to world, and
// the renderers, lights, trails and particle systems the scripts switch on and off.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the name given, even a name no shader has; Unity's
        /// Shader.Find returns null when the shader is not found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { m_name = name }; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    /// <summary>Art is a blank texture of the given size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; m_name = shader == null ? "Material" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader;
            m_name = source.m_name;
            props = new Dictionary<string, object>(source.props);
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_Offset", Vector2.zero); } set { props["_MainTex_ST_Offset"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_Scale", Vector2.one); } set { props["_MainTex_ST_Scale"] = value; } }
        T Get<T>(string name, T def) { object v; return props.TryGetValue(name, out v) && v is T ? (T)v : def; }
        public void SetColor(string name, Color c) { props[name] = c; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float f) { props[name] = f; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetVector(string name, Vector4 v) { props[name] = v; }
        public Vector4 GetVector(string name) { return Get(name, new Vector4()); }
        public void SetTexture(string name, Texture t) { props[name] = t; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 o) { props[name + "_ST_Offset"] = o; }
        public void SetTextureScale(string name, Vector2 s) { props[name + "_ST_Scale"] = s; }
        /// <summary>
        /// True only for properties set on this material or copied from its source; in Unity it
        /// reports whether the shader declares the property.
        /// </summary>
        public bool HasProperty(string name) { return props.ContainsKey(name); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];
        bool own;
        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!own && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); own = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; own = true; }
        }
        /// <summary>
        /// Hands back the shared array itself; in Unity the materials getter gives the renderer its
        /// own copies.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public int sortingOrder;
        public bool castShadows, receiveShadows;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public readonly List<Vector3> positions = new List<Vector3>();
        public float startWidth, endWidth;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int n) { while (positions.Count < n) positions.Add(Vector3.zero); positions.RemoveRange(n, positions.Count - n); }
        public void SetPosition(int i, Vector3 p) { positions[i] = p; }
        /// <summary>
        /// Does nothing, so line colours are never kept; in Unity this sets the start and end
        /// colours.
        /// </summary>
        public void SetColors(Color start, Color end) { }
    }

    public class TrailRenderer : Renderer
    {
        public float time, startWidth, endWidth;
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        public float emissionRate;
        public Color startColor = Color.white;
        public bool isPlaying;
        public bool enableEmission = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// No particles are made here; in Unity Emit spawns count particles at once.
        /// </summary>
        public void Emit(int count) { }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    /// <summary>The cloth simulation of Unity 4: only the values the scripts set.</summary>
    public class InteractiveCloth : Component
    {
        public bool enabled = true;
        public Vector3 externalAcceleration;
        public Vector3 randomAcceleration;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public Color backgroundColor;
        public int cullingMask = -1;
        public float depth;

        /// <summary>The first enabled camera tagged MainCamera, as in Unity.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.Objects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }

        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }
        float PlaneHeight(float depth) { return 2f * depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Transform t = transform;
            float dx = p.x - Screen.width * 0.5f, dy = p.y - Screen.height * 0.5f;
            if (orthographic)
                return new Ray(t.position + t.right * dx * UnitsPerPixel + t.up * dy * UnitsPerPixel, t.forward);
            float k = PlaneHeight(1f) / Screen.height;
            return new Ray(t.position, t.forward + t.right * dx * k + t.up * dy * k);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Ray r = ScreenPointToRay(p);
            if (orthographic) return r.origin + r.direction * p.z;
            float k = PlaneHeight(1f) / Screen.height;
            Transform t = transform;
            float dx = p.x - Screen.width * 0.5f, dy = p.y - Screen.height * 0.5f;
            return t.position + (t.forward + t.right * dx * k + t.up * dy * k) * p.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (w - t.position);
            if (orthographic)
                return new Vector3(local.x / UnitsPerPixel + Screen.width * 0.5f, local.y / UnitsPerPixel + Screen.height * 0.5f, local.z);
            float k = PlaneHeight(1f) / Screen.height * Mathf.Max(local.z, 1e-4f);
            return new Vector3(local.x / k + Screen.width * 0.5f, local.y / k + Screen.height * 0.5f, local.z);
        }
    }
}
