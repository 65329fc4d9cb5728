using CYDAVIK.Mastery.Reading.Shared.V1.Animation;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    /// <summary>
    /// Counts the loops of the model's animator state; when a set of loops (its length drawn from
    /// the behaviour data) is complete, one of the data's parameters is picked at random and sent
    /// to the view. Stops listening when the view is destroyed.
    /// </summary>
    public class RandomAnimationController : Controller<IRandomAnimationModel, IRandomAnimationView>, IRandomAnimationController
    {
        private int _iterationCount;
        private int _iterationSetLength;

        public override bool IsEnabled
        {
            get { return View.IsEnabled; }
            set { View.IsEnabled = value; }
        }

        public override void OnReady()
        {
            base.OnReady();
            StartIterationSet();
            Model.AnimatorStateMachine.StateIterated += OnStateIterated;
            View.Destroyed += (sender, args) => Model.AnimatorStateMachine.StateIterated -= OnStateIterated;
        }

        public void ForceTriggerAnimation(RandomAnimParameter parameter)
        {
            View.TriggerAnimation(parameter);
        }

        public void ForceCompleteIterationSet()
        {
            var parameters = Model.BehaviorData.Parameters;
            if (parameters != null && parameters.Length > 0)
            {
                View.TriggerAnimation(parameters.RandomElement());
            }
            StartIterationSet();
        }

        private void OnStateIterated(object sender, AnimatorStateEventArgs args)
        {
            _iterationCount++;
            if (_iterationCount >= _iterationSetLength)
            {
                ForceCompleteIterationSet();
            }
        }

        private void StartIterationSet()
        {
            _iterationCount = 0;
            _iterationSetLength = MathUtilities.GetRandom(Model.BehaviorData.MinIterations, Model.BehaviorData.MaxIterations + 1);
        }
    }
}
