/*
 * Plays the PlayableDirector on the same GameObject and ends once that director reports it has
 * stopped. Initialize must run first, because it fetches the director and subscribes to its
 * stopped event, which sets the unlocked flag. StartTask polls that flag once per frame. The flag
 * is never cleared, so any start after the first unlock does nothing beyond base.StartTask.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class PageUnlockSystem : PageFeature
    {
        private PlayableDirector _playableDirector;
        private bool _isUnlocked;
        

        public override UniTask Initialize()
        {
            _playableDirector = GetComponent<PlayableDirector>();
            _playableDirector.stopped += OnPlayableDirectorStopped;
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            try
            {
                await base.StartTask();
                if (!_isUnlocked)
                {
                    _playableDirector.Play();
                    OnStarted?.Invoke(this);
                    // Yields one player-loop frame per check; if the director never raises
                    // stopped, this loop does not finish.
                    while(!_isUnlocked){await UniTask.Yield();}
                    await EndTask();
                }
            }
            catch (System.Exception e)
            {
                // Any exception from the start, the playback or the end is logged, and the feature
                // is then cancelled.
                Debug.LogError(e);
                Cancel();
            }
        }

        public override void Pause()
        {
            _playableDirector.Pause();
        }

        public override void Resume()
        {
            _playableDirector.Resume();
        }


        private void OnPlayableDirectorStopped(PlayableDirector director)
        {
            _isUnlocked = true;
        }
    }
    
}
