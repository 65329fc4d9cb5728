/*
 * Sets up and updates one round's on-screen pieces (flies, prompt pictures and lilypads) from the
 * FrogFeederCoreModel, using sprites already loaded into the ImageLoader. Initialize must run
 * before any method that reads the model, images or animations. Flies are addressed either by
 * index, where the index equals a FlyPosition value, or by the word they carry, and lookups by
 * word take the first match. The fly and lilypad arrays may hold more controllers than a round
 * needs; the surplus game objects are deactivated.
 */
using System.Collections.Generic;
using Activities.FrogFeeder.Scripts.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{ 
    public class RoundController : MonoBehaviour
    {
        [SerializeField] private FlyController[] _flyControllers;
        [SerializeField] private PromptController[] _promptControllers;
        [SerializeField] private LilyPadController[] _lilyPadControllers;
        [SerializeField] private IslandAnimationController _islandAnimations;

        private FrogFeederAnimations _animations;
        /// <summary>
        /// Pause after closing each active pad: with three active pads, CloseLilyPads takes about
        /// 300 ms.
        /// </summary>
        private const int _lilyPadRippleDelayMs = 100;

        private FrogFeederCoreModel _model;
        private ImageLoader _imageLoader;

        public void Initialize(FrogFeederCoreModel model, ImageLoader imageLoader, FrogFeederAnimations animations)
        {
            _model = model;
            _imageLoader = imageLoader;
            _animations = animations;
        }

        /// <summary>
        /// First prompt whose Text equals text, or null when none does.
        /// </summary>
        public PromptController GetPromptControllerByWord(string text)
        {
            foreach (var controller in _promptControllers)
            {
                if (controller.Text == text)
                    return controller;
            }

            return null;
        }

        /// <summary>
        /// Deals the correct word and the distractors to flies in random order: each pass picks a
        /// remaining word at random for fly i and removes it. With one correct word and two
        /// distractors, flies 0 to 2 get one word each and any further flies are deactivated; the
        /// word count must not exceed the fly array length.
        /// </summary>
        public void AssignWordsToFlies()
        {
            var newList = new List<WordData>();

            newList.Add(_model.CurrentQuestionCorrectAnswerWord);
            newList.AddRange(_model.CurrentQuestionDistractorWords);
            
            int flyCount = newList.Count;
            SetFliesActive(flyCount);
            
            for (int i = 0; i < flyCount; i++)
            {
                var controller = _flyControllers[i];

                // With int arguments the upper bound is excluded, so the index always falls inside
                // the shrinking list.
                int randomIndex = Random.Range(0, newList.Count);
                var wordData = newList[randomIndex];

                controller.ChoiceText = wordData.Word;
                controller.SetImage(_imageLoader.GetLoadedImage(wordData.ImageAddress));

                newList.Remove(wordData);
            }
        }

        /// <summary>
        /// Reads every fly controller, active or not, so the returned array's length equals the
        /// number of fly controllers rather than the flies in play.
        /// </summary>
        public string[] GetFlyWords()
        {
            var words = new List<string>();
            
            foreach (var controller in _flyControllers)
                words.Add(controller.ChoiceText);

            return words.ToArray();
        }

        /// <summary>
        /// Pad i shows the image of word i; lilyPadWords must not be longer than the pad array.
        /// </summary>
        public void SetupLilyPads(WordData[] lilyPadWords)
        {
            SetLilyPadsActive(lilyPadWords.Length);

            for (int i = 0; i < lilyPadWords.Length; i++)
            {
                var controller = _lilyPadControllers[i];
                var word = lilyPadWords[i];
                
                controller.SetImage(_imageLoader.GetLoadedImage(word.ImageAddress));
            }
        }
        
        private void SetLilyPadsActive(int padsInUse)
        {
            for (int i = 0; i < _lilyPadControllers.Length; i++)
            {
                _lilyPadControllers[i].gameObject.SetActive(i < padsInUse);
            }
        }

        public void OpenLilyPad(int lilyPadIndex)
        {
            _lilyPadControllers[lilyPadIndex].OpenPad();
        }

        /// <summary>
        /// Closes active pads in array order, waiting the ripple delay after each; inactive pads
        /// are skipped without delay.
        /// </summary>
        public async UniTask CloseLilyPads()
        {
            foreach (var padController in _lilyPadControllers)
            {
                if (padController.gameObject.activeSelf)
                {
                    padController.ClosePad();
                    await UniTask.Delay(_lilyPadRippleDelayMs);
                }
            }
        }

        public void SetupPromptWords()
        {
            // Fills prompts by index, so the model must supply at least one prompt word per prompt
            // controller.
            var promptWords = _model.CurrentQuestionPromptWords;
            for (int i = 0; i < _promptControllers.Length; i++)
            {
                var controller = _promptControllers[i];
                var wordData = promptWords[i];

                controller.Text = wordData.Word;
                controller.PromptVoAddress = wordData.VoAddress;
                controller.SetImage(_imageLoader.GetLoadedImage(wordData.ImageAddress));
            }
        }

        public void DisplayPrompt(int promptIndex)
        {
            _promptControllers[promptIndex].DisplayImage();
        }
        
        private void SetFliesActive(int fliesToUse)
        {
            for (int i = 0; i < _flyControllers.Length; i++)
            {
                _flyControllers[i].gameObject.SetActive(i < fliesToUse);
            }
        }

        public FlyPosition GetPositionOfFlyFromText(string text)
        {
            // The array index is the FlyPosition value: 0 is TOP, 1 MID, 2 BOTTOM; no match yields
            // INVALID.
            for (int i = 0; i < _flyControllers.Length; i++)
            {
                if (_flyControllers[i].ChoiceText == text)
                    return (FlyPosition) i;
            }

            return FlyPosition.INVALID;
        }

        public void SetFlyCorrect(FlyPosition position, bool isCorrect)
        {
            int positionIndex = (int)position;
            _flyControllers[positionIndex].SetCorrectMaterial(isCorrect);
        }
        
        /// <summary>
        /// Selects the fly at position and deselects the rest; a position with no matching index,
        /// such as INVALID with three flies, deselects them all.
        /// </summary>
        public void SelectFly(FlyPosition position)
        {
            int positionIndex = (int)position;
            
            for (int i = 0; i < _flyControllers.Length; i++)
            {
                if (positionIndex == i)
                    _flyControllers[i].Select();
                else 
                    _flyControllers[i].Deselect();
            }
        }
        
        public void SetAllFliesHighlighted(bool isHighlighted)
        {
            foreach (var flyController in _flyControllers)
            {
                if (isHighlighted)
                    flyController.Select();
                else
                    flyController.Deselect();
            }
        }

        public void ShowAllFlies(bool showFlies = true)
        {
            _islandAnimations.ShowAllFlies(showFlies);
        }

        /// <summary>
        /// Resolves the correct fly's slot and passes it, with the model's current default round
        /// index, to HideOtherFlies.
        /// </summary>
        public void ShowOnlyCorrectAnswer(string correctAnswer)
        {
            var correctFlyPos = GetPositionOfFlyFromText(correctAnswer);
            _animations.HideOtherFlies(_model.State.CurrentDefaultRoundIndex, correctFlyPos);
        }

        public void ShowFly(string flyText)
        {
            var flyPos = GetPositionOfFlyFromText(flyText);
            _animations.ShowFly(_model.State.CurrentDefaultRoundIndex, flyPos);
        }
        
        /// <summary>
        /// Text-based form of SelectFly(FlyPosition): every fly whose ChoiceText matches is
        /// selected and all others are deselected.
        /// </summary>
        public void SelectFly(string text)
        {
            foreach (var controller in _flyControllers)
            {
                if (controller.ChoiceText == text)
                    controller.Select();
                else
                    controller.Deselect();
            }
        }
        
        /// <summary>
        /// Deselects only the first fly carrying text and leaves the rest unchanged.
        /// </summary>
        public void DeselectFly(string text)
        {
            foreach (var controller in _flyControllers)
            {
                if (controller.ChoiceText != text) continue;
                
                controller.Deselect();
                return;
            }
        }

        /// <summary>
        /// isCorrect is passed through but not read by IslandAnimationController.
        /// </summary>
        public async UniTask WaitUntilFrogIsDoneEating(bool isCorrect)
        {
            await _islandAnimations.WaitUntilFrogIsDoneEating(isCorrect);
        }
        
        public void DeselectFly(FlyPosition position)
        {
            _flyControllers[(int)position].Deselect();
        }
        
        public void DeselectAllFlies()
        {
            foreach (var flyController in _flyControllers)
            {
                flyController.Deselect();
            }
        }
    }
}
