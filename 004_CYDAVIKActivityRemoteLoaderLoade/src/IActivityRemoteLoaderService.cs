/*
 * Declares fetching a start payload by cid, loading, starting, ending and unloading activities,
 * and events reporting each stage.
 */
using CYDAVIK.ActivityRemoteLoader.Loader.Data;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.ActivityRemoteLoader.Loader
{
	public interface IActivityRemoteLoaderService
	{
		void ClearStartActivityPayloadCache();
		UniTask<StartActivityPayload> GetStartActivityPayload(string cid);
		
		UniTask LoadAndStartActivity(string cid, bool skipToEnd = false);
		/// <summary>
		/// Returns a bool, unlike the other load steps, so callers can test whether setup
		/// succeeded.
		/// </summary>
		UniTask<bool> InitializeSystem();
		UniTask UnloadAndEndActivity();
		UniTask ReleaseAddressables();
		
		/// <summary>
		/// Each event handler receives the cid; the payload, catalog and configuration events also
		/// get a success flag plus the payload, catalog URL or addressable key.
		/// </summary>
		event StartActivityPayloadRetrievedEventHandler StartActivityPayloadRetrieved;
		public delegate void StartActivityPayloadRetrievedEventHandler(string cid, bool success, StartActivityPayload payload);
		event CatalogLoadedEventHandler CatalogLoaded;
		public delegate void CatalogLoadedEventHandler(string cid, bool success, string catalogURL);
		event ActivityConfigurationLoadedEventHandler ActivityConfigurationLoaded;
		public delegate void ActivityConfigurationLoadedEventHandler(string cid, bool success, string addressableKey);
		event ActivityCancelledEventHandler ActivityCancelled;
		public delegate void ActivityCancelledEventHandler(string cid);
		event ActivityCompletedEventHandler ActivityCompleted;
		public delegate void ActivityCompletedEventHandler(string cid);
	}
}
