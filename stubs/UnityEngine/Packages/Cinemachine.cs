// Stand-in for Cinemachine 2.x: virtual cameras and the brain as plain components holding what they are told.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public struct CinemachineBlendDefinition
    {
        public float m_Time;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int Priority { get; set; } = 10;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend;
    }
}
