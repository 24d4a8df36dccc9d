// Stand-in for Unity's rendering, audio and immediate-mode GUI (the engine is not available here): cameras, renderers,
// materials, textures, meshes, lights, particles and audio sources keep their state and draw or play nothing; the immediate-mode
// GUI keeps what its last pass drew as text.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { SolidColor, Nothing }
    public enum MeshTopology { Triangles }
    public enum TextureFormat { ARGB32, RGB24 }
    public enum TextureWrapMode { Clamp }
    public enum RenderTextureFormat { ARGB32 }
    public enum TextAnchor { UpperLeft }
    public enum EventType { MouseDown, Repaint }

    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public float farClipPlane { get; set; } = 1000f;
        public float fieldOfView { get; set; } = 60f;
        public bool isOrthoGraphic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineHost.FindAll(typeof(Camera), false))
                    if (((Camera)o).enabled && ((Camera)o).go.tag == "MainCamera")
                        return (Camera)o;
                return null;
            }
        }

        // The point's pixel on the screen (origin bottom left) and, as z, its depth in front of the camera along its forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = isOrthoGraphic ? orthographicSize : p.z * System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(Screen.width / 2f * (1f + p.x / (half * aspect)), Screen.height / 2f * (1f + p.y / half), p.z);
        }
    }

    public class Renderer : Component
    {
        private Material[] list;

        public bool enabled { get; set; } = true;
        public Bounds bounds { get; set; }

        // A renderer always has a material to change.
        public Material[] sharedMaterials
        {
            get { return list ?? (list = new[] { new Material((Shader)null) { name = "Default-Material" } }); }
            set { list = value; }
        }

        /// <summary>
        /// materials and sharedMaterials hand back the renderer's own array in this stub, unlike
        /// Unity, which returns a copy, so writing an element here changes the renderer at once.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; } }
        /// <summary>
        /// material gives the shared material itself in this stub, unlike Unity, whose material
        /// getter makes a copy for this renderer alone; here a change reaches every renderer that
        /// shares it.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class ParticleRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds { get; set; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; }
        public bool enableEmission { get; set; } = true;
        public float gravityModifier { get; set; }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public Color startColor { get; set; }
        public float startLifetime { get; set; }
        public float startSize { get; set; }
        public float startSpeed { get; set; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Simulate(float t) { }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Texture GetTexture(string propertyName) { Texture t; textures.TryGetValue(propertyName, out t); return t; }
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        /// <summary>
        /// SetColor keeps nothing in this stub, unlike Unity, where SetColor("_Color", c) also
        /// changes color, since both name the same property.
        /// </summary>
        public void SetColor(string propertyName, Color color) { }
        public void SetFloat(string propertyName, float value) { }
        public bool SetPass(int pass) { return true; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, where Find gives null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void SetGlobalFloat(string propertyName, float value) { }
    }

    public class Mesh : Object
    {
        private int[] indices = new int[0];

        public Bounds bounds { get; set; }
        public Color32[] colors32 { get; set; }
        public bool isReadable { get; set; } = true;
        public Vector3[] normals { get; set; }
        public int subMeshCount { get; set; } = 1;
        public Vector4[] tangents { get; set; }
        public int[] triangles { get { return indices; } set { indices = value; } }
        public Vector2[] uv { get; set; }
        public Vector2[] uv1 { get; set; }
        public Vector2[] uv2 { get; set; }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int vertexCount { get { return vertices.Length; } }
        /// <summary>
        /// Clear empties only the vertices and triangles in this stub, unlike Unity, which also
        /// clears the normals, uvs, colors and tangents.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; indices = new int[0]; }
        /// <summary>
        /// The submesh argument is ignored in this stub, so every submesh gives the one index
        /// array, unlike Unity, which keeps the indices of each submesh apart.
        /// </summary>
        public int[] GetIndices(int submesh) { return indices; }
        public int[] GetTriangles(int submesh) { return indices; }
        public MeshTopology GetTopology(int submesh) { return MeshTopology.Triangles; }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { this.indices = indices; }
        public void SetTriangles(int[] triangles, int submesh) { indices = triangles; }
        /// <summary>
        /// The bounds stay as they were in this stub, unlike Unity, which recomputes them from the
        /// vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// mesh gives the shared mesh itself in this stub, unlike Unity, whose mesh getter makes a
        /// copy for this filter the first time it is read.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
        public Mesh sharedMesh { get; set; }
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void SetPixel(int x, int y, Color color) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
    }

    public class Light : Behaviour
    {
        public int cullingMask { get; set; } = -1;
    }

    public class QualitySettings : Object
    {
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    public class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static float fogEndDistance { get; set; }
    }

    public class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float maxDistance { get; set; } = 500f;
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public void Play() { }
    }

    public class AudioListener : Behaviour { }

    // The game sets the filters' values by property name.
    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; }
        public float lowpassResonaceQ { get; set; }
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; }
        public float highpassResonaceQ { get; set; }
    }

    public class AudioEchoFilter : Behaviour
    {
        public float delay { get; set; }
        public float decayRatio { get; set; }
        public float wetMix { get; set; }
        public float dryMix { get; set; }
    }

    public class AudioDistortionFilter : Behaviour
    {
        public float distortionLevel { get; set; }
    }

    // Immediate-mode GUI: the engine calls OnGUI once a frame as its repaint pass (EngineHost.RunFrame). What a pass draws as
    // text is kept for the player; a button the player pressed answers true, and a text field the player typed into answers
    // that text, in the next pass. Nothing is laid out or rendered.
    public class GUI
    {
        internal class Drawn
        {
            public string kind, text;
        }

        internal static List<Drawn> LastPass = new List<Drawn>();
        private static List<Drawn> pass;
        private static string pressed, typedOver, typed;

        public static int depth { get; set; }
        public static GUISkin skin { get; } = new GUISkin();
        public static void Box(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { Draw("Box", text); }
        public static void Label(Rect position, Texture image, GUIStyle style) { }
        public static void Label(Rect position, string text) { Draw("Label", text); }

        internal static void BeginPass()
        {
            pass = new List<Drawn>();
            Event.current = new Event { type = EventType.Repaint };
        }

        internal static void EndPass()
        {
            LastPass = pass;
            pass = null;
            Event.current = null;
            pressed = typedOver = typed = null;
        }

        internal static void Reset()
        {
            LastPass = new List<Drawn>();
            pressed = typedOver = typed = null;
        }

        // The player's press or typing, answered in the next pass; false when the last pass drew no such control.
        internal static bool Press(string label)
        {
            if (!LastPass.Exists(d => d.kind == "Button" && d.text == label))
                return false;
            pressed = label;
            return true;
        }

        internal static bool Type(string shown, string text)
        {
            if (!LastPass.Exists(d => d.kind == "TextField" && d.text == shown))
                return false;
            typedOver = shown;
            typed = text;
            return true;
        }

        internal static bool Draw(string kind, string text)
        {
            // Outside a pass a control is neither recorded nor pressed in this stub, unlike Unity,
            // which throws when GUI functions are called outside OnGUI.
            if (pass == null)
                return false;
            pass.Add(new Drawn { kind = kind, text = text });
            // A pressed button answers true during the repaint pass in this stub, whereas a Unity
            // button answers true while its mouse event is handled and never during Repaint.
            if (kind != "Button" || text != pressed)
                return false;
            pressed = null;
            return true;
        }

        internal static string Edit(string text)
        {
            if (pass != null && text == typedOver)
            {
                text = typed;
                typedOver = typed = null;
            }
            Draw("TextField", text);
            return text;
        }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Draw("Box", text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Draw("Button", text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Edit(text); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public class GUILayoutOption { }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle textField { get; } = new GUIStyle();
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public RectOffset margin { get; set; }
        public RectOffset padding { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
        public bool stretchHeight { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom) { }
    }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
    }
}
