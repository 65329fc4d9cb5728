/*
 * A repeat button that, when tapped, drives one other page feature through a start, a fixed wait
 * and an end, and then ends itself. The cancellation token is checked between each awaited step,
 * so a cancel stops the chain at the next check. Cancellation exceptions are swallowed quietly;
 * any other exception is logged.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class FeatureRepeatButton : RepeatButton
    {
        [SerializeField] private PageFeature _pageFeature;
        [SerializeField] private float _secondsDelayAfterRepeat;
        public override bool ShouldHideOtherFeaturesWhenTapped => true;

       

        public override async UniTask StartTask()
        {
            await base.StartTask();
            try{
                CancellationToken.Token.ThrowIfCancellationRequested();
                await _pageFeature.StartTask();
                CancellationToken.Token.ThrowIfCancellationRequested();
                // Converts seconds to whole milliseconds, truncating, so 1.25 becomes 1250 and
                // 0.0005 becomes 0.
                await UniTask.Delay((int)(1000f * _secondsDelayAfterRepeat), false, PlayerLoopTiming.Update, CancellationToken.Token);
                CancellationToken.Token.ThrowIfCancellationRequested();
                await _pageFeature.EndTask();
                CancellationToken.Token.ThrowIfCancellationRequested();
                await EndTask();
            }
            catch(Exception e)
            {
                if(!(e is OperationCanceledException))
                {
                    Debug.LogError(e);
                }
            }
        }

        public override UniTask Cancel()
        {
            // Cancels the wrapped feature as well, so its own work stops along with this button's
            // token.
            _pageFeature.Cancel();
            return base.Cancel();
        }
    }
}
