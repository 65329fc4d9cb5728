/*
 * Holds the pretest screen's UI camera, progress bar and three buttons. Init injects and
 * initializes the buttons and colours the progress bar, and FillProgressBar animates the bar's
 * value.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Interactable;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.Pretest
{
    public class PretestUIContainer : MonoBehaviour
    {
        [SerializeField]
        private Camera _uiCamera;
        public Camera UICamera { get { return _uiCamera; } }

        [SerializeField]
        Slider _progressBar;

        [SerializeField]
        Image _progressBarBorder;

        [SerializeField]
        Image _progressBarFill;

        [SerializeField]
        PretestButton _doneButton;
        public PretestButton DoneButton { get { return _doneButton; } }
        [SerializeField]
        PretestButton _iDontKnowButton;
        public PretestButton IDontKnowButton { get { return _iDontKnowButton; } }
        [SerializeField]
        PretestButton _repeatButton;
        public PretestButton RepeatButton { get { return _repeatButton; } }

        public void Init(IInjector injector, string progressBorderHex, string progressFillHex)
        {
            // Injection comes before each button's Init because Init uses the injected
            // interactable factory.
            injector.Inject(DoneButton);
            injector.Inject(IDontKnowButton);
            injector.Inject(RepeatButton);

            DoneButton.Init();
            IDontKnowButton.Init();
            RepeatButton.Init();
            _progressBar.value = 0;
            Color color1 = Color.white;
            Color color2 = Color.white;
            // The hex strings are expected without a leading '#', e.g. "FF8800" is parsed as
            // "#FF8800".
            ColorUtility.TryParseHtmlString("#" + progressBorderHex, out color1);
            ColorUtility.TryParseHtmlString("#" + progressFillHex, out color2);
            _progressBarBorder.color = color1;
            _progressBarFill.color = color2;
        }

        public void FillProgressBar(float percent)
        {
            // Tweens the slider over 0.5 s toward the value in the slider's own range; OutBack
            // easing overshoots slightly before settling.
            _progressBar.DOValue(percent, 0.5f).SetEase(Ease.OutBack);
        }
    }
}
