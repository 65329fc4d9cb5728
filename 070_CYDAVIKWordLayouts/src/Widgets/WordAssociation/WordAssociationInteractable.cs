/*
 * Holds a layout record for a non-draggable word association object and exposes its name and audio
 * key; Setup must run before either is read.
 */
using CYDAVIK.WordLayouts.Widgets.WordAssociation.Interfaces;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordAssociation
{
    public class WordAssociationInteractable : MonoBehaviour
    {
        private PhotoshopData _data;

        public string Name => _data.Name;
        public GameObject GameObject => gameObject;

        public string AudioAddressableKey => _data.AudioAddressableKey;

        public void Setup(PhotoshopData data)
        {
            _data = data;
        }
    }
}
