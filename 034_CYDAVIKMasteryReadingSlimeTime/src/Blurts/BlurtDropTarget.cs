/*
 * Tracks which blurt, if any, sits on one drop target of the pinball machine and reports moves
 * into it to the machine. Init caches the box colliders of the children named Small and Big, and
 * must run before Bounds is read. The ColliderType setter switches which of the two children is
 * active. AddBlurt links blurt and target both ways, may refresh the done button, and sorts the
 * move by the kind of the blurt's previous target to raise an answer-change event. RemoveBlurt
 * undoes the link and sends the blurt falling, while Reset only forgets it.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Promises.V1.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal class BlurtDropTarget : MonoBehaviour
    {
        [Inject]
        private IPlayerDataService _playerDataService;

        private IBlurtController _blurt;
        private BoxCollider _colliderSmall;
        private BoxCollider _colliderBig;

        /// <summary>
        /// Stays -1 until SetDropTargetNumber is called, and is passed as it stands to
        /// AnswerChanged.
        /// </summary>
        private int _dropTargetNumber = -1;
        
        private ColliderTypes _colliderType = ColliderTypes.Big;
        public ColliderTypes ColliderType
        {
            get { return _colliderType; }
            set
            {
                // The children are looked up by name on every set, so both Small and Big must
                // exist or the lookup ends in a null reference.
                _colliderType = value;
                switch (value)
                {
                    case ColliderTypes.Small:
                        transform.Find("Small").gameObject.SetActive(true);
                        transform.Find("Big").gameObject.SetActive(false);
                        break;
                    case ColliderTypes.Big:
                        transform.Find("Small").gameObject.SetActive(false);
                        transform.Find("Big").gameObject.SetActive(true);
                        break;
                }
            }
        }

        public bool HasBlurt => _blurt != null;

        /// <summary>
        /// Must be assigned before AddBlurt or RemoveBlurt runs, since both call into it directly.
        /// </summary>
        public IPinballMachineController PinballMachine;

        public void SetDropTargetNumber(int numberToSet)
        {
            _dropTargetNumber = numberToSet;
        }

        public Bounds Bounds
        {
            get
            {
                // Returns the bounds of the collider whose child is active. The cached colliders
                // are null until Init has run.
                switch (_colliderType)
                {
                    case ColliderTypes.Small:
                        return _colliderSmall.bounds;
                    case ColliderTypes.Big:
                        return _colliderBig.bounds;
                    default:
                        return _colliderBig.bounds;
                }
            }
        }

        public IBlurtController GetBlurtInUse()
        {
            return _blurt;
        }

        public void Init(string phoneme)
        {
            _colliderSmall = transform.Find("Small").GetComponent<BoxCollider>();
            _colliderBig = transform.Find("Big").GetComponent<BoxCollider>();

            _blurt = null;

            // Goes through the setter, so after every Init the Big child is active and Small is
            // inactive.
            ColliderType = ColliderTypes.Big;
        }

        public void AddBlurt(IBlurtController blurt, bool updateDoneButton = true, bool ignoreAnswerChanged = false, bool autoRemove = false)
        {
            _blurt = blurt;
            // The two-way link is in place before any of the machine calls below.
            _blurt.CurrentTarget = this;

            if (updateDoneButton)
            {
                PinballMachine.UpdateDoneButton();
            }

            if (!ignoreAnswerChanged)
            {
                PinballMachine.TryBlurtRecital(blurt, this);
                AnswerChangeEvent.EventType eventType;

                // An automatic placement skips the target-kind checks and always raises an
                // Automatic event.
                if (autoRemove)
                {
                    eventType = AnswerChangeEvent.EventType.Automatic;
                }
                else
                {
                    // A move between two shelf targets raises no event.
                    if (PinballMachine.IsDropTargetAShelfTarget(this) && PinballMachine.IsDropTargetAShelfTarget(_blurt.PreviousTarget))
                    {
                        return;
                    }

                    // A move from a main flipper or slime target to a shelf is UpToDownTarget. The
                    // reverse move, in the next branch, is DownToUpTarget.
                    if (PinballMachine.IsDropTargetAShelfTarget(this) && (PinballMachine.IsDropTargetAMainFlipperTarget(_blurt.PreviousTarget) || PinballMachine.IsDropTargetASlimeTarget(_blurt.PreviousTarget)))
                    {
                        eventType = AnswerChangeEvent.EventType.UpToDownTarget;
                    }
                    else if (PinballMachine.IsDropTargetAShelfTarget(_blurt.PreviousTarget) && (PinballMachine.IsDropTargetAMainFlipperTarget(this) || PinballMachine.IsDropTargetASlimeTarget(this)))
                    {
                        eventType = AnswerChangeEvent.EventType.DownToUpTarget;
                    }
                    else if ((PinballMachine.IsDropTargetAMainFlipperTarget(this) || PinballMachine.IsDropTargetASlimeTarget(this)) && (PinballMachine.IsDropTargetAMainFlipperTarget(_blurt.PreviousTarget) || PinballMachine.IsDropTargetASlimeTarget(_blurt.PreviousTarget)))
                    {
                        // Dropping back onto the same main flipper or slime target is not an
                        // answer change.
                        if (_blurt.PreviousTarget == this)
                        {
                            return;
                        }

                        eventType = AnswerChangeEvent.EventType.DownTargetToDownTarget;
                    }
                    else
                    {
                        // Any other pair raises no event, for example a previous target of none of
                        // the checked kinds.
                        return;
                    }
                }

                PinballMachine.AnswerChanged(eventType, blurt.SoundId, true, _dropTargetNumber, false);
            }
        }

        public void RemoveBlurt(AnswerChangeEvent.EventType answerChangeType = AnswerChangeEvent.EventType.None, bool animateToStart = true, bool fireEvent = true)
        {
            if (_blurt != null)
            {
                var tempBlurt = _blurt;

                // The field is cleared before the blurt's own link and the done-button refresh, so
                // the refresh runs with this target already empty.
                _blurt = null;

                tempBlurt.CurrentTarget = null;

                PinballMachine.UpdateDoneButton();

                if (animateToStart)
                {
                    tempBlurt.FallToGround();
                }
                else
                {
                    Promise.Resolved();
                }
            }
        }

        public void Reset()
        {
            // Unlike RemoveBlurt, this only drops the reference. The blurt keeps its CurrentTarget
            // and the done button is not refreshed.
            _blurt = null;
        }

        public bool HasCorrectAnswer()
        {
            // True whenever any blurt is held, whichever blurt it is.
            return HasBlurt;
        }

        public enum ColliderTypes
        {
            Small = 0,
            Big = 1,
        }
    }
}
