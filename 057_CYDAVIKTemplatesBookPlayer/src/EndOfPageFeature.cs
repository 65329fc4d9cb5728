/*
 * Base class for page features shown at the end of a page. Initialize hides the feature without a
 * fade, and once MarkComplete has been called Show does nothing unless the subclass's CanRepeat
 * returns true.
 */
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesBookPlayer
{
    public abstract class EndOfPageFeature : InteractablePageFeature
    {
        protected bool _hasCompletedPage;
        protected abstract bool CanRepeat { get; }
        /// <summary>
        /// Tapping this feature asks for other features to be hidden.
        /// </summary>
        public override bool ShouldHideOtherFeaturesWhenTapped => true;

        public override UniTask Initialize()
        {
            base.Initialize();
            Hide(false);
            return UniTask.CompletedTask;
        }


        public void MarkComplete()
        {
            _hasCompletedPage = true;
        }

        public override UniTask Show(bool fadeOn = true)
        {
            if (_hasCompletedPage && !CanRepeat)
            {
                return UniTask.CompletedTask;
            }

            return base.Show(fadeOn);
        }
    }
}
