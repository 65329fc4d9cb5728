/*
 * Holds references to one token's UI pieces (text, images, label, drag root and animation
 * controller) together with its value fields, so other widget code can read and update the token
 * through a single component. UpdateView refreshes the text from IntValue and UpdateView_String
 * refreshes it from StringValue, both through SetText. The two answer methods start the token
 * animation.
 */
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.WordLayouts.Widgets.WordLabeler;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.WordLayouts
{
    public class RefCarrier : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;

        [SerializeField] private Image _image;
        
        [SerializeField] private Image _highlight;
        
        [SerializeField] private GameObject _dragRootObject;
        
        public Image DisplayedImage;

        [SerializeField] private TMP_Text _bucketLabelText;
        
        [SerializeField] private CVTokenAnimaitonController _cvTokenAnimation;

        public CVTokenAnimaitonController CvTokenAnimation => _cvTokenAnimation;

        public CVTockenType ToeknType;
        
        public string StringValue;

        public TMP_Text Text
        {
            get => _text;
            set => _text = value; 
        }

        public TMP_Text BucketLabelText
        {
            get => _bucketLabelText;
            set => _bucketLabelText = value; 
        }
        
        public int AnswerValue { get; set; }
        
        public int BucketItemCount { get; set; }

        public Sequence DOTweenSequence { get; set; }

        public Image Image => _image;

        public Image HighLightImage => _highlight;

        public GameObject DragRootObject => _dragRootObject;
        
        public int IntValue { get; set; }
        
        public bool TargetItem { get; set; }

        public async UniTask UpdateView()
        {
            await UpdateView_Integer();
        }
        
        public async UniTask UpdateView_String()
        {
            await SetText(StringValue);
        }

        private async UniTask UpdateView_Integer()
        {
            await SetText(IntValue.ToString());
        }

        /// <summary>
        /// The text is trimmed before display, and a null text stays null. Nothing happens if no
        /// text component is assigned. The method finishes synchronously and returns a completed
        /// task.
        /// </summary>
        public UniTask SetText(string text)
        {
            if (_text != null)
            {
                var txt = text?.Trim();

                _text.text = txt;
            }

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// This replaces the serialized drag root, so DragRootObject returns the given object from
        /// then on.
        /// </summary>
        public void SetRootDraggable(GameObject go)
        {
            _dragRootObject = go;
        }

        /// <summary>
        /// Starts the gleam with an argument of 1 and returns without waiting for the animation to
        /// finish.
        /// </summary>
        public async UniTask CorrectAnswer()
        {
            _cvTokenAnimation.PlayGleam(1f);
        }

        public async UniTask WrongAnswer(bool shouldPlay)
        {
            _cvTokenAnimation.PlayWiggle(1f);
        }
    }
}
