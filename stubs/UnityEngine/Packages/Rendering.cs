// Stand-in for UnityEngine.Rendering and the Universal Render Pipeline's camera data: values held as set.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Camera and rendering settings are held only as plain values. cameraStack is a list on every
    /// camera here, even an Overlay one, where URP gives null.
    /// </summary>
    public enum AmbientMode
    {
        Skybox = 0,
        Flat = 3
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum LightProbeUsage
    {
        Off = 0
    }

    public enum ReflectionProbeUsage
    {
        Off = 0
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType
    {
        Base = 0,
        Overlay = 1
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public List<Camera> cameraStack { get; } = new List<Camera>();
        public CameraRenderType renderType { get; set; }
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            UniversalAdditionalCameraData data = camera.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}
