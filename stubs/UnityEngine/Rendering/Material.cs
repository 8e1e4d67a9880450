// Stand-in for the Unity engine: Material (named properties kept in dictionaries), Shader (known by
// name with the property names it declares) and RenderSettings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, string[]> declaredProperties = new Dictionary<string, string[]>
        {
            { "Standard", new[] { "_Color", "_MainTex", "_BumpMap", "_EmissionColor", "_EmissionMap" } },
            { "Mobile/DiffuseShadowMask", new[] { "_MainTex", "_ShadowTex", "_EmissionTex", "_BumpMap", "_ShadowOffset", "_ShadowPower", "_ShadowIntensity", "_BumpIntensity", "_EmissionIntensity" } },
            { "Skybox/6 Sided", new[] { "_Tint", "_Exposure", "_Rotation", "_FrontTex", "_BackTex", "_LeftTex", "_RightTex", "_UpTex", "_DownTex" } },
        };
        static readonly string[] defaultProperties = { "_Color", "_MainTex" };
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        [SerializeField] List<string> properties = new List<string>();

        protected Shader() { }

        // Every shader name is found; the stand-in knows the properties of the shaders the game names.
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            // Unity returns null for a shader it cannot find; here an unknown name gets a new
            // shader that declares only _Color and _MainTex.
            if (!shaders.TryGetValue(name, out var shader) || shader == null)
            {
                shader = new Shader { name = name };
                shader.properties.AddRange(declaredProperties.TryGetValue(name, out var declared) ? declared : defaultProperties);
                shaders[name] = shader;
            }
            return shader;
        }

        internal bool Declares(string propertyName) { return properties.Contains(propertyName); }
    }

    public class Material : Object
    {
        [SerializeField] string shaderName = "Standard";
        Shader m_Shader;
        public int renderQueue = 2000;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

        protected Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader
        {
            get { return m_Shader != null ? m_Shader : m_Shader = Shader.Find(shaderName); }
            set { m_Shader = value; shaderName = value != null ? value.name : null; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public bool HasProperty(string name) { return shader != null && shader.Declares(name); }

        public void SetFloat(string name, float value) { floats[name] = value; }
        /// <summary>
        /// Unset names read as fixed defaults here, whereas Unity returns the default value that
        /// the shader declares.
        /// </summary>
        public float GetFloat(string name) { return floats.TryGetValue(name, out var value) ? value : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var value) ? value : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var value) ? value : null; }
        public void SetTextureScale(string name, Vector2 value) { textureScales[name] = value; }
        public Vector2 GetTextureScale(string name) { return textureScales.TryGetValue(name, out var value) ? value : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 value) { textureOffsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return textureOffsets.TryGetValue(name, out var value) ? value : Vector2.zero; }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            textureScales = new Dictionary<string, Vector2>(source.textureScales);
            textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }
}
