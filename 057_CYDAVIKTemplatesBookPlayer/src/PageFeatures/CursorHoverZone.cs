/*
 * Swaps the cursor for a software-rendered texture while the pointer is over this element, and
 * puts back the default cursor on exit or disposal. Initialize does no work; everything happens in
 * the EventSystem pointer callbacks. The custom cursor is set only when no touches are active.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class CursorHoverZone : PageFeature, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Texture2D _cursor;

        /// <summary>
        /// Hotspot 25 pixels in from the left edge, on the top row of the cursor texture.
        /// </summary>
        private readonly Vector2 _cursorHotSpot = new Vector2(25f, 0f);
        public override UniTask Initialize()
        {
            return UniTask.CompletedTask;
        }

        #region Hover
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Input.touches.Length == 0)
            {
                Cursor.SetCursor(_cursor, _cursorHotSpot, CursorMode.ForceSoftware);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }        

        public override void Dispose()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            base.Dispose();
        }
        #endregion
    }
}
