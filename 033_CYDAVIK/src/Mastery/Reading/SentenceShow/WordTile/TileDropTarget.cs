/*
 * Marks a slot that holds at most one sentence tile and sizes its box collider to fit the tile
 * placed in it. Init must run first: it finds the colliders and records the default size and
 * center, which ResetCollider restores. AddTile links the tile and the target to each other,
 * scales the tile up on stage targets and widens the collider to the tile's width. RemoveTile
 * undoes this and can animate the tile back to its start. Stage targets use one collider on their
 * own GameObject for both sizes, while other targets switch between "Small" and "Big" child
 * objects.
 */
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

using UnityEngine;
using CYDAVIK.Mastery.Reading.SentenceShow.Gameplay;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
	internal class TileDropTarget : MonoBehaviour
	{
		public enum ColliderTypes
		{
			Small,
			Big,
		}
		
		private ISentenceShowTile _tile;
		
		private Vector3 _defaultSize;
		private Vector3 _defaultCenter;

		private Vector3 _scaledTileSize = new Vector3(1.15f, 1.15f, 1f);
		private Vector3 _defaultTileSize = new Vector3(1f, 1f, 1f);
		
		private BoxCollider _colliderSmall;
		private BoxCollider _colliderBig;

		private PracticeGameplayController _practiceGameplayController;
		
		private ColliderTypes _colliderType = ColliderTypes.Big;
		public ColliderTypes ColliderType
		{
			get
			{
				return _colliderType;
			}
			set
			{
				_colliderType = value;

				// Only one of the two child collider objects is active at a time.
				switch (_colliderType)
				{
					case ColliderTypes.Small:

						transform.Find("Small").gameObject.SetActive(true);
						transform.Find("Big").gameObject.SetActive(false);

						break;

					case ColliderTypes.Big:

						transform.Find("Small").gameObject.SetActive(false);
						transform.Find("Big").gameObject.SetActive(true);

						break;
				}
			}
		}

		public bool isStageTarget = false;

		public int TargetIndex = 0;

		private void Awake()
		{
		}

		public bool HasTile => _tile != null;
		public Bounds Bounds
		{
			get
			{
				switch (_colliderType)
				{
					// On stage targets both fields point at the same collider, so either case
					// gives the same bounds.
					case ColliderTypes.Small: return _colliderSmall.bounds;
					case ColliderTypes.Big: return _colliderBig.bounds;
				}

				return _colliderSmall.bounds;
			}
		}

		public string TileSlotted = "";

		public ISentenceShowTile GetTileInUse()
		{
			return _tile;
		}

		public void Init(string phoneme, PracticeGameplayController practiceGameplayController)
		{
			_practiceGameplayController = practiceGameplayController;

			if(isStageTarget)
			{
				_colliderSmall = transform.GetComponent<BoxCollider>();
				_colliderBig = _colliderSmall;
			}
			else
			{
			    _colliderSmall = transform.Find("Small").GetComponent<BoxCollider>();
			    _colliderBig = transform.Find("Big").GetComponent<BoxCollider>();
			}
			
			// Defaults are taken from the small collider only, and ResetCollider restores only
			// that collider.
			_defaultCenter = _colliderSmall.center;
			_defaultSize = _colliderSmall.size;

			_tile = null;
		}

		public void AddTile(ISentenceShowTile tile, bool updateDoneButton = true)
		{
			_tile = tile;

			// Only the first stage slot is moved, so the sentence starts from the stage-left
			// marker.
			if (isStageTarget && TargetIndex == 0)
			{
				OffsetFirstCollider();
			}

			TileSlotted = _tile.TileText;
			_tile.CurrentTarget = this;

			Debug.Log("Tile size before add = " + _tile.TileTransform.localScale.ToString());

		    if (isStageTarget)
		    {
		        _tile.TileTransform.localScale = _scaledTileSize;
		        // Example: a tile collider 0.02 wide gives a stage collider 0.024 wide (0.02 ×
		        // 1.15 + 0.001), matching the tile's 1.15 scale.
		        _colliderSmall.size = new Vector3(_tile.Collider.size.x * 1.15f + 0.001f, _colliderSmall.size.y, _colliderSmall.size.z);
		    }
		    else
		    {
		        _tile.TileTransform.localScale = _defaultTileSize;
		        _colliderSmall.size = new Vector3(_tile.Collider.size.x + 0.001f, _colliderSmall.size.y, _colliderSmall.size.z);
		    }

            Debug.Log("Tile size after add = " + _tile.TileTransform.localScale.ToString());
        }

		public void ResetCollider()
		{
			_colliderSmall.size = _defaultSize;
			_colliderSmall.center = _defaultCenter;
		}

		private void OffsetFirstCollider()
		{
			float offsetValue = 0f;

			// Larger tiles get a larger offset to the right. Any other size keeps 0.
			if (_tile.Size == TileSize.Large)
			{
				offsetValue = 0.0042f;
			}
		    else if (_tile.Size == TileSize.Medium)
		    {
		        offsetValue = 0.0030f;

		    }
		    else if (_tile.Size == TileSize.Small)
		    {
		        offsetValue = 0.0022f;

		    }

            Vector3 localPos = transform.localPosition;
            // The target's local x is set to the stage-left marker's world x plus the offset, and
            // y and z keep their values.
            transform.localPosition = new Vector3(_practiceGameplayController.SpawnLocations.StageLeftPosition.position.x + offsetValue, localPos.y, localPos.z);
        }

        public IPromise RemoveTile(bool animateToStart = true, bool autoRemove = false)
		{
			if (_tile != null)
			{
				_tile.TileTransform.localScale = _defaultTileSize;

				ResetCollider();
				var oldTile = _tile;
				// The slot is cleared before the tile is told to return, so HasTile is already
				// false while the returned promise runs.
				_tile = null;
				
				oldTile.CurrentTarget = null;

				TileSlotted = "";

				if (!animateToStart)
				{
					// Without animation the tile stays where it is and an already resolved promise
					// is returned.
					return Promise.Resolved();
				}
				
				return oldTile.ReturnToStart(removeCollider: true);
			}
			return Promise.Resolved();
		}

		/// <summary>
		/// Unlike RemoveTile, this leaves the tile's scale and CurrentTarget unchanged and does not
		/// clear TileSlotted.
		/// </summary>
		public void Reset()
		{
			ResetCollider();
			_tile = null;
		}

		/// <summary>
		/// True whenever any tile is slotted. The tile's text is not compared with an answer.
		/// </summary>
		public bool HasCorrectAnswer()
		{
            return HasTile;
        }

    }

}
