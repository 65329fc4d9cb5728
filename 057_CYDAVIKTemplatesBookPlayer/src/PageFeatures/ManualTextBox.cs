/*
 * Text box whose task lasts as long as the PlayableDirector on the same object. Initialize
 * subscribes to the director's stopped event, StartTask waits frame by frame until that event
 * fires, and the other overrides do nothing. Initialize must run first or StartTask never returns.
 */
using CYDAVIK.TextMeshProExtensions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class ManualTextBox : TextBox
    {
        private PlayableDirector _playableDirector;
        private bool _isComplete;

        public override UniTask Initialize()
        {
            _playableDirector = GetComponent<PlayableDirector>();
            _playableDirector.stopped += OnPlayableDirectorStopped;

            return UniTask.CompletedTask;
        }

        public async override UniTask StartTask()
        {
            // The flag is never reset, so after one stop any later StartTask returns at once.
            while (!_isComplete)
            {
                await UniTask.Yield();
            }
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }

        public override UniTask Cancel()
        {
            return UniTask.CompletedTask;
        }

        public override UniTask EndTask()
        {
            return UniTask.CompletedTask;
        }

        private void OnPlayableDirectorStopped(PlayableDirector director)
        {
            _isComplete = true;
        }
    }
}
