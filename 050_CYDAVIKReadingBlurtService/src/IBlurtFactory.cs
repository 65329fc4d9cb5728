/*
 * Declares the blurt creation contract: asynchronous, cancellable creation of 2D or 3D blurts,
 * optionally under a parent transform, plus a reset of the exhaustive random selection.
 */
using CYDAVIK.Reading.BlurtService.Blurt_2D;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService
{
    public interface IBlurtFactory
    {
        #region Public Methods

        /// <summary>
        /// The Obsolete attribute makes every call compile with a warning; the 3D overloads are the
        /// supported path.
        /// </summary>
        [System.Obsolete("2d blurts are obsolete and do not have support right now.  You should used 3d ones.")]
        UniTask<Blurt2d> CreateBlurt2d(Transform parentTransform, BlurtData2D blurtData, CancellationToken cancellationToken = default);

        UniTask<Blurt3d> CreateBlurt3d(BlurtData3D blurtData, CancellationToken cancellationToken = default);
        
        UniTask<Blurt3d> CreateBlurt3d(Transform parentTransform, BlurtData3D blurtData, CancellationToken cancellationToken = default);
        
        void ResetRandomlyExhaustiveBlurtList();

        #endregion
    }
}
