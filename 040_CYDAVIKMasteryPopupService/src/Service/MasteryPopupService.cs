/*
 * Keeps one overlay object, loaded from Addressables and kept across scene loads, as the parent of
 * every generic popup. Initialize loads the overlay and the popup prefab once, and
 * ShowGenericPopup calls it on first use. Each popup is instantiated under the overlay through the
 * Zenject container and tracked in _openPopups. Its close callback, OnPopupClosed, drops it from
 * the list, destroys it and hides the overlay once the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.MasteryPopupService.Data;
using CYDAVIK.MasteryPopupService.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.MasteryPopupService.Service
{
    /// <summary>
    /// Shows popups on an overlay that lives across scenes and is active only while a popup is open. Initialize
    /// loads the overlay and the generic popup prefab; each shown popup reports itself closed through the close
    /// callback, which removes and destroys it.
    /// </summary>
    public class MasteryPopupService : IMasteryPopupService
    {
        /// <summary>
        /// Holds popups from just before ShowPopup until their close callback; its count decides
        /// whether the overlay stays active.
        /// </summary>
        private readonly List<IPopup> _openPopups = new List<IPopup>();
        private DiContainer _container;
        private AddressableLoader _addressableLoader;
        private GameObject _overlay;
        private GameObject _genericPopupPrefab;

        [Inject]
        private void InjectDependencies(DiContainer container, AddressableLoader addressableLoader)
        {
            _container = container;
            _addressableLoader = addressableLoader;
        }

        public async UniTask Initialize()
        {
            // _overlay is set only at the end of a finished Initialize, so after that later calls
            // return at once.
            if (_overlay != null)
            {
                return;
            }
            var overlayPrefab = await _addressableLoader.LoadAssetAsyncAndPersist<GameObject>(MasteryPopupServiceConstants.PopupOverlayBaseAddressableKey);
            _genericPopupPrefab = await _addressableLoader.LoadAssetAsyncAndPersist<GameObject>(MasteryPopupServiceConstants.GenericPopupAddressableKey);
            _overlay = _container.InstantiatePrefab(overlayPrefab);
            Object.DontDestroyOnLoad(_overlay);
            // The overlay starts hidden; ShowGenericPopup turns it on.
            _overlay.SetActive(false);
        }

        public async UniTask<IPopupHandle> ShowGenericPopup(GenericPopupConfigData configData)
        {
            if (_overlay == null)
            {
                await Initialize();
            }
            _overlay.SetActive(true);
            var popupObject = _container.InstantiatePrefab(_genericPopupPrefab, _overlay.transform);
            // Kept inactive while the popup's Initialize configures it; showing is left to
            // ShowPopup.
            popupObject.SetActive(false);
            var popup = popupObject.GetComponent<IPopup>();
            await popup.Initialize(configData, OnPopupClosed);
            _openPopups.Add(popup);
            await popup.ShowPopup();
            return (IPopupHandle)popup;
        }

        public bool IsAnyPopupOpen() => _openPopups.Count > 0;

        public bool IsPopupOpen(IPopupHandle popupHandleToCheck) => _openPopups.Contains(popupHandleToCheck as IPopup);

        public void CloseAllPopups()
        {
            // Iterates a copy because a hide may lead to OnPopupClosed, which removes from
            // _openPopups while the loop runs.
            foreach (var popup in _openPopups.ToList())
            {
                popup.HidePopup();
            }
        }

        private void OnPopupClosed(IPopup popup)
        {
            _openPopups.Remove(popup);
            popup.Destroy();
            // Hides the overlay once the last popup closes, and keeps it on while any remain.
            _overlay.SetActive(_openPopups.Count > 0);
        }
    }
}
