using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand
{
    /// <summary>
    /// Moves the hand's pointer in world space: hovering over a point or a transform, or sliding
    /// from one position to another over and over.
    /// </summary>
    internal class HelpingHandView : View<IHelpingHandModel>, IHelpingHandView
    {
        private const string FollowTag = "HelpingHandFollow";

        [Inject] private IGameCoroutineService GameCoroutineService { get; set; }

        [InjectReference] private GameObject _gameObject;

        private Transform _pointer;
        private Tween _punchTween;

        public override void OnReady()
        {
            base.OnReady();

            _pointer = _gameObject.transform.GetChild(Model.ViewData.PointerViewPath, true);
            // The hand starts hidden.
            Show(false);
        }

        public void Show(bool toShow)
        {
            StopHover();
            _gameObject.SetActive(toShow);
        }

        public void HoverWorldPoint(Vector3 worldPoint, bool punch)
        {
            StopHover();
            _pointer.position = worldPoint;
            PunchScale(punch, -1);
        }

        public void HoverWorldTransform(Transform worldTransform, bool punch, bool follow)
        {
            StopHover();
            PunchScale(punch, -1);
            GameCoroutineService.Run(FollowTransform(worldTransform, follow), FollowTag);
        }

        /// <summary>
        /// Without follow the slide repeats until the hand is stopped; with follow each slide
        /// starts again from the followed transform's current position.
        /// </summary>
        public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null)
        {
            _pointer.DOKill();
            _pointer.position = fromPosition;

            if (follow)
            {
                _pointer.DOMove(toPosition, 1.5f).OnComplete(() => Drag(transformToFollow.position, toPosition, true, transformToFollow));
            }
            else
            {
                _pointer.DOMove(toPosition, 1.5f).SetLoops(-1);
            }
        }

        public void StopHover()
        {
            GameCoroutineService.KillAll(FollowTag);
            _pointer.DOKill();
            _pointer.localScale = Vector3.one;
        }

        /// <summary>
        /// Loops of -1 punches until the hand is stopped.
        /// </summary>
        public void PunchScale(bool toPunch, int loops)
        {
            _punchTween?.Kill();
            _pointer.localScale = Vector3.one;

            if (toPunch)
            {
                _punchTween = _pointer.DOPunchScale(Vector3.one * 0.25f, 1f, 0, 0f).SetLoops(loops);
            }
        }

        private IEnumerator<float> FollowTransform(Transform worldTransform, bool follow)
        {
            do
            {
                _pointer.position = worldTransform.position;
                yield return 0f;
            }
            while (follow);
        }
    }
}
