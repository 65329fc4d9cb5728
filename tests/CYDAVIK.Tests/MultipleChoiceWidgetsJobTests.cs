/*
 * Plays host scripts for three multiple-choice widgets and checks the scores from the single
 * activity end the server received. Each test also checks the order of taps and audio in the log,
 * then the wrap-up and the hub. Two tests add an EngineLoop.Update handler before Run, so every
 * frame of the script is inspected. Each handler latches its flag with |=, so a state seen in any
 * one frame is enough.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The multiple-choice template's other widgets and answer kinds (062), played from the three boxes of the
    /// multiple-choice@example.com hub by host/inputs/mc-widgets-*.txt: ArtText with tiles, TextArt with pictures, NoVisual
    /// then NoVisualRoomba with blurts; a wrong answer and its feedback, the right one, the end on the server, the wrap-up,
    /// the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class MultipleChoiceWidgetsJobTests : HostJobTests
    {
        /// <summary>
        /// Requires exactly one activity end with the given id, then reads the score of each
        /// "activity.scoring" entry in order; { 0, 1 } means the first round was scored 0 and the
        /// second 1.
        /// </summary>
        private static int[] Scores(BackendServer server, string activityId)
        {
            JObject end = Assert.Single(server.ActivityEnds);
            Assert.Equal(activityId, (string)end["activity_id"]);
            return end["scoring_summary"].Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]).ToArray();
        }

        [Fact]
        public void TheTextArtWidgetShowsItsPromptAndJudgesAPictureWrongThenRight()
        {
            BackendServer server = Run("mc-widgets-textart", out string log);

            Assert.Equal(new[] { 0, 1 }, Scores(server, "1622"));
            AssertInOrder(log, "> tap mc_dog", "audio Global_WAF1_HmmThatsNotRight", "> tap mc_sun", "audio Global_CAF_Thats_right");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void TheArtTextWidgetShowsItsRoundsPictureAndJudgesTilesWrongThenRight()
        {
            bool promptShown = false;
            // True once any SpriteRenderer named "Prompt" shows the sprite "mc_hat"; the
            // null-conditional keeps a renderer with no sprite from throwing.
            EngineLoop.Update += () => promptShown |= Object.FindObjectsOfType<SpriteRenderer>().Any(r => r.name == "Prompt" && r.sprite?.name == "mc_hat");
            BackendServer server = Run("mc-widgets-arttext", out string log);

            Assert.True(promptShown);
            Assert.Equal(new[] { 0, 1 }, Scores(server, "1621"));
            AssertInOrder(log, "> tap cat", "audio Global_WAF1_HmmThatsNotRight", "> tap hat", "audio Global_CAF_Thats_right");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void TheNoVisualWidgetsShowTheThreeSeatSpotAndJudgeBlurtsWithTheirOwnSoundsAndFeedback()
        {
            bool threeSeatsOnly = false;
            EngineLoop.Update += () =>
            {
                // Resources.FindObjectsOfTypeAll also returns inactive objects, so the hidden seat
                // is still counted.
                GameObject[] seats = Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.name.StartsWith("DinoMouth_Dino:seat_x")).ToArray();
                // Holds only when exactly two seat objects exist and seat_x3 is the only active
                // one.
                threeSeatsOnly |= seats.Length == 2 && seats.All(g => g.activeSelf == (g.name == "DinoMouth_Dino:seat_x3"));
            };
            BackendServer server = Run("mc-widgets-novisual", out string log);

            Assert.True(threeSeatsOnly);
            // Four scoring entries for activity 1623, and only the second is 1.
            Assert.Equal(new[] { 0, 1, 0, 0 }, Scores(server, "1623"));
            AssertInOrder(log, "audio sfx_WA_Dino", "audio Global_WAF1_HmmThatsNotRight", "audio sfx_CA_Dino", "audio Global_CAF_Thats_right",
                "audio Global_WAF1_HmmThatsNotRight", "audio Global_WAF2_NiceTry", "POST /Activity/End/ -> 200");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
