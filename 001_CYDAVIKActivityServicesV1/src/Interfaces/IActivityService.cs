/*
 * Contract for running activities and checkpoints: start, end and set-data calls return promises,
 * four events bracket requests and completions, and interaction events accept payloads of any
 * type.
 */
using System;
using CYDAVIK.ActivityServices.V1.Events;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityService
	{
		event EventHandler<ActivityStartRequestedEventArgs> ActivityStartRequested;
		event EventHandler<ActivityStartedEventArgs> ActivityStarted;
		event EventHandler<ActivityEndRequestedEventArgs> ActivityEndRequested;
		event EventHandler<ActivityEndedEventArgs> ActivityEnded;

		/// <summary>
		/// The caller picks T, a concrete response type implementing the start response contract.
		/// </summary>
		IPromise<T> StartActivity<T>(IActivityStartRequest args) where T : IActivityStartResponse;
		IPromise<T> EndActivity<T>(IActivityEndRequest request) where T : IActivityEndResponse;
		IPromise<T> StartCheckpoint<T>(ICheckpointStartRequest request) where T : IActivityStartResponse;
		IPromise<T> EndCheckpoint<T>(ICheckpointEndRequest request) where T : IActivityEndResponse;
		IPromise SetData<T>(IActivitySetDataRequest<T> request);

		void AddInteractionEvent<T>(T eventPayload);
	}
}
