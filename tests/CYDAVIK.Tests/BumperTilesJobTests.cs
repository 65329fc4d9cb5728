using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CYDAVIK.Mastery.Reading.BumperTiles;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using UnityEngine.Playables;
using TMPro;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// BumperTiles (GameSdk, CID 48609) started from the bumper-tiles account's first hub box and played by
    /// host/inputs/bumper-tiles.txt: in the first round a car carrying d is tapped while b is asked (judged wrong, the "tap
    /// here" hint follows) before the three b cars; the second round has no slip. Both rounds score, the game ends as
    /// complete with score 2, the activity ends on the server once with the answers' scoring, then the wrap-up (6 of 7 answers
    /// right: 3 stars) and the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class BumperTilesJobTests : HostJobTests
    {
        private readonly HashSet<string> _starTimelines = new HashSet<string>();

        private void WatchStars()
        {
            foreach (PlayableDirector director in UnityEngine.Object.FindObjectsOfType<PlayableDirector>())
            {
                if (director.state == PlayState.Playing && director.name.StartsWith("Stars"))
                {
                    _starTimelines.Add(director.name);
                }
            }
        }

        private readonly HashSet<BumperTilesCar> _carsOnTheCrane = new HashSet<BumperTilesCar>();

        private void WatchCrane()
        {
            foreach (BumperTilesCar car in UnityEngine.Object.FindObjectsOfType<BumperTilesCar>())
            {
                if (car.transform.parent != null && car.transform.parent.GetComponentInParent<BumperTilesCrane>() != null)
                {
                    _carsOnTheCrane.Add(car);
                }
            }
        }

        [Fact]
        public void AWrongCarIsASlipWithAHintThreeRightCarsEndEachRoundAndTheGameEndsBackToTheHub()
        {
            EngineLoop.Update += WatchStars;
            EngineLoop.Update += WatchCrane;
            BackendServer server = Run("bumper-tiles", out string log);

            Assert.Contains("\"is_correct\":false,\"submit_type\":\"Default\",\"answer_value\":\"d\",\"target_value\":\"b\"", log);
            Assert.Equal(6, Regex.Matches(log, "\"is_correct\":true,\"submit_type\":\"Default\",\"answer_value\":\"b\"").Count);
            Assert.Contains("\"feedback_name\":\"If_You_Want_To_Hear_The_Letter_Youre_Looking_For_Tap_Here\"", log);
            // One slip still scores the round (with scaffolding, 4 attempts); the game's score is the rounds' sum.
            Assert.Matches("\"score\":1,\"unit_name\":\"tapping_round\",\"unit_seq\":0,.*\"scaffolding\":true,\"attempts\":4", log);
            Assert.Matches("\"score\":1,\"unit_name\":\"tapping_round\",\"unit_seq\":1,.*\"scaffolding\":false,\"attempts\":3", log);
            Assert.Matches("\"status\":\"COMPLETE\",\"duration\":\\d+,\"score\":2,\"unit_name\":\"BumperTiles\"", log);

            JObject end = Assert.Single(server.ActivityEnds);
            Assert.Equal("48609", (string)end["activity_id"]);
            var scores = end["scoring_summary"].Where(e => (string)e["type"] == "activity.scoring")
                .Select(e => (int)e["data"]["round_index"] + ":" + (int)e["data"]["scoring_info"]["score"]);
            Assert.Equal(new[] { "0:0", "0:1", "0:1", "0:1", "1:1", "1:1", "1:1" }, scores);
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            Assert.Equal(new[] { "Stars3" }, _starTimelines);
            // The crane lifts each right car it is sent, not the first one again.
            Assert.True(_carsOnTheCrane.Count >= 3, _carsOnTheCrane.Count + " cars on the crane");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        private float _topWheelSpeed;
        private bool _signShowedTheLetter;

        private void WatchCarsAndSign()
        {
            foreach (BumperTilesCar car in UnityEngine.Object.FindObjectsOfType<BumperTilesCar>())
            {
                foreach (Animator animator in car.GetComponentsInChildren<Animator>())
                {
                    _topWheelSpeed = Math.Max(_topWheelSpeed, animator.GetFloat("WheelSpeed"));
                }
            }
            foreach (BumperTilesBitsy bitsy in UnityEngine.Object.FindObjectsOfType<BumperTilesBitsy>())
            {
                _signShowedTheLetter |= bitsy.transform.Find("Sign/Letter").GetComponent<TextMeshPro>().text == "b";
            }
        }

        /// <summary>
        /// host/inputs/bumper-tiles-tutorial.txt (CID 48610, Tutorial) and bumper-tiles-boss.txt (CID 48611, Boss): the
        /// tutorial's cars drive slowest and its sign shows the letter, the boss's cars drive fastest and its sign never
        /// does; each judges the d car wrong, ends on the server and returns to the hub.
        /// </summary>
        [Theory]
        [InlineData("bumper-tiles-tutorial", "48610", 0.0125f, true)]
        [InlineData("bumper-tiles-boss", "48611", 0.06f, false)]
        public void TheTutorialAndBossDifficultiesSetTheCarsSpeedAndTheSign(string script, string cid, float topSpeed, bool signShowsLetter)
        {
            EngineLoop.Update += WatchCarsAndSign;
            BackendServer server = Run(script, out string log);

            Assert.Equal(topSpeed, _topWheelSpeed, 4);
            Assert.Equal(signShowsLetter, _signShowedTheLetter);
            Assert.Contains("\"is_correct\":false,\"submit_type\":\"Default\",\"answer_value\":\"d\",\"target_value\":\"b\"", log);
            Assert.Matches("\"status\":\"COMPLETE\",\"duration\":\\d+,\"score\":2,\"unit_name\":\"BumperTiles\"", log);
            AssertEndedOnceThenWrapUpAndHub(server, log, cid);
        }
    }
}
