// Stand-in for UnityEngine.Material and Shader: a material keeps the property values it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        // Each property name gets its own id for the life of the program.
        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out int id))
                {
                    id = _ids.Count + 1;
                    _ids[name] = id;
                }
                return id;
            }
        }

        /// <summary>
        /// A shader is made for any name in this stub, so the result is never null, whereas Unity
        /// returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private static readonly string[] _standardProperties = { "_Color", "_MainTex", "_BaseColor", "_BaseMap" };

        private Dictionary<int, object> _values = new Dictionary<int, object>();

        internal Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            _values = new Dictionary<int, object>(source._values);
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Reads give -1 until a value is set in this stub, whereas Unity reports the shader's own
        /// queue when none is set.
        /// </summary>
        public int renderQueue { get; set; } = -1;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

        // A placeholder material has the common colour and texture slots and every property it was given.
        public bool HasProperty(int nameID)
        {
            if (_values.ContainsKey(nameID))
            {
                return true;
            }
            foreach (string standard in _standardProperties)
            {
                if (Shader.PropertyToID(standard) == nameID)
                {
                    return true;
                }
            }
            return false;
        }

        private T Get<T>(int id, T fallback) { return _values.TryGetValue(id, out object v) && v is T t ? t : fallback; }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { _values[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { _values[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { _values[nameID] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { _values[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }

        // Offset and scale of a texture slot are kept under ids of their own (negative, never a property id).
        public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
        public void SetTextureOffset(int nameID, Vector2 value) { _values[StId(nameID, true)] = value; }
        public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
        public Vector2 GetTextureOffset(int nameID) { return Get(StId(nameID, true), Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { _values[StId(Shader.PropertyToID(name), false)] = value; }
        public Vector2 GetTextureScale(string name) { return Get(StId(Shader.PropertyToID(name), false), Vector2.one); }

        private static int StId(int nameID, bool offset) { return (offset ? -2 : -1) - nameID * 2; }
    }
}
