/*
 * Editor-creatable asset that stores one serialized animation curve and exposes it read-only.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    [CreateAssetMenu(fileName = "NewBlurtJumpCurve", menuName = "Example Studio/Reading/Chewy/Create BlurtJumpCurve")]

    internal class BlurtJumpCurve : ScriptableObject
    {
        [SerializeField] private AnimationCurve _jumpCurve;

        public AnimationCurve JumpCurve{get { return _jumpCurve; }}
    }
}
