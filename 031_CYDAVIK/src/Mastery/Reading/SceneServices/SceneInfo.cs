/*
 * Identifies a scene by name together with a PushToStack flag; equality and hashing use only the
 * name, so two infos with the same name and different flags compare equal.
 */
namespace CYDAVIK.Mastery.Reading.SceneServices
{
    public class SceneInfo : ISceneInfo, System.IEquatable<ISceneInfo>
    {
        public bool PushToStack { get; private set; }

        public string SceneName { get; private set; }

        public SceneInfo(string sceneName, bool pushToStack = true)
        {
            SceneName = sceneName;
            PushToStack = pushToStack;
        }

        public override int GetHashCode()
        {
            // Hashing the name alone keeps the hash consistent with both Equals overloads; a null
            // name throws here.
            return SceneName.GetHashCode();
        }

        public bool Equals(ISceneInfo other)
        {
            if (other == null) return false;

            return SceneName == other.SceneName;
        }

        public override bool Equals(object obj)
        {
            // Any ISceneInfo with the same name matches, not only SceneInfo instances.
            var sceneInfo = obj as ISceneInfo;

            return sceneInfo != null && sceneInfo.SceneName == SceneName;
        }

        public override string ToString()
        {
            return string.Format("SceneInfo [PushToStack: {0}, Name: {1}]", PushToStack, SceneName);
        }
    }
}
