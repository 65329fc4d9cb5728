using CYDAVIK.AudioService;
using Cysharp.Threading.Tasks;
using Zenject;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    /// <summary>
    /// Base for players that drive a tile sequence from data of type T. Init must run before
    /// SequenceType or PlaySequence are used, since both read _tileSequenceData.
    /// </summary>
    public abstract class BaseTileSequencePlayer<T> where T : BaseTileSequenceData
    {
        protected AudioService.AudioService _audioService;
        protected T _tileSequenceData;


        [Inject]
        private void InjectDependencies(AudioService.AudioService audioService)
        {
            _audioService = audioService;
        }

        /// <summary>
        /// Defines the type of Sequence these tiles were setup to play.
        /// </summary>
        public TileSequenceType SequenceType => _tileSequenceData.SequenceType;

        /// <summary>
        /// Setup of various related items for the sequence playing.
        /// </summary>
        /// <param name="tileSequenceData"></param>
        internal virtual void Init(T tileSequenceData)
        { 
            _tileSequenceData = tileSequenceData;
        }
        
        /// <summary>
        /// Removes all the animations or values set by this class and removes this class.
        /// </summary>
        public abstract void DeInit();
        
        /// <summary>
        /// This will start and play the specific sequence instance.
        /// </summary>
        public abstract UniTask PlaySequence();
    }
}
