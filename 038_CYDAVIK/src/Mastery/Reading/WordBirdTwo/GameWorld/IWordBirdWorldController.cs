/*
 * Declares the world controller: SetupWorld takes a content set and a round count and returns a
 * promise, alongside toggles for the read-aloud UI and the score tree and a promised bird house
 * swap by tileset.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld
{
    internal interface IWordBirdWorldController : IController<IWordBirdWorldView>
    {
        IPromise SetupWorld(IContentSetPayload contentSetPayload, int numRounds);

        void ToggleReadAloudUi(bool active);

        void ToggleScoreTree(bool active);

        IPromise SwapBirdHouse(TilesetEnum tileset);
    }
}
