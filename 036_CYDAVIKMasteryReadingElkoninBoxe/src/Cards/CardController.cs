/*
 * Wraps one card's model and view behind a single controller. Word writes through to both the
 * model and the view text, State lives only in the model, and Sprite, Position and Rotation live
 * only in the view. OnReady must run before IsClickable or Destroy are used, because it creates
 * the clickable those members rely on. Clicks from that clickable are raised again through
 * Clicked, with the card as sender.
 */
using UnityEngine;

using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Core;

using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal class CardController : Controller<ICardModel, ICardView>, ICardController
    {
		[Inject]
		private IClickableFactory _clickableFactory;

		/// <summary>
		/// The setter updates the model first and then the view text, so both hold the same word.
		/// </summary>
		public string Word { get => Model.Word; set => SetWord(value); }
		public Sprite Sprite { get => View.Sprite; set => View.Sprite = value; }
		public CardState State { get => Model.State; set => Model.State = value; }
		public Vector3 Position { get => View.Position; set => View.Position = value; }
		public Quaternion Rotation { get => View.Rotation; set => View.Rotation = value; }
		/// <summary>
		/// This only works after OnReady, because _clickable is null until then.
		/// </summary>
		public bool IsClickable { get => _clickable.IsEnabled; set => _clickable.IsEnabled = value; }


		public event ClickableEventHandler Clicked;

		private IClickableController _clickable;

		public CardController()
		{
			// Starting with an empty handler lets OnButtonClicked call Invoke without checking for
			// subscribers.
			Clicked = delegate { };
		}

		public override void OnReady()
		{
			base.OnReady();

			// The clickable is attached to the view's GameObject, so clicks on that object reach
			// OnButtonClicked.
			_clickable = _clickableFactory.CreateDefault(View.GameObject);
			_clickable.ButtonClicked += OnButtonClicked;
		}

		public void SetParent(Transform parent, bool resetPositionInParent)
		{
			View.SetParent(parent, resetPositionInParent);
		}

		private void SetWord(string value)
		{
			Model.Word = value;
			View.SetText(value);
		}

		public IPromise JumpToPosition(Transform targetTransform, float jumpPower, float jumpDuration, bool isTutorial)
		{
			return View.JumpToPosition(targetTransform, jumpPower, jumpDuration, isTutorial);
		}

		public IPromise RotateToValue(Quaternion finalRotation, float duration)
		{
			return View.RotateToValue(finalRotation, duration);
		}

		private void OnButtonClicked(object sender, ClickableEventArgs args)
		{
			// The card replaces the clickable as sender, so listeners get the card and the
			// original event args.
			Clicked.Invoke(this, args);
		}

		public void Destroy()
        {
			// The clickable is disposed before its view is destroyed.
			_clickable.Dispose();
			View.Destroy();
		}
	}
}
