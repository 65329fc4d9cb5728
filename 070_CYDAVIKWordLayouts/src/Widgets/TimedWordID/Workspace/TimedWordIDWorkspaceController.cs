/*
 * Runs a timed word-identification round on four lanes. StartLoop gives each lane's tile its first
 * word, plays the prompt voice-over and waits 1.5 seconds. Loop then launches every lane in random
 * order, and each lane relaunches itself until a scoreboard limit is reached or the loop is
 * paused. Tile view events drive play: at the flip point up to two tiles turn over and become
 * clickable, and at the hide point a flipped tile turns back and gets new data. Clicks are scored
 * against _correctWordTileData, and three wrong answers end with a demonstration in lane 1.
 */
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.Lane;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.WordTile;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.Workspace
{
    public sealed class TimedWordIDWorkspaceController : WorkspaceController<TimedWordIDWorkspaceData>
    {
        /// <summary>
        /// Supplies the per-lane tile views, the scoreboard and the shared last-launch time; every
        /// count this controller checks is read from here.
        /// </summary>
        [SerializeField]
        private TimedWordIDWorkspaceView _view;

        /// <summary>
        /// Fallback key that PlayVO uses when it is given a null or empty key.
        /// </summary>
        private const string _DefaultVOAddressableKey = "TimedWordID_Prompt_Global";

        /// <summary>
        /// Lanes are numbered 0 to 3, so there are four lanes. _MaxFlipCount caps how many tiles
        /// may be flipped at the same time.
        /// </summary>
        private const int _MinLaneIndex = 0;
        private const int _MaxLaneIndex = 3;
        private const int _MaxLaneCount = _MaxLaneIndex + 1;
        private const int _MaxFlipCount = 2;

        /// <summary>
        /// Seconds passed to ResumeMove after a click, in both the correct and incorrect branches.
        /// </summary>
        private const float _PauseDelay = 1f;

        /// <summary>
        /// Normal lane settings. LaunchWordTile keeps any two launches, across all lanes, at least
        /// LaneSpeed * BeforeLaunchingScale apart: 12.5 * 0.25 = 3.125 seconds.
        /// </summary>
        private static readonly LaunchData _LaunchData = new LaunchData
        {
            LaneSpeed = 12.5f,
            BeforeLaunchingScale = 0.25f
        };
        /// <summary>
        /// Settings for the demonstration run in TriggerEventFeedbackThree.
        /// </summary>
        private static readonly LaunchData _WA3LaunchData = new LaunchData
        {
            LaneSpeed = 2.5f,
            BeforeLaunchingScale = 1f
        };

        /// <summary>
        /// Clip played while the demonstration tile flips, before the target's correct-answer clip.
        /// </summary>
        private const string _WAF3GlobalVOAddressableKey = "TimedWordID_WAF3_Global";

        private ITemplatesAudioService _templatesAudioService;

        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        private InputBlockEvents _inputBlockEvents;
        private GameBlockEvent _gameBlockEvent;

        /// <summary>
        /// _isLoopRunning is set by StartLoop and cleared by StopLoop. _isPausing is polled by the
        /// lanes and by the flip and click handlers.
        /// </summary>
        private bool _isLoopRunning;
        private bool _isPausing;

        /// <summary>
        /// _maxCorrectCount is read from Data.CorrectCount in OnInit, after padding.
        /// _maxIncorrectCount is fixed at 3 there.
        /// </summary>
        private int _maxCorrectCount;
        private int _maxIncorrectCount;

        /// <summary>
        /// Non-null while a voice-over clip plays; OnPlayVOCompleted clears it. PlayVO uses it so
        /// only one clip plays at a time.
        /// </summary>
        private SoundPlayInstance _soundPlayInstance;

        /// <summary>
        /// The word whose prompt plays and whose tile counts as correct. It is set by
        /// SetInitialRandomizedWordTileDatas and changed only when a hidden tile receives new
        /// correct data.
        /// </summary>
        private WordTileData _correctWordTileData;
        /// <summary>
        /// Incremented when a hidden tile receives new correct data and decremented, never below
        /// zero, when one receives incorrect data.
        /// </summary>
        private int _correctWordTileDataCount;
        /// <summary>
        /// Correct data already answered. It is excluded when a new target is chosen and emptied by
        /// OnReset.
        /// </summary>
        private readonly List<WordTileData> _removedWordTileDatas = new();

        public event Action PlayPromptVOStart;
        public event Action PlayPromptVOEnd;
        /// <summary>
        /// Both events carry the wrong-answer count: 1 or 2 from PlayWAF1AndOr2, and 3 around the
        /// demonstration.
        /// </summary>
        public event Action<int> WAFStart;
        public event Action<int> WAFEnd;

        [Inject]
        public void InjectDependencies(
            GameBlockEvent gameBlockEvent,
            InputBlockEvents inputBlockEvents,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            ITemplatesAudioService templatesAudioService)
        {
            _gameBlockEvent = gameBlockEvent;
            _inputBlockEvents = inputBlockEvents;
            _cameraUtilities = cameraUtilitiesProvider;
            _templatesAudioService = templatesAudioService;
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription if OnInit runs more
        /// than once.
        /// </summary>
        protected override async UniTask OnInit()
        {
            Data.PadCorrectWordTileDatas();
            _maxCorrectCount = Data.CorrectCount;
            _maxIncorrectCount = 3;
            await _view.Init();

            _view.OnWordTileClicked -= OnWordTileClicked;
            _view.OnWordTileClicked += OnWordTileClicked;
        }

        protected override async UniTask OnDeinit()
        {
            await _view.Deinit();
        }

        /// <summary>
        /// Only the removed-word list is cleared here; scoreboard, tiles and loop flags are left as
        /// they are.
        /// </summary>
        public override async UniTask OnReset()
        {
            ResetRemovedWordTileDatas();
            await UniTask.CompletedTask;
        }

        public override bool IsInputValid()
        {
            return true;
        }

        public override async UniTask OnHighlightCorrectAnswer()
        {
            await UniTask.CompletedTask;
        }

        public override async UniTask OnHighlightWrongAnswer()
        {
            await UniTask.CompletedTask;
        }

        /// <summary>
        /// True only when the correct count equals the maximum exactly.
        /// </summary>
        public override bool IsCorrect()
        {
            return _view.Scoreboard.CorrectCount == _maxCorrectCount;
        }

        /// <summary>
        /// Returns after starting the round; it does not wait for the round to end. The guard stops
        /// a second StartLoop from running a parallel set of lanes.
        /// </summary>
        public async UniTask StartLoop()
        {
            if (IsLoopRunning())
            {
                return;
            }
            _isLoopRunning = true;
            SetInitialRandomizedWordTileDatas();
            // The prompt is not awaited, so the 1.5 second delay runs while it plays.
            PlayPromptVO().Forget();
            await Delay(1.5f);
            Loop().Forget();
        }

        /// <summary>
        /// Each lane task completes only when that lane hits a limit or a pause, so WhenAll waits
        /// for all four lanes to stop before the demonstration check and InvokeOnInputChange.
        /// </summary>
        private async UniTask Loop()
        {
            var launchPads = new List<UniTask>();

            foreach (var laneIndex in GetRandomLaneIndices())
            {
                launchPads.Add(LaunchWordTile(laneIndex));
            }

            await UniTask.WhenAll(launchPads);
            if (_view.Scoreboard.IncorrectCount == _maxIncorrectCount)
            {
                WAFStart?.Invoke(3);
                await TriggerEventFeedbackThree();
                WAFEnd?.Invoke(3);
            }
            InvokeOnInputChange();
        }

        /// <summary>
        /// With the flag cleared, the flip and click handlers ignore further events.
        /// </summary>
        public void StopLoop()
        {
            ToggleWordTileViewInteractivity(false);
            _isLoopRunning = false;
        }

        private bool IsLoopPausing()
        {
            return _isPausing;
        }

        private bool IsLoopRunning()
        {
            return _isLoopRunning;
        }

        /// <summary>
        /// Flip and click handlers ignore events while paused. A lane that finishes its run waits
        /// in LaunchWordTile until UnpauseLoop.
        /// </summary>
        public void PauseLoop()
        {
            _isPausing = true;
        }

        public void UnpauseLoop()
        {
            _isPausing = false;
        }

        public override async UniTask TriggerEvent(string eventName)
        {
            await UniTask.CompletedTask;
        }

        /// <summary>
        /// Waits 0.25 seconds and then replays the prompt. Feedback two does the same, and PlayVO
        /// drops the replay if another clip is still playing.
        /// </summary>
        private async UniTask TriggerEventFeedbackOne()
        {
            await Delay(0.25f);
            await PlayPromptVO();
        }

        private async UniTask TriggerEventFeedbackTwo()
        {
            await Delay(0.25f);
            await PlayPromptVO();
        }

        private async UniTask TriggerEventFeedbackThree()
        {
            // The demonstration uses the current correct target, the word last prompted, and
            // the tile in lane 1.
            var correctWordTileData = _correctWordTileData;
            // The hide and downhill handlers are detached so the tile keeps its demonstration data
            // and descends only on the explicit GoDownHill call below.
            var wordTileView = _view.GetWordTileView(1);
            var laneView = wordTileView.LaneView;
            wordTileView.Data = correctWordTileData;
            wordTileView.OnFlipPointReached -= OnWA3WordTileFlipPointReached;
            wordTileView.OnFlipPointReached += OnWA3WordTileFlipPointReached;
            wordTileView.OnHidePointReached -= OnWordTileHidePointReached;
            wordTileView.OnDownHillPointReached -= OnWordTileDownHillPointReached;
            // Clears the cancel state that CancelAllLanes set when the third wrong click reached
            // the limit.
            laneView.ToggleCancel(false);
            await laneView.LaunchToWA3Point(_WA3LaunchData);
            // Detached so that later normal launches of this tile do not repeat the demonstration
            // voice-over.
            wordTileView.OnFlipPointReached -= OnWA3WordTileFlipPointReached;
            await Delay(3f);
            wordTileView.GoDownHill();
            await laneView.DropInGutter(_WA3LaunchData);
        }

        /// <summary>
        /// Runs one lane: it waits for launch spacing, launches the tile, then awaits itself to
        /// relaunch. The lane task stays pending until a limit or a pause ends the chain.
        /// </summary>
        private async UniTask LaunchWordTile(int laneIndex)
        {
            // Polls until 3.125 seconds have passed since the last launch in any lane. For
            // example, a launch at t = 10.0 holds the next one until t = 13.125. A LastLaunchTime
            // of zero or less skips the wait.
            while (_view.LastLaunchTime > 0 && Time.time - _view.LastLaunchTime < _LaunchData.LaneSpeed * _LaunchData.BeforeLaunchingScale)
            {
                await UniTask.Delay(1);
            }
            _view.UpdateLastLaunchTime();

            var wordTileView = _view.GetWordTileView(laneIndex);
            var laneView = wordTileView.LaneView;
            // This runs on every relaunch, so each handler is removed before it is added to keep
            // one subscription per event.
            wordTileView.OnFlipPointReached -= OnWordTileFlipPointReached;
            wordTileView.OnFlipPointReached += OnWordTileFlipPointReached;
            wordTileView.OnHidePointReached -= OnWordTileHidePointReached;
            wordTileView.OnHidePointReached += OnWordTileHidePointReached;
            wordTileView.OnDownHillPointReached -= OnWordTileDownHillPointReached;
            wordTileView.OnDownHillPointReached += OnWordTileDownHillPointReached;
            wordTileView.OnEndPointReached -= OnWordTileEndPointReached;
            wordTileView.OnEndPointReached += OnWordTileEndPointReached;

            await laneView.Launch(_LaunchData);
            await UniTask.WaitWhile(IsLoopPausing);
            // The first lane to finish after a limit resets its tile and stops the loop. Each
            // other lane stops at this same check when its current run ends.
            if (IsExceededInputCount())
            {
                await wordTileView.Reset();
                StopLoop();
                return;
            }
            if (IsLoopPausing())
            {
                return;
            }
            await LaunchWordTile(laneIndex);
        }

        /// <summary>
        /// Sets every lane's cancel state. This is called when a click reaches a correct or
        /// incorrect limit.
        /// </summary>
        private void CancelAllLanes()
        {
            for (var laneIndex = _MinLaneIndex; laneIndex <= _MaxLaneIndex; laneIndex++)
            {
                var wordTileView = _view.GetWordTileView(laneIndex);
                var laneView = wordTileView.LaneView;
                laneView.ToggleCancel(true);
            }
        }

        /// <summary>
        /// Only while fewer than two tiles are flipped does a tile stop, flip and then become
        /// clickable. Tiles past the cap go by without being flipped here.
        /// </summary>
        private void OnWordTileFlipPointReached(WordTileView wordTileView)
        {
            if (!IsLoopRunning() || IsLoopPausing())
            {
                return;
            }

            if (GetWordTileFlippedCount() < _MaxFlipCount)
            {
                wordTileView.PauseMove();
                // The handler returns void, so the flip's completion is handled through its
                // awaiter's callback rather than awaited.
                wordTileView.FlipTile().GetAwaiter().OnCompleted(() =>
                {
                    wordTileView.ToggleInteractivity(true);
                    wordTileView.ResumeMove();
                });
            }
        }

        /// <summary>
        /// Clicks end at the hide point. Only a flipped tile is turned back and given new data once
        /// the flip finishes; an unflipped tile keeps its word.
        /// </summary>
        private void OnWordTileHidePointReached(WordTileView wordTileView)
        {
            wordTileView.ToggleInteractivity(false);
            if ((wordTileView.State & WordTileState.Flipped) != 0)
            {
                wordTileView.FlipTile().GetAwaiter().OnCompleted(() =>
                {
                    SetRandomizedNegatedWordTileData(wordTileView);
                });
            }
        }

        private void OnWordTileDownHillPointReached(WordTileView wordTileView)
        {
            wordTileView.GoDownHill();
        }

        private void OnWordTileEndPointReached(WordTileView wordTileView)
        {
        }

        /// <summary>
        /// The demonstration's voice-over clip and the flip start together. After both finish and
        /// no clip is playing, the target's correct-answer clip plays. A clip that starts while
        /// another plays is dropped by PlayVO.
        /// </summary>
        private async void OnWA3WordTileFlipPointReached(WordTileView wordTileView)
        {
            await UniTask.WhenAll
            (
                PlayVO(_WAF3GlobalVOAddressableKey),
                wordTileView.FlipTile()
            );
            await AwaitSoundPlayInstanceToComplete();
            PlayVO(_correctWordTileData.CorrectAnswerVO).Forget();
        }
        
        /// <summary>
        /// Clicks count only while the loop runs and is not paused; the clicked tile is disabled
        /// and held still before it is scored.
        /// </summary>
        private void OnWordTileClicked(WordTileView wordTileView)
        {
            if (!IsLoopRunning() || IsLoopPausing())
            {
                return;
            }
            wordTileView.ToggleInteractivity(false);
            wordTileView.PauseMove();
            if (wordTileView.Data.IsCorrect)
            {
                wordTileView.PlayCA().Forget();
                PlayCorrectSFX();
                // The answered word is kept out of future target choices, but _correctWordTileData
                // is unchanged, so the prompt below still names this word until a hidden tile gets
                // new correct data.
                RemoveWordTileData(wordTileView.Data);
                NextCycle(true);
                // Checked after NextCycle, so it sees the scoreboard as NextCycle left it;
                // reaching a limit cancels every lane instead of prompting again.
                if (IsExceededInputCount())
                {
                    CancelAllLanes();
                }
                else
                {
                    PlayPromptVO().Forget();
                    wordTileView.CancelMove();
                }
            }
            else
            {
                wordTileView.PlayWA().Forget();
                PlayIncorrectSFX();
                NextCycle(false);
                PlayWAF1AndOr2().Forget();
                if (IsExceededInputCount())
                {
                    CancelAllLanes();
                }
            }
            wordTileView.ResumeMove(_PauseDelay);
        }

        /// <summary>
        /// Goes straight to the audio service rather than through PlayVO, so the effect is not
        /// blocked by a playing voice-over.
        /// </summary>
        private void PlayCorrectSFX()
        {
            _templatesAudioService.PlayAudioUntilDone("SFXCorrectSubmit");
        }

        private void PlayIncorrectSFX()
        {
            _templatesAudioService.PlayAudioUntilDone("SFXIncorrectSubmit");
        }

        /// <summary>
        /// Only counts 1 and 2 have feedback steps. On a third wrong click, WAFStart(3) and
        /// WAFEnd(3) fire back to back here and fire again around the demonstration in Loop.
        /// </summary>
        private async UniTask PlayWAF1AndOr2()
        {
            WAFStart?.Invoke(_view.Scoreboard.IncorrectCount);
            switch (_view.Scoreboard.IncorrectCount)
            {
                case 1:
                    await TriggerEventFeedbackOne();
                    break;
                case 2:
                    await TriggerEventFeedbackTwo();
                    break;
            }
            WAFEnd?.Invoke(_view.Scoreboard.IncorrectCount);
        }

        /// <summary>
        /// Uses &gt;= so that counts past a limit also end the round.
        /// </summary>
        private bool IsExceededInputCount()
        {
            return _view.Scoreboard.CorrectCount >= _maxCorrectCount
                || _view.Scoreboard.IncorrectCount >= _maxIncorrectCount;
        }

        /// <summary>
        /// Counts lanes whose tile holds correct data and has the Clicked state flag.
        /// </summary>
        private int GetWordTileCorrectCount()
        {
            var wordTileClickedCount = 0;
            for (var laneIndex = 0; laneIndex < _MaxLaneCount; laneIndex++)
            {
                var wordTileView = _view.GetWordTileView(laneIndex);
                if (wordTileView.Data.IsCorrect && (wordTileView.State & WordTileState.Clicked) != 0)
                {
                    wordTileClickedCount++;
                }
            }
            return wordTileClickedCount;
        }

        /// <summary>
        /// Counts lanes whose tile has the Flipped flag; the flip handler compares this with
        /// _MaxFlipCount.
        /// </summary>
        private int GetWordTileFlippedCount()
        {
            var wordTileFlippedCount = 0;
            for (var laneIndex = 0; laneIndex < _MaxLaneCount; laneIndex++)
            {
                var wordTileView = _view.GetWordTileView(laneIndex);
                if ((wordTileView.State & WordTileState.Flipped) != 0)
                {
                    wordTileFlippedCount++;
                }
            }
            return wordTileFlippedCount;
        }

        /// <summary>
        /// The seed is whole seconds since startup, so two calls within the same second give the
        /// same lane order. Ordering by random keys shuffles the indices 0 to 3.
        /// </summary>
        private static IEnumerable<int> GetRandomLaneIndices()
        {
            var random = new System.Random((int)Time.realtimeSinceStartup);
            return Enumerable
                .Range(_MinLaneIndex, _MaxLaneCount)
                .OrderBy(x => random.Next());
        }

        private void ToggleWordTileViewInteractivity(bool active)
        {
            for (var laneIndex = _MinLaneIndex; laneIndex <= _MaxLaneIndex; laneIndex++)
            {
                var wordTileView = _view.GetWordTileView(laneIndex);
                wordTileView.ToggleInteractivity(active);
            }
        }

        private void SetRandomizedNegatedWordTileData(WordTileView wordTileView)
        {
            //If the wordTileView.Data is null, then skip.
            if (wordTileView.Data == null)
            {
                return;
            }
            var random = new System.Random();
            var wordTileData = wordTileView.Data;
            //If correctWordTileDataCount is at least 1 or the given wordTileData is correct, then get a random incorrect wordTileData.
            //Otherwise, get a random unremoved, correct wordTileData.
            if (_correctWordTileDataCount >= 1 || wordTileData.IsCorrect)
            {
                // Take(1).First() throws if IncorrectWordTileDatas is empty. Example: starting at
                // count 0, a flipped incorrect tile hides and gets a new correct target (count 1);
                // the next flipped tile to hide gets incorrect data (count 0).
                wordTileView.Data = Data.IncorrectWordTileDatas
                    .OrderBy(x => random.Next())
                    .Take(1)
                    .First();
                _correctWordTileDataCount = Mathf.Max(0, _correctWordTileDataCount - 1);
            }
            else
            {
                // Count() and Take(1).First() each enumerate this query again, so the chosen item
                // comes from a second shuffle of the same filtered set.
                var wordTileDatas = Data.CorrectWordTileDatas
                    .Where(x => !_removedWordTileDatas.Contains(x))
                    .Where(x => x != _correctWordTileData)
                    .OrderBy(x => random.Next());
                // If every other correct word has been removed or is the current target, the tile
                // gets the current target again and the count is unchanged.
                if (wordTileDatas.Count() == 0)
                {
                    wordTileView.Data = _correctWordTileData;
                }
                else
                {
                    wordTileView.Data = wordTileDatas.Take(1).First();
                    // The target changes here, so later prompts and the demonstration use this
                    // word.
                    _correctWordTileData = wordTileView.Data;
                    _correctWordTileDataCount++;
                }
            }
            Debug.Log($"<color=yellow>Was \"{wordTileData.Word}\", now it's \"{wordTileView.Data.Word}\"</color>");
        }

        /// <summary>
        /// Uses the same per-second seed as GetRandomLaneIndices.
        /// </summary>
        private IEnumerable<WordTileData> GetRandomizedWordTileDatas()
        {
            var random = new System.Random((int)Time.realtimeSinceStartup);
            return GetWordTileDatas().OrderBy(x => random.Next());
        }

        /// <summary>
        /// Shuffles the starting set and assigns one item per lane; indexing throws if fewer than
        /// four items are available. The correct item becomes the prompt target.
        /// </summary>
        private void SetInitialRandomizedWordTileDatas()
        {
            var wordTileDatas = GetRandomizedWordTileDatas()
                .Take(_MaxLaneCount)
                .ToArray();
            for (var laneIndex = _MinLaneIndex; laneIndex <= _MaxLaneIndex; laneIndex++)
            {
                var wordTileData = wordTileDatas[laneIndex];
                if (wordTileData.IsCorrect)
                {
                    _correctWordTileData = wordTileData;
                }
                var wordTileView = _view.GetWordTileView(laneIndex);
                wordTileView.Data = wordTileData;
            }
        }

        /// <summary>
        /// The first correct word plus the first three incorrect ones, so exactly one tile starts
        /// with correct data.
        /// </summary>
        private IEnumerable<WordTileData> GetWordTileDatas()
        {
            return Data.CorrectWordTileDatas
                .Take(1)
                .Concat(Data.IncorrectWordTileDatas.Take(3));
        }

        /// <summary>
        /// Lights the scoreboard slot at the current index with the answer's result and moves to
        /// the next slot; this is skipped once a limit is reached.
        /// </summary>
        private void NextCycle(bool isCorrect)
        {
            if (IsExceededInputCount() == false)
            {
                _view.ToggleScoreboardLight(_view.Scoreboard.Index, isCorrect);
                _view.Scoreboard.Index++;
            }
        }

        private void RemoveWordTileData(WordTileData wordTileData)
        {
            _removedWordTileDatas.Add(wordTileData);
        }

        private void ResetRemovedWordTileDatas()
        {
            _removedWordTileDatas.Clear();
        }

        /// <summary>
        /// A null or empty key falls back to the global prompt. A request made while a clip plays
        /// is dropped, not queued. The stored instance is cleared by the completion listener.
        /// </summary>
        private async UniTask PlayVO(string addressableKey)
        {
            if (string.IsNullOrEmpty(addressableKey))
            {
                addressableKey = _DefaultVOAddressableKey;
            }
            if (_soundPlayInstance != null)
            {
                return;
            }
            var soundPlayInstance = await _templatesAudioService.PlayAudio(addressableKey);
            _soundPlayInstance = soundPlayInstance;
            _soundPlayInstance.AddSoundCompleteListener(OnPlayVOCompleted);
        }

        /// <summary>
        /// Checks once per frame until the completion listener clears the current clip.
        /// </summary>
        private async UniTask AwaitSoundPlayInstanceToComplete()
        {
            while (_soundPlayInstance != null)
            {
                await UniTask.WaitForEndOfFrame();
            }
        }

        private void OnPlayVOCompleted(SoundPlayInstance soundPlayInstance)
        {
            _soundPlayInstance = null;
        }

        /// <summary>
        /// Does nothing when there is no target. If another clip is playing, PlayVO returns at
        /// once, so PlayPromptVOEnd fires right after PlayPromptVOStart.
        /// </summary>
        public async UniTask PlayPromptVO()
        {
            if (_correctWordTileData == null)
            {
                return;
            }
            PlayPromptVOStart?.Invoke();
            await PlayVO(_correctWordTileData.PromptVO);
            PlayPromptVOEnd?.Invoke();
        }

        /// <summary>
        /// Negative values are clamped to zero and seconds are converted to whole milliseconds; for
        /// example, 0.25 becomes 250 ms.
        /// </summary>
        private static async Task Delay(float delaySeconds)
        {
            await UniTask.Delay((int)(1000 * Mathf.Max(0f, delaySeconds)));
        }
    }
}
