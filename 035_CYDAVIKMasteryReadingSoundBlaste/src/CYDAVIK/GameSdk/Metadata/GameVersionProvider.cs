/*
 * Provides eight fixed IGameVersionProvider implementations, one per activity id, each returning
 * constant strings for the activity id, the game asset version, the shared asset version and the
 * game code version. None of them holds state, so their methods can be called in any order and
 * every call returns the same value. All eight report "v10" for both asset versions. The code
 * version is "1.0" in six of them and "v9" in the providers for 43214 and 43215.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CYDAVIK.GameSdk.Metadata
{
    /// <summary>
    /// Version data for activity 43207. The id is returned as a string, not a number, so callers
    /// get it as text.
    /// </summary>
    public class CID_43207_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "43207";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "1.0";
        }
    }
    
    /// <summary>
    /// Same asset versions as the other providers, but the code version string here is "v9", a
    /// different form from the "1.0" returned by most of them.
    /// </summary>
    public class CID_43214_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "43214";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "v9";
        }
    }
    
    /// <summary>
    /// Matches the 43214 provider in every value except its activity id, including the "v9" code
    /// version.
    /// </summary>
    public class CID_43215_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "43215";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "v9";
        }
    }
    
    /// <summary>
    /// The providers from here to the end differ from the 43207 one only in the activity id they
    /// return.
    /// </summary>
    public class CID_43216_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "43216";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "1.0";
        }
    }
    
    public class CID_43217_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "43217";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "1.0";
        }
    }
    
    public class CID_43218_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "43218";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "1.0";
        }
    }
    
    public class CID_43219_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "43219";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "1.0";
        }
    }
    
    public class CID_44627_GameVersionProvider : IGameVersionProvider
    {
        public string GetActivityId()
        {
            return "44627";
        }

        public string GetGameAssetsVersion()
        {
            return "v10";
        }

        public string GetSharedAssetsVersion()
        {
            return "v10";
        }

        public string GetGameCodeVersion()
        {
            return "1.0";
        }
    }
}
