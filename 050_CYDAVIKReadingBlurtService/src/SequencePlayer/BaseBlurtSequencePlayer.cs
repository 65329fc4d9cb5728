/*
 * Gives every sequence player the same shape. Init stores the data, the injected audio service
 * plays the clips, and PlaySequence runs the sequence asynchronously. DeInit releases whatever a
 * run left active. The subclasses override Init to validate their data, and those that play audio
 * override DeInit to stop it.
 */
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.Reading.BlurtService.Shared;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public interface IBlurtSequencePlayer<in T> where T: BaseBlurtSequenceData
    {
        UniTask PlaySequence(CancellationToken cancellationToken = default);
        
        void DeInit();
    }
    
    public abstract class BaseBlurtSequencePlayer<T> : IBlurtSequencePlayer<T> where T: BaseBlurtSequenceData
    {
        #region Protected Properties

        protected T _blurtSequenceData;
        
        #endregion
        
        #region Protected Injected Services

        [Inject] protected AudioService.AudioService _audioService;
        
        #endregion

        #region Internal Methods

        /// <summary>
        /// Must run before PlaySequence, since every subclass reads _blurtSequenceData there;
        /// BlurtSequenceFactory calls it right after resolving the player.
        /// </summary>
        internal virtual void Init(T blurtSequenceData)
        {
            _blurtSequenceData = blurtSequenceData;
        }

        #endregion
        #region Public Methods

        public abstract UniTask PlaySequence(CancellationToken cancellationToken = default);

        /// <summary>
        /// Empty by default, so a player with nothing to release need not override it.
        /// </summary>
        public virtual void DeInit()
        {
        }

        #endregion
    }
}
