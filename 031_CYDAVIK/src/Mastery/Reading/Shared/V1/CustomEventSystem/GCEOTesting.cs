/*
 * A debug helper that fires one event asset each time the configured key is pressed, using the
 * key-name lookup of Unity's legacy Input Manager.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    public class GCEOTesting : MonoBehaviour
    {
        [SerializeField] private GameCustomEventAsset _event1;

        [SerializeField] private string _keyBinding = "r";

        private void Update()
        {
            if (Input.GetKeyDown(_keyBinding))
            {
                _event1.TriggerCustomEvent();
            }
        }
    }
}
