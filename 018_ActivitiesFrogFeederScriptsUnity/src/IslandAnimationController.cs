/*
 * Drives the island's Animators (the frog, three bugs and five lilypads) by setting and clearing
 * triggers and bools whose names are hashed once per instance. A LookAt call must come before
 * ConfirmSelection, SetCorrectAnswer or ContinueAfterWrongAnswer, because it records which bug
 * those calls act on; ResetSelectedFly clears that choice. GoUp and GoDown clear the opposite
 * trigger before setting their own, so a trigger left pending earlier cannot fire afterwards.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class IslandAnimationController : MonoBehaviour
    {
        [SerializeField] private Animator _frog;
        [SerializeField] private Animator _bottomBug;
        [SerializeField] private Animator _midBug;
        [SerializeField] private Animator _topBug;

        [SerializeField] private Animator _lilypad1;
        [SerializeField] private Animator _lilypad2;
        [SerializeField] private Animator _lilypad3;
        [SerializeField] private Animator _lilypad4;
        [SerializeField] private Animator _lilypad5;

        /// <summary>
        /// Parameter names must match the Animator controllers exactly; the bottom bug is selected
        /// with SelectLow, not SelectBottom.
        /// </summary>
        private readonly int _selectTop = Animator.StringToHash("SelectTop");
        private readonly int _selectMid = Animator.StringToHash("SelectMid");
        private readonly int _selectBottom = Animator.StringToHash("SelectLow");
        /// <summary>
        /// Confirming uses two different names: ConfirmSel on the frog and SelConfirm on the
        /// selected bug.
        /// </summary>
        private readonly int _confirmSelection = Animator.StringToHash("ConfirmSel");
        private readonly int _selectConfirm = Animator.StringToHash("SelConfirm");
        private readonly int _reset = Animator.StringToHash("Reset");
        private readonly int _isCorrect = Animator.StringToHash("IsCorrect");
        private readonly int _continue = Animator.StringToHash("Continue");
        private readonly int _open = Animator.StringToHash("Open");
        private readonly int _close = Animator.StringToHash("Close");
        private readonly int _goDown = Animator.StringToHash("GoDown");
        private readonly int _goUp = Animator.StringToHash("GoUp");
        /// <summary>
        /// A state name rather than a parameter, used with Play to jump straight to that state.
        /// </summary>
        private readonly int _closedMouthHash = Animator.StringToHash("IdleClosed");

        /// <summary>
        /// Bug chosen by the most recent LookAt call, or null after ResetSelectedFly;
        /// ConfirmSelection, SetCorrectAnswer and ContinueAfterWrongAnswer need it set.
        /// </summary>
        private Animator _selectedBug;
        private List<Animator> _lilypadList;

        private void Awake()
        {
            // Index 0 is _lilypad1, so OpenLilypad and CloseLilypad accept 0 to 4.
            _lilypadList = new List<Animator> { _lilypad1, _lilypad2, _lilypad3, _lilypad4, _lilypad5 };
        }

        public void CloseFrogMouth()
        {
            // Clears a pending Reset first so it does not also fire after the jump to the
            // closed-mouth idle.
            _frog.ResetTrigger(_reset);
            _frog.Play(_closedMouthHash);
        }

        public void LookAtTopBug()
        {
            _frog.SetTrigger(_selectTop);
            _selectedBug = _topBug;
        }

        public void LookAtMidBug()
        {
            _frog.SetTrigger(_selectMid);
            _selectedBug = _midBug;
        }

        public void LookAtBottomBug()
        {
            _frog.SetTrigger(_selectBottom);
            _selectedBug = _bottomBug;
        }

        public void ConfirmSelection()
        {
            // Stale Reset triggers are cleared on both animators so they cannot fire alongside the
            // confirm.
            _selectedBug.ResetTrigger(_reset);
            _frog.ResetTrigger(_reset);

            _frog.SetTrigger(_confirmSelection);
            _selectedBug.SetTrigger(_selectConfirm);
        }

        public void ResetFrog()
        {
            // Sets Reset and clears every pending select trigger, so a look requested before the
            // reset is dropped.
            _frog.SetTrigger(_reset);
            _frog.ResetTrigger(_selectTop);
            _frog.ResetTrigger(_selectMid);
            _frog.ResetTrigger(_selectBottom);
        }

        public void ResetSelectedFly()
        {
            if (_selectedBug != null)
            {
                _selectedBug.SetTrigger(_reset);
                _selectedBug = null;
            }
        }

        /// <summary>
        /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
        /// added or reset.
        /// </summary>
        public void Reset()
        {
            ResetFrog();
            ResetSelectedFly();
        }

        /// <summary>
        /// Polls layer 0 once per frame until it reports IdleClosed; isCorrect is not read. If the
        /// frog is already in that state, this returns at once.
        /// </summary>
        public async UniTask WaitUntilFrogIsDoneEating(bool isCorrect)
        {
            var clipName = "IdleClosed";
            
            while (!_frog.GetCurrentAnimatorStateInfo(0).IsName(clipName))
            {
                await UniTask.DelayFrame(1);
            }
        }

        public void SetCorrectAnswer(bool correct)
        {
            _frog.SetBool(_isCorrect, correct);
            _selectedBug.SetBool(_isCorrect, correct);
        }

        public void ContinueAfterWrongAnswer()
        {
            _selectedBug.SetTrigger(_continue);
        }

        public void OpenLilypad(int index)
        {
            _lilypadList[index].SetTrigger(_open);
        }

        public void CloseLilypad(int index)
        {
            _lilypadList[index].SetTrigger(_close);
        }

        /// <summary>
        /// Sets one trigger on all three bugs without clearing the opposite one, unlike GoUp and
        /// GoDown.
        /// </summary>
        public void ShowAllFlies(bool visible)
        {
            var visibleTrigger = visible ? _goUp : _goDown;
            _topBug.SetTrigger(visibleTrigger);
            _midBug.SetTrigger(visibleTrigger);
            _bottomBug.SetTrigger(visibleTrigger);
        }

        public void GoDown(FlyPosition position)
        {
            switch (position)
            {
                case FlyPosition.TOP:
                    _topBug.ResetTrigger(_goUp);
                    _topBug.SetTrigger(_goDown);
                    break;
                case FlyPosition.MID:
                    _midBug.ResetTrigger(_goUp);
                    _midBug.SetTrigger(_goDown);
                    break;
                case FlyPosition.BOTTOM:
                    _bottomBug.ResetTrigger(_goUp);
                    _bottomBug.SetTrigger(_goDown);
                    break;
                // INVALID leaves every bug untouched; GoUp does the same.
                default:
                    return;
            }
        }

        public void GoUp(FlyPosition position)
        {
            switch (position)
            {
                case FlyPosition.TOP:
                    _topBug.ResetTrigger(_goDown);
                    _topBug.SetTrigger(_goUp);
                    break;
                case FlyPosition.MID:
                    _midBug.ResetTrigger(_goDown);
                    _midBug.SetTrigger(_goUp);
                    break;
                case FlyPosition.BOTTOM:
                    _bottomBug.ResetTrigger(_goDown);
                    _bottomBug.SetTrigger(_goUp);
                    break;
                default:
                    return;
            }
        }
    }
}
