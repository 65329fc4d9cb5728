/*
 * A bird-house slot that holds at most one word tile. Init finds box colliders on the child
 * objects "Small" and "Big" and empties the slot. ColliderType switches which child is active and
 * which bounds Bounds reports. AddTile and RemoveTile keep the tile's CurrentTarget link in step
 * with the slot and tell the bird-house controller to refresh its done button and record an answer
 * change tagged with this slot's number. Init must run before Bounds is read, and BirdHouse must
 * be set before tiles are added or removed.
 */
using CYDAVIK.Mastery.Reading.WordBird.BirdHouse;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using UnityEngine;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal class TileDropTarget : MonoBehaviour
	{
		public enum ColliderTypes
		{
			Small,
			Big
		}
		/// <summary>
		/// The tile held in this slot, or null when the slot is empty.
		/// </summary>
		private IWordBirdTile _tile;

		private BoxCollider _colliderSmall;
		private BoxCollider _colliderBig;
		
		//drop target number to calculate total number of question
		private int _dropTargetNumber = -1;

		public ColliderTypes ColliderType
		{
			get
			{
				return _colliderType;
			}
			set
			{
				_colliderType = value;
				// Each call looks up the children by name, so a missing "Small" or "Big" child
				// throws here.
				switch (value)
				{
					case ColliderTypes.Small:
						transform.Find("Small").gameObject.SetActive(true);
						transform.Find("Big").gameObject.SetActive(false);
						break;
					case ColliderTypes.Big:
						transform.Find("Small").gameObject.SetActive(false);
						transform.Find("Big").gameObject.SetActive(true);
						break;
					default:
						break;
				}
			}
		}

		public bool HasTile
		{
			get { return _tile != null; }
		}

		public void SetDropTargetNumber(int numberToSet)
		{
			_dropTargetNumber = numberToSet;
		}

		public IBirdHouseController BirdHouse;
		private ColliderTypes _colliderType = ColliderTypes.Big;

		public Bounds Bounds
		{
			get
			{
				switch (_colliderType)
				{
					case ColliderTypes.Small:
						return _colliderSmall.bounds;
					case ColliderTypes.Big:
						return _colliderBig.bounds;
				}

				// Reached only for an undefined enum value, which falls back to the big collider.
				return _colliderBig.bounds;
			}
		}

		public IWordBirdTile GetTileInUse()
		{
			return _tile;
		}

		public void Init(string phoneme)
		{
			_colliderSmall = transform.Find("Small").GetComponent<BoxCollider>();
			_colliderBig = transform.Find("Big").GetComponent<BoxCollider>();

			_tile = null;
			// Setting the property rather than the field also activates the matching child.
			ColliderType = ColliderTypes.Big;
		}
		
		public void AddTile(IWordBirdTile tile, bool updateDoneButton = true, bool ignoreAnswerChanged = false, bool moveEvent = false)
		{
			_tile = tile;
			// This back-link lets the tile know which slot holds it.
			_tile.CurrentTarget = this;
			if (updateDoneButton)
			{
				BirdHouse.UpdateDoneButton();
			}
			if (!ignoreAnswerChanged)
			{
				// When moveEvent is true the change is reported as MOVE instead of ADD; when
				// ignoreAnswerChanged is true no change is recorded at all.
				BirdHouse.AnswerChanged(moveEvent ? AnswerChangeEvent.EventType.MOVE : AnswerChangeEvent.EventType.ADD, tile.SoundId, fireEvent: true, _dropTargetNumber);
			}
		}

		public IPromise RemoveTile(AnswerChangeEvent.EventType answerChangeType, bool animateToStart = true, bool fireEvent = true)
		{
			if (_tile != null)
			{
				IWordBirdTile tile = _tile;
				// The slot and the tile's link are both cleared before the done button updates, so
				// the controller already sees this slot as empty.
				_tile = null;
				tile.CurrentTarget = null;

				BirdHouse.UpdateDoneButton();
				IPromise returnToStart;
				if (!animateToStart)
				{
					returnToStart = Promise.Resolved();
				}
				else
				{
					returnToStart = tile.ReturnToStart();
				}
				// Passing NONE skips the answer record, but the done button is still refreshed.
				if (answerChangeType != AnswerChangeEvent.EventType.NONE)
				{
					BirdHouse.AnswerChanged(answerChangeType, tile.SoundId, fireEvent, _dropTargetNumber);
				}

				return returnToStart;
			}

			// An empty slot reports nothing and returns an already resolved promise.
			return Promise.Resolved(); //pretending we already returned
		}

		public void Reset()
		{
			// Only the slot is cleared here; the tile's CurrentTarget is left as it was and
			// nothing is reported.
			_tile = null;
		}

		public bool HasCorrectAnswer()
		{
			// This is true whenever any tile is present, whichever tile it is.
			return HasTile;
		}
	}
}
