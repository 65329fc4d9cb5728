/*
 * Presents one word tile. It holds the tile's animator parameter names, finds the tile's text
 * child once the view is ready and fires animator triggers on request. Static helpers turn a
 * zero-based slot or position number into a TileTrigger for drop-in, hop-away, bird reaction,
 * unused-position, door and move animations. Each helper falls back to its first value for input
 * outside its range. The animator and root transform arrive by reference injection, and OnReady
 * must run before Reset, because Reset reads the view data.
 */
using System;
using UnityEngine.UI;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using TMPro;
using DG.Tweening;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
    /// <summary>
    /// Animator parameter names for the tile's bool flags, reachable without an instance.
    /// </summary>
    struct Flags
    {
        public static string IsLooking = "IsLooking";
        public static string RunRight = "RunRight";
        public static string RunLeft = "RunLeft";
        public static string Celebrate = "Celebrate";
        public static string Drag = "Drag";
    }

    /// <summary>
    /// Animator parameter names and the text child path, passed in through WordTileModel.
    /// </summary>
    internal class WordTileViewData
    {
        public string ResetTrigger { get; private set; }

        public string TextGameObjectPath { get; private set; }
        public string IsLookingFlag { get; private set; }
        public string BlinkTrigger { get; private set; }
        public string BlendInt { get; private set; }
        public string RunRightFlag { get; private set; }
        public string RunLeftFlag { get; private set; }
        public string CelebrateFlag { get; private set; }
        public string WordTrigger { get; private set; }
        public string PhonemesTrigger { get; private set; }
        public string DisappointedTrigger { get; private set; }
        public string DragFlag { get; private set; }
        public string RunTrigger { get; private set; }
        public string StairsTrigger { get; private set; }
        public string PositionInt { get; private set; }
        public string StartPositionFloat { get; private set; }
        public string EnterTrigger { get; private set; }
        public string ToCuckooTrigger { get; private set; }


        /// <summary>
        /// All eighteen parameters are strings, so argument order is the only thing matching each
        /// value to its property.
        /// </summary>
        public WordTileViewData(string resetTrigger, string textGameObjectPath, string isLookingFlag, string blinkTrigger, string blendInt, string runRightFlag, string runLeftFlag, string celebrateFlag, string wordTrigger, string phonemesTrigger, string disappointedTrigger, string dragFlag, string runTrigger, string stairsTrigger, string positionInt, string startPositionFloat, string enterTrigger, string toCuckooTrigger)
        {
            ResetTrigger = resetTrigger;

            TextGameObjectPath = textGameObjectPath;
            IsLookingFlag = isLookingFlag;
            BlinkTrigger = blinkTrigger;
            BlendInt = blendInt;
            RunRightFlag = runRightFlag;
            RunLeftFlag = runLeftFlag;
            CelebrateFlag = celebrateFlag;
            WordTrigger = wordTrigger;
            PhonemesTrigger = phonemesTrigger;
            DisappointedTrigger = disappointedTrigger;
            DragFlag = dragFlag;
            RunTrigger = runTrigger;
            StairsTrigger = stairsTrigger;
            PositionInt = positionInt;
            StartPositionFloat = startPositionFloat;
            EnterTrigger = enterTrigger;
            ToCuckooTrigger = toCuckooTrigger;
        }

    }

    internal class WordTileView : View<IWordTileModel>, IWordTileView
    {
        #region injected members

        [InjectReference]
        private Animator _animator;

        [InjectReference]
        private Transform _transform;

        #endregion
        WordTileViewData _viewData;

        public GameObject SubmitButtonGo { get; private set; }
        public GameObject PendulumGameObject { get; private set; }
        public GameObject TextGameObject { get; private set; }


        public override void OnReady()
        {
            base.OnReady();

            _viewData = Model.ViewData;

            // Resolved once, by path under the root transform; TextGameObject stays null until
            // OnReady has run.
            TextGameObject = _transform.GetChildGameObject(_viewData.TextGameObjectPath);
        }

        /// <summary>
        /// Zero-based: 0 to 6 map to DropIn1 to DropIn7, so 3 gives DropIn4; any other value,
        /// including negatives, falls back to DropIn1.
        /// </summary>
        public static TileTrigger GetDropTileTriggerFromInt(int num)
        {
            switch (num)
            {
                case 0:
                    return TileTrigger.DropIn1;
                case 1:
                    return TileTrigger.DropIn2;
                case 2:
                    return TileTrigger.DropIn3;
                case 3:
                    return TileTrigger.DropIn4;
                case 4:
                    return TileTrigger.DropIn5;
                case 5:
                    return TileTrigger.DropIn6;
                case 6:
                    return TileTrigger.DropIn7;
                default:
                    return TileTrigger.DropIn1;
            }
        }

        /// <summary>
        /// 0 to 3 map to HopAway1 to HopAway4; other values give HopAway1.
        /// </summary>
        public static TileTrigger GetHopAwayTriggerFromInt(int num)
        {
            switch (num)
            {
                case 0:
                    return TileTrigger.HopAway1;
                case 1:
                    return TileTrigger.HopAway2;
                case 2:
                    return TileTrigger.HopAway3;
                case 3:
                    return TileTrigger.HopAway4;
                default:
                    return TileTrigger.HopAway1;
            }
        }

        /// <summary>
        /// 0 to 3 map to BirdReact1 to BirdReact4; out-of-range values give BirdReact1.
        /// </summary>
        public static TileTrigger GetBirdReactTriggerFromInt(int num)
        {
            switch (num)
            {
                case 0:
                    return TileTrigger.BirdReact1;
                case 1:
                    return TileTrigger.BirdReact2;
                case 2:
                    return TileTrigger.BirdReact3;
                case 3:
                    return TileTrigger.BirdReact4;
                default:
                    return TileTrigger.BirdReact1;
            }
        }

        /// <summary>
        /// 0 to 3 select UnusedPos1 to UnusedPos4, with UnusedPos1 as the fallback.
        /// </summary>
        public static TileTrigger GetUnusedHopTriggerFromInt(int num)
        {
            switch (num)
            {
                case 0:
                    return TileTrigger.UnusedPos1;
                case 1:
                    return TileTrigger.UnusedPos2;
                case 2:
                    return TileTrigger.UnusedPos3;
                case 3:
                    return TileTrigger.UnusedPos4;
                default:
                    return TileTrigger.UnusedPos1;
            }
        }
        /// <summary>
        /// 0, 1 and 2 give HopOutDoorL, HopOutDoorM and HopOutDoorR; anything else gives
        /// HopOutDoorL.
        /// </summary>
        public static TileTrigger GetHopOutDoorTriggerFromInt(int num)
        {
            switch (num)
            {
                case 0:
                    return TileTrigger.HopOutDoorL;
                case 1:
                    return TileTrigger.HopOutDoorM;
                case 2:
                    return TileTrigger.HopOutDoorR;
                default:
                    return TileTrigger.HopOutDoorL;
            }
        }
        /// <summary>
        /// 0, 1 and 2 give WAMoveLeft, WAMoveMid and WAMoveRight; other values give WAMoveLeft.
        /// Unlike the score tree's one-based idle lookup, these helpers count from 0.
        /// </summary>
        public static TileTrigger GetWAMoveTriggerFromInt(int num)
        {
            switch (num)
            {
                case 0:
                    return TileTrigger.WAMoveLeft;
                case 1:
                    return TileTrigger.WAMoveMid;
                case 2:
                    return TileTrigger.WAMoveRight;
                default:
                    return TileTrigger.WAMoveLeft;
            }
        }

        #region IWordTileView Methods

        /// <summary>
        /// Fires the reset trigger named in the view data, so OnReady must already have stored
        /// _viewData.
        /// </summary>
        public void Reset()
        {
            _animator.SetTrigger(_viewData.ResetTrigger);
        }

        /// <summary>
        /// Takes a raw parameter name, so callers can fire any trigger, not only those listed in
        /// WordTileViewData.
        /// </summary>
        public void SetTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }

        #endregion
    }
}
