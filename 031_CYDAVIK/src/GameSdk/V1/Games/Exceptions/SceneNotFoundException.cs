using System;

namespace CYDAVIK.GameSdk.V1.Games.Exceptions
{
    /// <summary>
    /// The game has no scene of the name asked for.
    /// </summary>
    [Serializable]
    public class SceneNotFoundException : Exception
    {
        public SceneNotFoundException(string sceneName)
            : base("Scene not found: " + sceneName)
        {
        }
    }
}
