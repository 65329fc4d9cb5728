/*
 * Declares the single interface through which gameplay drives the world: the dog, blurts, bones,
 * goal boxes, the card, the submit button, the helping hand and the score area. Setup receives
 * every external dependency in one call and returns a promise. Input comes back to callers only
 * through the five events, for blurt and bone drags, blurt state changes, and submit and card
 * clicks. Members that return IPromise can be chained by callers, while switches such as
 * SetAllBlurtsDraggableEnabled return void and take effect at once from the caller's view.
 */
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld.Data;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld
{
    internal interface IGameWorldController
    {
        IHelpingHandService HelpingHand { get; }
        bool IsCardClickable { get; set; }
        
        event DraggableEventHandler BlurtDragged;
        event BlurtStateChangedHandler BlurtStateChanged;
        event DraggableEventHandler BoneDragged;
        event ClickableEventHandler SubmitButtonClicked;
        event ClickableEventHandler CardClicked;
        
        /// <summary>
        /// Takes the root transform, world data, scene, content set, the materials for bones, cards
        /// and score cards, a colour blacklist, the desk collider and sound keys.
        /// </summary>
        IPromise Setup(
            Transform transform, 
            GameWorldData data, 
            IScene scene, 
            IContentSetPayload contentSet, 
            Material boneMaterial, 
            Material cardMaterial, 
            Material scoreCardMaterial, 
            string[] colorsBlacklist, BoxCollider deskCollider, 
            SFXKeys sfxKeys);
        
        void Pause();
        void Resume();

        // DOG
        IPromise WalkDogToRestPosition();
        void SetDogDividersVisibility(bool toShow);
        IPromise MakeDogPlayExpression(DogExpression expression);
        void EnableSeekBar(bool toEnable);
        IPromise PlaySeekBar(string word, bool isDirectionForward);
        
        // BLURT
        void GenerateBlurts(string[] soundIds, bool closeToEachOther = false);
        IBlurtController GetBlurtBySound(string soundId);
        IPromise WalkBlurtsToRestPositions(bool shouldLineUp = false);
        /// <summary>
        /// Takes a 2D screen position rather than a world point, like
        /// MoveBoneToScreenPosProjectedOnDefaultPlane does for bones.
        /// </summary>
        void MoveBlurtToScreenPosProjectedOnDefaultPlane(IBlurtController blurt, Vector2 screenPosition);
        IPromise WalkBlurtToDefaultPlane(IBlurtController blurt, bool alsoTranslateToDefaultRegion = false);
        IPromise JumpBlurtToDefaultPlane(IBlurtController blurt, float jumpStrength, float jumpDuration, bool alsoTranslateToDefaultRegion = false);
        void SetAllBlurtsDraggableEnabled(bool toEnable);
        void SetBlurtIdleBreaksEnabled(bool toEnable);
        /// <summary>
        /// The result is a bool paired with an int, the same shape as ShouldForceSnapBlurtToGoal in
        /// IValidityStrategy.
        /// </summary>
        KeyValuePair<bool, int> IsBlurtProjectedOnAnyGoalBox(IBlurtController blurt);
        /// <summary>
        /// By default every blurt is included, because onlyUnplacedBlurts is false, and
        /// randomizeTime is true.
        /// </summary>
        IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts = false, bool randomizeTime = true);
        void SetAllBlurtsStates(BlurtState state);
        IPromise PlayBlurtsLinking(bool toLink);
        /// <summary>
        /// Returns an array, matching IGoalBoxGroupController.GetBlurtPlacedStates, while the blurt
        /// getters below return List.
        /// </summary>
        IBlurtController[] GetBlurtPlacedStates();
        List<string> GetBlurtPlacedPhonemes();
        List<IBlurtController> GetAllBlurts();
        List<IBlurtController> GetUnplacedBlurts();
        IPromise MoveBlurtsToDogsBack();
        IPromise PlayBlurtUnison(string word);
        IPromise LeaveDogsBack(bool isSuccess);
        IPromise ShuffleBlurtsOrder(bool forward);
        /// <summary>
        /// Unlike MakeBlurtsPlayExpression, onlyUnplacedBlurts defaults to true here.
        /// </summary>
        IPromise SetBlurtsLookAtTarget(IBlurtController blurt, bool onlyUnplacedBlurts = true);
        
        // BONE
        IPromise GenerateBones(int count);
        void SetAllBonesDraggableEnabled(bool toEnable);
        void SetAllBonesKinematicEnabled(bool isKinematic);
        void MoveBoneToScreenPosProjectedOnDefaultPlane(IBoneController bone, Vector2 screenPosition);
        IPromise ReturnBoneToSpawnRegion(IBoneController bone);
        IBoneController GetRandomIdleBone();
        IBoneController GetTopIdleBone();
        IPromise ConsumeBoneInDogMouth(IBoneController bone);
        bool IsBoneProjectedOnDogMouth(IBoneController bone);

        // GOAL
        bool TryPlaceBlurtAtGoal(IBlurtController blurt, int index, float jumpStrength, out IBlurtController blurtToRemove, out IPromise lerpPromise, bool forceRemove = false);
        bool RemoveBlurtFromAnyGoal(IBlurtController blurt);
        IPromise PlayGoalVfx(int[] goalIndices, GoalBoxVfxType type);
        void StopAllGoalVfx();
        void StopGoalVfx(GoalBoxVfxType vfxType);
        
        // CARD
        void GenerateCard(string word, Sprite sprite);
        void MakeDogShowSpawnedCard();
        void SetCardState(CardState cardState);
        /// <summary>
        /// tweenDuration defaults to 0.2.
        /// </summary>
        IPromise MoveCardToRoundEndPosition(float tweenDuration = 0.2f);
        void DestroyCard();

        // SUBMIT BUTTON
        void SetSubmitButtonEnabled(bool toEnable, bool immediateChange = true);
        void PlaySubmitButtonAttractVfx(bool toPlay, bool stayLooping = false);
        
        // HELPING HAND
        IPromise HelpMoveBoneToMouth(IBoneController bone, bool alsoMoveBone = true);
        IPromise HelpMoveBlurtToGoal(IBlurtController blurt, int goalIndex);
        void HoverHelpingHandOnSubmitButton();
        IPromise HoverHelpingHandOnBlurt(IBlurtController blurt, bool loop = false);
        void CancelHelpingHandMovement();
        
        // EXTRA AREA
        IScoreBoardController ScoreBoard { get; }
        void ShowMainArea();
        void ShowLevelEndArea();
        IPromise PopulateCelebrationSequence();

        // UTILS
        void AnimateFirstSlot();
        void ResetFirstSlot();
    }
}
