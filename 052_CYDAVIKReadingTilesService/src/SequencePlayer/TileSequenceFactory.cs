/*
 * Builds sequence players through the Zenject container so injected members like the audio service
 * are set, then gives each its data; every public method forwards to one generic helper.
 */
using Zenject;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequenceFactory : ITileSequenceFactory
    {
        private DiContainer _diContainer;

        [Inject]
        private void InjectDependencies(DiContainer diContainer)
        {
            _diContainer = diContainer;
        }
        
        public TileSequencePlayerSeqmentedRead CreateTileSequencePlayerSegmentedRead(TileSequenceDataSegmentedRead tileSequenceDataSegmentedRead)
        {
            return CreateTilePlayer<TileSequencePlayerSeqmentedRead, TileSequenceDataSegmentedRead>(tileSequenceDataSegmentedRead);
        }

        public TileSequencePlayerElongatedRead CreateTileSequencePlayerElongatedRead(TileSequenceDataElongatedRead tileSequenceDataElongatedRead)
        {
            return  CreateTilePlayer<TileSequencePlayerElongatedRead, TileSequenceDataElongatedRead>(tileSequenceDataElongatedRead);
        }

        public TileSequencePlayerNormalRead CreateTileSequencePlayerNormalRead(TileSequenceDataNormalRead tileSequenceDataNormalRead)
        {
            return CreateTilePlayer<TileSequencePlayerNormalRead, TileSequenceDataNormalRead>(tileSequenceDataNormalRead);
        }

        public TileSequencePlayerOnsetRimeRead CreateTileSequencePlayerOnsetRimeRead(TileSequenceDataOnsetRimeRead tileSequenceDataOnsetRimeRead)
        {
            return CreateTilePlayer<TileSequencePlayerOnsetRimeRead, TileSequenceDataOnsetRimeRead>(tileSequenceDataOnsetRimeRead);
        }
        
        private T CreateTilePlayer<T, U>(U blurtSequenceData) where U : BaseTileSequenceData
        {
            // Instantiating through the container runs the player's [Inject] method before Init.
            T t =  _diContainer.Instantiate<T>();

            // If T is not a BaseTileSequencePlayer<U>, Init is skipped and the player is returned
            // without its data.
            if (t is BaseTileSequencePlayer<U> blurtSequencePlayer)
            {
                // For the elongated player this throws when tile and timestamp counts differ,
                // either is empty, the clip is null or the colour is Random.
                blurtSequencePlayer.Init(blurtSequenceData);
            }
            return t;
        }
    }
}
