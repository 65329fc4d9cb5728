// Stand-in for UnityEngine.ScriptableObject and UnityEngine.TextAsset (data assets).
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.CallPlain(instance, "Awake");
            Messages.CallPlain(instance, "OnEnable");
            return instance;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? string.Empty))
        {
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
