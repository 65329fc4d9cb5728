/*
 * Drives the taxi toy scene from string sequence identifiers: ActivateSequence maps each
 * TaxiToyConstants string either to a ScoreBoard light call, which finishes at once, or to one of
 * four Droppers, whose drop or reset is awaited. ToggleLight, ToggleLightsOff, ResetLaunch and
 * LaunchTaxiBuick turn an index into the matching identifier and go through that same switch. Tile
 * frames and taxi buicks are handed out in list order from serialized pools by a stored
 * enumerator, which the Free methods discard so the next allocation starts again at the first
 * entry. Pausing is forwarded to the droppers.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.AnimatedCharacters.Directors;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.ReadingTaxiToyTheme
{
    public class TaxiToyDirector : BaseCharacterDirector
    {
        [SerializeField]
        private List<Transform> _laneDropLocations = new List<Transform>();

        [SerializeField]
        private List<Dropper> _droppers;

        [SerializeField]
        private List<GameObject> _tileFramePool = new List<GameObject>();

        public List<GameObject> TileFramePool => _tileFramePool;

        [field: SerializeField]
        public GameObject[] TaxiBuickPool { get; private set; }

        [SerializeField]
        private ScoreBoard _scoreLights;

        /// <summary>
        /// Current position in the tile frame pool; null means nothing has been handed out since
        /// the last FreeTileFrames.
        /// </summary>
        private IEnumerator<GameObject> _usedTileFramePool;

        private IEnumerator<GameObject> _usedTaxiBuickPool;

        public UniTask Initialize()
        {
            // Every pooled buick starts hidden, but the allocation enumerator is left as it is.
            foreach (var trb in TaxiBuickPool)
            {
                trb.SetActive(false);
            }

            return UniTask.CompletedTask;
        }

        public UniTask Deinitialize()
        {
            return UniTask.CompletedTask;
        }

        public GameObject AllocateTileFrame()
        {
            // The enumerator is created on the first call after a free, so allocations return the
            // list entries in order and then null once all have been taken. As a List enumerator,
            // it throws on MoveNext if the list is changed while it is held.
            _usedTileFramePool ??= _tileFramePool.GetEnumerator();

            if (!_usedTileFramePool.MoveNext())
            {
                return null;
            }

            return _usedTileFramePool.Current;
        }

        public void FreeTileFrames()
        {
            // This only rewinds the allocation order: frames already handed out are not
            // deactivated or reclaimed, and the next AllocateTileFrame returns the first entry
            // again.
            _usedTileFramePool = null;
        }

        public GameObject AllocateTaxiBuick()
        {
            // Works like AllocateTileFrame, but over the array: with three buicks, calls return
            // entries 0, 1 and 2, and then null until FreeTaxiBuicks.
            _usedTaxiBuickPool ??= ((IEnumerable<GameObject>)TaxiBuickPool).GetEnumerator();

            if (!_usedTaxiBuickPool.MoveNext())
            {
                return null;
            }

            return _usedTaxiBuickPool.Current;
        }

        public void FreeTaxiBuicks()
        {
            _usedTaxiBuickPool = null;
        }

        protected override void OnPaused(bool isPaused)
        {
            // Each dropper stops or restarts its Animator.
            foreach (var dropper in _droppers)
            {
                dropper.OnPause(isPaused);
            }
        }

        public override async UniTask ActivateSequence(string sequenceIdentifier)
        {
            // The score board cases are synchronous, so the returned task is already complete.
            // Dropper cases finish only once the Animator's base layer has reached a state tagged
            // Traverse and then one tagged End, and reset cases finish after an end-of-frame wait.
            // The dropper indices assume _droppers has at least four entries.
            switch (sequenceIdentifier)
            {
                case TaxiToyConstants.initLights_3:
                    _scoreLights.Initialize(3);
                    break;
                case TaxiToyConstants.initLights_4:
                    _scoreLights.Initialize(4);
                    break;
                case TaxiToyConstants.initLights_5:
                    _scoreLights.Initialize(5);
                    break;
                case TaxiToyConstants.initLights_6:
                    _scoreLights.Initialize(6);
                    break;

                case TaxiToyConstants.setLightState_0_Neutral:
                    _scoreLights.SetLightState(0, TaxiToyConstants.LightStates.neutral);
                    break;
                case TaxiToyConstants.setLightState_0_CA:
                    _scoreLights.SetLightState(0, TaxiToyConstants.LightStates.ca);
                    break;
                case TaxiToyConstants.setLightState_0_WA:
                    _scoreLights.SetLightState(0, TaxiToyConstants.LightStates.wa);
                    break;

                case TaxiToyConstants.setLightState_1_Neutral:
                    _scoreLights.SetLightState(1, TaxiToyConstants.LightStates.neutral);
                    break;
                case TaxiToyConstants.setLightState_1_CA:
                    _scoreLights.SetLightState(1, TaxiToyConstants.LightStates.ca);
                    break;
                case TaxiToyConstants.setLightState_1_WA:
                    _scoreLights.SetLightState(1, TaxiToyConstants.LightStates.wa);
                    break;

                case TaxiToyConstants.setLightState_2_Neutral:
                    _scoreLights.SetLightState(2, TaxiToyConstants.LightStates.neutral);
                    break;
                case TaxiToyConstants.setLightState_2_CA:
                    _scoreLights.SetLightState(2, TaxiToyConstants.LightStates.ca);
                    break;
                case TaxiToyConstants.setLightState_2_WA:
                    _scoreLights.SetLightState(2, TaxiToyConstants.LightStates.wa);
                    break;

                case TaxiToyConstants.setLightState_3_Neutral:
                    _scoreLights.SetLightState(3, TaxiToyConstants.LightStates.neutral);
                    break;
                case TaxiToyConstants.setLightState_3_CA:
                    _scoreLights.SetLightState(3, TaxiToyConstants.LightStates.ca);
                    break;
                case TaxiToyConstants.setLightState_3_WA:
                    _scoreLights.SetLightState(3, TaxiToyConstants.LightStates.wa);
                    break;

                case TaxiToyConstants.setLightState_4_Neutral:
                    _scoreLights.SetLightState(4, TaxiToyConstants.LightStates.neutral);
                    break;
                case TaxiToyConstants.setLightState_4_CA:
                    _scoreLights.SetLightState(4, TaxiToyConstants.LightStates.ca);
                    break;
                case TaxiToyConstants.setLightState_4_WA:
                    _scoreLights.SetLightState(4, TaxiToyConstants.LightStates.wa);
                    break;

                case TaxiToyConstants.setLightState_5_Neutral:
                    _scoreLights.SetLightState(5, TaxiToyConstants.LightStates.neutral);
                    break;
                case TaxiToyConstants.setLightState_5_CA:
                    _scoreLights.SetLightState(5, TaxiToyConstants.LightStates.ca);
                    break;
                case TaxiToyConstants.setLightState_5_WA:
                    _scoreLights.SetLightState(5, TaxiToyConstants.LightStates.wa);
                    break;

                case TaxiToyConstants.triggerDropper_0:
                    await _droppers[0].DropAtPosition();
                    break;
                case TaxiToyConstants.triggerDropper_1:
                    await _droppers[1].DropAtPosition();
                    break;
                case TaxiToyConstants.triggerDropper_2:
                    await _droppers[2].DropAtPosition();
                    break;
                case TaxiToyConstants.triggerDropper_3:
                    await _droppers[3].DropAtPosition();
                    break;

                case TaxiToyConstants.reset_0:
                    await _droppers[0].Reset();
                    break;
                case TaxiToyConstants.reset_1:
                    await _droppers[1].Reset();
                    break;
                case TaxiToyConstants.reset_2:
                    await _droppers[2].Reset();
                    break;
                case TaxiToyConstants.reset_3:
                    await _droppers[3].Reset();
                    break;

                default:
                    // An unknown identifier only logs an error, and the task still completes
                    // normally.
                    Debug.LogErrorFormat("Specified sequenceIdentifier not recognized; {0}", sequenceIdentifier);
                    break;
            }
        }

        public override void ActivateSequence(string sequenceIdentifier, Action sequenceCompleteCallback)
        {
            // The task is started but not awaited, so this returns at once, and the callback runs
            // after the sequence ends.
            ActivateSequenceWithCallback(sequenceIdentifier, sequenceCompleteCallback);
        }

        private async UniTask ActivateSequenceWithCallback(string sequenceIdentifier, Action sequenceCompleteCallback)
        {
            await ActivateSequence(sequenceIdentifier);

            // The callback also runs after an unrecognized identifier, since that path only logs.
            sequenceCompleteCallback?.Invoke();
        }

        /// <summary>
        /// Membership in constantsList decides the result, which is not the same set of identifiers
        /// that ActivateSequence handles.
        /// </summary>
        public override bool SequenceAvailable(string sequenceIdentifier)
        {
            if (TaxiToyConstants.constantsList.Contains(sequenceIdentifier))
            {
                return true;
            }

            return false;
        }

        public async UniTask ToggleLightsOff()
        {
            // Each light sequence completes synchronously, so the six lights are set in order.
            // After initLights_3, indices 3, 4 and 5 are past the active count, and each logs a
            // warning instead.
            await UniTask.WhenAll(ActivateSequence(TaxiToyConstants.setLightState_0_Neutral),
                ActivateSequence(TaxiToyConstants.setLightState_1_Neutral),
                ActivateSequence(TaxiToyConstants.setLightState_2_Neutral),
                ActivateSequence(TaxiToyConstants.setLightState_3_Neutral),
                ActivateSequence(TaxiToyConstants.setLightState_4_Neutral),
                ActivateSequence(TaxiToyConstants.setLightState_5_Neutral));
        }

        public async UniTask ToggleLight(int index, bool active)
        {
            // active selects the CA state and inactive selects the WA state; neutral is only
            // reached through ToggleLightsOff.
            await ActivateSequence(GetToggleStateName(index, active));
        }

        private string GetToggleStateName(int index, bool active)
        {
            // Indices 0 to 4 map to their own light, and every other value, such as 7 or -1, falls
            // to the default and addresses light 5.
            switch (index)
            {
                case 0:
                    if (!active)
                    {
                        return TaxiToyConstants.setLightState_0_WA;
                    }

                    return TaxiToyConstants.setLightState_0_CA;
                case 1:
                    if (!active)
                    {
                        return TaxiToyConstants.setLightState_1_WA;
                    }

                    return TaxiToyConstants.setLightState_1_CA;
                case 2:
                    if (!active)
                    {
                        return TaxiToyConstants.setLightState_2_WA;
                    }

                    return TaxiToyConstants.setLightState_2_CA;
                case 3:
                    if (!active)
                    {
                        return TaxiToyConstants.setLightState_3_WA;
                    }

                    return TaxiToyConstants.setLightState_3_CA;
                case 4:
                    if (!active)
                    {
                        return TaxiToyConstants.setLightState_4_WA;
                    }

                    return TaxiToyConstants.setLightState_4_CA;
                default:
                    if (!active)
                    {
                        return TaxiToyConstants.setLightState_5_WA;
                    }

                    return TaxiToyConstants.setLightState_5_CA;
            }
        }

        public async UniTask ResetLaunch(int index)
        {
            // An index outside 0 to 3 matches no case, and the method completes without doing
            // anything.
            switch (index)
            {
                case 0:
                    await ActivateSequence(TaxiToyConstants.reset_0);
                    break;
                case 1:
                    await ActivateSequence(TaxiToyConstants.reset_1);
                    break;
                case 2:
                    await ActivateSequence(TaxiToyConstants.reset_2);
                    break;
                case 3:
                    await ActivateSequence(TaxiToyConstants.reset_3);
                    break;
            }
        }

        public async UniTask LaunchTaxiBuick(int index, GameObject taxiBuickGameObject)
        {
            // Kept so the buick can be returned to its own hierarchy after the drop.
            var oldParentTransform = taxiBuickGameObject.transform.parent;

            Debug.Log($"<color=yellow>=> {index} < {_droppers.Count}</color>");

            // Parenting to the dropper's animated transform with zero local position and rotation
            // makes the buick sit at the dropper's origin and move with its animation. An index
            // past the end of _droppers throws here, before any animation starts.
            taxiBuickGameObject.transform.SetParent(_droppers[index].DropperTransform);
            taxiBuickGameObject.transform.localPosition = Vector3.zero;
            taxiBuickGameObject.transform.localRotation = Quaternion.identity;

            // An index of 4 or more that _droppers still holds attaches and detaches the buick
            // without a drop.
            switch (index)
            {
                case 0:
                    await ActivateSequence(TaxiToyConstants.triggerDropper_0);
                    break;
                case 1:
                    await ActivateSequence(TaxiToyConstants.triggerDropper_1);
                    break;
                case 2:
                    await ActivateSequence(TaxiToyConstants.triggerDropper_2);
                    break;
                case 3:
                    await ActivateSequence(TaxiToyConstants.triggerDropper_3);
                    break;
            }

            // worldPositionStays set to true keeps the buick at the world pose the drop left it
            // in, instead of keeping its zero local offset under the old parent.
            taxiBuickGameObject.transform.SetParent(oldParentTransform, true);
        }
    }
}
