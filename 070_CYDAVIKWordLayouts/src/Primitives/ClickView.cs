/*
 * Forwards Unity pointer down, up, enter and exit events to four inspector-assignable
 * TriggerEvents with their PointerEventData, unless BlockInput has blocked input.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.WordLayouts.Primitives
{
	public class ClickView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public EventTrigger.TriggerEvent onPointerDownEvent;

		public EventTrigger.TriggerEvent onPointerUpEvent;

		public EventTrigger.TriggerEvent onPointerEnterEvent;

		public EventTrigger.TriggerEvent onPointerExitEvent;

		/// <summary>
		/// Starts true, so events are forwarded until BlockInput(true) is called.
		/// </summary>
		private bool _interactable = true;

		public GameObject GameObject => base.gameObject;

		public void BlockInput(bool block)
		{
			_interactable = !block;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (_interactable)
			{
				// The null-conditional skips an unassigned event instead of throwing.
				onPointerDownEvent?.Invoke(eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (_interactable)
			{
				onPointerUpEvent?.Invoke(eventData);
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (_interactable)
			{
				onPointerEnterEvent?.Invoke(eventData);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// Exit is also dropped while blocked, so a listener can see an enter with no matching
			// exit.
			if (_interactable)
			{
				onPointerExitEvent?.Invoke(eventData);
			}
		}
	}
}
