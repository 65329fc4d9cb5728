/*
 * Measures a letter alignment region from corner transforms assigned in the inspector, also in
 * edit mode: height is the world distance from the lower-left to the upper-left corner, and width
 * is the distance from lower-left to lower-right.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo
{
    [ExecuteInEditMode]
    public class AnimalLetter : MonoBehaviour
    {
        public float LetterAlignmentHeight
        {
            // For example, corners at (0,0,0) and (0,3,0) give a height of 3.
            get { return Vector3.Distance(_cornerLowerLf.position, _cornerUpperLf.position); }
        }

        public float LetterAlignmentWidth
        {
            get { return Vector3.Distance(_cornerLowerLf.position, _cornerLowerRt.position); }
        }

        [SerializeField]
        private GameObject _letterAlignmentRegion;

        [SerializeField]
        private Transform _cornerLowerLf;
        [SerializeField]
        private Transform _cornerLowerRt;
        [SerializeField]
        private Transform _cornerUpperLf;
        [SerializeField]
        private Transform _cornerUpperRt;

        [SerializeField]
        private float _letterAlignmentWidthAdjustment = 1f;
    }
}
