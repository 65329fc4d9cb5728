/*
 * Holds a PhotoshopData record and exposes its name, audio key and GameObject. Setup must run
 * before Name or AudioAddressableKey is read.
 */
using CYDAVIK.Template.SelectAnswerPretest;
using UnityEngine;

namespace CYDAVIK.ReadingWordLayouts
{
    public class SelectAnswerPretestInteractable : MonoBehaviour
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
