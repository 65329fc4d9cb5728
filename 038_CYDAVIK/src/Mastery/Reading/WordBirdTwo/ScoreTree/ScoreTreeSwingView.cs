/*
 * Exposes the swing's transform, animator and the seat joint deep in its rig, each resolved by an
 * InjectReference path.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree
{
    internal class ScoreTreeSwingView : View, IScoreTreeSwingView
    {
        [InjectReference("")]
        public UnityEngine.Transform SwingTransform { get; private set; }
        [InjectReference("")]
        public UnityEngine.Animator SwingAnimator { get; private set; }
    
        /// <summary>
        /// Path reaches through the rig to the seat bone, whose transform is exposed for attaching
        /// objects to the swing seat.
        /// </summary>
        [InjectReference("Swing@Swing_Rig/Swing_TOP/Swing_Reposition/Bone/Seat_Joint")]
        public UnityEngine.Transform SeatAttachTransform { get; private set; }
    }
}
