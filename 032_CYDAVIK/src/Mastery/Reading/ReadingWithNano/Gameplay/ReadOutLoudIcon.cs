using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// The "read out loud" icon on the projector, shown while the child is asked to read.
    /// </summary>
    internal class ReadOutLoudIcon : MonoBehaviour
    {
        private const float ToggleSeconds = 0.5f;

        [Inject] private IWaitPromiseService _waitPromiseService;

        [SerializeField]
        private GameObject _icon;

        /// <summary>
        /// Shows or hides the icon; resolves once its show or hide animation time has passed, or at
        /// once when the icon is already in that state.
        /// </summary>
        public IPromise ToggleReadOutLoudIcon(bool toggle)
        {
            if (_icon.activeSelf == toggle)
            {
                return Promise.Resolved();
            }

            _icon.SetActive(toggle);
            return _waitPromiseService.Run(ToggleSeconds);
        }
    }
}
