/*
 * Builds a real PinballMachineController over proxies and checks which placements of words it
 * counts as right in level one, level two and the boss, and when it enables the done button; the
 * last test makes blurts through the real BlurtFactory. Fake, a DispatchProxy, stands in for the
 * views, services and factories; Make creates one and can give it a member callback. Board feeds
 * one round of level data through GameDataService, wires the container, puts named BlurtDropTarget
 * objects under a root that the fake view hands out, and readies the controller; Place then drops
 * word blurts onto its targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using MaterialDictionary = CYDAVIK.Mastery.Reading.Shared.V1.Blurts.MaterialDictionary;
using MaterialInfo = CYDAVIK.Mastery.Reading.Shared.V1.Blurts.MaterialInfo;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// What the pinball board counts as a right answer in each SlimeTime level, judged by the
    /// game's own PinballMachineController over drop targets found by name under the board.
    /// </summary>
    public class SlimeTimeRulesTests
    {
        /// <summary>Stands in for views, services and blurts: answers the members named in the map, defaults elsewhere.</summary>
        public class Fake : DispatchProxy
        {
            /// <summary>
            /// Called with the member name, such as "get_SoundId", and its arguments; a null result
            /// falls through to the stored properties and then to the return type's default.
            /// </summary>
            public Func<string, object[], object> Members = (_, _) => null;
            public Dictionary<string, object> Properties = new Dictionary<string, object>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Every setter is stored rather than passed to Members: setting SoundId to "go"
                // stores Properties["SoundId"] = "go".
                if (method.Name.StartsWith("set_"))
                {
                    Properties[method.Name.Substring(4)] = args[0];
                    return null;
                }
                // Members wins over stored values; a getter with no Members answer returns what
                // its setter last stored, so Blurt("go").SoundId reads "go".
                var value = Members(method.Name, args) ?? (method.Name.StartsWith("get_") && Properties.TryGetValue(method.Name.Substring(4), out var stored) ? stored : null);
                // Non-void value types get a default instance such as false or 0, so
                // value-returning members never get null; reference types and void get null.
                return value ?? (method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null);
            }
        }

        private static T Make<T>(Func<string, object[], object> members = null)
        {
            // DispatchProxy.Create requires T to be an interface; the proxy is also a Fake, so
            // casting through object reaches its Members.
            var fake = DispatchProxy.Create<T, Fake>();
            if (members != null)
            {
                ((Fake)(object)fake).Members = members;
            }
            return fake;
        }

        private static IBlurtController Blurt(string word)
        {
            var blurt = Make<IBlurtController>();
            blurt.SoundId = word;
            return blurt;
        }

        /// <summary>
        /// Every value the board passes to DoneButtonActiveFunction, in call order; xUnit builds a
        /// new instance for each test, so each test starts with an empty list.
        /// </summary>
        private readonly List<bool> _doneButtonCalls = new List<bool>();

        /// <summary>
        /// A board whose drop targets are named after DropTargetNames, for a level that starts
        /// with the given round.
        /// </summary>
        private IPinballMachineController Board(string round)
        {
            var gameData = new GameDataService();
            // The round JSON becomes the only entry of round_data.
            gameData.SetLevelData(JsonConvert.DeserializeObject<LevelDataPayload>("{ \"round_data\": [ " + round + " ] }"));
            var container = new Container();
            container.Bind<IGameDataService>().FromFactoryMethod(_ => gameData);
            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();
            container.Bind<IClickableFactory>().FromFactoryMethod(_ => Make<IClickableFactory>((name, args) => Make<IClickableController>()));
            container.Bind<IDraggableFactory>().FromFactoryMethod(_ => Make<IDraggableFactory>((name, args) => Make<IDraggableController>()));
            container.Bind<IGameCoroutineService>().FromFactoryMethod(_ => Make<IGameCoroutineService>());
            container.Bind<IWaitPromiseService>().FromFactoryMethod(_ => Make<IWaitPromiseService>());
            container.Bind<ILearningAnalyticsService>().FromFactoryMethod(_ => Make<ILearningAnalyticsService>());
            container.Bind<IPinballMachineController>().To<PinballMachineController>();

            var playerData = container.Resolve<IPlayerDataService>();
            // Player data is reset for the level, advanced a round and reset for that round, in
            // this order; the singleton binding hands the controller this same prepared instance.
            playerData.ResetForLevel();
            playerData.TryProceedToNextRound();
            playerData.ResetForRound();

            var root = new GameObject("PinballMachine").transform;
            // One object per DropTargetNames value except Anchor and Dunk, each named after its
            // value, which is how trigger 3 of the boss comes to be named BossTrigger3.
            foreach (var name in Enum.GetNames(typeof(DropTargetNames)))
            {
                if (name != nameof(DropTargetNames.Anchor) && name != nameof(DropTargetNames.Dunk))
                {
                    new GameObject(name).AddComponent<BlurtDropTarget>().transform.SetParent(root);
                }
            }

            // GetUninitializedObject makes the view data without running a constructor, so all its
            // fields hold defaults.
            var viewData = (PinballMachineViewData)RuntimeHelpers.GetUninitializedObject(typeof(PinballMachineViewData));
            var board = container.Resolve<IPinballMachineController>();
            board.Model = Make<IPinballMachineModel>((name, args) => name == "get_ViewData" ? viewData : null);
            // Any view member ending in "Transform", and the done-button locator, returns the
            // root, so the controller looks its drop targets up by name under it.
            board.View = Make<IPinballMachineView>((name, args) => name.EndsWith("Transform") || name == "get_DoneButtonLocator" ? root : null);
            board.OnReady();
            // Assigned after OnReady, so the list holds only calls made during the tests' own
            // steps.
            board.DoneButtonActiveFunction = kill => _doneButtonCalls.Add(kill);
            return board;
        }

        private static void Place(BlurtDropTarget target, string word)
        {
            // Placement passes updateDoneButton: false and ignoreAnswerChanged: true; the
            // done-button test calls UpdateDoneButton itself after placing.
            target.AddBlurt(Blurt(word), updateDoneButton: false, ignoreAnswerChanged: true);
        }

        /// <summary>
        /// Level one sends one target word to a box: toe is marked as matching the anchor go, hi as
        /// not.
        /// </summary>
        private const string LevelOneRhymes = "{ \"action\": \"send_to_box\", \"anchor\": \"go\", \"target\": \"toe\", \"matches\": true }";
        private const string LevelOneSlimes = "{ \"action\": \"send_to_box\", \"anchor\": \"go\", \"target\": \"hi\", \"matches\": false }";
        /// <summary>
        /// Level two has one pair and one distractor; the boss has two pairs and one distractor.
        /// </summary>
        private const string LevelTwo = "{ \"action\": \"sort_rhyming\", \"rhyme_pairs\": [[\"cat\", \"hat\"]], \"distractor\": \"dog\" }";
        private const string Boss = "{ \"action\": \"boss_sort_rhyming\", \"rhyme_pairs\": [[\"cat\", \"hat\"], [\"pig\", \"wig\"]], \"distractor\": \"sun\" }";

        [Fact]
        public void LevelOne_TheTargetWordOnAFlipperRhymes_OnTheSlimeSeatItIsSlimed()
        {
            var board = Board(LevelOneRhymes);
            Place(board.GetDropTargetByName(DropTargetNames.Anchor), "go");
            Place(board.GetDropTargetByName(DropTargetNames.Shelf1), "toe");
            // A word left on Shelf1 counts as neither zone.
            Assert.False(board.TargetBlurtInRhymeZone() || board.TargetBlurtInSlimeZone());

            // Moves Shelf1's blurt onto trigger 2.
            board.GetDropTargetByTriggerNumber(2).AddBlurt(board.GetDropTargetByName(DropTargetNames.Shelf1).GetBlurtInUse(), false, true);
            Assert.True(board.TargetBlurtInRhymeZone());
            Assert.False(board.TargetBlurtInSlimeZone());
            // the anchor rides the first flipper: the board lists it first
            Assert.Equal(new[] { "go", "toe" }, board.GetCurrentFlipperConfiguration());

            board = Board(LevelOneSlimes);
            Place(board.GetDropTargetByName(DropTargetNames.SlimeTrigger), "hi");
            Assert.True(board.TargetBlurtInSlimeZone());
            Assert.False(board.TargetBlurtInRhymeZone());
            // Dunk reports the word that was placed on SlimeTrigger.
            Assert.Equal("hi", board.GetDropTargetByName(DropTargetNames.Dunk).GetBlurtInUse().SoundId);
        }

        [Fact]
        public void LevelTwo_RightWhenThePairIsOnTheFlippersAndTheDistractorIsSlimed()
        {
            var board = Board(LevelTwo);
            Place(board.GetDropTargetByTriggerNumber(1), "hat");
            Place(board.GetDropTargetByTriggerNumber(2), "cat");
            // With the pair on triggers 1 and 2, hat before cat, only the slime seat is left.
            Assert.True(board.Level2IsOnlySlimeSeatMissing());
            Place(board.GetDropTargetByName(DropTargetNames.SlimeTrigger), "dog");
            Assert.True(board.LevelTwoAreRhymingBlurtsOnAnswerFlippers() && board.LevelTwoAndBossIsNonRhymeBlurtOnDunkFlipper());

            board = Board(LevelTwo);
            Place(board.GetDropTargetByTriggerNumber(1), "cat");
            Place(board.GetDropTargetByTriggerNumber(2), "dog");
            Place(board.GetDropTargetByName(DropTargetNames.SlimeTrigger), "hat");
            Assert.False(board.LevelTwoAreRhymingBlurtsOnAnswerFlippers());
            Assert.False(board.LevelTwoAndBossIsNonRhymeBlurtOnDunkFlipper());
            // The distractor is found by its word, dog, wherever it sits, here on a flipper.
            Assert.Equal("dog", board.FindNonRhymeBlurt().SoundId);
        }

        [Fact]
        public void Boss_RightOnlyWhenEachFlipperHoldsItsOwnPair()
        {
            var board = Board(Boss);
            Place(board.GetDropTargetByTriggerNumber(1), "cat");
            Place(board.GetDropTargetByTriggerNumber(2), "hat");
            // Triggers 1 and 2 hold one pair, 3 and 4 the other.
            Place(board.GetDropTargetByTriggerNumber(3), "pig");
            Place(board.GetDropTargetByTriggerNumber(4), "wig");
            Assert.True(board.BossIsOnlySlimeSeatMissing());
            Place(board.GetDropTargetByName(DropTargetNames.SlimeTrigger), "sun");
            Assert.True(board.BossAreRhymingBlurtsOnAnswerFlippers() && board.LevelTwoAndBossIsNonRhymeBlurtOnDunkFlipper());
            // the boss game plays on its own four flippers
            Assert.Equal("BossTrigger3", board.GetDropTargetByTriggerNumber(3).name);

            board = Board(Boss);
            Place(board.GetDropTargetByTriggerNumber(1), "cat");
            // Each pair is split across the two flippers: all four rhyme words sit on flippers,
            // yet it is wrong.
            Place(board.GetDropTargetByTriggerNumber(2), "pig");
            Place(board.GetDropTargetByTriggerNumber(3), "hat");
            Place(board.GetDropTargetByTriggerNumber(4), "wig");
            Assert.False(board.BossAreRhymingBlurtsOnAnswerFlippers());
        }

        [Fact]
        public void DoneButton_OpensOnceEveryAnswerSlotOfTheLevelIsTaken()
        {
            var board = Board(LevelTwo);
            Place(board.GetDropTargetByTriggerNumber(1), "cat");
            Place(board.GetDropTargetByTriggerNumber(2), "hat");
            board.UpdateDoneButton();
            // With the slime seat still empty the board makes no call.
            Assert.Empty(_doneButtonCalls);

            Place(board.GetDropTargetByName(DropTargetNames.SlimeTrigger), "dog");
            board.UpdateDoneButton();
            // Filling the last slot makes exactly one call, passing false.
            Assert.Equal(new[] { false }, _doneButtonCalls);
        }

        /// <summary>
        /// Three blurt prefabs and three blurts a round: each new blurt still gets a prefab not among the newest two, so
        /// making the level's six blurts ends.
        /// </summary>
        [Fact]
        public void BlurtsAreMadeWhenARoundHasAsManyBlurtsAsThereArePrefabs()
        {
            IUnityMvcRequest request = null;
            // Every With... call returns the same request so a fluent chain stays on it; request
            // is declared first so the lambda can refer to it.
            request = Make<IUnityMvcRequest>((name, args) => name.StartsWith("With") ? request : null);
            var container = new Container();
            container.Bind<IUnityMvcRequestFactory>().FromFactoryMethod(_ => Make<IUnityMvcRequestFactory>((name, args) => request));
            container.Bind<IMvcFactory>().FromFactoryMethod(_ => Make<IMvcFactory>((name, args) => Make<IBlurtController>()));
            container.Bind<ILogService>().FromFactoryMethod(_ => Make<ILogService>());
            container.Bind<IPlayerDataService>().FromFactoryMethod(_ => Make<IPlayerDataService>());
            container.Bind<IBlurtFactory>().To<BlurtFactory>();
            var factory = container.Resolve<IBlurtFactory>();
            var materials = ScriptableObject.CreateInstance<MaterialDictionary>();
            // Five materials, keyed m0 to m4.
            materials.Entries = Enumerable.Range(0, 5).Select(i => new MaterialInfo { Key = "m" + i }).ToArray();
            factory.Setup(new[] { new GameObject("A"), new GameObject("B"), new GameObject("C") }, new GameObject("Blurts").transform, materials, new string[0]);

            // Run on the thread pool and waited on for 10 s, so a loop that never ends fails the
            // test instead of hanging it.
            var making = Task.Run(() => factory.CreateBlurts(null, 6, "gameplay", 3));

            Assert.True(making.Wait(TimeSpan.FromSeconds(10)), "the blurts were never made");
            Assert.Equal(6, making.Result.Length);
        }
    }
}
