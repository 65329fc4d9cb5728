/*
 * Applies a clip's list of Animator parameter settings once to the Animator bound to the track, on
 * the first frame the clip is processed while the application is playing. The clip asset hands
 * over ParameterData when it creates the playable. ProcessFrame reads the bound object from
 * playerData on every frame, and logs a warning and returns if it is not an Animator. Otherwise it
 * runs SetParameter for each entry and sets _hasPlayed. SetParameter picks the Animator setter
 * from the entry's ParameterType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [Serializable]
    public class AnimatorControlBehaviour : PlayableBehaviour
    {
        private UnityEngine.Animator _animator;
        public List<AnimatorControlClip.AnimatorParameterData> ParameterData { get; set; }
        /// <summary>
        /// Set once the parameters have been written, so they are applied at most once for the life
        /// of this playable.
        /// </summary>
        private bool _hasPlayed = false;

        /// <inheritdoc/>
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            _animator = playerData as UnityEngine.Animator;

            if (_animator == null)
            {
                Debug.LogWarningFormat("No animator assigned!");
                return;
            }
            
            //Call animator methods based on parameter   
            if(_hasPlayed == false && Application.isPlaying) 
            {
                // Entries are applied in list order, so if two entries name the same parameter,
                // the later value is the one the Animator keeps.
                foreach (var parameter in ParameterData)
                {
                    SetParameter(_animator, parameter);
                }
                _hasPlayed = true;
            }
        }

        private void SetParameter(UnityEngine.Animator animator, AnimatorControlClip.AnimatorParameterData data)
        {
            switch (data.ParameterType)
            {
                case AnimatorControlClip.AnimatorParameterType.Bool :
                    animator.SetBool(data.ParameterName, data.BoolValue);
                    break;
                case AnimatorControlClip.AnimatorParameterType.Float:
                    animator.SetFloat(data.ParameterName, data.FloatValue);
                    break;
                case AnimatorControlClip.AnimatorParameterType.Int:
                    animator.SetInteger(data.ParameterName, data.IntValue);
                    break;
                case AnimatorControlClip.AnimatorParameterType.Trigger:
                    animator.SetTrigger(data.ParameterName);
                    break;
                // Any enum value outside the four handled cases writes nothing.
                default:
                    break;
            }
        }
    }
}
