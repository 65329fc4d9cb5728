/*
 * Runs a child TeachingMomentContent as a page feature. The audio service switches to the
 * teaching-moment snapshot for the run and back to reading mode afterwards, each over 0.5 seconds.
 * Initialize must run before StartTask, because it finds the content, including on inactive
 * children. If no content is found, the error is logged and StartTask only switches the snapshots
 * and ends.
 */
using CYDAVIK.AudioService;
using CYDAVIK.TextMeshProExtensions;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class TeachingMoment : PageFeature
    {
        [Inject] private AudioService.AudioService _audioService;
        /// <summary>
        /// This value and the next one are only exposed through PlayBeforeReading and
        /// ReadIterationToTrigger; nothing in this class uses them to decide when it runs.
        /// </summary>
        [SerializeField] private bool _playBeforeReading = true;
        [SerializeField] private int _readIterationToTrigger = 1;
        private TeachingMomentContent _content;
        private const float _backgroundMusicFadeTime = 0.5f;
        
        
        public bool PlayBeforeReading => _playBeforeReading;
        public int ReadIterationToTrigger => _readIterationToTrigger;
        
        public override UniTask Initialize()
        {
            _content = GetComponentInChildren<TeachingMomentContent>(true);
            if(_content != null)
                _content.Initialize();
            else
                Debug.LogError("Teaching Moment is missing TeachingMomentContent.");
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            await base.StartTask();
            _audioService.TransitionToSnapshot(AudioService.Snapshots.TeachingMomentOn, _backgroundMusicFadeTime);
            
            if(_content != null)
            {
                // The feature's own cancellation token is handed to the content, so the content
                // run shares this feature's cancellation.
                await _content.RunTeachingMoment(CancellationToken);
            }
            // Reached only after the content run returns; if RunTeachingMoment throws, neither
            // this snapshot switch nor EndTask runs.
            _audioService.TransitionToSnapshot(AudioService.Snapshots.ReadingMode, _backgroundMusicFadeTime);
            await EndTask();
        }

        public override void Pause()
        {
            // Assumes Initialize found the content; unlike Cancel, Pause and Resume have no null
            // check.
            _content.Pause();
            base.Pause();
        }

        public override void Resume()
        {
            _content.Resume();
            base.Resume();
        }

        public override UniTask Cancel()
        {
            _content?.Cancel();
            return base.Cancel();
        }
    }
}
