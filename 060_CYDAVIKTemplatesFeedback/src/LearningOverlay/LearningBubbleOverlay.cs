/*
 * Drives a bubble overlay with legacy Animation clips and hosts a template under a timeline
 * container. ShowOverlay plays the intro clip, waits for its length, activates the container and
 * starts the idle clip; HideOverlay plays the outro clip, waits, then deactivates the container.
 * The _showing and _animating flags let show run only from hidden and hide only from shown, and
 * they drop any call made while a clip is running. Awake must run before either method, since it
 * fetches the Animation component.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesFeedback.LearningOverlay
{
	public class LearningBubbleOverlay : MonoBehaviour
	{
		private const string _ShowAnimationClipName = "WAFeedback_Intro";
		private const string _HideAnimationClipName = "WAFeedback_Outro";
		private const string _IdleAnimationClipName = "WAFeedback_Idle";

		[SerializeField] private Transform _timelineParent;

		private Animation _animation;
		private bool _showing;
		private bool _animating;

		private void Awake()
		{
			_animation = transform.GetComponent<Animation>();
		}

		public void ParentTemplate(Transform templateTransform)
		{
			SetAndFitParent(_timelineParent, templateTransform);
		}

		public async UniTask ShowOverlay()
		{
			if (_showing || _animating)
			{
				return;
			}

			_animating = true;

			// Start animation and wait for it to finish with delay.
			await PlayAnimationClip(_ShowAnimationClipName);
			_timelineParent.gameObject.SetActive(true);
			// Not awaited, so ShowOverlay finishes right after the intro while the idle clip plays
			// on.
			PlayAnimationClip(_IdleAnimationClipName);

			_showing = true;
			_animating = false;
		}

		public async UniTask HideOverlay()
		{
			if (!_showing || _animating)
			{
				return;
			}

			_animating = true;

			// Start animation and wait for it to finish with delay.
			await PlayAnimationClip(_HideAnimationClipName);

			_timelineParent.gameObject.SetActive(false);

			_showing = false;
			_animating = false;
		}

		private async UniTask PlayAnimationClip(string animationClipName)
		{
			var clip = _animation.GetClip(animationClipName);
			clip.legacy = true;
			// Turns the clip length in seconds into whole milliseconds, truncated: a 1.25 s clip
			// waits 1250 ms.
			var timing = (int) (clip.length * 1000);

			_animation.Play(animationClipName);

			await UniTask.Delay(timing);
		}

		private static void SetAndFitParent(Transform parentTransform, Transform childTransform)
		{
			childTransform.SetParent(parentTransform);

			var childRect = (RectTransform) childTransform;
			childRect.anchorMin = Vector2.zero;
			childRect.anchorMax = Vector2.one;
			childRect.offsetMin = Vector2.zero;
			childRect.offsetMax = Vector2.zero;

			childTransform.localPosition = Vector3.zero;
			childTransform.localRotation = Quaternion.identity;
			childTransform.localScale = Vector3.one;
		}
	}
}
