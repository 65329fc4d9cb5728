/*
 * Runs the GameSdk's start path from a JSON packet to a game, a scene and an entity, plus the
 * session start, coroutine waiting and the offline activity service. The constructor fills an app
 * container with one DispatchProxy fake per service the SDK may resolve; each fake records its
 * calls and answers at once with a resolved promise or a default. Three fakes answer specially:
 * the CDN's GetText returns Packet, the scene service reports "ReadingGame" and the transition
 * service reports the ending finished. SdkFactory has to run before anything is resolved from the
 * SDK, so that its container inherits these bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CYDAVIK.ActivityFramework;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ActivityServices.V1.Payloads;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Entities;
using CYDAVIK.GameSdk.V1.Factories.Exceptions;
using CYDAVIK.GameSdk.V1.Games;
using CYDAVIK.GameSdk.V1.Games.Exceptions;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Mock;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.ApiServices;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.Games;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.Manifests;
using CYDAVIK.Mastery.Reading.SceneServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TransitionServices;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The GameSdk's rules on the app's start path: the game feature handler loads a packet, the game
    /// factory makes the game, LoadScene(0) makes the reading scene, which starts the session and has
    /// the entity factory make its entity with its components. Services outside the SDK are
    /// recording fakes that answer at once.
    /// </summary>
    [Collection("EngineLoop")]
    public class GameSdkTests : IDisposable
    {
        /// <summary>
        /// Settings read from the packet's gameSettings, whose title key maps to Title.
        /// </summary>
        public class ProbeGameSettings : IGameSettings
        {
            [JsonProperty("title")] public string Title;
        }

        /// <summary>
        /// The game type the packet names; it has no members of its own, so creating it only checks
        /// that the factory finds and builds the type.
        /// </summary>
        public class ProbeGame : Game<ProbeGameSettings>
        {
        }

        public class ProbeEntitySettings : IEntitySettings
        {
            /// <summary>
            /// Filled from the Board entity's entitySettings, which set rows to 3.
            /// </summary>
            [JsonProperty("rows")] public int Rows;
        }

        public class ProbeEntity : Entity<ProbeEntitySettings>
        {
            /// <summary>
            /// Keeps what Setup received, so the parsed settings can be read back from the entity.
            /// </summary>
            public ProbeEntitySettings Settings;

            public override void Setup(ProbeEntitySettings entitySettings)
            {
                Settings = entitySettings;
            }
        }

        /// <summary>
        /// The component's settings; the packet gives word "cat" and speed 2.5, which also
        /// exercises a float value.
        /// </summary>
        public class ProbeComponentSettings : IEntityComponentSettings
        {
            [JsonProperty("word")] public string Word;
            [JsonProperty("speed")] public float Speed;
        }

        public class ProbeComponent : EntityComponent<ProbeComponentSettings>
        {
        }

        public class Fake : DispatchProxy
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Keyed by the member's runtime name, so a property getter is looked up as get_Name,
            /// as the scene and transition fakes do.
            /// </summary>
            public Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

            public static T Of<T>(Dictionary<string, Func<object[], object>> answers = null)
            {
                // Create returns an object implementing T whose calls land in Invoke; the cast
                // goes through object because T has no constraint.
                var made = DispatchProxy.Create<T, Fake>();
                ((Fake)(object)made).Answers = answers ?? new Dictionary<string, Func<object[], object>>();
                return made;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // For example, GetText("a.json") is recorded as "GetText(a.json)"; a call with no
                // arguments is recorded as "Name()".
                Calls.Add(method.Name + "(" + string.Join(",", args ?? new object[0]) + ")");
                if (Answers.TryGetValue(method.Name, out var answer)) return answer(args);
                var type = method.ReturnType;
                if (type == typeof(void) || type == typeof(string)) return null;
                // Anything awaiting a plain promise continues at once.
                if (type == typeof(IPromise)) return Promise.Resolved();
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IPromise<>))
                {
                    var value = type.GetGenericArguments()[0];
                    // Picks the Resolved overload that takes the value, and resolves with
                    // default(T): zero for value types, null otherwise.
                    return typeof(Promise<>).MakeGenericType(value).GetMethod("Resolved", new[] { value })
                        .Invoke(null, new[] { value.IsValueType ? Activator.CreateInstance(value) : null });
                }
                // An interface-typed result gets a fresh Fake with no answers; it is not stored in
                // _fakes, so CallsOf cannot see its calls.
                if (type.IsInterface) return typeof(Fake).GetMethod(nameof(Of)).MakeGenericMethod(type).Invoke(null, new object[] { null });
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        /// <summary>
        /// Type names are full names with '+' for nested types, the form the CLR uses, so the probe
        /// classes nested here can be found by name.
        /// </summary>
        private const string Packet = @"{
            'gameType': 'CYDAVIK.Tests.GameSdkTests+ProbeGame',
            'gameSettingsType': 'CYDAVIK.Tests.GameSdkTests+ProbeGameSettings',
            'gameSettings': { 'title': 'Probe' },
            'designSizeX': 1024, 'designSizeY': 768,
            'scenes': [ {
                'sceneName': 'Main',
                'sceneType': 'CYDAVIK.Mastery.Reading.Shared.V1.Game.ReadingScene',
                'sceneSettingsType': 'CYDAVIK.Mastery.Reading.Shared.V1.Game.ReadingSceneData',
                'sceneSettings': { 'game_name': 'Probe Game', 'scene_entity_name': 'Board' },
                'entityTypes': [ {
                    'name': 'Board',
                    'entityType': 'CYDAVIK.Tests.GameSdkTests+ProbeEntity',
                    'entitySettingsType': 'CYDAVIK.Tests.GameSdkTests+ProbeEntitySettings',
                    'entitySettings': { 'rows': 3 },
                    'components': [ {
                        'componentType': 'CYDAVIK.Tests.GameSdkTests+ProbeComponent',
                        'settingsType': 'CYDAVIK.Tests.GameSdkTests+ProbeComponentSettings',
                        'settings': { 'word': 'cat', 'speed': 2.5 } } ] } ] } ] }";

        private readonly Container _app = new Container();
        /// <summary>
        /// One top-level fake per bound interface, read back through CallsOf.
        /// </summary>
        private readonly Dictionary<Type, Fake> _fakes = new Dictionary<Type, Fake>();
        private readonly IJsonService _json = new JsonService();

        public GameSdkTests()
        {
            // The engine loop is shared by the EngineLoop collection, so each test starts it
            // afresh.
            EngineLoop.Reset();
            _app.Bind<IJsonService>(_json);
            foreach (var type in new[]
            {
                typeof(ILogService), typeof(IActivityService), typeof(ISoundBankResolver), typeof(IManifestPathResolver),
                typeof(ICDNRequestFactory), typeof(IFeatureInvocationFacade), typeof(IActivityErrorScreenService),
                typeof(ICoroutineService), typeof(IReadingActivityService), typeof(IApiRetryRequestHelper), typeof(IUpdateService),
                typeof(IGameAudioService), typeof(ILearningAnalyticsService), typeof(IGameActivityService), typeof(IInactivityService),
                typeof(IGameCoroutineService), typeof(IWaitPromiseService), typeof(IHelpingHandService), typeof(ILoadingScreenService),
            })
            {
                BindFake(type, null);
            }
            // The game feature handler's packet load gets Packet back, resolved at once.
            BindFake(typeof(ICDNService), new Dictionary<string, Func<object[], object>> { ["GetText"] = args => Promise<string>.Resolved(Packet) });
            BindFake(typeof(ISceneService), new Dictionary<string, Func<object[], object>> { ["get_CurrentSceneName"] = args => "ReadingGame" });
            BindFake(typeof(IReadingTransitionService), new Dictionary<string, Func<object[], object>> { ["get_HasGameFinishedEnding"] = args => true });
            // As the reading app context binds them.
            _app.Bootstrap<GameServicesBootstrap>();
            // Bound after the bootstrap so the session service resolves the fakes and binds as one
            // shared instance.
            _app.Bind<IGameSessionService>().To<GameSessionService>().AsSingleton();
        }

        public void Dispose()
        {
            // The session test sets this static container; clearing it keeps that state out of
            // later tests.
            GameSessionService.ZenjectContainer = null;
            EngineLoop.Reset();
        }

        private void BindFake(Type type, Dictionary<string, Func<object[], object>> answers)
        {
            var fake = typeof(Fake).GetMethod(nameof(Fake.Of)).MakeGenericMethod(type).Invoke(null, new object[] { answers });
            _fakes[type] = (Fake)fake;
            // Calls the container's one-parameter Bind through reflection because the interface is
            // known only at run time; Single throws if the container has more than one such
            // overload.
            typeof(Container).GetMethods().Single(m => m.Name == "Bind" && m.GetParameters().Length == 1)
                .MakeGenericMethod(type).Invoke(_app, new[] { fake });
        }

        private List<string> CallsOf<T>() => _fakes[typeof(T)].Calls;

        /// <summary>The SDK's container inherits the app's, as the game feature handler sets it up.</summary>
        private IGameFactory SdkFactory()
        {
            // Without this inheritance the SDK's container could not resolve the app's fakes.
            _app.Resolve<IGameSdkSettings>().Container.Inherit(_app);
            return _app.Resolve<IGameFactory>();
        }

        /// <summary>
        /// Each caller's search text ends with the closing quote, so "GameSdkTests+ProbeGame'"
        /// matches only the game type and not "GameSdkTests+ProbeGameSettings'".
        /// </summary>
        private static string Without(string packet, string from, string to) => packet.Replace(from, to);

        /// <summary>
        /// Reads a rejection that has already happened; because every fake answers at once, the
        /// promises here are settled by the time Catch is attached. A resolved or still pending
        /// promise gives null.
        /// </summary>
        private static Exception FailureOf(IPromise promise)
        {
            Exception failure = null;
            promise.Catch(e => failure = e);
            return failure;
        }

        [Fact]
        public void AGameTypeNoAssemblyHoldsIsAGameCreationException()
        {
            var factory = SdkFactory();
            // A bad game type fails Create itself, as a thrown exception.
            Assert.Throws<GameCreationException>(() => factory.Create(Without(Packet, "GameSdkTests+ProbeGame'", "GameSdkTests+NoSuchGame'")));
        }

        [Fact]
        public void ASceneTypeNoAssemblyHoldsIsASceneCreationException()
        {
            var game = SdkFactory().Create(Without(Packet, "Game.ReadingScene'", "Game.NoSuchScene'"));
            // Creation succeeds with an unknown scene type; the failure comes only when
            // LoadScene(0) builds the scene, and it is thrown rather than given as a rejected
            // promise.
            Assert.Throws<SceneCreationException>(() => game.LoadScene(0));
        }

        [Fact]
        public void ASceneNameTheGameDoesNotHoldFailsTheLoadWithSceneNotFound()
        {
            var game = SdkFactory().Create(Packet);
            // An unknown scene name comes back as a rejected promise instead, and no scene is left
            // active.
            var failure = FailureOf(game.LoadScene("Elsewhere"));
            Assert.IsType<SceneNotFoundException>(failure);
            Assert.Contains("Elsewhere", failure.Message);
            Assert.Empty(game.ActiveScenes);
        }

        [Fact]
        public void AComponentTypeNoAssemblyHoldsFailsTheEntityWithEntityCreationException()
        {
            var game = SdkFactory().Create(Without(Packet, "GameSdkTests+ProbeComponent'", "GameSdkTests+NoSuchComponent'"));
            // A Scene is added by hand with the packet's first scene payload, so the entity
            // factory can be called directly without loading the scene.
            var scene = game.GameObject.AddComponent<GameSdk.V1.Scenes.Scene>();
            scene.ScenePayload = game.GamePayload.Scenes[0];
            var failure = FailureOf(_app.Resolve<IEntityFactory>().Create(scene, scene.ScenePayload.GetEntityType("Board")));
            Assert.IsType<EntityCreationException>(failure);
            Assert.Contains("NoSuchComponent", failure.Message);
        }

        [Fact]
        public void TheSessionStartsFromTheStateContainersDataWithoutAskingTheActivityService()
        {
            var configuration = ScriptableObject.CreateInstance<ActivityConfiguration>();
            // forced_play's NEXT value becomes the forced-play CID checked below, "123".
            configuration.Data = "{'activity_id': 'act-7', 'game_data': {'forced_play': {'NEXT': '123'}}}";
            var state = new StateContainer { Configuration = configuration };
            var zenject = new Zenject.DiContainer();
            zenject.Bind<StateContainer>().FromInstance(state);
            zenject.Bind<LoadingScreenActions>().FromInstance(new LoadingScreenActions(new ApplicationStateLoader.Loading.LoadingScreenController(new GameObject("Screens").transform, null)));
            // The session reads its start data through this static container.
            GameSessionService.ZenjectContainer = zenject;

            var session = _app.Resolve<IGameSessionService>();
            ReadingActivityStartResponse<GameDataPayload> started = null;
            // The promise resolves before the next line, since the data comes from the state
            // container and no server call is made.
            session.StartGame<GameDataPayload>().Then(response => started = response);

            Assert.NotNull(started);
            Assert.Equal("act-7", started.ActivityInstanceId);
            Assert.True(started.GameData.ShouldForcePlay);
            Assert.Equal("123", started.GameData.ForcedPlayData.ForcePlayCID);
            // The activity service fake saw no Start call, so the response came from the
            // configuration alone.
            Assert.DoesNotContain(CallsOf<IGameActivityService>(), c => c.StartsWith("Start"));
        }

        [Fact]
        public void WaitWhileWaitsAsLongAsThePredicateHolds()
        {
            // A separate container with the real coroutine service, so WaitWhile runs on engine
            // ticks instead of a fake's instant answer.
            var container = new Container();
            container.Bind<ICoroutineService>(new CoroutineServices.V1.CoroutineService());
            container.Bind<IGameCoroutineService>().To<GameCoroutineService>();
            var coroutines = container.Resolve<IGameCoroutineService>();
            var busy = true;
            var done = false;
            IEnumerator<float> Waiting()
            {
                yield return coroutines.WaitWhile(() => busy);
                done = true;
            }

            coroutines.Run(Waiting());
            EngineLoop.Tick();
            EngineLoop.Tick();
            // Two ticks while busy holds leave the coroutine waiting.
            Assert.False(done);

            busy = false;
            // Two more ticks are given after clearing busy before done is checked.
            EngineLoop.Tick();
            EngineLoop.Tick();
            Assert.True(done);
        }

        [Fact]
        public void TheOfflineActivityServiceTellsItsListenersOfTheStartAndTheEnd()
        {
            var service = new MockOfflineActivityService();
            var told = new List<string>();
            service.ActivityStarted += (sender, e) => told.Add("started " + e.Response.ActivityInfo.Id);
            service.ActivityEnded += (sender, e) => told.Add("ended " + e.Request.ActivityInstanceId);

            service.StartActivity<ActivityStartResponse>(new ActivityStartRequest("42"));
            service.EndActivity<ActivityEndResponse>(new ActivityEndRequest("run-1"));

            // The start request's "42" comes back in the response as "CID-42", and the end reports
            // the request's instance id; the listeners are told in call order.
            Assert.Equal(new[] { "started CID-42", "ended run-1" }, told);
        }
    }
}
