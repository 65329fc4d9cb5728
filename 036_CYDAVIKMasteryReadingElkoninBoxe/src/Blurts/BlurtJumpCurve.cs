/*
 * ScriptableObject asset exposing one inspector-set AnimationCurve as read-only; the factory
 * passes it to every BlurtModel.
 */
using UnityEngine;

namespace  CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal class BlurtJumpCurve : ScriptableObject
    {
        [SerializeField]
        AnimationCurve _jumpCurve;

        public AnimationCurve JumpCurve => _jumpCurve;
    }
}
