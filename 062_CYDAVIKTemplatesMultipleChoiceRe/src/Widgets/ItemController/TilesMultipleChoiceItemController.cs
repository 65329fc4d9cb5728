/*
 * Presents each option as a text tile built from its DisplayText and phoneme, and drives the
 * tile's outline and animations for select, unselect, correct, wrong and reveal. Except for
 * selection, animation changes go through PlayAnimation. PlayAnimation skips repeats, keeps Idle
 * from cutting off answer animations, and returns the tile to Idle before starting a new
 * animation.
 */
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemController
{
    public class TilesMultipleChoiceItemController : BaseMultipleChoiceItemController
    {
        private ITileFactory _tileFactory;

        public TileSize SpawnSize { get; private set; }
        
        [Inject]
        private void InjectDependencies(ITileFactory tileFactory)
        {
            _tileFactory = tileFactory;
        }
        
        public void SetTileSpawnSize(TileSize tileSize)
        {
            SpawnSize = tileSize;
        }

        protected override void AdditionalInit()
        {
            _tileFactory.ResetRandomlyExhaustiveColorList();
        }

        protected override async UniTask<GameObject> SpawnAdditionalChildObject(
            MultipleChoiceOption option, Vector3 scale)
        {
            var tileData = new TileData(option.DisplayText);
            tileData.Scale = scale;
            tileData.PhonemeType = option.PhonemeType;

            var tileModel = await _tileFactory.CreateTile(tileData, _optionSpawnParent);
            // Centres the tile on its parent, whatever position the factory gave it.
            tileModel.GameObject.transform.localPosition = Vector3.zero;

            return tileModel.GameObject;
        }

        /// <summary>
        /// The outline goes on first; SayWord plays only when the option has voice-over audio, and
        /// PersistentSelect only while the option is selected. These calls go to the tile directly,
        /// not through PlayAnimation.
        /// </summary>
        protected override async UniTask DoSelectionAction(MultipleChoiceInteractiveOption option)
        {
            var tileScript = option.gameObject.GetComponentInChildren<ITile>();
            tileScript.OuterLineActive = true;
            if (!string.IsNullOrEmpty(option.MultipleChoiceOption.VoiceOverAudio))
            {
                await tileScript.PlayAnimation(TilesAnimationType.SayWord);
            }
            
            if (option.IsSelected)
            {
                await tileScript.PlayAnimation(TilesAnimationType.PersistentSelect);
            }
        }

        /// <summary>
        /// The Idle request is dropped if the tile is showing a correct or wrong answer animation.
        /// </summary>
        protected override async UniTask DoUnselectAction(MultipleChoiceInteractiveOption option)
        {
            option.gameObject.GetComponentInChildren<ITile>().OuterLineActive = false;
            await PlayAnimation(option, TilesAnimationType.Idle);
        }

        protected override async UniTask DoCorrectAnswerAction(MultipleChoiceInteractiveOption option)
        {
            await PlayAnimation(option, TilesAnimationType.CorrectAnswer);
        }

        protected override async UniTask DoWrongAnswerAction(MultipleChoiceInteractiveOption option)
        {
            await PlayAnimation(option, TilesAnimationType.WrongAnswer);
        }

        /// <summary>
        /// The outline is on only for the length of the correct-answer animation; a missing tile is
        /// skipped.
        /// </summary>
        protected override async UniTask DoShowCorrectAnswerAction(MultipleChoiceInteractiveOption option)
        {
            var tileScript = option.gameObject.GetComponentInChildren<ITile>();
            if (tileScript != null)
            {
                tileScript.OuterLineActive = true;
                await PlayAnimation(option, TilesAnimationType.CorrectAnswer);
                tileScript.OuterLineActive = false;
            }
        }

        /// <summary>
        /// Does nothing if the tile already plays the requested type. An Idle request is ignored
        /// during CorrectAnswer or WrongAnswer, and any other current type except Idle and None
        /// first returns to Idle. Example: with WrongAnswer playing and CorrectAnswer requested,
        /// Idle plays and then CorrectAnswer. With CorrectAnswer playing and Idle requested, it
        /// returns without change.
        /// </summary>
        private async UniTask PlayAnimation(MultipleChoiceInteractiveOption option, TilesAnimationType animationType)
        {
            var tileScript = option.gameObject.GetComponentInChildren<ITile>();
            if (animationType != tileScript.CurrentAnimationType)
            {
                //Ignore this animation if it would interrupt the celebration or frustration animations
                if (animationType == TilesAnimationType.Idle)
                {
                    if (tileScript.CurrentAnimationType == TilesAnimationType.CorrectAnswer ||
                        tileScript.CurrentAnimationType == TilesAnimationType.WrongAnswer)
                    {
                        return;
                    }
                }

                if (tileScript.CurrentAnimationType != TilesAnimationType.Idle &&
                    tileScript.CurrentAnimationType != TilesAnimationType.None)
                {
                    await tileScript.PlayAnimation(TilesAnimationType.Idle);
                }
                
                await tileScript.PlayAnimation(animationType);
            }
        }
    }
}
