/*
 * Tests Reading with Nano rules without the host. One helper builds the game and player data
 * services from level JSON in a KrakenIoc container. The slider test assembles a DragAndDrop by
 * hand from a camera, an endpoint object and private fields set by reflection. It then feeds drag
 * events at chosen mouse positions with engine time in between, and records which callback the
 * pass ends on.
 */
using System.Reflection;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameData;
using CYDAVIK.Mastery.Reading.ReadingWithNano.PlayerData;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace CYDAVIK.Tests
{
    [Collection("EngineLoop")]
    public class ReadingWithNanoRulesTests
    {
        private static IPlayerDataService PlayerWithRounds(string levelJson)
        {
            // Both services are bound as singletons, so the IGameDataService that receives the
            // level data is the same instance every later resolve returns.
            var container = new Container();
            container.Bind<IGameDataService>().To<GameDataService>().AsSingleton();
            container.Bind<IPlayerDataService>().To<PlayerDataService>().AsSingleton();
            container.Resolve<IGameDataService>().SetLevelData(JsonConvert.DeserializeObject<LevelDataPayload>(levelJson));
            var player = container.Resolve<IPlayerDataService>();
            player.ResetForLevel();
            return player;
        }

        [Fact]
        public void LevelWithoutRoundsNeverStartsARound()
        {
            // With an empty round_data list, the very first attempt to go on to a round already
            // returns false.
            Assert.False(PlayerWithRounds(@"{ ""round_data"": [] }").TryProceedToNextRound());
        }

        /// <summary>
        /// The echo-mode slider (try again on): a pass from the first move to the sentence end in under 0.75 s asks to
        /// read again; a pass that takes longer reaches the end.
        /// </summary>
        [Theory]
        [InlineData(0.1f, "try again")]
        [InlineData(1f, "end")]
        public void AReadAlongPassTooFastIsReadAgain(float seconds, string expected)
        {
            // Resets the shared loop so that the time added by Tick below is the only time this
            // drag sees.
            EngineLoop.Reset();
            var camera = new GameObject("Camera").AddComponent<Camera>();
            // The orthographic camera sits at z = -10 facing the z = 0 plane, which holds the
            // slider and the endpoint. WorldToScreenPoint can then turn the world x positions
            // below into mouse positions.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.orthographic = true;
            var endpoint = new GameObject("SentenceEndpoint").transform;
            endpoint.position = new Vector3(1f, 0f, 0f);
            var slider = new GameObject("Slider");
            slider.transform.position = new Vector3(-1f, 0f, 0f);
            var drag = slider.AddComponent<DragAndDrop>();
            // The endpoint and the animator are private fields, so they are filled in by
            // reflection.
            typeof(DragAndDrop).GetField("_sentenceEndpoint", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(drag, endpoint);
            typeof(DragAndDrop).GetField("_sliderAnimator", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(drag, slider.AddComponent<Animator>());
            // Only the analytics service is given, as a DispatchProxy fake from another test
            // class. The other two services are passed as null.
            drag.SetServices(null, DispatchProxy.Create<ILearningAnalyticsService, SlimeTimeRulesTests.Fake>(), null);
            drag.GameCamera = camera;
            drag.SetStartPositions();
            drag.AllowInputs = true;
            drag.TryAgainEnabled = true;
            string heard = null;
            // The other slider callbacks do nothing, so only TryAgainSequence or SliderAtEnd can
            // set heard.
            drag.SliderStart = drag.SliderStop = drag.SliderMoving = drag.PlayChoralSentence = () => { };
            drag.TryAgainSequence = () => heard = "try again";
            drag.SliderAtEnd = () => heard = "end";

            var data = new PointerEventData(EventSystem.current);
            Input.mousePosition = camera.WorldToScreenPoint(new Vector3(-1f, 0f, 0f));
            // The drag starts on the slider at x = -1, and its first move goes to x = -0.5.
            drag.OnBeginDrag(data);
            Input.mousePosition = camera.WorldToScreenPoint(new Vector3(-0.5f, 0f, 0f));
            drag.OnDrag(data);
            // Advances engine time between the first move and the move past the end. For 0.1 s
            // that is under the 0.75 s limit and gives "try again"; for 1 s it gives "end".
            EngineLoop.Tick(seconds);
            Input.mousePosition = camera.WorldToScreenPoint(new Vector3(1.5f, 0f, 0f));
            // x = 1.5 lies beyond the endpoint at x = 1, so this move carries the pass to the
            // sentence end.
            drag.OnDrag(data);

            Assert.Equal(expected, heard);
        }
    }
}
