/*
 * Contract for a pool of activity card controllers: cards are fetched asynchronously under a
 * parent transform, returned singly or all at once, with counts exposed.
 */
using UnityEngine;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityCardPoolService<T> where T : IActivityCardViewController
	{
		/// <summary>
		/// Clears the pool and loads 
		/// </summary>
		void Setup(Transform storageObject);

		int NumAvailableCards { get; }
		int NumTotalCards { get; }
		int MaxPooledCards { get; }

		IPromise PreWarmAsset();
		IPromise<T> GetNextAvailable(Transform parent);
		void ReturnToPool(T card);
		void ReturnAllCardsToPool();
	}
}
