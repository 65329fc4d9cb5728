/*
 * Controller for the pinball board. OnReady gathers the board's BlurtDropTarget children whose
 * GameObject names are DropTargetNames values and numbers them. It also wires clickables on the
 * done button, lever and five areas, plus a draggable on the lever, to this controller's events.
 * Most other members pass straight through to the view. Drop-target queries turn names and 1-based
 * flipper or shelf numbers into targets, using the BossTrigger set when player data says boss
 * game; the answer checks compare the SoundId of the blurt on each target with the player data's
 * target word, rhyme pairs and distractor. OnReady has to run before any target lookup and before
 * Dispose, which releases what OnReady created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.GameWorld;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    /// <summary>
    /// UpdateDoneButton invokes this with kill set to the opposite of readiness: true when the
    /// button has just turned off, false when it has just turned on.
    /// </summary>
    internal delegate void DoneButtonUpdateFunctionToCall(bool kill = false);

    /// <summary>
    /// Each value must match a drop target's GameObject name exactly, since OnReady keeps only
    /// children whose names Enum.IsDefined accepts, and that check is case-sensitive. Anchor and
    /// Dunk are redirected by GetDropTargetByName to Trigger1 and SlimeTrigger.
    /// </summary>
    internal enum DropTargetNames
    {
        Shelf1,
        Shelf2,
        Shelf3,
        Anchor,
        Trigger1,
        Trigger2,
        Trigger3,
        Trigger4,
        Dunk,
        SlimeTrigger,
        BossTrigger1,
        BossTrigger2,
        BossTrigger3,
        BossTrigger4
    }

    /// <summary>
    /// Drives the pinball board: forwards the view's animations and lights, owns the drop targets
    /// found under the board by their DropTargetNames, and judges what the blurts on them answer.
    /// </summary>
    internal class PinballMachineController : Controller<IPinballMachineModel, IPinballMachineView>, IPinballMachineController
    {
        [Inject] private IContainer _container;
        [Inject] private IClickableFactory _clickableFactory;
        [Inject] private IDraggableFactory _draggableFactory;
        [Inject] private IPlayerDataService _playerDataService;
        [Inject] private IGameCoroutineService _gameCoroutineService;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;

        /// <summary>
        /// Targets keyed by their parsed names and built in OnReady; until then it is null, so
        /// every name, flipper and shelf lookup needs OnReady first.
        /// </summary>
        private Dictionary<DropTargetNames, BlurtDropTarget> _dropTargets;
        /// <summary>
        /// Every clickable ForwardClicks creates, kept only so Dispose can release them.
        /// </summary>
        private List<IClickableController> _clickables;
        private IDraggableController _leverDraggable;
        /// <summary>
        /// Starts empty, so a Resume before any Pause re-enables nothing; Pause overwrites it with
        /// the animators it switched off.
        /// </summary>
        private Animator[] _pausedAnimators = new Animator[0];

        /// <summary>
        /// Raised by the clickables wired in OnReady with the clickable's own sender and arguments;
        /// with no subscriber the ?. call does nothing and the click is dropped.
        /// </summary>
        public event ClickableEventHandler DoneButtonClicked;
        public event ClickableEventHandler LeverClicked;
        public event DraggableEventHandler LeverDragged;
        public event ClickableEventHandler SlimeAreaClicked;
        public event ClickableEventHandler HomeAreaClicked;
        public event ClickableEventHandler ChimeArea0Level1Clicked;
        public event ClickableEventHandler ChimeArea0Level2Clicked;
        public event ClickableEventHandler ChimeArea1Clicked;

        /// <summary>
        /// Separate from the view's copy below. AnswerChanged and ChainedBlurtsReciteWords read it,
        /// so it must be set before either runs; Dispose clears both copies.
        /// </summary>
        public IGameWorldController WorldController { get; set; }

        public IGameWorldController ViewWorldController
        {
            get { return View.WorldController; }
            set { View.WorldController = value; }
        }

        public DoneButtonUpdateFunctionToCall DoneButtonActiveFunction { get; set; }

        /// <summary>
        /// The index of a target here is the number it was given, which is what AnswerChanged's
        /// targetSlot and the Anchor and Dunk zone numbers refer to.
        /// </summary>
        public BlurtDropTarget[] AllDropTargets { get; private set; }

        public override void OnReady()
        {
            base.OnReady();

            // Every drop target under the board is named after its DropTargetNames value; its
            // number is its index in AllDropTargets.
            AllDropTargets = View.MyTransform.GetComponentsInChildren<BlurtDropTarget>(true)
                .Where(target => Enum.IsDefined(typeof(DropTargetNames), target.name)).ToArray();
            // GetComponentsInChildren(true) also returns inactive children, so disabled targets
            // get numbers too. Enum.Parse cannot fail here because the Where kept only defined
            // names, but ToDictionary throws if two children share a name.
            _dropTargets = AllDropTargets.ToDictionary(target => (DropTargetNames)Enum.Parse(typeof(DropTargetNames), target.name));

            // Each target is injected, pointed back at this controller and numbered with its
            // index, so a target numbered i is always AllDropTargets[i]; the third target found,
            // for example, gets number 2.
            for (var i = 0; i < AllDropTargets.Length; i++)
            {
                _container.Inject(AllDropTargets[i]);
                AllDropTargets[i].PinballMachine = this;
                AllDropTargets[i].SetDropTargetNumber(i);
            }

            var data = Model.ViewData;
            _clickables = new List<IClickableController>();
            ForwardClicks(View.DoneButtonTransform.gameObject, (s, a) => DoneButtonClicked?.Invoke(s, a));
            ForwardClicks(View.LeverTransform.gameObject, (s, a) => LeverClicked?.Invoke(s, a));
            ForwardClicks(View.MyTransform.GetChildGameObject(data.Slimeareatransform), (s, a) => SlimeAreaClicked?.Invoke(s, a));
            ForwardClicks(View.MyTransform.GetChildGameObject(data.Homeareatransform), (s, a) => HomeAreaClicked?.Invoke(s, a));
            ForwardClicks(View.MyTransform.GetChildGameObject(data.Chimearea0level1transform), (s, a) => ChimeArea0Level1Clicked?.Invoke(s, a));
            ForwardClicks(View.MyTransform.GetChildGameObject(data.Chimearea0level2transform), (s, a) => ChimeArea0Level2Clicked?.Invoke(s, a));
            ForwardClicks(View.MyTransform.GetChildGameObject(data.Chimearea1transform), (s, a) => ChimeArea1Clicked?.Invoke(s, a));

            // The lever has a clickable above and a draggable here, so it feeds both LeverClicked
            // and LeverDragged.
            _leverDraggable = _draggableFactory.CreateDefault(View.LeverTransform.gameObject);
            _leverDraggable.Dragged += (s, a) => LeverDragged?.Invoke(s, a);
        }

        /// <summary>
        /// Wraps the object in a default clickable, subscribes the handler and records the
        /// clickable for Dispose; _clickables must already exist, which OnReady ensures before its
        /// first call.
        /// </summary>
        private void ForwardClicks(GameObject clickableObject, ClickableEventHandler handler)
        {
            var clickable = _clickableFactory.CreateDefault(clickableObject);
            clickable.ButtonClicked += handler;
            _clickables.Add(clickable);
        }

        /// <summary>
        /// Releases every clickable and the lever draggable and clears both world controller
        /// references; drop targets are left as they are and the clickable list is not emptied.
        /// </summary>
        public void Dispose()
        {
            foreach (var clickable in _clickables)
            {
                clickable.Dispose();
            }

            _leverDraggable.Dispose();
            WorldController = null;
            View.WorldController = null;
        }

        #region View forwarding

        public Transform MyTransform => View.MyTransform;
        public Transform LeverTransform => View.LeverTransform;
        public Transform DoneButtonTransform => View.DoneButtonTransform;
        public Transform DoneButtonLocator => View.DoneButtonLocator;
        public Transform GetLeftFlipperTransform => View.GetLeftFlipperTransform;
        public Transform GetRightFlipperTransform => View.GetRightFlipperTransform;
        public Transform GetSlimeFlipperTransform => View.GetSlimeFlipperTransform;
        public Animator RobotAnimator => View.RobotAnimator;
        public Transform RobotLocator => View.RobotLocator;
        public Transform RobotLocatorIntro => View.RobotLocatorIntro;
        public GameObject RobotRoot => View.RobotRoot;
        public GameObject IntroOutro => View.IntroOutro;
        public IBlurtController[] OutroBlurts => View.OutroBlurts;
        public Animator OutroSlime => View.OutroSlime;
        public bool DoneButtonEnabled => View.IsButtonEnabled;
        public int GetTotalSunrays => View.TotalSunrays;

        public void SetTrigger(PinballMachineAnimationNames name) => View.SetTrigger(name);
        public void SetSlimeTrigger(SlimeAnimationNames name) => View.SetSlimeTrigger(name);
        public void SetPuddleTrigger(PuddleAnimationNames name, int puddleNumber = 1) => View.SetPuddleTrigger(name, puddleNumber);
        public void SetFloat(PinballMachineAnimationNames name, float value) => View.SetFloat(name, value);
        public void SetBool(PinballMachineAnimationNames name, bool isOn) => View.SetBool(name, isOn);
        public void SetInt(PinballMachineAnimationNames name, int value) => View.SetInt(name, value);
        public void Reset() => View.Reset();
        public void ResetPuddles() => View.ResetPuddles();
        public bool IsCurrentTag(PinballMachineAnimationNames tag, string layerName) => View.IsCurrentTag(tag, layerName);
        public bool IsCurrentTag(SlimeAnimationNames tag, string layerName) => View.IsCurrentTag(tag, layerName);
        public string GetPinballMachineAnimString(PinballMachineAnimationNames animName) => View.GetPinballMachineAnimString(animName);
        public string GetSlimeAnimString(SlimeAnimationNames animName) => View.GetSlimeAnimString(animName);
        public string GetPuddleAnimString(PuddleAnimationNames animName) => View.GetPuddleAnimString(animName);
        public Transform GetBlurtShelfLocator(int fromNum) => View.GetBlurtShelfLocator(fromNum);
        public Transform GetBlurtTriggerLocator(int fromNum) => View.GetBlurtTriggerLocator(fromNum);
        public Transform GetBlurtDunkShelfLocator() => View.GetBlurtDunkShelfLocator();
        public Transform GetBlurtTubeLocator(int fromNum) => View.GetBlurtTubeLocator(fromNum);
        public Transform GetBlurtDoorLocator(int fromNum) => View.GetBlurtDoorLocator(fromNum);
        public Transform GetSunLocator() => View.GetSunLocator();
        public void SetButtonEnabled(bool on = true) => View.SetButtonEnabled(on);
        public IEnumerator<float> AddSunRay() => View.AddSunRay();
        public IEnumerator<float> AddSunRayBoss() => View.AddSunRayBoss();
        public void JustAddSunRay() => View.JustAddSunRay();
        public bool SunRaysAtMax() => View.SunRaysAtMax();
        public void PlayDunkSplashFX() => View.PlayDunkSplashFX();
        public void PlaySlimeGushFX() => View.PlaySlimeGushFX();
        public void PlaySlimeDetachFX() => View.PlaySlimeDetachFX();
        public void PlaySlimeSplashFX() => View.PlaySlimeSplashFX();
        public void LightExtraBright(int index, bool isOn) => View.LightExtraBright(index, isOn);
        public IEnumerator<float> StartIntroLightShow() => View.StartIntroLightShow();
        /// <summary>
        /// These three start the view's coroutines on the game coroutine service under fixed names,
        /// whereas StartIntroLightShow, AddSunRay and AddSunRayBoss return the enumerator for the
        /// caller to run.
        /// </summary>
        public void RunTutorialLightShow() => _gameCoroutineService.Run(View.TutorialLightShow(), "ST_TutorialLightShow");
        public void RunOutroLightShow() => _gameCoroutineService.Run(View.OutroLightShow(), "ST_OutroLightShow");
        public void StartOutroFailedLightShow() => _gameCoroutineService.Run(View.StartOutroFailedLightShow(), "ST_OutroFailedLightShow");

        /// <summary>
        /// The flippers of the level are placed together with its sun meter, before the intro
        /// launches any blurt.
        /// </summary>
        public void SetupSunAndLights(Texture slimeTexture, Color effectsColor, Texture slimeBitsTexture)
        {
            View.SetupFlippers();
            View.SetupSunAndLights(slimeTexture, effectsColor, slimeBitsTexture);
        }

        /// <summary>
        /// The view call is made before returning and the promise is already resolved, so chained
        /// steps do not wait for any light animation; the two Off methods below work the same way.
        /// </summary>
        public IPromise TurnAttractOn(LightAttracts lightToTurnOn, float? startDelay = null, float? cycleDuration = null, bool useFail = false, LightAttractTypes lightAttractType = LightAttractTypes.Telephone)
        {
            View.TurnAttractOn(lightToTurnOn, startDelay, cycleDuration, useFail, lightAttractType);
            return Promise.Resolved();
        }

        public IPromise TurnAttractOff(LightAttracts lightToTurnOff)
        {
            View.TurnAttractOff(lightToTurnOff);
            return Promise.Resolved();
        }

        public IPromise TurnAllAttractsOff()
        {
            View.TurnAllAttractsOff();
            return Promise.Resolved();
        }

        /// <summary>
        /// Pause stops the board's running animators; Resume restarts only those.
        /// </summary>
        public void Pause()
        {
            // Only enabled animators on active objects are collected, since
            // GetComponentsInChildren is called without true. Pause and Resume must alternate: a
            // second Pause finds the first batch already disabled and replaces the list without
            // them, so Resume then leaves that batch off.
            _pausedAnimators = View.GameObject.GetComponentsInChildren<Animator>().Where(animator => animator.enabled).ToArray();
            foreach (var animator in _pausedAnimators)
            {
                animator.enabled = false;
            }
        }

        public void Resume()
        {
            foreach (var animator in _pausedAnimators)
            {
                animator.enabled = true;
            }
        }

        #endregion

        #region Outro

        /// <summary>
        /// The outro blurts wait under the robot's blurt root until the outro plays them.
        /// </summary>
        public void SetOutroBlurts(IBlurtController[] blurts)
        {
            // Each blurt is reparented first, so the view receives blurts already under
            // OutroBlurtRoot.
            foreach (var blurt in blurts)
            {
                blurt.SetParent(View.OutroBlurtRoot);
            }

            View.SetOutroBlurts(blurts);
        }

        // the outro's objects are found under the board when the outro asks for them
        public GameObject[] OutroEffects => new[] { Model.ViewData.Outroeffect1, Model.ViewData.Outroeffect2, Model.ViewData.Outroeffect3,
            Model.ViewData.Outroeffect4, Model.ViewData.Outroeffect5, Model.ViewData.Outroeffect6 }.Select(path => View.MyTransform.GetChildGameObject(path)).ToArray();

        /// <summary>
        /// Like OutroEffects above, every read looks the child paths up again and returns a new
        /// array, here the Animator components of puddles 1 to 3 in that order.
        /// </summary>
        public Animator[] OutroPuddleAnimators => new[] { Model.ViewData.Outropuddleanimator1, Model.ViewData.Outropuddleanimator2, Model.ViewData.Outropuddleanimator3 }
            .Select(path => View.MyTransform.GetChildGameObject(path).GetComponent<Animator>()).ToArray();

        public void TurnOutroSlimeOn()
        {
            OutroSlime.gameObject.SetActive(true);
            View.MyTransform.GetChildGameObject(Model.ViewData.Robotslimesplashpath).SetActive(true);
        }

        public void TurnOutroPuddlesOn()
        {
            View.MyTransform.GetChildGameObject(Model.ViewData.Robotpuddlespath).SetActive(true);
        }

        public void SetOutroShadowEnabled(bool toEnabled)
        {
            View.MyTransform.GetChildGameObject(Model.ViewData.Robotshadowpath).SetActive(toEnabled);
        }

        #endregion

        #region Drop targets

        /// <summary>
        /// The anchor rides the first flipper and the dunk tank is the slime seat, so the callers
        /// reach one target under either name.
        /// </summary>
        public BlurtDropTarget GetDropTargetByName(DropTargetNames name)
        {
            // In every game, the boss game included, Anchor resolves to Trigger1 and Dunk to
            // SlimeTrigger, and any other name maps to itself. A missing name gives null, so a
            // child literally named Anchor or Dunk is numbered in AllDropTargets but never
            // returned here.
            var slot = name == DropTargetNames.Anchor ? DropTargetNames.Trigger1 : name == DropTargetNames.Dunk ? DropTargetNames.SlimeTrigger : name;
            return _dropTargets.TryGetValue(slot, out var target) ? target : null;
        }

        /// <summary>
        /// Flippers 1 to 4; the boss game has its own four on the board.
        /// </summary>
        private BlurtDropTarget[] MainFlipperTargets => _playerDataService.IsBossGame
            ? Targets(DropTargetNames.BossTrigger1, DropTargetNames.BossTrigger2, DropTargetNames.BossTrigger3, DropTargetNames.BossTrigger4)
            : Targets(DropTargetNames.Trigger1, DropTargetNames.Trigger2, DropTargetNames.Trigger3, DropTargetNames.Trigger4);

        /// <summary>
        /// Rebuilt on every read, as MainFlipperTargets is, where the boss flag is checked afresh
        /// each time; a missing shelf appears as a null element and keeps its position.
        /// </summary>
        private BlurtDropTarget[] ShelfTargets => Targets(DropTargetNames.Shelf1, DropTargetNames.Shelf2, DropTargetNames.Shelf3);

        private BlurtDropTarget SlimeTarget => GetDropTargetByName(DropTargetNames.SlimeTrigger);

        private BlurtDropTarget[] Targets(params DropTargetNames[] names) => names.Select(GetDropTargetByName).ToArray();

        /// <summary>
        /// 1-based, so number 1 reads index 0. Number 3 returns BossTrigger3 in the boss game and
        /// Trigger3 otherwise; numbers outside 1 to 4 throw IndexOutOfRangeException.
        /// </summary>
        public BlurtDropTarget GetDropTargetByTriggerNumber(int number) => MainFlipperTargets[number - 1];

        /// <summary>
        /// 1-based over shelves 1 to 3; other numbers throw.
        /// </summary>
        public BlurtDropTarget GetDropTargetByShelfNumber(int number) => ShelfTargets[number - 1];

        /// <summary>
        /// Because Anchor resolves to Trigger1, this is Trigger1's index in AllDropTargets, or -1
        /// when that target is missing; Trigger1 found fourth, for example, gives 3.
        /// </summary>
        public int AnchorDropZoneNumber => Array.IndexOf(AllDropTargets, GetDropTargetByName(DropTargetNames.Anchor));

        /// <summary>
        /// Likewise the SlimeTrigger target's index, or -1.
        /// </summary>
        public int DunkDropZoneNumber => Array.IndexOf(AllDropTargets, GetDropTargetByName(DropTargetNames.Dunk));

        /// <summary>
        /// Filters by index, so at most one target is dropped, and with a zone number of -1 nothing
        /// is removed; the zone number is recomputed for each element.
        /// </summary>
        public BlurtDropTarget[] DropTargetsMinusAnchor => AllDropTargets.Where((target, i) => i != AnchorDropZoneNumber).ToArray();

        public BlurtDropTarget[] DropTargetsMinusDunkTank => AllDropTargets.Where((target, i) => i != DunkDropZoneNumber).ToArray();

        // the anchor may go anywhere on the board except the dunk shelf
        public BlurtDropTarget[] AnchorDropTargets => DropTargetsMinusDunkTank;

        /// <summary>
        /// Null is never a flipper, and in the boss game only BossTrigger1 to 4 count.
        /// </summary>
        public bool IsDropTargetAMainFlipperTarget(BlurtDropTarget targetToCheck) => targetToCheck != null && MainFlipperTargets.Contains(targetToCheck);

        public bool IsDropTargetAShelfTarget(BlurtDropTarget targetToCheck) => targetToCheck != null && ShelfTargets.Contains(targetToCheck);

        public bool IsDropTargetASlimeTarget(BlurtDropTarget targetToCheck) => targetToCheck != null && targetToCheck == SlimeTarget;

        /// <summary>
        /// Analytics names: the shelves are home, the slime seat is slime, and the flippers are
        /// chime_0 (the boss game's right flipper, triggers 3 and 4, is chime_1).
        /// </summary>
        public string GetDropTargetDestinationName(BlurtDropTarget targetToCheck)
        {
            // Slime is checked first, then flipper, and everything else falls back to home,
            // including null and shelves. In the boss game, BossTrigger3 is at index 2 of
            // MainFlipperTargets and gives chime_1, while Trigger1 is no main flipper there and
            // gives home.
            if (IsDropTargetASlimeTarget(targetToCheck))
            {
                return "slime";
            }

            if (IsDropTargetAMainFlipperTarget(targetToCheck))
            {
                return _playerDataService.IsBossGame && Array.IndexOf(MainFlipperTargets, targetToCheck) >= 2 ? "chime_1" : "chime_0";
            }

            return "home";
        }

        /// <summary>
        /// Caches each target's colliders and gives it the big one.
        /// </summary>
        public void SetBlurtDropTargetColliders()
        {
            foreach (var target in AllDropTargets)
            {
                target.Init(null);
            }
        }

        public void ReleaseDropZones()
        {
            foreach (var target in AllDropTargets)
            {
                target.Reset();
            }
        }

        /// <summary>
        /// The blurt is placed on the first free shelf (not ignoreThisTarget) before it jumps
        /// there; null when every shelf is taken.
        /// </summary>
        public BlurtDropTarget FindEmptyShelf(IBlurtController blurt, bool ignoreAnswerChange = false, BlurtDropTarget ignoreThisTarget = null)
        {
            // Shelves are tried in order 1, 2, 3. If shelf 1 is taken and shelf 2 is passed as
            // ignoreThisTarget, shelf 3 receives the blurt; ignoreAnswerChange goes through to
            // AddBlurt.
            return PlaceOnFirstFree(ShelfTargets, blurt, ignoreThisTarget, ignoreAnswerChange);
        }

        public BlurtDropTarget LevelTwoFindEmptyTrigger(IBlurtController blurt, BlurtDropTarget ignoreThisTarget)
        {
            // Only the first two main flippers are tried, in order, and ignoreAnswerChange is
            // always false here; in the boss game these are BossTrigger1 and 2.
            return PlaceOnFirstFree(MainFlipperTargets.Take(2), blurt, ignoreThisTarget, false);
        }

        public bool IsThereATriggerSlotAvailable(BlurtDropTarget ignoreThisTarget)
        {
            // Applies the same freeness test as LevelTwoFindEmptyTrigger but only answers, placing
            // nothing.
            return MainFlipperTargets.Take(2).Any(target => !target.HasBlurt && target != ignoreThisTarget);
        }

        private static BlurtDropTarget PlaceOnFirstFree(IEnumerable<BlurtDropTarget> targets, IBlurtController blurt, BlurtDropTarget ignoreThisTarget, bool ignoreAnswerChange)
        {
            // The order of targets decides which free one wins. When none qualifies, nothing is
            // added and null is returned; every call from this class passes true as AddBlurt's
            // second argument.
            var free = targets.FirstOrDefault(target => target != null && !target.HasBlurt && target != ignoreThisTarget);
            free?.AddBlurt(blurt, true, ignoreAnswerChange);
            return free;
        }

        #endregion

        #region Answers

        private string TargetWord => _playerDataService.CurrentTargetWord;

        private static IBlurtController BlurtOn(BlurtDropTarget target) => target != null ? target.GetBlurtInUse() : null;

        /// <summary>
        /// Empty or missing targets are skipped, so the array can be shorter than the targets and
        /// positions shift: shelves holding A, nothing and C give [A, C].
        /// </summary>
        private static string[] SoundIdsOn(IEnumerable<BlurtDropTarget> targets) => targets.Select(BlurtOn).Where(blurt => blurt != null).Select(blurt => blurt.SoundId).ToArray();

        /// <summary>
        /// True when the two targets hold the two words of the pair, in either order.
        /// </summary>
        private static bool HoldsPair(BlurtDropTarget first, BlurtDropTarget second, List<string> pair)
        {
            // Both targets must be occupied and hold two different words the pair contains. With
            // the pair cat and hat, cat then hat or hat then cat gives true, while cat twice or
            // cat beside an empty target gives false. Membership is only tested with Contains, so
            // a longer list would accept any two distinct members.
            var words = SoundIdsOn(new[] { first, second });
            return words.Length == 2 && words[0] != words[1] && pair.Contains(words[0]) && pair.Contains(words[1]);
        }

        /// <summary>
        /// A missing target counts as unfilled because BlurtOn returns null for it; a count of 0
        /// gives true, as All over nothing does.
        /// </summary>
        private bool FlippersFilled(int count) => MainFlipperTargets.Take(count).All(target => BlurtOn(target) != null);

        // level one: the round's target word on a flipper means it rhymes...
        public bool TargetBlurtInRhymeZone() => MainFlipperTargets.Any(target => BlurtOn(target)?.SoundId == TargetWord);

        // ...and on the slime seat that it does not
        public bool TargetBlurtInSlimeZone() => BlurtOn(SlimeTarget)?.SoundId == TargetWord;

        /// <summary>
        /// Level two: flippers 1 and 2 must hold the first rhyme pair, and CurrentRhymePairs needs
        /// at least one entry or the indexing throws.
        /// </summary>
        public bool LevelTwoAreRhymingBlurtsOnAnswerFlippers() => HoldsPair(GetDropTargetByTriggerNumber(1), GetDropTargetByTriggerNumber(2), _playerDataService.CurrentRhymePairs[0]);

        /// <summary>
        /// Pairs are tied to flipper halves: flippers 1 and 2 must hold pair 0 and flippers 3 and 4
        /// pair 1, so the right words on the wrong half fail. The &amp;&amp; skips the second check
        /// once the first fails.
        /// </summary>
        public bool BossAreRhymingBlurtsOnAnswerFlippers() =>
            HoldsPair(GetDropTargetByTriggerNumber(1), GetDropTargetByTriggerNumber(2), _playerDataService.CurrentRhymePairs[0]) &&
            HoldsPair(GetDropTargetByTriggerNumber(3), GetDropTargetByTriggerNumber(4), _playerDataService.CurrentRhymePairs[1]);

        /// <summary>
        /// Looks only at the slime seat; a distractor on a flipper is found by FindNonRhymeBlurt
        /// instead.
        /// </summary>
        public bool LevelTwoAndBossIsNonRhymeBlurtOnDunkFlipper() => BlurtOn(SlimeTarget)?.SoundId == _playerDataService.CurrentDistractor;

        /// <summary>
        /// Says nothing about correctness: true whenever flippers 1 and 2 hold any blurts and the
        /// slime seat is empty.
        /// </summary>
        public bool Level2IsOnlySlimeSeatMissing() => FlippersFilled(2) && BlurtOn(SlimeTarget) == null;

        public bool BossIsOnlySlimeSeatMissing() => FlippersFilled(4) && BlurtOn(SlimeTarget) == null;

        /// <summary>
        /// Scans flippers in order and returns the first blurt holding the distractor, or null when
        /// none does.
        /// </summary>
        public IBlurtController FindNonRhymeBlurt() => MainFlipperTargets.Select(BlurtOn).FirstOrDefault(blurt => blurt != null && blurt.SoundId == _playerDataService.CurrentDistractor);

        public string[] GetCurrentFlipperConfiguration() => SoundIdsOn(MainFlipperTargets);

        /// <summary>
        /// Boss1 covers the first two flippers and Boss2 the rest; as in every configuration
        /// getter, empty flippers are left out.
        /// </summary>
        public string[] GetCurrentFlipperConfigurationBoss1() => SoundIdsOn(MainFlipperTargets.Take(2));

        public string[] GetCurrentFlipperConfigurationBoss2() => SoundIdsOn(MainFlipperTargets.Skip(2));

        public string[] GetShelfConfiguration() => SoundIdsOn(ShelfTargets);

        /// <summary>
        /// The board can be submitted once every answer slot of the level is taken: level one the
        /// target word on a flipper or the slime seat, level two both flippers and the seat, the
        /// boss game all four flippers and the seat. Only a change reaches DoneButtonActiveFunction.
        /// </summary>
        public void UpdateDoneButton()
        {
            // Level one is checked before the boss flag, and in level one other blurts on the
            // board are ignored. In level two, with flippers 1 and 2 filled but the seat empty,
            // ready is false; if the button was on, the view turns it off and
            // DoneButtonActiveFunction gets kill = true.
            var ready = _playerDataService.IsLevelOneGame
                ? TargetBlurtInRhymeZone() || TargetBlurtInSlimeZone()
                : FlippersFilled(_playerDataService.IsBossGame ? 4 : 2) && BlurtOn(SlimeTarget) != null;

            // Nothing is called when readiness already matches the view, so the callback fires
            // only on a change.
            if (ready == View.IsButtonEnabled)
            {
                return;
            }

            View.SetButtonEnabled(ready);
            DoneButtonActiveFunction?.Invoke(!ready);
        }

        /// <summary>
        /// A blurt placed on a flipper or the slime seat says its word.
        /// </summary>
        public void TryBlurtRecital(IBlurtController blurtThatWasPlaced, BlurtDropTarget cameFromThisTarget)
        {
            // Only the given target decides. A flipper or the slime seat makes the blurt speak; a
            // shelf, any other target or null does nothing. The duration PlayWord returns is not
            // waited on.
            if (IsDropTargetAMainFlipperTarget(cameFromThisTarget) || IsDropTargetASlimeTarget(cameFromThisTarget))
            {
                blurtThatWasPlaced.PlayWord();
            }
        }

        public void AnswerChanged(AnswerChangeEvent.EventType eventType, string blurtText, bool fireEvent = true, int targetSlot = -1, bool toSlime = false)
        {
            // With fireEvent false, nothing is built or sent.
            if (!fireEvent)
            {
                return;
            }

            // WorldController must be set by now. The boss configuration is cast to object so the
            // conditional has a common type for the event's single parameter.
            var gameplay = WorldController.SlimeTimeGameplayControllerBase;
            var answerChangeEvent = new AnswerChangeEvent(eventType, blurtText, _playerDataService.IsBossGame
                ? (object)gameplay.GetCurrentAnswerConfigurationBoss()
                : gameplay.GetCurrentAnswerConfigurationNonBoss());
            // toSlime wins. Otherwise a targetSlot of 0 or more names that target's destination,
            // and a negative slot means home. In the boss game, a slot numbering BossTrigger4
            // gives chime_1; a slot beyond AllDropTargets throws.
            answerChangeEvent.SetAnswerDropzone(toSlime ? "slime" : targetSlot >= 0 ? GetDropTargetDestinationName(AllDropTargets[targetSlot]) : "home");
            _learningAnalyticsService.AddAnalyticsEvent(answerChangeEvent);
        }

        #endregion

        #region Recitals

        public IEnumerator<float> BlurtsOnTriggerReciteWords(bool onset = false, bool wa = false) => ReciteWords(MainFlipperTargets.Select(BlurtOn), onset, wa);

        public IEnumerator<float> BlurtOnDunkReciteWord(bool onset = false, bool wa = false) => ReciteWords(new[] { BlurtOn(SlimeTarget) }, onset, wa);

        public IEnumerator<float> BlurtsOnShelfReciteWords(bool onset = false, bool wa = false) => ReciteWords(ShelfTargets.Select(BlurtOn), onset, wa);

        /// <summary>
        /// Reads WorldController's list at the call; which blurts it holds is read when the recital
        /// first runs, and null entries are skipped.
        /// </summary>
        public IEnumerator<float> ChainedBlurtsReciteWords(bool onset = false, bool wa = false) => ReciteWords(WorldController.ChainedBlurts, onset, wa);

        /// <summary>
        /// Each blurt says its word in turn; the next starts when the word has played.
        /// </summary>
        private IEnumerator<float> ReciteWords(IEnumerable<IBlurtController> blurts, bool onset, bool wa)
        {
            // Which blurt sits on each target is read with ToArray when the coroutine first runs,
            // not when it is created, and stays fixed after that. Each wait is the float PlayWord
            // returns: with words of 0.8 and 1.2 seconds, the second starts 0.8 seconds in and the
            // recital ends about 2 seconds after it began.
            foreach (var blurt in blurts.Where(blurt => blurt != null).ToArray())
            {
                yield return _gameCoroutineService.WaitForSeconds(blurt.PlayWord(onset, false, wa));
            }
        }

        public IPromise TapBlurtOnDropTarget(BlurtDropTarget dropTarget, bool onset = false)
        {
            var blurt = BlurtOn(dropTarget);
            // An empty or null target gives an already resolved promise; otherwise the wait
            // service runs over the duration PlayWord returns.
            return blurt == null ? Promise.Resolved() : _waitPromiseService.Run(blurt.PlayWord(onset));
        }

        public IEnumerator<float> MakeFlipperBlurtsAttract(float delay)
        {
            yield return _gameCoroutineService.WaitForSeconds(delay);

            // Flippers are read after the delay, so the blurts present then are the ones that
            // attract; every expression starts at once and none of their promises is waited on.
            foreach (var blurt in MainFlipperTargets.Select(BlurtOn).Where(blurt => blurt != null))
            {
                blurt.PlayExpression(BlurtExpression.Attraction);
            }
        }

        #endregion
    }
}
