/*
 * Turns Unity EventSystem pointer callbacks on this object into calls to its public delegate
 * fields, and optionally sends taps to an injected analytics service. Pointer down only logs a tap
 * and raises no delegate here. Pointer up always invokes OnTouchUpEvent. Enter and exit notify
 * their handlers only under an editor mouse-button check.
 */
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
	public class MasteryInteractable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public delegate void MasteryIteractableDelegate(MasteryInteractable interactable, PointerEventData eventData);
		public delegate void MasteryIteractableDroppedDelegate(MasteryInteractable interactable, PointerEventData eventData);

		[Inject]
		private ILearningAnalyticsService _learningAnalyticsService;

		public Camera Camera
		{
			get { return _camera; }
			set { _camera = value; }
		}

		public string ObjectName;
		/// <summary>
		/// Taps are not logged unless this is switched on.
		/// </summary>
		public bool LogTaps = false;

		public MasteryIteractableDelegate OnTouchDownEvent;
		public MasteryIteractableDelegate OnTouchUpEvent;
		public MasteryIteractableDelegate OnTouchEnterEvent;
		public MasteryIteractableDelegate OnTouchExitEvent;

		private Camera _camera;

		protected void Awake()
		{
		}

		#region IPointerDownHandler implementation

		public void OnPointerDown (PointerEventData eventData)
		{
			if( LogTaps )
			{
				// The position sent is Input.mousePosition in screen pixels, not the eventData
				// position.
				_learningAnalyticsService.LogTap(Input.mousePosition, false, ObjectName);
			}
		}

		#endregion

		#region IPointerUpHandler implementation

		public void OnPointerUp (PointerEventData eventData)
		{
			// Unlike enter and exit, this fires with no mouse-button check, and the null check
			// skips it when nothing is subscribed.
			if(OnTouchUpEvent != null)
				OnTouchUpEvent(this, eventData);
		}

		#endregion

		#region IPointerEnterHandler implementation

		public void OnPointerEnter (PointerEventData eventData)
		{
			// In the editor, hovering without the left button held is ignored. Outside the editor
			// the check always passes.
			if(Input.GetMouseButton(0) || !Application.isEditor)
			{
				if(OnTouchEnterEvent != null)
					OnTouchEnterEvent(this, eventData);
			}
		}

		#endregion

		#region IPointerExitHandler implementation

		public void OnPointerExit (PointerEventData eventData)
		{
			// This uses the same condition as enter, so in the editor an exit is raised only while
			// the left button is down.
			if(Input.GetMouseButton(0) || !Application.isEditor)
			{
				if(OnTouchExitEvent != null)
					OnTouchExitEvent(this, eventData);
			}
		}

		#endregion
	}
}
