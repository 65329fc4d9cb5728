/*
 * Pairs a Scoreboard model with the lights on the taxi toy, so each scored answer both switches a
 * light and increments a counter. Init must run first because it fetches the TaxiToyDirector from
 * the given root, and ToggleLight and ToggleLightsOff both use it. Deinit only drops those
 * references.
 */
using CYDAVIK.ReadingTaxiToyTheme;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.Scoreboard
{
    public sealed class ScoreboardView : MonoBehaviour
    {
        public Scoreboard Scoreboard { get; } = new Scoreboard();

        private ITemplatesAudioService _templatesAudioService;
        private Transform _toyRootTransform;
        private TaxiToyDirector _toyDirector;

        [Inject]
        public void InjectDependencies(ITemplatesAudioService templatesAudioService)
        {
            _templatesAudioService = templatesAudioService;
        }

        public async UniTask Init(Transform toyRootTransform)
        {
            _toyRootTransform = toyRootTransform;
            _toyDirector = _toyRootTransform.GetComponent<TaxiToyDirector>();
            
            // Plays the light start-up sequence, then switches the lights off so the board starts
            // dark.
            await _toyDirector.ActivateSequence("InitLights_5");
            await ToggleLightsOff();
        }

        public UniTask Deinit()
        {
            _toyRootTransform = null;
            _toyDirector = null;

            return UniTask.CompletedTask;
        }

        public void ResetScoreboard()
        {
            Scoreboard.Reset();
        }

        public UniTask ToggleLightsOff()
        {
            return _toyDirector.ToggleLightsOff();
        }

        public void ToggleLight(int index, bool active)
        {
            // The light animation is not awaited, so the count updates at once; active counts as
            // correct and inactive as incorrect.
            _toyDirector.ToggleLight(index, active).Forget();

            if (active)
            {
                Scoreboard.CorrectCount++;
            }
            else
            {
                Scoreboard.IncorrectCount++;
            }
        }
    }
}
