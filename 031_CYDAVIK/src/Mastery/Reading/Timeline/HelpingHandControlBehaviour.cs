/*
 * Shows the helping hand while a Timeline clip plays and hides it when the clip stops. When the
 * clip has a position Transform, the hand appears at that Transform's world position. Without one,
 * the service's own default placement is used. Unity calls OnBehaviourPause both on pause and when
 * the clip ends.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Reading.Timeline
{
    /// <summary>
    /// Shows the helping hand at the clip's position while the clip plays and hides it after.
    /// </summary>
    public class HelpingHandControlBehaviour : PlayableBehaviour
    {
        [Inject]
        public IHelpingHandService _helpingHandService;

        public Transform position;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Without an injected service the clip is inert; the pause handler makes the same null
            // check.
            if (_helpingHandService == null)
            {
                return;
            }
            if (position != null)
            {
                _helpingHandService.Show(position.position);
            }
            else
            {
                _helpingHandService.Show();
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            // The IsVisible check avoids calling Hide when the hand is already hidden.
            if (_helpingHandService != null && _helpingHandService.IsVisible)
            {
                _helpingHandService.Hide();
            }
        }
    }
}
