/*
 * Keeps the list of walkers being driven and, through IUpdateService, advances each of them on
 * every update callback. The update handler is attached only while the list holds at least one
 * walker, and the cached count is refreshed whenever the list changes. For each walker a tick
 * either advances the running step, plans the next step, or marks the walk completed and drops the
 * walker.
 */
using CYDAVIK.Kabash.V1.Core;
using CYDAVIK.Kabash.V1.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.UpdateLoop;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public class WalkerUpdateService : IWalkerUpdateService
    {
        [Inject]
        private IUpdateService _updateService;

        private readonly ObservableList<IWalkerController> _walkers;
        /// <summary>
        /// Refreshed from the list's add and remove events and used as the bound of both loops.
        /// </summary>
        private int _walkersCount;
        private bool _isPaused;

        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }
            set
            {
                SetPaused(value);
            }
        }
        
        public WalkerUpdateService()
        {
            _walkers = new ObservableList<IWalkerController>();
            _walkersCount = 0;
            
            // Removing before adding leaves exactly one subscription of each handler.
            _walkers.ElementAdded -= OnWalkersListUpdated;
            _walkers.ElementAdded += OnWalkersListUpdated;
            _walkers.ElementRemoved -= OnWalkersListUpdated;
            _walkers.ElementRemoved += OnWalkersListUpdated;
        }

        private void SetPaused(bool toPause)
        {
            _isPaused = toPause;

            for (int i = 0; i < _walkersCount; i++)
            {
                _walkers[i].SetPaused(toPause);
            }
        }

        private void UpdateWalkers(float deltaTime)
        {
            // While paused no walker receives time, so steps resume from the same point.
            if (_isPaused) { return; }
            
            for (int i = 0; i < _walkersCount; i++)
            {
                UpdateWalker(_walkers[i], deltaTime);
            }
        }

        private void UpdateWalker(IWalkerController walker, float deltaTime)
        {
            if (walker.IsStepInProgress)
            {
                walker.UpdatePosition(deltaTime);
            }
            else if (walker.IsWalking)
            {
                if (!walker.IsFinalStep)
                {
                    walker.ProcessNextStep();
                }
                else
                {
                    // The state is set before removal, so WalkCompleted handlers run while the
                    // walker is still in the list.
                    walker.WalkState = WalkState.WalkCompleted;
                    RemoveWalker(walker);
                }
            }
        }
        
        public void AddWalker(IWalkerController newWalker)
        {
            _walkers.Add(newWalker);
        }

        public void RemoveWalker(IWalkerController oldWalker)
        {
            _walkers.Remove(oldWalker);
        }

        public void RemoveAllWalkers()
        {
            // Clear is followed by an explicit refresh so the count becomes zero and the update
            // handler is detached.
            _walkers.Clear();
            OnWalkersListUpdated();
        }

        private void OnWalkersListUpdated(object sender, ObservedListElementRemovedEventArgs<IWalkerController> e)
        {
            OnWalkersListUpdated();
        }

        private void OnWalkersListUpdated(object sender, ObservedListElementAddedEventArgs<IWalkerController> e)
        {
            OnWalkersListUpdated();
        }

        private void OnWalkersListUpdated()
        {
            _walkersCount = _walkers.Count;

            // Detaching first keeps at most one UpdateWalkers subscription, and none while the
            // list is empty.
            _updateService.OnUpdate -= UpdateWalkers;
            if (_walkersCount >= 1)
            {
                _updateService.OnUpdate += UpdateWalkers;
            }
        }

        public void StartWalker(IWalkerController walkerToStart)
        {
            walkerToStart.Start();
        }

        public void StopWalker(IWalkerController walkerToStop)
        {
            walkerToStop.Stop();
        }
    }
}
