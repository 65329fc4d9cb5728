/*
 * Adapts UI layout to the screen shape, using a shared flag that is set only when the screen is
 * strictly wider than 16:9 after rounding to hundredths. The abstract base recomputes that flag on
 * Awake, and again from Update whenever the pixel size changes. Outside the editor, Awake disables
 * the component, so those Update re-checks stop there. The canvas handler swaps the CanvasScaler's
 * reference resolution and match mode. One frame later it refreshes every active safe-zone handler
 * beneath it and, in play mode only, sizes or hides side letterbox bars. Each safe-zone handler
 * insets its panel by a fixed padding on wide screens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.Activities.AspectRatio.FromMath
{
    [ExecuteInEditMode]
    public abstract class AspectRatioHandler : MonoBehaviour
    {
        /// <summary>
        /// True only when the rounded width/height ratio is above 178. Exactly 16:9 (1920x1080,
        /// rounded to 178) is therefore not wide, while 2436x1125 (2.165, rounded to 217) is.
        /// </summary>
        protected bool _isWide;
        /// <summary>
        /// Base reference resolution for the canvas. The canvas handler overwrites it with the
        /// scaler's own reference during Awake and restores it on narrow screens.
        /// </summary>
        protected Vector2 _originalCanvasReference = new Vector2(1024, 768);

        protected float _width;
        protected float _height;

        protected virtual void Awake()
        {
            UpdateScreen();
            if (!Application.isEditor)
            {
                enabled = false;
            }
        }

        /// <summary>
        /// Compares the current size with the size cached by the last UpdateScreen, so the layout
        /// work runs only when the window actually changes.
        /// </summary>
        protected virtual void Update()
        {
            if (Screen.width != _width || Screen.height != _height)
            {
                UpdateScreen();
            }
        }

        public virtual void UpdateScreen()
        {
            _width = Screen.width;
            _height = Screen.height;

            float aspectRatio = _width / _height;
            float targetAspectRatio = 16f / 9f;

            aspectRatio = Mathf.Round(aspectRatio * 100f);
            targetAspectRatio = Mathf.Round(targetAspectRatio * 100f);
            _isWide = aspectRatio > targetAspectRatio;
        }

    }

    [RequireComponent(typeof(CanvasScaler))]
    public class CanvasAspectRatioHandler : AspectRatioHandler
    {
        [Header("Letterboxing")]
        [SerializeField]
        private bool _useLetterbox;
        [SerializeField]
        private GameObject _leftLetterboxPrefab;
        [SerializeField]
        private GameObject _rightLetterboxPrefab;

        private RectTransform _leftLetterbox;

        protected CanvasScaler _canvasScaler;
        private RectTransform _rightLetterBox;

        /// <summary>
        /// The scaler is fetched before base.Awake because base.Awake calls UpdateScreen, and
        /// UpdateScreen reads the scaler and the original reference.
        /// </summary>
        protected override void Awake()
        {
            _canvasScaler = GetComponent<CanvasScaler>();
            _originalCanvasReference = _canvasScaler.referenceResolution;

            base.Awake();
        }

        /// <summary>
        /// Order matters here. The canvas settings change first, and the coroutines wait a frame
        /// before they read sizes that depend on those settings.
        /// </summary>
        public override void UpdateScreen()
        {
            base.UpdateScreen();
            SetCanvas();
            StartCoroutine(SetSafeZones());
            if (Application.isPlaying)
            {
                StartCoroutine(SetLetterboxing());
            }

        }

        private void SetCanvas()
        {
            // Fallback for when UpdateScreen runs before Awake has cached the scaler. It reads the
            // original reference at the same moment.
            if (_canvasScaler == null)
            {
                _canvasScaler = GetComponent<CanvasScaler>();
                _originalCanvasReference = _canvasScaler.referenceResolution;
            }

            // The scaler is disabled while its settings change and enabled again afterwards.
            _canvasScaler.enabled = false;
            if (_isWide)
            {
                // On wide screens the reference keeps its width, and its height is set for 16:9
                // (1024 becomes 1024 * 0.5625 = 576). The scaler then matches height, so extra
                // width widens the canvas. On narrow screens the original reference is restored
                // and the scaler matches width.
                float originalCanvasReferenceY = _originalCanvasReference.x * 0.5625f; //9/16
                _canvasScaler.referenceResolution = new Vector2(_originalCanvasReference.x, originalCanvasReferenceY);
                _canvasScaler.matchWidthOrHeight = 1;
            }
            else
            {
                _canvasScaler.referenceResolution = _originalCanvasReference;
                _canvasScaler.matchWidthOrHeight = 0;
            }

            _canvasScaler.enabled = true;
        }

        private System.Collections.IEnumerator SetSafeZones()
        {
            // Waits one frame so that the canvas size reflects the new scaler settings before the
            // safe zones read it. Only active children are found by the default
            // GetComponentsInChildren call.
            yield return null;

            var safeZones = GetComponentsInChildren<SafeZoneAspectRatioHandler>();
            for (int i = 0; i < safeZones.Length; i++)
            {
                safeZones[i].UpdateScreen();
            }
        }

        private System.Collections.IEnumerator SetLetterboxing()
        {
            yield return null;

            if (_useLetterbox && _isWide)
            {
                if (_leftLetterboxPrefab == null)
                {
                    Debug.LogError("No leftLetterboxPrefab set");
                }
                else if (_rightLetterboxPrefab == null)
                {
                    Debug.LogError("No rightLetterboxPrefab set");
                }
                else
                {
                    // Each bar's width is computed in canvas units. A 16:9 area as tall as the
                    // screen takes up heightPx*16/9 / widthPx of the width; half of the remainder
                    // goes to each side, scaled by the canvas width. For 2436x1125, 2000/2436 =
                    // 0.821, so each side gets 0.0895 of a canvas roughly 1247 wide, about 112
                    // units.
                    float divisor = _canvasScaler.GetComponent<RectTransform>().sizeDelta.x;

                    float tempCanvasHeight = _height * (16.0f / 9.0f);
                    float tempAdjustedScreenWidth = tempCanvasHeight / _width;
                    float tempAmountToLetterbox = (1 - tempAdjustedScreenWidth) / 2.0f;
                    float scaleFactor = tempAmountToLetterbox * divisor;

                    // Each bar is instantiated at most once, then reused and reactivated on later
                    // updates. It is hidden, not destroyed, when it isn't needed.
                    if (_leftLetterbox == null)
                    {
                        _leftLetterbox = Instantiate(_leftLetterboxPrefab).GetComponent<RectTransform>();
                    }
                    _leftLetterbox.gameObject.SetActive(true);
                    _leftLetterbox.SetParent(transform);
                    // Placing the bar as the first sibling makes it draw behind the canvas's other
                    // children.
                    _leftLetterbox.SetAsFirstSibling();
                    _leftLetterbox.anchoredPosition = new Vector3(0, 0, 0);
                    _leftLetterbox.localScale = Vector3.one;
                    // Only the width is set from the computed amount. The vertical offsets are
                    // then zeroed so the bar's height follows its prefab anchors.
                    _leftLetterbox.sizeDelta = new Vector3(scaleFactor, 0);
                    _leftLetterbox.offsetMin = new Vector2(_leftLetterbox.offsetMin.x, 0);
                    _leftLetterbox.offsetMax = new Vector2(_leftLetterbox.offsetMax.x, 0);

                    if (_rightLetterBox == null)
                    {
                        _rightLetterBox = Instantiate(_rightLetterboxPrefab).GetComponent<RectTransform>();
                    }
                    _rightLetterBox.gameObject.SetActive(true);
                    _rightLetterBox.SetParent(transform);
                    _rightLetterBox.SetAsFirstSibling();
                    _rightLetterBox.anchoredPosition = new Vector3(0, 0, 0);
                    _rightLetterBox.localScale = Vector3.one;
                    _rightLetterBox.sizeDelta = new Vector3(scaleFactor, 0);
                    _rightLetterBox.offsetMin = new Vector2(_rightLetterBox.offsetMin.x, 0);
                    _rightLetterBox.offsetMax = new Vector2(_rightLetterBox.offsetMax.x, 0);
                }
            }
            else
            {
                // Letterboxing is off or the screen isn't wide, so any bars that already exist are
                // hidden.
                if (_leftLetterbox != null)
                {
                    _leftLetterbox.gameObject.SetActive(false);
                }
                if (_rightLetterBox != null)
                {
                    _rightLetterBox.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// DestroyImmediate also works in edit mode, where this component runs too. Clearing the
        /// prefab fields means no new bars can be created from this component afterwards.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_leftLetterbox != null)
            {
                DestroyImmediate(_leftLetterbox.gameObject);
            }
            if (_rightLetterBox != null)
            {
                DestroyImmediate(_rightLetterBox.gameObject);
            }
            _leftLetterboxPrefab = null;
            _rightLetterboxPrefab = null;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class SafeZoneAspectRatioHandler : AspectRatioHandler
    {
        /// <summary>
        /// Inset applied on each side on wide screens, in the canvas's units.
        /// </summary>
        const float _notchPadding = 65;
        RectTransform _canvasTransform;

        protected override void Awake()
        {
            // Looked up before base.Awake because base.Awake calls UpdateScreen, which reads the
            // parent size.
            _canvasTransform = FindCanvasUpHierarchy(transform);
            base.Awake();
        }

        public override void UpdateScreen()
        {
            base.UpdateScreen();
            SetPanelToSafeZone();
        }

        private void SetPanelToSafeZone()
        {
            var rectTransform = GetComponent<RectTransform>();
            if (_canvasTransform == null)
            {
                _canvasTransform = FindCanvasUpHierarchy(transform);
            }

            // On wide screens the panel is shifted by the padding and shrunk by twice the padding:
            // a parent 1247 wide gives a panel 1117 wide at x = 65. Otherwise it takes the
            // parent's full size at the origin.
            if (_isWide)
            {
                //Wide Aspect Ratio
                rectTransform.anchoredPosition = new Vector3(_notchPadding, 0, 0);
                rectTransform.sizeDelta = new Vector2(_canvasTransform.sizeDelta.x - (2 * _notchPadding), _canvasTransform.sizeDelta.y);
            }
            else
            {
                //Narrow Aspect Ratio
                rectTransform.anchoredPosition = new Vector3(0, 0, 0);
                rectTransform.sizeDelta = new Vector2(_canvasTransform.sizeDelta.x, _canvasTransform.sizeDelta.y);
            }
        }

        /// <summary>
        /// Walks up from the parent and returns the nearest ancestor that has a RectTransform,
        /// which need not be a Canvas. It returns null when no ancestor has one.
        /// </summary>
        private RectTransform FindCanvasUpHierarchy(Transform transform)
        {
            Transform parentTransform = transform.parent;
            if (parentTransform != null)
            {
                RectTransform parentRectTransform = parentTransform.GetComponent<RectTransform>();
                if (parentRectTransform != null)
                {
                    return parentRectTransform;
                }

                return FindCanvasUpHierarchy(parentTransform);
            }

            return null;
        }
    }
}
