/*
 * Playable behaviour whose OnBehaviourPlay only calls the base implementation and adds no
 * behaviour of its own.
 */
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class UnityEventBehaviour : PlayableBehaviour
    {
        public override void OnBehaviourPlay(Playable playable, FrameData info) { 
            base.OnBehaviourPlay(playable, info);
        }
    }
}
