/*
 * Spawns student avatar buttons from one prefab that is loaded once. The first request loads the
 * prefab through the addressable loader with persistence and caches it; later requests reuse it.
 * Each button is instantiated through a Zenject container so that its injected members are filled.
 * The button is then given the student profile.
 */
using System;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.MasteryUI.API.Avatar;
using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.MasteryUI.Avatar
{
    public class MasteryUIAvatarButtonService : IMasteryUIAvatarButtonService
    {
        /// <summary>
        /// Stays null until the first request finishes its load.
        /// </summary>
        private GameObject _avatarPrefab;
        
        private DiContainer _diContainer;
        private AddressableLoader _addressableLoader;
        
        private const string StudentIconPrefabKey = "MasteryUI_StudentIcon";
        
        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, DiContainer container)
        {
            _addressableLoader = addressableLoader;
            _diContainer = container;
        }

        private async UniTask<GameObject> GetPlayerAvatarButton()
        {
            // Two requests made before the first load finishes both see null, so both start a
            // load.
            if (_avatarPrefab == null)
            {
                _avatarPrefab = await _addressableLoader.LoadAssetAsyncAndPersist<GameObject>(StudentIconPrefabKey);
            }
            return _avatarPrefab;
        }

        public async UniTask<StudentIconController> CreateAndConfigureAvatarButton(DiContainer container, Transform parentTransform, IProfile studentProfile)
        {
            var avatarButtonPrefab = await GetPlayerAvatarButton();
            // InstantiatePrefab runs injection on the new object, so the controller gets its
            // addressable loader before SetupStudentProfile uses it.
            var avatarButtonController =
                container.InstantiatePrefab(avatarButtonPrefab, parentTransform).GetComponent<StudentIconController>();
            avatarButtonController.SetupStudentProfile(studentProfile);
            return avatarButtonController;
        }

        /// <summary>
        /// Uses the container injected into this service, so the button resolves from the same
        /// scope as the service.
        /// </summary>
        public async UniTask<StudentIconController> CreateAndConfigureAvatarButton(Transform parentTransform, IProfile studentProfile)
        {
            return await CreateAndConfigureAvatarButton(_diContainer, parentTransform, studentProfile);
        }
    }
}
