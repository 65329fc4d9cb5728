/*
 * Gives press feedback: on pointer down the object shrinks to 70% scale over 0.25 s, and on
 * pointer up it returns to full size over the same time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.TemplatesBookPlayer.Widgets.UI
{
    public class ButtonSelectionHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {        
        public void OnPointerDown(PointerEventData eventData)
        {
            transform.DOScale(.7f, .25f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            transform.DOScale(1f, .25f);
        }
    }
}
