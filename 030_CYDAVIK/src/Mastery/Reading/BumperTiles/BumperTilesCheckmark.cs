/*
 * Keeps two marks hidden at zero scale from Awake on, and TurnOn pops one to full size: green for
 * a correct answer, grey otherwise. Calling TurnOn again pops that mark once more.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    public class BumperTilesCheckmark : MonoBehaviour
    {
        [SerializeField]
        private Transform _greenCheckmark;
        [SerializeField]
        private Transform _greyCheckmark;

        private void Awake()
        {
            _greenCheckmark.localScale = Vector3.zero;
            _greyCheckmark.localScale = Vector3.zero;
        }

        public void TurnOn(bool correct)
        {
            if (correct)
                _greenCheckmark.PopOpen(Vector3.one, 1.2f, 0.32f);
            else
                _greyCheckmark.PopOpen(Vector3.one, 1.2f, 0.32f);
        }
    }
}
