/*
 * Plays one sound effect from an Animator state once that state has run for a set number of
 * seconds. Entering the state clears a flag. Each frame converts normalized time to seconds and
 * plays the clip on the SFX mixer group through the injected audio service, at most once per state
 * entry.
 */
using Zenject;
using UnityEngine;
using UnityEngine.AddressableAssets;

using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;

namespace CYDAVIK.TemplatesCharacters
{
    public class AudioSMBehaviour : StateMachineBehaviour
    {
        [Inject]
        private ITemplatesAudioService _audioService;

        [SerializeField] private AssetReference _audio;
        [SerializeField] private float _delay;

        private bool _audioPlayed;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            _audioPlayed = false;
        }
        // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);
            // normalizedTime keeps counting across loops, so a 2 s state at normalizedTime 1.5
            // gives time 3 s; _delay is in seconds since entry.
            float time = stateInfo.length * stateInfo.normalizedTime;
            if (_audio != null && time >= _delay)
            {
                if (!_audioPlayed)
                {
                    // The flag is set before playing so later frames of the same entry skip the
                    // sound.
                    _audioPlayed = true;
                    _audioService.PlayAudio(_audio, MixerGroupNames.SFX);
                }
            }
        }
    }

}
