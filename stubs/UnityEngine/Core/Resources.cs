// Stand-in for UnityEngine.Resources (files under Assets/Resources through AssetStore) and UnityEngine.JsonUtility.
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T)AssetStore.Load("Resources/" + path, typeof(T));
        }

        public static Object Load(string path, System.Type systemTypeInstance)
        {
            return AssetStore.Load("Resources/" + path, systemTypeInstance);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed here, whereas Unity unloads assets that nothing references.
            return AsyncOperation.NextFrame(null);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.Find(typeof(T), true).Cast<T>().ToArray();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            return JsonConvert.SerializeObject(obj, FieldSerializer.Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, FieldSerializer.Settings);
            (objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }
}
