using CYDAVIK.ActivityServices.V1.Events;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	/// <summary>
	/// Controls a single activity card; a pooled card is set up again with new data on each reuse.
	/// </summary>
	public interface IActivityCardViewController
	{
		event ActivityClickedHandler ActivityClicked;
		event ActivitySetFavoriteHandler ActivitySetFavorite;

		GameObject GameObject { get; }
		IActivityInfo ActivityInfoPayload { get; }

		/// <summary>
		/// Setup initial values on the view from the passed data values.
		/// </summary>
		IPromise Setup(IActivityInfo activityInfoPayload, bool isFavorite, int activityPlays, bool preload = true);
		/// <summary>
		/// Update the passed data values on the view.
		/// </summary>
		void UpdateActivityInfo(IActivityInfo activityInfoPayload, bool isFavorite, int activityPlays);

		/// <summary>
		/// Set card's visibility and load/unload the remaining assets on it.
		/// <para>Note: visibility changes are immediate on card and loading/unloading is deffered.</para>
		/// <param name="isVisible"><c>true</c> to make the view visible.</param>
		/// </summary>
		void SetCardVisible(bool isVisible);
		/// <summary>
		/// Load visible content that may have been skipped last time card was loaded
		/// </summary>
		void LoadVisibleContent(bool immediate = false);
		/// <summary>
		/// Unload visible and not on screen content
		/// </summary>
		void UnloadInvisibleContent(bool immediate = false);
		/// <summary>
		/// Get the screen relative Rect of this card's RectTransform.
		/// </summary>
		Rect GetWorldRect();
	}
}
