/*
 * Switches between a default and a chain virtual camera by swapping their priorities. It sets the
 * brain's default blend time first, so the blend that the priority change triggers uses that
 * duration. Only the chain transition waits for its blend to finish.
 */
using Cinemachine;
using Cysharp.Threading.Tasks;
using UnityEngine;
using CinemachineBrain = Cinemachine.CinemachineBrain;
using CinemachineVirtualCamera = Cinemachine.CinemachineVirtualCamera;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FrogFeederCameraController : MonoBehaviour
    {
        [SerializeField] private CinemachineVirtualCamera _defaultVC;
        [SerializeField] private CinemachineVirtualCamera _chainVC;
        [SerializeField] private CinemachineBrain _cinemachineBrain;
        private const float _transitionDuration = 1f;

        public async UniTask TransitionToChainCamera()
        {
            _cinemachineBrain.m_DefaultBlend.m_Time = _transitionDuration;
            _defaultVC.Priority = 0;
            _chainVC.Priority = 1;
            // (int)(1f * 1000) gives 1000 ms, matching the blend time, so the awaiting caller
            // resumes when the blend should be done.
            await UniTask.Delay((int)(_transitionDuration * 1000));
        }

        public void TransitionToDefaultCamera(float duration)
        {
            // Returns at once. The caller runs its own tween of the same length alongside the
            // blend.
            _cinemachineBrain.m_DefaultBlend.m_Time = duration;
            _defaultVC.Priority = 1;
            _chainVC.Priority = 0;
        }
    }
}
