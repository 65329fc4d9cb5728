/*
 * Drives the boombox scene object. Once ready, it resolves the child objects, materials and
 * animator it needs from paths in the model's view data. It then exposes small commands that set
 * animator parameters, toggle light objects and swap dome textures. OnReady must run before the
 * members that read the cached view data or the objects it fills in. Animator state is driven by
 * parameter names from the view data, so those names must match the controller. The submit
 * button's state is cached alongside its animator flag and material blend.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Boombox
{
    internal class BoomboxView:View<IBoomboxModel>, IBoomboxView
    {
        [Inject] 
        private IWaitPromiseService _waitPromiseService;
        

        public Transform HelpingHandCheckMarkDummy { get; private set; }
        public Transform HelpingHandLeverDummy { get; private set; }
        
        /// <summary>
        /// Passes the view data value through; before OnReady, _viewData is null and this getter
        /// throws.
        /// </summary>
        public string BlurtSlotPathFormat
        {
            get
            {
                return _viewData.BlurtSlotPathFormat;
            }
        }

        public IShadowController Shadow { get; set; }
        
        private bool _isButtonEnabled;
        
        private Animator _animator;
        /// <summary>
        /// Per-renderer material instances whose main texture is swapped between LightTexture and
        /// DarkTexture; OnReady adds only the glass renderer's material.
        /// </summary>
        private List<Material> SwapObjectMaterials;
        private Material _submitButtonMaterial;

        /// <summary>
        /// Taken from a BoomboxMaterials component on the root in OnReady; they stay null when that
        /// component is absent.
        /// </summary>
        private Texture LightTexture;
        private Texture DarkTexture;

        [InjectReference]
        private Transform _transform;
        private BoomboxViewData _viewData;

        private Dictionary<string, GameObject> _cardList;
        
        public GameObject[] BoxLights { get; private set; }
        public GameObject[] ElkoninSlotColliders { get; private set; }
        public GameObject ShelfCollider { get; private set; }
        public GameObject CubbyCollider { get; private set; }

        private GameObject _glowObj;
        /// <summary>
        /// Shared material of the body renderer, so texture changes to it reach every renderer that
        /// shares it, not only this boombox.
        /// </summary>
        private Material _boomboxSharedMaterial;

        /// <summary>
        /// For each swap material the glass texture property is tried first and the standard one
        /// second; if neither exists, both names are logged and that material is left as is, while
        /// the body's shared material is still set to LightTexture.
        /// </summary>
        public void EnableDomeLights()
        {
            foreach (var item in SwapObjectMaterials)
            {
                if (item.HasProperty(_viewData.MainTextureShaderStringGlass))
                {
                    item.SetTexture(_viewData.MainTextureShaderStringGlass, LightTexture);
                }
                else if (item.HasProperty(_viewData.MainTextureShaderStringStandard))
                {
                    item.SetTexture(_viewData.MainTextureShaderStringStandard, LightTexture);
                }
                else
                {
                    Debug.Log("The Property - " + _viewData.MainTextureShaderStringGlass + " - Does not exist on this Shader");
                    Debug.Log("The Property - " + _viewData.MainTextureShaderStringStandard + " - Does not exist on this Shader");
                }
                _boomboxSharedMaterial.SetTexture(_viewData.MainTextureShaderStringStandard, LightTexture);
            }
        }

        /// <summary>
        /// Mirror of EnableDomeLights with DarkTexture: same property order, same logging and the
        /// same body material update.
        /// </summary>
        public void DisableDomeLights()
        {
            foreach (var item in SwapObjectMaterials)
            {
                if (item.HasProperty(_viewData.MainTextureShaderStringGlass))
                {
                    item.SetTexture(_viewData.MainTextureShaderStringGlass, DarkTexture);
                }
                else if (item.HasProperty(_viewData.MainTextureShaderStringStandard))
                {
                    item.SetTexture(_viewData.MainTextureShaderStringStandard, DarkTexture);
                }
                else
                {
                    Debug.Log("The Property - " + _viewData.MainTextureShaderStringGlass + " - Does not exist on this Shader");
                    Debug.Log("The Property - " + _viewData.MainTextureShaderStringStandard + " - Does not exist on this Shader");
                }
                _boomboxSharedMaterial.SetTexture(_viewData.MainTextureShaderStringStandard, DarkTexture);
            }
        }

        public void Shuffle()
        {
            _animator.SetTrigger(_viewData.ShuffleTrigger);
        }

        public string SleepFlag
        {
            get
            {
                return _viewData.SleepFlag;
            }
        }

        public string IdleTrigger
        {
            get
            {
                return _viewData.IdleTrigger;
            }
        }

        public string IntroTrigger
        {
            get
            {
                return _viewData.IntroTrigger;
            }
        }

        /// <summary>
        /// Sets a bool parameter that stays set until called again with false, unlike the triggers
        /// used by Shuffle or PullLever.
        /// </summary>
        public void OpenHatch(bool toOpen)
        {
            _animator.SetBool(_viewData.HatchToggle, toOpen);
        }

        public string BlurtAttachPath
        {
            get
            {
                return _viewData.BlurtAttachPath;
            }
        }
        
        public Transform ShadowOwnerTransform { get; private set; }

        /// <summary>
        /// The index is clamped into the array range instead of failing: with three lights, 5 turns
        /// off light 2 and -1 turns off light 0.
        /// </summary>
        public void DisableBoxLight(int light)
        {
            light = Mathf.Clamp(light, 0, BoxLights.Length - 1);
            BoxLights[light].SetActive(false);
        }

        public void EnableBoxLight(int light)
        {
            light = Mathf.Clamp(light, 0, BoxLights.Length - 1);
            BoxLights[light].SetActive(true);
        }
        
        public void DisableAllBoxLights()
        {
            foreach (var light in BoxLights)
            {
                light.SetActive(false);
            }
        }

        public void EnableAllBoxLights()
        {
            foreach (var light in BoxLights)
            {
                light.SetActive(true);
            }
        }

        public string CardAttachPath
        {
            get
            {
                return _viewData.CardAttachPath;
            }
        }

        public Dictionary<int, string> SlotNumToBoxString
        {
            get;
            private set;
        }

        public void OpenMainDoor(bool isOpen)
        {
            _animator.SetBool(_viewData.MainDoorToggle, isOpen);
        }

        public void OpenTray(bool isOpen)
        {
            _animator.SetBool(_viewData.TrayToggle, isOpen);
        }
        
        /// <summary>
        /// Setting goes through SetButtonEnabled so the cached flag, animator bool and button
        /// material blend change together; reading returns only the cached flag, not the animator's
        /// value.
        /// </summary>
        public bool IsButtonEnabled
        {
            get
            {
                return _isButtonEnabled;
            }
            set
            {
                SetButtonEnabled(value);
            }
        }

        public GameObject SubmitButtonGo { get; private set; }
        public GameObject LeverGameObject { get; private set; }
        public Transform OutOfHatchDummyTransform { get; private set; }

        /// <summary>
        /// Order matters here: base.OnReady runs first, then the view data is cached from the
        /// model, and every lookup below reads paths from it.
        /// </summary>
        public override void OnReady()
        {
            base.OnReady();
            _viewData = Model.ViewData;

            // Keys 0 to 2 are the left, middle and right box paths, 3 to 5 the shelf paths and 6
            // the cubby path, so slot 4 resolves to ShelfMidPath.
            var _tempSlotToBoxDict = new Dictionary<int, string>
            {
                { 0, _viewData.BoxLeftPath},
                { 1, _viewData.BoxMidPath},
                { 2, _viewData.BoxRightPath},
                {3, _viewData.ShelfLeftPath},
                {4, _viewData.ShelfMidPath},
                {5, _viewData.ShelfRightPath},
                {6, _viewData.CubbyPath},
            };
            
            SlotNumToBoxString = _tempSlotToBoxDict;
            
            SwapObjectMaterials = new List<Material>();
            
            // Reading Renderer.material gives this renderer its own material instance, so texture
            // swaps on it stay local to the glass.
            SwapObjectMaterials.Add(_transform.GetChildGameObject(_viewData.GlassPath).GetComponent<Renderer>().material);

            _boomboxSharedMaterial = _transform.GetChildGameObject(_viewData.BodyPath).GetComponent<Renderer>().sharedMaterial;
            
            BoomboxMaterials boxMaterials = _transform.GetComponent<BoomboxMaterials>() ?? null;
            if (boxMaterials != null)
            {
                LightTexture = boxMaterials.LightTexture;
                DarkTexture = boxMaterials.DarkTexture;
            }
            
            // Array sizes follow the view data: one box light per entry in LightPaths, and below
            // one collider per entry in ElkoninSlotPaths, index for index.
            BoxLights = new GameObject[_viewData.LightPaths.Length];
            for (int i = 0; i < BoxLights.Length; i++)
            {
                BoxLights[i] = _transform.GetChildGameObject(_viewData.LightPaths[i]);
            }
            
            ElkoninSlotColliders = new GameObject[_viewData.ElkoninSlotPaths.Length];
            for (int i = 0; i < ElkoninSlotColliders.Length; i++)
            {
                ElkoninSlotColliders[i] = _transform.GetChildGameObject(_viewData.ElkoninSlotPaths[i]);
            }
            
            ShelfCollider = _transform.GetChildGameObject(_viewData.ShelfColliderPath);
            CubbyCollider = _transform.GetChildGameObject(_viewData.CubbyColliderPath);
            
            _animator = _transform.GetOrAddComponent<Animator>();
            
            SubmitButtonGo = _transform.GetChildGameObject(_viewData.SubmitButtonPath);

            // The material instance whose _BlendAmount SetMaterialBlend writes; it belongs to the
            // child at SubmitButtonMaterialChildPath, not to SubmitButtonGo.
            _submitButtonMaterial = _transform.GetChildGameObject(_viewData.SubmitButtonMaterialChildPath).GetComponent<Renderer>().material;
            
            LeverGameObject = _transform.GetChildGameObject(_viewData.LeverPath);
            
            HelpingHandCheckMarkDummy = _transform.GetChildGameObject(_viewData.CheckmarkDummyPath).transform;
            HelpingHandLeverDummy = _transform.GetChildGameObject(_viewData.LeverDummyPath).transform;
            
            OutOfHatchDummyTransform = _transform.GetChildGameObject(_viewData.OutOfHatchPath).transform;
            
            // Unlike the other lookups this uses GetChild with the path; PlayButtonAttractVfx
            // checks it for null before use.
            _glowObj = _transform.GetChild(_viewData.SubmitButtonGlowPath).gameObject;
            
            ShadowOwnerTransform = _transform.GetChildGameObject(_viewData.ShadowOwnerPath).transform;
        }

        /// <summary>
        /// Enabled maps to blend 0 and disabled to blend 1; the flag is stored first, then the
        /// animator bool and the material are updated to match.
        /// </summary>
        private void SetButtonEnabled(bool toEnable)
        {
            _isButtonEnabled = toEnable;
            
           _animator.SetBool(_viewData.ButtonEnableToggle, toEnable);

           if (toEnable)
           {
               SetMaterialBlend(0);
           }
           else
           {
               SetMaterialBlend(1);
           }
        }

        /// <summary>
        /// Writes the literal _BlendAmount shader property; the name is not taken from the view
        /// data like the other property names.
        /// </summary>
        private void SetMaterialBlend(float value)
        {
            _submitButtonMaterial.SetFloat("_BlendAmount", value);
        }

        public void Vibrate()
        {
            _animator.SetBool(_viewData.VibrateToggle, true);
        }

        public void StopVibrate()
        {
            _animator.SetBool(_viewData.VibrateToggle, false);
        }

        public void PlaySpeakers(bool On)
        {
            _animator.SetBool(_viewData.SpeakersOnToggle, On);
        }

        public void RoundStart()
        {
            _animator.SetTrigger(_viewData.RoundStartTrigger);
        }

        public void PullLever()
        {
            _animator.SetTrigger(_viewData.LeverTrigger);
        }

        /// <summary>
        /// Sets the glow object's active state to toPlay, and does nothing when the glow object was
        /// not found in OnReady.
        /// </summary>
        public void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false)
        {
            if (_glowObj != null)
            {
                _glowObj.SetActive(toPlay);
            }
        }

        /// <summary>
        /// The dome count integer is set before the reset trigger so the animator already holds the
        /// new count when it acts on the trigger.
        /// </summary>
        public void InitBlurtIdle(int count)
        {
            _animator.SetInteger(_viewData.DomeCountAnimatorInt, count);
            _animator.SetTrigger(_viewData.DomeIdleResetTrigger);
        }
    }
}
