// Stand-in for the engine's Material: a shader plus named property values kept in a dictionary.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Property values live only in the dictionary, so HasProperty is true just for names set on
    /// this material, unlike Unity, where it asks the shader.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.props)
                props[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);

        T Get<T>(string name) => props.TryGetValue(name, out var v) && v is T t ? t : default;
    }
}
