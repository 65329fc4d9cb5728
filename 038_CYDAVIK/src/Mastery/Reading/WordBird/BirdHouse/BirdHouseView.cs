/*
 * Binds a bird-house scene hierarchy to handles that game code can use, and drives its two
 * animators. OnReady reads the model's BirdHouseViewData, resolves each child object and transform
 * by configured path under the injected root, and caches the animators and done-button materials;
 * the other members read these caches, so OnReady must run first. Enum-based setters turn enum
 * values into animator parameter names through GetBirdHouseAnimString and GetSliderAnimString. The
 * tile morph effect runs as a tagged coroutine on the injected coroutine service, and spotlights
 * sit in an array whose size and paths come from the view data.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using Transform = UnityEngine.Transform;

namespace CYDAVIK.Mastery.Reading.WordBird.BirdHouse
{
    internal class BirdHouseView : CYDAVIK.SpruceMVC.Core.View<IBirdHouseModel>, IBirdHouseView
    {
        public GameObject DoneButtonGo { get; private set; }
        public GameObject DoneButtonClickableGo { get; private set; }
        public GameObject DoneButtonOffGo { get; private set; }
        public GameObject PendulumGameObject { get; private set; }
        /// <summary>
        /// Filled in OnReady with MaxSpotlights entries; index 0 is the spotlight whose path is
        /// built from number 1.
        /// </summary>
        public GameObject[] Spotlights { get; private set; }
        public GameObject TileMorphVFX { get; private set; }
        public GameObject SliderAttractVFX { get; private set; }
        public Transform ChickeeLocator { get; private set; }
        public Transform CuckooLocator { get; private set; }
        public Transform TilePositionOneLocator { get; private set; }
        public Transform TilePositionTwoLocator { get; private set; }
        public Transform TilePositionThreeLocator { get; private set; }
        public Transform TilePositionFourLocator { get; private set; }
        public Transform SliderLeftExtreme { get; private set; }
        public Transform SliderRightExtreme { get; private set; }
        public GameObject SliderGameObject { get; private set; }
        public Transform WordTileLocatorOne { get; private set; }
        public Transform WordTileLocatorTwo { get; private set; }
        public Transform WordTileLocatorThree { get; private set; }


        public Transform MyTransform {
            get { return _transform; }
        }

        /// <summary>
        /// PendulumLocator, PendulumUpperRightLocator, DoneButtonLocator and TileDragLocatorZ have
        /// public setters, so outside code may replace what OnReady resolved.
        /// </summary>
        public Transform PendulumLocator { get; set; }
        public Transform PendulumUpperRightLocator { get; set; }
        public Transform DoneButtonLocator { get; set; }
        public Transform LeftStartLocator { get; private set; }
        public Transform LeftToMidSmallLocator { get; private set; }
        public Transform LeftToMidMediumLocator { get; private set; }
        public Transform TileDragLocatorZ { get; set; }
        public GameObject GroundCollider { get; private set; }
        public GameObject[] SlotColliders { get; private set; }

        /// <summary>
        /// Root of the bird-house hierarchy; every path from the view data is resolved below it,
        /// and MyTransform exposes it.
        /// </summary>
        [InjectReference]
        private Transform _transform;
        /// <summary>
        /// Main animator, found at AnimatorPath; receives the bird-house, button and pendulum
        /// parameters and supplies the pendulum layer state.
        /// </summary>
        private Animator _animator;
        /// <summary>
        /// Separate animator at Slideranimatorpath; only SetSliderTrigger writes to it.
        /// </summary>
        private Animator _sliderAnimator;
        [Inject]
        private IGameCoroutineService GameCoroutineService { get; set; }
        /// <summary>
        /// Stays null until OnReady copies the model's view data, so no parameter lookup may run
        /// before that.
        /// </summary>
        private BirdHouseViewData _viewData = null;

        /// <summary>
        /// Taken through Renderer.material, which gives each renderer its own material instance, so
        /// blend changes here do not touch the shared asset.
        /// </summary>
        private Material _doneButtonOnMat;
        private Material _doneButtonOffMat;
        /// <summary>
        /// Mirrors the last value passed to SetButtonEnabled; false until the first call, even
        /// though no object state is set at that point.
        /// </summary>
        private bool _isButtonEnabled = false;
        private GameObject _doneButtonHighlight;

        public bool IsButtonEnabled {
            get { return _isButtonEnabled; }
        }

        /// <summary>
        /// Returns null for an out-of-range index rather than throwing, unlike the box light
        /// methods, which clamp.
        /// </summary>
        public Transform GetSpotlightTransform(int index) {
            if (index < 0 || index >= Spotlights.Length)
                return null;

            return Spotlights[index].transform;
        }

        /// <summary>
        /// Keeps the animator flag, the visible button object and the material blend in step.
        /// Enabled: the on object shows, the off object hides, blend goes to 0 and the glow follows
        /// enableHighlight. Disabled: the reverse, blend goes to 1 and the glow is always off, so
        /// enableHighlight is ignored; for example SetButtonEnabled(false, true) still leaves the
        /// glow hidden.
        /// </summary>
        public void SetButtonEnabled(bool toEnable, bool enableHighlight)
        {
            _isButtonEnabled = toEnable;
            _animator.SetBool(_viewData.ButtonEnableFlag, toEnable);
            if (toEnable) {
                DoneButtonGo.SetActive(true);
                DoneButtonOffGo.SetActive(false);
                SetMaterialBlend(0);
                if (enableHighlight) {
                    _doneButtonHighlight.SetActive(true);
                } else {
                    _doneButtonHighlight.SetActive(false);
                }
            } else {
                DoneButtonGo.SetActive(false);
                DoneButtonOffGo.SetActive(true);
                SetMaterialBlend(1);
                _doneButtonHighlight.SetActive(false);
            }
        }

        /// <summary>
        /// Writes the same value to both button materials so the on and off objects show matching
        /// blends; "_BlendAmount" must exist as a float property in their shader.
        /// </summary>
        private void SetMaterialBlend(float value) {
            _doneButtonOnMat.SetFloat("_BlendAmount", value);
            _doneButtonOffMat.SetFloat("_BlendAmount", value);
        }

        /// <summary>
        /// Fires two slider triggers in one call: enabling pulses the light and moves to the
        /// attract position, disabling turns the light off and returns to the default position.
        /// </summary>
        public void SetTileAttractVFXEnabled(bool isEnabled) {
            if (isEnabled) {
                SetSliderTrigger(SliderAnimationNames.LightPulseTrigger);
                SetSliderTrigger(SliderAnimationNames.PositionAttractTrigger);
            } else {
                SetSliderTrigger(SliderAnimationNames.LightOffTrigger);
                SetSliderTrigger(SliderAnimationNames.PositionDefaultTrigger);
            }
        }

        /// <summary>
        /// Fills every cached reference, so it must run before any other member. _viewData is read
        /// first because every lookup uses it, and DoneButtonGo and DoneButtonOffGo are resolved
        /// before the glow and materials that are searched below them.
        /// </summary>
        public override void OnReady()
        {
            base.OnReady();
            _viewData = Model.ViewData;
            _animator = _transform.GetChildGameObject(_viewData.AnimatorPath).GetComponent<Animator>();
            _sliderAnimator = _transform.GetChildGameObject(_viewData.Slideranimatorpath).GetComponent<Animator>();

            DoneButtonGo = _transform.GetChildGameObject(_viewData.DoneButtonPath);
            DoneButtonClickableGo = _transform.GetChildGameObject(_viewData.DoneButtonClickablePath);
            DoneButtonOffGo = _transform.GetChildGameObject(_viewData.DoneButtonOffPath);

            // The glow child name is fixed here rather than taken from the view data.
            _doneButtonHighlight =
                DoneButtonGo.transform.GetChildGameObject("FX_ButtonGlow").gameObject;

            _doneButtonOnMat =
                DoneButtonGo.transform.GetChildGameObject(_viewData.DoneButtonMaterialChildPath).GetComponent<Renderer>().material;
            _doneButtonOffMat =
                DoneButtonOffGo.transform.GetChildGameObject(_viewData.DoneButtonMaterialChildPath).GetComponent<Renderer>().material;

            SliderGameObject = _transform.GetChildGameObject(_viewData.SliderPath);
            SliderLeftExtreme = _transform.GetChildGameObject(_viewData.SliderLeftExtreme).transform;
            SliderRightExtreme = _transform.GetChildGameObject(_viewData.SliderRightExtreme).transform;

            PendulumGameObject = _transform.GetChildGameObject(_viewData.PendulumPath);

            TilePositionOneLocator = _transform.GetChildGameObject(_viewData.TilePositionOneLocatorPath).transform;
            TilePositionTwoLocator = _transform.GetChildGameObject(_viewData.TilePositionTwoLocatorPath).transform;
            TilePositionThreeLocator = _transform.GetChildGameObject(_viewData.TilePositionThreeLocatorPath).transform;
            TilePositionFourLocator = _transform.GetChildGameObject(_viewData.TilePositionFourLocatorPath).transform;
            TileDragLocatorZ = _transform.GetChildGameObject(_viewData.TileDragLocatorZPath).transform;
            TileMorphVFX = _transform.GetChildGameObject(_viewData.TileMorphEffectPath);
            SliderAttractVFX = _transform.GetChildGameObject(_viewData.SliderAttractEffectPath);
            ChickeeLocator = _transform.GetChildGameObject(_viewData.ChickeeLocator).transform;
            CuckooLocator = _transform.GetChildGameObject(_viewData.CuckooLocator).transform;

            WordTileLocatorOne = _transform.GetChildGameObject(_viewData.WordTileOneLocatorPath).transform;
            WordTileLocatorTwo = _transform.GetChildGameObject(_viewData.WordTileTwoLocatorPath).transform;
            WordTileLocatorThree = _transform.GetChildGameObject(_viewData.WordTileThreeLocatorPath).transform;

            PendulumLocator = _transform.GetChildGameObject(_viewData.PendulumLocatorPath).transform;
            PendulumUpperRightLocator = _transform.GetChildGameObject(_viewData.PendulumUpperRightPath).transform;
            DoneButtonLocator = _transform.GetChildGameObject(_viewData.DoneButtonLocatorPath).transform;
            LeftStartLocator = _transform.GetChildGameObject(_viewData.LeftStartPath).transform;
            LeftToMidSmallLocator = _transform.GetChildGameObject(_viewData.LeftToMidSmallPath).transform;
            LeftToMidMediumLocator = _transform.GetChildGameObject(_viewData.LeftToMidMediumPath).transform;

            // Each spotlight path comes from SpotlightPathFormat with two arguments, (s + 1) / 10
            // by integer division and s + 1. For s = 0 they are 0 and 1; for s = 11 they are 1 and
            // 12.
            Spotlights = new GameObject[_viewData.MaxSpotlights];
            for (int s = 0; s < _viewData.MaxSpotlights; ++s) {
                Spotlights[s] = _transform.GetChildGameObject(
                    string.Format(_viewData.SpotlightPathFormat, (s + 1) / 10, s + 1)).gameObject;
            }
            GroundCollider = _transform.GetChildGameObject(_viewData.GroundColliderPath);
            // One collider per TileSlotPaths entry, in the same order, so slot index t matches
            // TileSlotPaths[t].
            SlotColliders = new GameObject[_viewData.TileSlotPaths.Length];
            for (int t = 0; t < SlotColliders.Length; ++t) {
                SlotColliders[t] = _transform.GetChildGameObject(_viewData.TileSlotPaths[t]);
            }
        }

        /// <summary>
        /// Killing the coroutines tagged "WB_TileMorph" before running a new one restarts the
        /// effect rather than stacking runs; the tag in both calls must match.
        /// </summary>
        public void PlayTileMorphVFX()
        {
            GameCoroutineService.KillAll("WB_TileMorph");
            GameCoroutineService.Run(PlayTileMorphCoroutine(), "WB_TileMorph");
        }

        /// <summary>
        /// Switches the effect object off, yields once so the off state takes hold, then switches
        /// it on again, so each play starts from a fresh activation. It stays on for the particle
        /// system's main duration and is then hidden.
        /// </summary>
        private IEnumerator<float> PlayTileMorphCoroutine() {
            TileMorphVFX.SetActive(false);
            yield return 0f;
            TileMorphVFX.SetActive(true);
            ParticleSystem particle = TileMorphVFX.GetComponent<ParticleSystem>() ?? null;

            // Without a ParticleSystem the object is hidden in the same step it was shown.
            if (particle != null) {
                var main = particle.main;
                // main.duration is the emission length in seconds; particles still alive after it
                // are hidden along with the object.
                float wait = main.duration;
                yield return GameCoroutineService.WaitForSeconds(wait);
            }
            TileMorphVFX.SetActive(false);
        }

        /// <summary>
        /// Maps index 0 to 3 onto the four tile position locators; any other index gives null.
        /// </summary>
        public Transform GetTileDefaultPositionTransform(int index) {

            switch (index) {
                case 0:
                    return TilePositionOneLocator;
                case 1:
                    return TilePositionTwoLocator;
                case 2:
                    return TilePositionThreeLocator;
                case 3:
                    return TilePositionFourLocator;
                default:
                    return null;
            }
        }

        /// <summary>
        /// With getNormalTransform, index 0 to 2 maps to the three word tile locators and anything
        /// else gives null. Otherwise the snap point is a child found by arrangement name and
        /// 1-based index: arrangement A with index 0 looks up TilePlacementGroups/A/1. If that
        /// child is not found, WordTileLocatorTwo is returned instead.
        /// </summary>
        public Transform GetWordTileSnapTransform(int index, int tilesInBox, string tileArrangements, bool getNormalTransform = false) {

            if (getNormalTransform) {
                switch (index) {
                    case 0:
                        return WordTileLocatorOne;
                    case 1:
                        return WordTileLocatorTwo;
                    case 2:
                        return WordTileLocatorThree;
                    default:
                        return null;
                }
            }

            GameObject go = _transform.GetChildGameObject($"TilePlacementGroups/{tileArrangements}/{index + 1}", false);
            if (go != null) {
                return go.transform;
            } else {
                return WordTileLocatorTwo;
            }
        }

        /// <summary>
        /// Clamping makes an out-of-range index act on the nearest end light: with 5 spotlights, -2
        /// turns off light 0 and 9 turns off light 4.
        /// </summary>
        public void DisableBoxLight(int light) {
            light = Mathf.Clamp(light, 0, Spotlights.Length - 1);
            Spotlights[light].SetActive(false);
        }

        /// <summary>
        /// Same clamping as DisableBoxLight.
        /// </summary>
        public void EnableBoxLight(int light) {
            light = Mathf.Clamp(light, 0, Spotlights.Length - 1);
            Spotlights[light].SetActive(true);
        }

        /// <summary>
        /// Acts on every spotlight; EnableAllBoxLights below does the reverse.
        /// </summary>
        public void DisableAllBoxLights() {
            foreach (var light in Spotlights) {
                light.SetActive(false);
            }
        }

        public void EnableAllBoxLights() {
            foreach (var light in Spotlights) {
                light.SetActive(true);
            }
        }

        /// <summary>
        /// Fires the reset trigger on the main animator only; the slider animator and the button
        /// state are untouched.
        /// </summary>
        public void Reset() {
            _animator.SetTrigger(_viewData.ResetTrigger);
        }

        /// <summary>
        /// The enum value is turned into the slider animator's trigger name by GetSliderAnimString.
        /// </summary>
        public void SetSliderTrigger(SliderAnimationNames name)
        {
            _sliderAnimator.SetTrigger(GetSliderAnimString(name));
        }

        /// <summary>
        /// These four setters share one pattern: the enum value becomes a parameter name through
        /// GetBirdHouseAnimString and is written to the main animator, so the caller must pick the
        /// setter that matches the parameter's type in the animator.
        /// </summary>
        public void SetTrigger(BirdHouseAnimationNames name) {
            _animator.SetTrigger(GetBirdHouseAnimString(name));
        }

        public void SetBool(BirdHouseAnimationNames name, bool isOn) {
            _animator.SetBool(GetBirdHouseAnimString(name), isOn);
        }

        public void SetFloat(BirdHouseAnimationNames name, float value) {
            _animator.SetFloat(GetBirdHouseAnimString(name), value);
        }

        public void SetInt(BirdHouseAnimationNames name, int value) {
            _animator.SetInteger(GetBirdHouseAnimString(name), value);
        }

        /// <summary>
        /// Maps each enum value to the matching name in the view data; values without a case give
        /// string.Empty. The three pendulum tag values are looked up here too, and
        /// IsCurrentPendulumTag takes a tag string. ButtonEnableFlag has no case here and is set
        /// only by SetButtonEnabled.
        /// </summary>
        public string GetBirdHouseAnimString(BirdHouseAnimationNames animName) {
            switch (animName) {
                case BirdHouseAnimationNames.ResetTrigger:
                    return _viewData.ResetTrigger;
                case BirdHouseAnimationNames.BirdHouseIdleTrigger:
                    return _viewData.BirdHouseIdleTrigger;
                case BirdHouseAnimationNames.BirdHouseShakeTrigger:
                    return _viewData.BirdHouseShakeTrigger;
                case BirdHouseAnimationNames.ButtonDownTrigger:
                    return _viewData.ButtonDownTrigger;
                case BirdHouseAnimationNames.ButtonUpTrigger:
                    return _viewData.ButtonUpTrigger;
                case BirdHouseAnimationNames.DoorsCloseTrigger:
                    return _viewData.DoorsCloseTrigger;
                case BirdHouseAnimationNames.DoorsOpenTrigger:
                    return _viewData.DoorsOpenTrigger;
                case BirdHouseAnimationNames.HatchOpenFlag:
                    return _viewData.HatchOpenFlag;
                case BirdHouseAnimationNames.PendulumIdleTrigger:
                    return _viewData.PendulumIdleTrigger;
                case BirdHouseAnimationNames.PendulumUpTrigger:
                    return _viewData.PendulumUpTrigger;
                case BirdHouseAnimationNames.SliderFinishTrigger:
                    return _viewData.SliderFinishTrigger;
                case BirdHouseAnimationNames.SliderStartTrigger:
                    return _viewData.SliderStartTrigger;
                case BirdHouseAnimationNames.PendulumSwingTrigger:
                    return _viewData.PendulumSwingTrigger;
                case BirdHouseAnimationNames.PendulumIdleTag:
                    return _viewData.PendulumIdleTag;
                case BirdHouseAnimationNames.PendulumLeftTag:
                    return _viewData.PendulumLeftTag;
                case BirdHouseAnimationNames.PendulumRightTag:
                    return _viewData.PendulumRightTag;
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same mapping for the slider animator; the move attract and move default names answer the
        /// two position triggers, and unlisted values give string.Empty.
        /// </summary>
        public string GetSliderAnimString(SliderAnimationNames animName)
        {
            switch (animName)
            {
                case SliderAnimationNames.LightOffTrigger:
                    return _viewData.Sliderlightofftrigger;
                case SliderAnimationNames.LightOnTrigger:
                    return _viewData.Sliderlightontrigger;
                case SliderAnimationNames.LightPulseTrigger:
                    return _viewData.Sliderlightpulsetrigger;
                case SliderAnimationNames.PositionAttractTrigger:
                    return _viewData.Slidermoveattract;
                case SliderAnimationNames.PositionDefaultTrigger:
                    return _viewData.Slidermovedefault;
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the pendulum layer by PendulumAnimatorLayerName and checks whether its current
        /// state carries the given tag; during a transition this is still the state being left.
        /// </summary>
        public bool IsCurrentPendulumTag(string tag) {
            return _animator.GetCurrentAnimatorStateInfo(_animator.GetLayerIndex(_viewData.PendulumAnimatorLayerName)).IsTag(tag);
        }
    }
}
