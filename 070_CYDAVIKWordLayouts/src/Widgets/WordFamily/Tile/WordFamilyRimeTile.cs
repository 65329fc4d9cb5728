/*
 * A rime tile that raises clickEvent when it is clicked, but only while interactable is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily.Tile
{
    public class WordFamilyRimeTile: WordFamilyTileBase, IPointerClickHandler
    {
        public bool interactable;
        public UnityEvent clickEvent;

        public void Init(string label, string wordVO, global::CYDAVIK.Reading.TilesService.Services.Tile tile)
        {
            Label = label;
            AudioVO = wordVO;
            _tile = tile;
            // Init replaces clickEvent with a new event, so any listener added before Init is
            // lost; subscribe afterwards.
            clickEvent = new UnityEvent();
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored while interactable is false.
            if (!interactable) return;
            clickEvent?.Invoke();
        }
    }
}
