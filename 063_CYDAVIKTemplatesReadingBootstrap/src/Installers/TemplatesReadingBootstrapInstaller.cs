/*
 * Zenject installer that fills the container in a fixed order: the game logic, tiles, blurt and
 * tokens service installers first, then one GameSetupData built from the hierarchy prefab key and
 * a controller name. It requires a TemplateGameManager on the same GameObject.
 */
using CYDAVIK.TemplatesGameLogic;
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.Installers;
using CYDAVIK.TemplatesReadingBootstrap.Constants;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesReadingBootstrap.Installers
{
    [RequireComponent(typeof(TemplateGameManager))]
    public class TemplatesReadingBootstrapInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Install<GameLogicInstaller>();
            Container.Install<CYDAVIK.Reading.TilesService.API.Installer.TilesServiceInstaller>();
            Container.Install<CYDAVIK.Reading.BlurtService.API.Installers.BlurtServiceInstaller>();
            Container.Install<CYDAVIK.Reading.TokensService.API.Installer.TokensServiceInstaller>();

            BindGameSetupData();
        }

        private void BindGameSetupData()
        {
            var gameSetupData =
                new GameSetupData(TemplatesReadingBootstrapConstants.GameHierarchyAddressableKey,
                    "DefaultActivityController");

            // AsSingle shares this one instance with every consumer, and NonLazy resolves it when
            // the container starts rather than on first request.
            Container.BindInstance(gameSetupData).AsSingle().NonLazy();
        }
    }
}
