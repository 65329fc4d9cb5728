/*
 * Displays a CellValue in a UI cell as trimmed text or as an image, and lets the cell be tinted
 * for highlighting. Init captures the image, highlight and text colors, and hiding and
 * unhighlighting later restore those colors, so Init has to run before UpdateView or UnHighlight.
 * UpdateView dispatches on Value.Type. The image is hidden by coloring it clear rather than by
 * deactivating it.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence
{
    public class DropZoneView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text = null;
        public Color TextColor;
        [SerializeField] private Image _image = null;
        [SerializeField] private Image _highlight = null;

        public Image Image => _image;

        public Color ImageColor
        {
            get => _imageColor;
            set => _imageColor = value;
        }
        
        public Rect SizeRect { get; private set; }

        public CellValue Value { get; } = new CellValue();

        private Color _imageColor;
        private Color _highlightColor;

        /// <summary>
        /// True only for a non-Empty cell whose Symbol or ImageAsset slot, when that is its type,
        /// is non-empty. A Text cell counts as active whatever IntValue holds, including 0.
        /// </summary>
        public bool IsActive =>
            Value.Type != CellType.Empty &&
            (Value.Type != CellType.Symbol || !string.IsNullOrEmpty(Value.StringValue)) &&
            (Value.Type != CellType.ImageAsset || !string.IsNullOrEmpty(Value.ImageAssetValue));

        [SerializeField]
        public GameObject DropPositionObject;

        public void Init()
        {
            // SizeRect stays a zero rect when no Canvas is found.
            SizeRect = new Rect();
            RectTransform rect = (RectTransform)transform;

            // The Canvas found here is used only to reach its root canvas, which PixelAdjustRect
            // needs to snap the rect to pixels.
            Canvas canvas = FindObjectOfType<Canvas>();
            if (canvas != null)
            {
                Canvas rootCanvas = canvas.rootCanvas;
                if (rootCanvas != null)
                {
                    SizeRect = RectTransformUtility.PixelAdjustRect(rect, rootCanvas);
                }
            }

            if (_image != null)
            {
                _imageColor = _image.color;
            }

            if (_highlight != null)
            {
                _highlightColor = _highlight.color;
            }

            TextColor = _text.color;
        }

        public void ToggleVisibility(bool active)
        {
            gameObject.SetActive(active);
        }
        
        public async UniTask UpdateView()
        {
            switch (Value.Type)
            {
                case CellType.Empty:
                    await UpdateView_Empty();
                    break;
                case CellType.Text:
                    await UpdateView_Integer();
                    break;
                case CellType.Symbol:
                    await UpdateView_Symbol();
                    break;
                case CellType.ImageAsset:
                    await UpdateView_ImageAsset();
                    break;
            }
        }

        /// <summary>
        /// Nothing is awaited, so the tint applies at once and stays until UnHighlight restores the
        /// color captured by Init.
        /// </summary>
        public async UniTask Highlight(Color color)
        {
            if (_highlight != null)
            {
                _highlight.color = color;
            }
        }

        public async UniTask UnHighlight()
        {
            if (_highlight != null)
            {
                _highlight.color = _highlightColor;
            }
        }

        private async UniTask UpdateView_Empty()
        {
            ToggleValueTypes(false);
        }

        private async UniTask UpdateView_Integer()
        {
            ToggleValueTypes(true);
            ToggleText(true);
            SetText(Value.ToString());
        }

        private async UniTask UpdateView_Symbol()
        {
            ToggleValueTypes(true);
            ToggleText(true);
            // The color is reset to TextColor on every symbol update, so a TextColor set before
            // UpdateView takes effect here.
            SetText(ProcessSymbolText(Value.StringValue));
            SetTextColor(TextColor);
        }

        private async UniTask UpdateView_ImageAsset()
        {
            ToggleValueTypes(true);
            // ToggleValueTypes(true) also turns the text on, so it is turned off again here to keep
            // old text from showing beside the image.
            ToggleText(false);
            ToggleImage(true);
        }

        private void ToggleValueTypes(bool active)
        {
            ToggleText(active);
            ToggleImage(active);
        }

        private void ToggleImage(bool active)
        {
            if (_image != null)
            {
                // Using Color.clear keeps the image object active, so layout does not change.
                // Showing it restores the color captured at Init, or the one set through
                // ImageColor.
                _image.color = active ? _imageColor : Color.clear;
            }
        }

        private void ToggleText(bool active)
        {
            if (_text != null)
            {
                _text.gameObject.SetActive(active);
            }
        }

        private void SetText(string text)
        {
            if (_text != null)
            {
                // Surrounding whitespace is trimmed. A null text passes through as null.
                var trimText = text?.Trim();
                _text.text = trimText;
            }
        }

        private void SetTextColor(Color color)
        {
            if (_text != null)
            {
                _text.color = color;
            }
        }
        
        /// <summary>
        /// Swaps ASCII operators for math glyphs, for example "3x4-2" becomes "3×4−2". Every
        /// lowercase x is replaced, not only those between numbers. A null input returns null,
        /// because ?. skips the whole chain.
        /// </summary>
        private static string ProcessSymbolText(string text)
        {
            return text
               ?.Replace("x", "×")
               .Replace("*", "×")
               .Replace("/", "÷")
               .Replace("-", "−");
        }
    }
}
