/*
 * Renders the sound sheet: finds its card slot children, fills them as word cards are earned, and
 * sets the animator's speaker state. OnReady caches the model's view data and the animator.
 * LocateSoundCardTransforms must come after that and after WorldController is set, since it builds
 * child paths from Settings.TotalSlots. It also sizes the slot and word arrays that EarnWordCard,
 * ClearAllWordCards and WordsEarnedAtMax index into. The earned count doubles as the index of the
 * next free slot.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld;
using UnityEngine;

using CYDAVIK.Mastery.Reading.Utilities;
using TMPro;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet
{
    internal class SoundSheetView : View<ISoundSheetModel>, ISoundSheetView
    {
        [InjectReference]
        private Transform _transform;
        private SoundSheetViewData _viewData;
        /// <summary>
        /// Filled-slot count and next slot index; only EarnWordCard raises it and only
        /// ClearAllWordCards resets it.
        /// </summary>
        private int _wordsEarned;
        private Animator _animator;
        private Transform[] _soundSheetCardTransforms;

        public Transform MyTransform { get { return _transform; } }
        public Animator BlurtAnimator { get; private set; }
        public int WordsEarned { get { return _wordsEarned; } }

        public int TotalEntryAnims { get { return _viewData.TotalSoundRoundStartAnims; } }
        public string SoundRoundStartTriggerFormat { get { return _viewData.SoundRoundStartTriggerFormat; } }

        public IGameWorldController WorldController { get; set; } = null;

        public bool WordsEarnedAtMax()
        {
            return WordsEarned >= _soundSheetCardTransforms.Length;
        }
        public int GetNumberOfSlots()
        {
            return _soundSheetCardTransforms.Length;
        }

        /// <summary>
        /// Writes the slot count float on each call before toggling the speakers flag.
        /// </summary>
        public void SetSpeakers(bool on)
        {
            _animator.SetFloat(_viewData.SlotsFloat, WorldController.Settings.TotalSlots);
            _animator.SetBool(_viewData.SpeakersOnFlag, on);
        }
        public Transform SoundSheetBlurtTransformDummy { get; private set; }
        public Transform[] SoundSheetCardTransforms { get { return _soundSheetCardTransforms; } }
        public string[] SoundSheetCardWords { get; private set; }
        public int EarnWordCard(string word, Texture textureToAssign)
        {
            // A full sheet returns -1 and changes nothing; otherwise, with 0 earned, slot 0 is
            // filled and 1 returned.
            if (_wordsEarned >= _soundSheetCardTransforms.Length) { return -1; }

            _soundSheetCardTransforms[_wordsEarned].gameObject.SetActive(true);
            SoundSheetCardWords[_wordsEarned] = word;
            // Bonus cards show blank text; other cards show their word.
            _soundSheetCardTransforms[_wordsEarned].GetComponentInChildren<TextMeshPro>(true).text = word == "bonus" ? "" : word;
            GameObject obj = _soundSheetCardTransforms[_wordsEarned].GetChildGameObject(_viewData.CardImagePath, true);
            Renderer rendererOfObj = obj.GetComponent<Renderer>();
            // Renderer.material gives this renderer its own material instance, so the texture
            // change stays on this card.
            rendererOfObj.material.SetTexture(_viewData.MainTextureString, textureToAssign);
            // Bonus art and normal art use different local Y offsets from the view data.
            if (word == "bonus")
            {
                Vector3 pos = obj.transform.localPosition;
                pos.y = _viewData.ImageArtBonusYPosition;
                obj.transform.localPosition = pos;
            }
            else
            {
                Vector3 pos = obj.transform.localPosition;
                pos.y = _viewData.ImageArtNormalYPosition;
                obj.transform.localPosition = pos;
            }

            _wordsEarned++;
            return _wordsEarned;
        }
        public void ClearAllWordCards()
        {
            _wordsEarned = 0;
            for (int i = 0; i < _soundSheetCardTransforms.Length; ++i)
            {
                _soundSheetCardTransforms[i].gameObject.SetActive(false);
                // Slot words reset to "" because the sequences treat an empty word as the end of
                // the earned cards.
                SoundSheetCardWords[i] = "";
            }
        }

        public override void OnReady()
        {
            base.OnReady();
            _viewData = Model.ViewData;
            // The animator is taken from this view's own transform, and SetSpeakers drives it.
            _animator = _transform.GetOrAddComponent<Animator>();
        }

        public void LocateSoundCardTransforms()
        {
            // Counts consecutive children from index 0 until a path is missing; with children 0 to
            // 4 present, i ends at 5, and a gap stops the count early.
            int i = 0;
            while(true)
            {
                if (_transform.GetChildGameObject(string.Format(_viewData.CardTransformPathFormat, WorldController.Settings.TotalSlots, i), false) == null)
                    break;

                ++i;
            }

            _soundSheetCardTransforms = new Transform[i];
            SoundSheetCardWords = new string[i];
            for (int j = 0; j < _soundSheetCardTransforms.Length; ++j)
            {
                _soundSheetCardTransforms[j] = _transform.GetChildGameObject(string.Format(_viewData.CardTransformPathFormat, WorldController.Settings.TotalSlots, j), false).transform;
                // Slots start hidden and appear one by one through EarnWordCard.
                _soundSheetCardTransforms[j].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Constructor-set configuration for the view: child paths, texture and animator parameter
    /// names, and the card art Y positions.
    /// </summary>
    internal class SoundSheetViewData
    {
        public string CardTransformPathFormat { get; private set; }
        public string CardImagePath { get; private set; }
        public string BlurtDefaultDummyPath { get; private set; }
        public string MainTextureString { get; private set; }
        public float ImageArtNormalYPosition { get; private set; }
        public float ImageArtBonusYPosition { get; private set; }
        public string SoundRoundStartTriggerFormat { get; private set; }
        public int TotalSoundRoundStartAnims { get; private set; }
        public string SlotsFloat { get; private set; }
        public string SpeakersOnFlag { get; private set; }

        public SoundSheetViewData(string cardTransformPathFormat, string cardImagePath, string blurtDefaultDummyPath, string mainTextureString,
            float imageArtNormalYPosition, float imageArtBonusYPosition, string soundRoundStartTriggerFormat, int totalSoundRoundStartAnims, string slotsFloat, string speakersOnFlag)
        {
            CardTransformPathFormat = cardTransformPathFormat;
            CardImagePath = cardImagePath;
            BlurtDefaultDummyPath = blurtDefaultDummyPath;
            MainTextureString = mainTextureString;
            ImageArtNormalYPosition = imageArtNormalYPosition;
            ImageArtBonusYPosition = imageArtBonusYPosition;
            SoundRoundStartTriggerFormat = soundRoundStartTriggerFormat;
            TotalSoundRoundStartAnims = totalSoundRoundStartAnims;
            SlotsFloat = slotsFloat;
            SpeakersOnFlag = speakersOnFlag;
        }
    }
}
