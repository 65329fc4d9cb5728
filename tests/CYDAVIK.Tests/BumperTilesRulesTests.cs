/*
 * Drives single BumperTiles rounds outside any scene. The constructor wires a container of
 * DispatchProxy fakes, and builds a crane, Bitsy and an arena from bare GameObjects whose private
 * fields are set by reflection. StartRound then adds the cars and tiles for one target letter and
 * its distractors. Tap raises a car's tapped event through the handler its fake draggable
 * controller recorded, then ticks the engine loop so the round can react. Results are read from
 * the round's promise state, score and summary, and from the call strings the analytics fake
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.BumperTiles;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// BumperTiles rounds: a tapped car is right when its tile's letter is the target; the third right car ends
    /// the round; one slip still scores the round, two do not; on Easy a wrong car shows the letter and is no slip. Services around the round are recording fakes
    /// that answer at once; cars, tiles, crane and Bitsy are the game's own components.
    /// </summary>
    [Collection("EngineLoop")]
    public class BumperTilesRulesTests : IDisposable
    {
        /// <summary>
        /// Stands in for any service interface. Every call is logged and a return value is made up,
        /// so the round under test can continue without real audio, waits or animation.
        /// </summary>
        public class Fake : DispatchProxy
        {
            /// <summary>
            /// Static, so it outlives each test instance; the constructor clears it so a test never
            /// reaches a car from an earlier test. Keyed by the GameObject handed to the draggable
            /// factory, which is how Tap finds a car's controller.
            /// </summary>
            public static readonly Dictionary<GameObject, Fake> Draggables = new Dictionary<GameObject, Fake>();
            /// <summary>
            /// Each entry is the method name with its arguments joined by commas, e.g.
            /// Submit(False,Default,c,b); the tests compare against these exact strings.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Collects every handler subscribed to the proxied Dragged event; Tap invokes it to
            /// imitate a touch on the car.
            /// </summary>
            public Delegate Dragged;

            public static T Of<T>() => (T)Create(typeof(T));

            private static object Create(Type type) => DispatchProxy.Create(type, typeof(Fake));

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // A call with no arguments is logged as Name() rather than failing on a null
                // argument array.
                Calls.Add(method.Name + "(" + string.Join(",", args ?? new object[0]) + ")");
                // Subscribing to an event reaches the proxy as a call to add_Dragged; combining
                // instead of replacing keeps every subscriber.
                if (method.Name == "add_Dragged")
                {
                    Dragged = Delegate.Combine(Dragged, (Delegate)args[0]);
                }
                var type = method.ReturnType;
                if (type == typeof(void)) return null;
                // An already resolved promise lets any chain waiting on a sound, a wait or an
                // animation continue in the same frame.
                if (type == typeof(IPromise)) return Promise.Resolved();
                // Interface results become further fakes, so chained service calls never run into
                // null.
                if (type.IsInterface)
                {
                    var made = Create(type);
                    // Only draggable controllers are remembered, under the factory's first
                    // argument, which must be the car's GameObject.
                    if (type == typeof(IDraggableController)) Draggables[(GameObject)args[0]] = (Fake)made;
                    return made;
                }
                // Value types come back as their default, e.g. 0, false or Vector3.zero.
                if (type.IsValueType) return Activator.CreateInstance(type);
                // Other classes are built with their parameterless constructor when they have one;
                // string and classes without one come back null.
                return type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            }
        }

        private readonly Container _container = new Container();
        /// <summary>
        /// Kept as a field so Submits can read this fake's call log after the round has used it.
        /// </summary>
        private readonly IBumperTilesLearningAnalyticsReporter _analytics = Fake.Of<IBumperTilesLearningAnalyticsReporter>();
        private readonly BumperTilesArena _arena;
        private readonly List<BumperTilesCar> _cars = new List<BumperTilesCar>();
        /// <summary>
        /// Boss unless a test changes it, which it must do before StartRound, where the payload is
        /// initialised with it.
        /// </summary>
        private DifficultySetting _difficulty = DifficultySetting.Boss;

        public BumperTilesRulesTests()
        {
            // Reset both here and in Dispose so ticks and handlers from another test in the
            // EngineLoop collection cannot run during this one.
            EngineLoop.Reset();
            // Draggables is static, so entries from an earlier test would otherwise still be found
            // by Tap.
            Fake.Draggables.Clear();
            _container.Bind<IBumperTilesLearningAnalyticsReporter>(_analytics);
            _container.Bind<IBumperTilesAudioManager>(Fake.Of<IBumperTilesAudioManager>());
            _container.Bind<IBumperTilesInactivityService>(Fake.Of<IBumperTilesInactivityService>());
            _container.Bind<IHelpingHandService>(Fake.Of<IHelpingHandService>());
            _container.Bind<IUpdateService>(Fake.Of<IUpdateService>());
            _container.Bind<IWaitPromiseService>(Fake.Of<IWaitPromiseService>());
            _container.Bind<IShadowFactory>(Fake.Of<IShadowFactory>());
            _container.Bind<IDraggableFactory>(Fake.Of<IDraggableFactory>());
            _container.Bind<IAnimatedTextureFactory>(Fake.Of<IAnimatedTextureFactory>());
            _container.Bind<IWalkerFactory>(Fake.Of<IWalkerFactory>());
            _container.Bind<ILookAtService>(Fake.Of<ILookAtService>());
            _container.Bind<IRandomizedAnimationFactory>(Fake.Of<IRandomizedAnimationFactory>()).WithCategory("Tile");
            _container.Bind<ILookAtTargetFactory>(Fake.Of<ILookAtTargetFactory>()).WithCategory("Tile");
            _container.Bind<IJsonService>(new JsonService());
            _container.Bind<BumperTilesAudio>(new BumperTilesAudio());

            var crane = Make<BumperTilesCrane>("Crane");
            Set(crane, "_animator", crane.gameObject.AddComponent<Animator>());
            Set(crane, "_attachNodes", Enumerable.Range(0, 3).Select(i => Child(crane.transform, "Node" + i)).ToList());

            var checkmark = new GameObject("Checkmark");
            // Kept inactive so the checkmark's components do not wake up as a live object; it
            // serves only as the prefab Bitsy is given.
            checkmark.SetActive(false);
            var mark = checkmark.AddComponent<BumperTilesCheckmark>();
            Set(mark, "_greenCheckmark", Child(checkmark.transform, "Green"));
            Set(mark, "_greyCheckmark", Child(checkmark.transform, "Grey"));
            var bitsy = Make<BumperTilesBitsy>("Bitsy");
            var marks = Child(bitsy.transform, "Marks");
            Child(marks, "Mark0");
            Set(bitsy, "_nodeSetParents", new List<Transform> { marks });
            Set(bitsy, "_bitsyAnimator", bitsy.gameObject.AddComponent<Animator>());
            Set(bitsy, "_signAnimator", Child(bitsy.transform, "Sign").gameObject.AddComponent<Animator>());
            Set(bitsy, "_signLetter", Child(bitsy.transform, "Letter").gameObject.AddComponent<TextMeshPro>());
            Set(bitsy, "_checkmarkPrefab", mark);
            // Bitsy's blend values map b to 2, separate from the tiles' own BlendData, which maps
            // b to 1.
            Set(bitsy, "_blendValuesJson", new TextAsset("{\"blend_values\":{\"b\":2}}"));
            Set(bitsy, "_animatedTextureSetupDataJson", new TextAsset("{}"));

            _arena = new GameObject("Arena").AddComponent<BumperTilesArena>();
            Set(_arena, "_gameCamera", new GameObject("Camera").AddComponent<Camera>());
            Set(_arena, "_crane", crane);
            Set(_arena, "_bitsy", bitsy);
            _arena.Init(1);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        private T Make<T>(string name) where T : Component
        {
            var component = new GameObject(name).AddComponent<T>();
            // Fills the new component's dependencies from the container of fakes before any test
            // code calls into it.
            _container.Injector.Inject(component);
            return component;
        }

        private static Transform Child(Transform parent, string name)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent);
            return child;
        }

        private static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null) type = type.BaseType;
            type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private BumperTilesRound StartRound(string target, params string[] distractors)
        {
            // The round data goes through JSON with the payload's own keys, e.g. target b with
            // distractors c and d gives {"_target_key":"b","_distractors":{"set":["c","d"]}}.
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                ["_target_key"] = target,
                ["_distractors"] = new Dictionary<string, string[]> { ["set"] = distractors },
            });
            var roundData = JsonConvert.DeserializeObject<BumperTilesRoundDataPayload>(json);
            roundData.Init(_difficulty, 0);

            // Three cars for the target plus one per distractor: b with c and d gives five cars,
            // of which the tests find exactly three carrying b.
            for (var i = 0; i < 3 + distractors.Length; i++)
            {
                var car = Make<BumperTilesCar>("Car" + i);
                car.gameObject.AddComponent<BoxCollider>();
                foreach (var node in new[] { "_tileNode", "_vehicle", "_centerNode", "_widthNode", "_heightNode", "_spinTransform" })
                {
                    var child = Child(car.transform, node);
                    // _vehicle is stored as a GameObject, the other nodes as Transforms.
                    Set(car, node, node == "_vehicle" ? child.gameObject : child);
                }
                car.transform.Find("_vehicle").gameObject.AddComponent<Animator>();
                // Width and height nodes sit one unit from the car's origin along x and z, so they
                // are not at zero offset.
                car.transform.Find("_widthNode").localPosition = Vector3.right;
                car.transform.Find("_heightNode").localPosition = Vector3.forward;

                var tile = Make<BumperTilesTile>("Tile" + i);
                Child(tile.transform, "Text").gameObject.AddComponent<TextMeshProUGUI>();
                Child(tile.transform, "Rig");
                tile.Init(new TileSetupData("Rig", null, "Rig", "Rig", null, Vector3.zero, "", "", "", "", "", "", "", ""),
                    null, null, new BlendData(new Dictionary<string, int> { ["b"] = 1 }), null, new[] { ScriptableObject.CreateInstance<WalkStyle>(), ScriptableObject.CreateInstance<WalkStyle>() });
                car.Init(tile, target);
                _cars.Add(car);
            }

            var round = new BumperTilesRound();
            _container.Injector.Inject(round);
            // Cars are placed one unit apart along x, car i at (i, 0, 0).
            round.Setup(roundData, _cars, _cars.Select((c, i) => new Vector3(i, 0f, 0f)).ToList(), _arena);
            return round;
        }

        private void Tap(BumperTilesCar car)
        {
            // Only the drag type and a pointer event without an event system are filled in.
            var args = new DraggableEventArgs { DragType = DraggableEventArgs.EventType.TAPPED, PointerEventData = new PointerEventData(null) };
            // The handler was recorded by the fake controller made for this car's GameObject; a
            // car without a controller would throw KeyNotFoundException here.
            Fake.Draggables[car.gameObject].Dragged.DynamicInvoke(this, args);
            // 120 engine ticks let the round's frame-driven steps after the tap finish before the
            // next tap or assertion.
            for (var i = 0; i < 120; i++) EngineLoop.Tick();
        }

        /// <summary>
        /// Cast through object because the proxy is typed only as the analytics interface.
        /// </summary>
        private List<string> Submits() => ((Fake)(object)_analytics).Calls.Where(c => c.StartsWith("Submit(")).ToList();

        [Fact]
        public void ACarIsRightWhenItsLetterIsTheTargetAndTheThirdRightCarEndsTheRound()
        {
            var round = StartRound("b", "c", "d");
            var play = round.Play();
            // Letters are read after setup, so the target cars are found by letter, not by index.
            var targets = _cars.Where(c => c.Tile.Letter == "b").ToList();
            Assert.Equal(3, targets.Count);

            Tap(_cars.First(c => c.Tile.Letter == "c"));
            Tap(targets[0]);
            Tap(targets[1]);
            // Two right cars are not enough to end the round, so the Play promise is still
            // pending.
            Assert.Equal(PromiseState.Pending, play.State);
            // Each submit logs correctness, submit type, the tapped letter and the target; the
            // wrong c tap comes first.
            Assert.Equal(new[] { "Submit(False,Default,c,b)", "Submit(True,Default,b,b)", "Submit(True,Default,b,b)" }, Submits());

            Tap(targets[2]);
            Assert.Equal(PromiseState.Resolved, play.State);
            // A single slip, the c car, still scores the round 1.
            Assert.Equal(1, round.Score);
            Assert.Contains("\"slips\":[{\"letter\":\"c\"}]", JsonConvert.SerializeObject(round.GetSummary()));

            // A tap after the round resolved adds no submit: the count stays at four, the c tap
            // plus the three b cars.
            Tap(_cars.First(c => c.Tile.Letter == "d"));
            Assert.Equal(4, Submits().Count);
        }

        [Fact]
        public void TwoSlipsInARoundScoreNothing()
        {
            var round = StartRound("b", "c", "d");
            var play = round.Play();

            Tap(_cars.First(c => c.Tile.Letter == "c"));
            // A second wrong car, d, makes two slips in the round.
            Tap(_cars.First(c => c.Tile.Letter == "d"));
            foreach (var car in _cars.Where(c => c.Tile.Letter == "b").ToList())
            {
                Tap(car);
            }

            Assert.Equal(PromiseState.Resolved, play.State);
            // With two slips, three right cars still end the round, but it scores 0.
            Assert.Equal(0, round.Score);
        }

        [Fact]
        public void OnEasyAWrongCarShowsTheLetterAndIsNoSlip()
        {
            // Set before StartRound, because the payload's Init reads the difficulty there.
            _difficulty = DifficultySetting.Easy;
            var round = StartRound("b", "c", "d");
            var play = round.Play();

            Tap(_cars.First(c => c.Tile.Letter == "c"));
            Tap(_cars.First(c => c.Tile.Letter == "d"));
            foreach (var car in _cars.Where(c => c.Tile.Letter == "b").ToList())
            {
                Tap(car);
            }

            Assert.Equal(PromiseState.Resolved, play.State);
            // Two wrong taps on Easy still score 1, so neither counted as a slip.
            Assert.Equal(1, round.Score);
            // Each wrong car logs the letter's feedback once, so the c and d taps give two
            // entries.
            Assert.Equal(2, ((Fake)(object)_analytics).Calls.Count(c => c == "Feedback(The_Letter_b_Looks_Like_This,1)"));
            // On Easy the wrong tap is submitted with the FirstAttempt type rather than Default.
            Assert.Equal("Submit(False,FirstAttempt,c,b)", Submits()[0]);
        }
    }
}
