/*
 * Asset that holds the animation curve for a blurt's jump. The curve is set in the editor and
 * read-only to code.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    [CreateAssetMenu(fileName = "NewBlurtJumpCurve", menuName = "Sample Studio/Reading/Chewy/Create BlurtJumpCurve")]
    internal class BlurtJumpCurve : ScriptableObject
    {
        [SerializeField]
        private AnimationCurve _jumpCurve;
        public AnimationCurve JumpCurve { get { return _jumpCurve; } }
    }
}
