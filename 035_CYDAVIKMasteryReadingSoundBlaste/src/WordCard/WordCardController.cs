/*
 * Controls one word card: it shows a word and its art on the view, plays card sounds, and raises
 * CardClicked when the card's clickable is pressed. OnReady must run before CardClickable is read,
 * because OnReady creates the clickable on View.CardGo. WorldController must be assigned before
 * CardUp, CardTransition or BonusTransition, since the sounds they play come from its settings.
 * Most of the other methods pass straight through to view methods that fire animator triggers.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using System;
using CYDAVIK.SpruceMVC.Core;
using TMPro;
using UnityEngine;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.WordCard {
    class WordCardController : Controller<IWordCardModel, IWordCardView>, IWordCardController {
        public Transform MyTransform { get; set; }
        public string CurrentWord { get; set; }
        /// <summary>
        /// Reads the clickable that OnReady creates, so it throws before OnReady has run.
        /// </summary>
        public bool CardClickable => _cardClickable.IsEnabled;
        public bool CardLocked { get; private set; }
        public event ClickableEventHandler CardClicked;

        [Inject] private IClickableFactory _clickableFactory;
        [Inject] protected IGameCoroutineService _gameCoroutineService;

        [Inject] protected IGameAudioService GameAudioService { get; private set; }

        public IGameWorldController WorldController { get; set; }
        private IClickableController _cardClickable;

        public WordCardController() {
            // An empty handler keeps CardClicked non-null, so OnCardClicked can raise it even when
            // nothing has subscribed.
            CardClicked = (x, y) => { };
        }

        public void Reset() {
            View.Reset();
        }

        public Texture GetTexture(string word) {
            return View.GetTexture(word);
        }

        public void Wiggle() {
            View.Wiggle();
        }
        
        public override void OnReady() {
            base.OnReady();
            _cardClickable = _clickableFactory.CreateDefault(View.CardGo);
            _cardClickable.ButtonClicked += OnCardClicked;
            _cardClickable.IsEnabled = true;
            // The clickable stays enabled and still raises CardClicked. CardLocked is a separate
            // flag that starts as locked and is changed only by EnableClicking.
            CardLocked = true;
        }

        private void OnCardClicked(object sender, ClickableEventArgs args) {
            CardClicked(this, args);
        }

        public void EnableClicking(bool enable) {
            CardLocked = !enable;
        }
        
        public void SetCardText(string word) {
            // CurrentWord is stored in lower case while the shown text keeps the original case.
            // For an exact, case-sensitive "bonus" the text is blanked, but the card art is still
            // set.
            CurrentWord = word.ToLower();
            View.TMPro.text = word == "bonus" ? "" : word;
            View.SetCardArt(word);
        }

        public void SetTrigger(string trigger) {
            View.SetTrigger(trigger);
        }

        public void CardUp(bool isBonus) {
            View.CardUp(isBonus);
            GameAudioService.Play(WorldController.Settings.SfxKeys.CardPop);
        }

        public void CardDown() {
            View.CardDown();
        }

        public void CardTransition(int variation) {
            View.CardTransition(variation);
            // The alternate pop sound plays after the default 1.4 s delay, run on the game
            // coroutine service so this call returns at once.
            _gameCoroutineService.Run(DelayedPopSound());
        }

        public void BonusTransition() {
            View.BonusTransition();
            _gameCoroutineService.Run(DelayedPopSound(0.4f));
        }

        public void CardShowText() {
            View.CardShowText();
        }

        public string GetWordString() {
            // For example, SetCardText("Cat") stores "cat", giving "card_vo_cat". This throws if
            // CurrentWord is null.
            return "card_vo_" + CurrentWord.ToLower();
        }

        public void PushDown() {
            View.PushDown();
        }

        IEnumerator<float> DelayedPopSound(float delay = 1.4f) {
            yield return _gameCoroutineService.WaitForSeconds(delay);
            GameAudioService.Play(WorldController.Settings.SfxKeys.CardPopAlt);
        }
    }
}
