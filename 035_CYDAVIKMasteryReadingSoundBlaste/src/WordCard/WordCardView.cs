/*
 * Drives the word card's visuals. In OnReady it reads WordCardViewData from the model, finds the
 * card, text and art child objects by their configured paths, and resets the local rotation. Every
 * other method either swaps the card art texture taken from the game data service or fires an
 * animator trigger, and all but GetTexture and SetTrigger depend on the view data, so OnReady must
 * run first. WordCardViewData is a fixed set of those paths, the trigger names, the texture
 * property name and the two art heights used for normal and bonus cards.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using TMPro;
using UnityEngine;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.WordCard {
    class WordCardView : View<IWordCardModel>, IWordCardView {
        [Inject] private IWaitPromiseService _waitPromiseService;

        public GameObject CardGo { get; private set; }
        public TextMeshPro TMPro { get; private set; }
        public GameObject CardArt { get; private set; }

        [Inject] private IGameDataService _gameDataService;

        [InjectReference] Animator _animator;
        [InjectReference] Transform _transform;

        WordCardViewData _viewData;

        public override void OnReady() {
            base.OnReady();
            // SetCardArt and the trigger methods that take their trigger names from the view data
            // read _viewData, so they fail with a null reference if called before this runs.
            _viewData = Model.ViewData;
            CardGo = _transform.GetChildGameObject(_viewData.CardGoPath, true);
            TMPro = _transform.GetChildGameObject(_viewData.TextMeshProPath, true).GetComponent<TextMeshPro>();
            CardArt = _transform.GetChildGameObject(_viewData.CardArtPath, true);
            _transform.localRotation = Quaternion.identity;
        }

        public Texture GetTexture(string word) {
            return _gameDataService.GetCardSprite(word).texture;
        }

        public void SetCardArt(string word) {
            var cardSprite = _gameDataService.GetCardSprite(word);
            // Renderer.material gives this renderer its own material instance, so setting the
            // texture property named by MainTextureString changes only this card.
            CardArt.GetComponent<Renderer>().material.SetTexture(_viewData.MainTextureString, cardSprite.texture);

            // Only an exact, lower-case "bonus" gets the bonus height. Any other word, including
            // "Bonus", gets the normal height.
            if (word == "bonus") {
                // localPosition returns a copy of the struct, so y is changed on the copy and
                // written back, which leaves x and z as they were.
                var v2 = CardArt.transform.localPosition;
                v2.y = _viewData.ImageArtBonusYPosition;
                CardArt.transform.localPosition = v2;
            } else {
                var v = CardArt.transform.localPosition;
                v.y = _viewData.ImageArtNormalYPosition;
                CardArt.transform.localPosition = v;
            }
        }
        
        public void Reset() {
            _animator.SetTrigger(_viewData.ResetTrigger);
        }

        public void SetTrigger(string trigger) {
            _animator.SetTrigger(trigger);
        }

        public void Wiggle() {
            _animator.SetTrigger(_viewData.WiggleTrigger);
        }

        public void CardUp(bool isBonus) {
            if (isBonus) {
                _animator.SetTrigger(_viewData.UpBonusTrigger);
            } else {
                _animator.SetTrigger(_viewData.UpTrigger);
            }
        }

        public void CardDown() {
            _animator.SetTrigger(_viewData.DownTrigger);
        }

        public void CardTransition(int variation) {
            // The variation is stored in the animator's RoundOutInt integer before the transition
            // trigger fires. Unlike the trigger names, this parameter name is fixed in code rather
            // than taken from the view data.
            _animator.SetInteger("RoundOutInt", variation);
            _animator.SetTrigger(_viewData.TransitionTrigger);
        }

        public void BonusTransition() {
            _animator.SetTrigger(_viewData.BonusTransitionTrigger);
        }

        public void CardShowText() {
            _animator.SetTrigger(_viewData.TextTrigger);
        }

        public void PushDown() {
            _animator.SetTrigger(_viewData.PushDownTrigger);
        }
    }
    
    /// <summary>
    /// Every property is set only in the constructor, so a card's paths, trigger names and heights
    /// stay fixed after it is created.
    /// </summary>
    class WordCardViewData {
        public string CardGoPath { get; private set; }
        public string TextMeshProPath { get; private set; }
        public string CardArtPath { get; private set; }
        public string TransitionTrigger { get; private set; }
        public string UpTrigger { get; private set; }
        public string UpBonusTrigger { get; private set; }
        public string DownTrigger { get; private set; }
        public string TextTrigger { get; private set; }
        public string PushDownTrigger { get; private set; }
        public string ResetTrigger { get; private set; }
        public string WiggleTrigger { get; private set; }
        public string MainTextureString { get; private set; }
        public float ImageArtNormalYPosition { get; private set; }
        public float ImageArtBonusYPosition { get; private set; }
        public string BonusTransitionTrigger { get; private set; }

        /// <summary>
        /// The parameter order differs from the property order: the trigger arguments run up, down,
        /// text, transition, and upBonusTrigger comes last, so callers passing arguments by
        /// position must follow this list.
        /// </summary>
        public WordCardViewData(string cardGoPath, string textMeshProPath, string cardArtPath,
                                string upTrigger, string downTrigger, string textTrigger,
                                string transitionTrigger, string pushDownTrigger,
                                string resetTrigger, string wiggleTrigger, string mainTextureString, 
                                float imageArtNormalYPosition, float imageArtBonusYPosition, 
                                string bonusTransitionTrigger, string upBonusTrigger
        ) {
            CardGoPath = cardGoPath;
            TextMeshProPath = textMeshProPath;
            CardArtPath = cardArtPath;
            UpTrigger = upTrigger;
            DownTrigger = downTrigger;
            TransitionTrigger = transitionTrigger;
            TextTrigger = textTrigger;
            PushDownTrigger = pushDownTrigger;
            ResetTrigger = resetTrigger;
            WiggleTrigger = wiggleTrigger;
            MainTextureString = mainTextureString;
            ImageArtNormalYPosition = imageArtNormalYPosition;
            ImageArtBonusYPosition = imageArtBonusYPosition;
            BonusTransitionTrigger = bonusTransitionTrigger;
            UpBonusTrigger = upBonusTrigger;
        }
    }
}
