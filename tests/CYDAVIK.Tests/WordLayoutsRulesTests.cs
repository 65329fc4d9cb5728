using System;
using System.Linq;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.Installers;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The word-layout rounds' rules of validity, retries and feedback choice, played through the app from the hub
    /// (host/inputs/word-builder-three-wrong.txt), and the rules of the tile zones their rows are made of.
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayoutsRulesTests : HostJobTests
    {
        /// <summary>
        /// One placed tile is already a valid answer (the script waits for the submit button after one drag); each wrong
        /// answer picks the feedback of its retry count, and the third shows the right word and moves the round on.
        /// </summary>
        [Fact]
        public void ThreeWrongWordsPlayTheFeedbacksInTurnThenTheRightWordIsShownAndTheRoundMovesOn()
        {
            BackendServer server = Run("word-builder-three-wrong", out string log);

            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
            }
            Assert.Equal(new[] { 0, 0, 0 }, scores.Select(e => (int)e["data"]["scoring_info"]["score"]));
            int one = log.IndexOf("audio WordBuilder_WAF1_Global", StringComparison.Ordinal);
            int two = log.IndexOf("audio WordBuilder_WAF2_Global", StringComparison.Ordinal);
            int problem = log.IndexOf("audio WordBuilder_WAF3_Problem", StringComparison.Ordinal);
            int three = log.IndexOf("audio WordBuilder_WAF3_Global", StringComparison.Ordinal);
            Assert.True(one > 0 && two > one && problem > two && three > problem);
            // The third feedback puts the right tiles in place and reads the merged word before moving on.
            Assert.True(log.IndexOf("audio WordLayouts_vo_cat" + Environment.NewLine, problem, StringComparison.Ordinal) is int word && word > problem && word < three);
            Assert.True(log.IndexOf("POST /Activity/End/ -> 200", StringComparison.Ordinal) > three);
        }

        /// <summary>
        /// A tile pushed onto a zone that already holds one is turned away, and the zone still sends its own tile home.
        /// </summary>
        [Fact]
        public void ATileZoneTurnsAwayASecondTileAndStillReturnsItsOwn()
        {
            TileDropzone zone = TileZoneWithTiles(out IDragItem held, out IDragItem other);
            zone.AddDragItem(held);

            Assert.Null(zone.AddDragItem(other));
            zone.ReturnTile(true).Forget();

            Assert.Empty(zone.GetDragItems());
            Assert.Null(held.CurrentDropZone);
        }

        /// <summary>
        /// A tile the round sets into a zone (the right word shown after the last wrong answer) travels from its well to it.
        /// </summary>
        [Fact]
        public void ATileSetIntoAZoneTravelsFromItsWellToTheZone()
        {
            TileDropzone zone = TileZoneWithTiles(out IDragItem tile, out _);

            zone.SetTile(tile, 1f).Forget();
            for (int frame = 0; frame < 15; frame++)
                EngineLoop.Tick();

            Assert.InRange(tile.Transform.position.x, -2f, 2f);
        }

        private static TileDropzone TileZoneWithTiles(out IDragItem first, out IDragItem second)
        {
            var container = new DiContainer();
            DragAndDropInstaller.Install(container);
            var service = container.Resolve<IDragAndDropService>();
            service.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(new GameObject("DragParent").transform);
            var zone = new GameObject("Zone", typeof(RectTransform), typeof(BoxCollider2D));
            zone.transform.position = new Vector3(3f, 1f, 0f);
            first = TileInWell(service, "Well0", new Vector3(-3f, 0f, 0f));
            second = TileInWell(service, "Well1", new Vector3(-3f, -2f, 0f));
            return (TileDropzone)service.RegisterDropZone<TileDropzone>(zone, new DropZoneData());
        }

        private static IDragItem TileInWell(IDragAndDropService service, string well, Vector3 position)
        {
            var tile = new GameObject("Tile", typeof(RectTransform), typeof(WordTileAnchor));
            tile.transform.SetParent(new GameObject(well).transform);
            tile.transform.position = position;
            return service.RegisterDragItem<DefaultDragItem>(tile, "a");
        }
    }
}
