// The phonics assessment tool's start, as the game that calls it would make it: its container inherits the app's
// services and binds the game's own, the tool gets its prefab, the camera, the tiles and the rounds, and plays them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.PhonicsAssessmentTool;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Reading.Shell;
using Newtonsoft.Json;
using UnityEngine;

namespace Host
{
    internal static class PhonicsAssessmentStart
    {
        private const string Data = "PhonicsAssessmentTool/";

        internal static void Run(string serverUrl, bool contentDown)
        {
            // The app's services as the game scene's context binds them; it does not start (its start launches a game by CID).
            GamesContext app = new GameObject("App").AddComponent<GamesContext>();
            app.enabled = false;
            Container container = new Container();
            container.Injector = new UnityInjector(container);
            container.Inherit(app.Container);
            container.Bootstrap<PhonicsAssessmentBootstrap>();

            Transform game = new GameObject("PhonicsAssessmentGame").transform;
            Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            TileSetupInfo tiles = (TileSetupInfo)AssetStore.Load("AssetBundles/wordbirdtwo/TileSetupInfo", typeof(TileSetupInfo));
            container.Injector.Inject(tiles);
            tiles.Init(game);
            container.Resolve<ITileFactory>().Setup(tiles);

            List<PhonicsAssessmentToolRoundData> rounds = JsonConvert.DeserializeObject<List<PhonicsAssessmentToolRoundData>>(
                File.ReadAllText(Path.Combine(EngineLoop.AssetsRoot, Data + "RoundData.json")));
            IPhonicsAssessmentTool tool = container.Resolve<IPhonicAssessmentToolFactory>().Create(game,
                (GameObject)AssetStore.Load(Data + "PhonicAssessmentTool", typeof(GameObject)), camera, tiles, rounds, new List<string> { "blue", "green" });
            Watch(tool);
            tool.PlayGame()
                .Then(() => Console.WriteLine("[phonics] PlayGame resolved: " + rounds.Count + " rounds played"))
                .Catch(exception => Console.WriteLine("[phonics] PlayGame failed: " + exception.Message));
        }

        // What the rounds do, seen each frame: a round starts, the tray changes, the tiles are disappointed (a wrong answer).
        private static void Watch(IPhonicsAssessmentTool tool)
        {
            IPhonicsAssessmentRound round = null;
            string tray = "";
            bool disappointed = false;
            EngineLoop.Update += () =>
            {
                IElkoninBoxController box = tool.ElkoninBoxController;
                if (tool.RoundManager.CurrentRound != round)
                {
                    round = tool.RoundManager.CurrentRound;
                    PhonicsAssessmentToolRoundData data = tool.RoundManager.CurrentRoundData;
                    Console.WriteLine("[phonics] round " + (tool.RoundManager.CurrentRoundIndex + 1) + " " + data.RoundType + " (" + data.Word + "): choices "
                        + string.Join(" ", box.DraggableTiles.Select(t => t.Model.TileValue)));
                }
                string now = string.Join(" ", box.TrayTiles.Select(t => t == null ? "_" : t.Model.TileValue));
                if (now != tray && now.Length > 0)
                {
                    Console.WriteLine("[phonics] tray " + now);
                }
                tray = now;
                bool sad = box.TrayTiles.Concat(box.DraggableTiles)
                    .Any(t => t != null && t.View.TileAnimator.GetCurrentAnimatorStateInfo(0).IsName(PhonicsAssessmentToolConstants.TileDisappointedAnimTrigger));
                if (sad && !disappointed)
                {
                    Console.WriteLine("[phonics] wrong: the tiles are disappointed");
                }
                disappointed = sad;
            };
        }
    }
}
