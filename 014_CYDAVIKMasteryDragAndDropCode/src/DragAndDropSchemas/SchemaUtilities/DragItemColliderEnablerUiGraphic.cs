/*
 * Switches the raycastTarget flag of the item's UI Graphics, so they stay visible while UI
 * raycasts ignore them during a drag.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities
{
    public class DragItemColliderEnablerUiGraphic : IDragItemColliderEnabler
    {
        private Graphic[] _uiGraphics;

        public DragItemColliderEnablerUiGraphic(GameObject gameObject)
        {
            // Captures only graphics that are enabled and already raycast targets; the rest keep
            // their state.
            _uiGraphics = gameObject
                .GetComponentsInChildren<Graphic>()
                .Where(graphic => graphic.enabled && graphic.raycastTarget)
                .ToArray();
        }

        public void EnableColliders(bool enable)
        {
            for (int i = 0; i < _uiGraphics.Length; i++)
            {
                _uiGraphics[i].raycastTarget = enable;
            }
        }
    }
}
