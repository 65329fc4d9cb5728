/*
 * Fronts six island animation controllers and routes each call to one of them by a zero-based
 * island index. The list is built in Awake in field order, so index 0 is _island1 and index 5 is
 * _island6. An index outside 0 to 5 throws from the List indexer. HideFly and ShowFly map to
 * GoDown and GoUp, and the "other flies" methods move the two positions other than the one given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FrogFeederAnimations : MonoBehaviour
    {
        [SerializeField] private IslandAnimationController _island1;
        [SerializeField] private IslandAnimationController _island2;
        [SerializeField] private IslandAnimationController _island3;
        [SerializeField] private IslandAnimationController _island4;
        [SerializeField] private IslandAnimationController _island5;
        [SerializeField] private IslandAnimationController _island6;

        private List<IslandAnimationController> _islands;

        private void Awake()
        {
            // Order matters because callers pass the game's default round index. An unassigned
            // island field enters the list as null and only fails when its index is used.
            _islands = new List<IslandAnimationController>()
            {
                _island1, _island2, _island3, _island4, _island5, _island6
            };
        }

        public void CloseFrogMouth(int index)
        {
            _islands[index].CloseFrogMouth();
        }

        public void LookAtTopBug(int index)
        {
            _islands[index].LookAtTopBug();
        }

        public void LookAtMidBug(int index)
        {
            _islands[index].LookAtMidBug();
        }

        public void LookAtBottomBug(int index)
        {
            _islands[index].LookAtBottomBug();
        }

        public void ConfirmSelection(int index)
        {
            _islands[index].ConfirmSelection();
        }

        public void ResetFrog(int index)
        {
            _islands[index].ResetFrog();
        }

        public void ResetSelectedFly(int index)
        {
            _islands[index].ResetSelectedFly();
        }

        public void Reset(int index)
        {
            _islands[index].Reset();
        }

        public void SetCorrectAnswer(int index, bool correct)
        {
            _islands[index].SetCorrectAnswer(correct);
        }

        public void ContinueAfterWrongAnswer(int index)
        {
            _islands[index].ContinueAfterWrongAnswer();
        }

        public void OpenLilypad(int index, int lilypad)
        {
            _islands[index].OpenLilypad(lilypad);
        }

        public void CloseLilypad(int index, int lilypad)
        {
            _islands[index].CloseLilypad(lilypad);
        }

        public void HideFly(int index, FlyPosition position)
        {
            _islands[index].GoDown(position);
        }

        public void ShowFly(int index, FlyPosition position)
        {
            _islands[index].GoUp(position);
        }

        /// <summary>
        /// A single island call with a flag covers both showing and hiding every fly on that
        /// island.
        /// </summary>
        public void ShowAllFlies(int index)
        {
            _islands[index].ShowAllFlies(true);
        }

        public void HideAllFlies(int index)
        {
            _islands[index].ShowAllFlies(false);
        }

        public void HideOtherFlies(int index, FlyPosition positionToNotMove)
        {
            // Example: for TOP, the MID and BOTTOM flies go down and the TOP fly stays up. A value
            // outside these three cases moves nothing.
            switch (positionToNotMove)
            {
                case FlyPosition.TOP:
                    _islands[index].GoDown(FlyPosition.MID);
                    _islands[index].GoDown(FlyPosition.BOTTOM);
                    break;
                case FlyPosition.MID:
                    _islands[index].GoDown(FlyPosition.TOP);
                    _islands[index].GoDown(FlyPosition.BOTTOM);
                    break;
                case FlyPosition.BOTTOM:
                    _islands[index].GoDown(FlyPosition.MID);
                    _islands[index].GoDown(FlyPosition.TOP);
                    break;
            }
        }

        /// <summary>
        /// Mirrors HideOtherFlies with GoUp, so a HideOtherFlies call followed by ShowOtherFlies
        /// with the same position brings the other two flies back.
        /// </summary>
        public void ShowOtherFlies(int index, FlyPosition positionToNotMove)
        {
            switch (positionToNotMove)
            {
                case FlyPosition.TOP:
                    _islands[index].GoUp(FlyPosition.MID);
                    _islands[index].GoUp(FlyPosition.BOTTOM);
                    break;
                case FlyPosition.MID:
                    _islands[index].GoUp(FlyPosition.TOP);
                    _islands[index].GoUp(FlyPosition.BOTTOM);
                    break;
                case FlyPosition.BOTTOM:
                    _islands[index].GoUp(FlyPosition.MID);
                    _islands[index].GoUp(FlyPosition.TOP);
                    break;
            }
        }
    }
}
