/*
 * Represents one slot in a tile layout. It stores the phoneme sound ID and text that a tile must
 * match, shows an optional faint ghost tile as a hint, and holds at most one placed tile. Init
 * must run before CanDrop, Bounds or ShowGhostTile, because it caches the collider and sets up the
 * ghost. CanDrop is simply the collider's enabled flag.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
	internal class ShelfAnchor : MonoBehaviour
	{
        [Inject]
		private IWaitPromiseService _waitPromiseService;

        public string SoundID { get; private set; }
        public string Text { get; private set; }

        private ITwirlyWordsTile _tile;
        private ITwirlyWordsTile _ghostTile;
        public ITwirlyWordsTile Tile
        {
            get
            {
                return _tile;
            }
        }

        public bool HasTile
        {
            get
            {
                return _tile != null;
            }
        }

        private BoxCollider _collider;

        public bool CanDrop
        {
            get
            {
                return _collider.enabled;
            }
            set
            {
                _collider.enabled = value;
            }
        }

        public Bounds Bounds
        {
            get
            {
                return _collider.bounds;
            }
        }

        /// <summary>
        /// Clears the placed-tile reference without touching the old tile. A ghost tile is parented
        /// with a 0.0044 local Z offset, gets white text at 0.56 alpha, and starts hidden.
        /// </summary>
        public void Init(string soundID, string text = null, ITwirlyWordsTile ghostTile = null)
        {
            SoundID = soundID;
            Text = text;

            _collider = GetComponent<BoxCollider>();
            _tile = null;

            if (ghostTile != null)
            {
                _ghostTile = ghostTile;

                Vector3 ghostTileZOffset = new Vector3(0, 0, 0.0044f);

                _ghostTile.Setup(soundID, text, null, false);
                _ghostTile.SetParent(transform, ghostTileZOffset, false, true);
                _ghostTile.CurrentTarget = this;

                _ghostTile.SetRidingState(false);

                Text = text;

                Color color = Color.white;
                color.a = 0.56f;
                _ghostTile.SetTextColor(color);

                ShowGhostTile(false);
            }
        }

        /// <summary>
        /// Needs a ghost tile from Init.
        /// </summary>
        public void ShowGhostTile(bool toShow)
        {
            _ghostTile.Enable(toShow);
        }

        public IPromise FocusGhostTile()
        {
            if (HasTile)
            {
                return _tile.PlayPhonemeAnimation(SoundID);
            }
            
            return _ghostTile.JumpInPlace();
        }

        /// <summary>
        /// Only records the tile and points it back at this anchor; AttachTile does the reparenting
        /// and hides the ghost. Any previous tile is overwritten without clearing its
        /// CurrentTarget.
        /// </summary>
        public void AddTile(ITwirlyWordsTile tile)
        {
            _tile = tile;
            _tile.CurrentTarget = this;
        }

        /// <summary>
        /// Needs a placed tile. The reference is cleared before any animation, so HasTile is false
        /// at once. Without animation the tile stays where it is.
        /// </summary>
        public IPromise RemoveTile(bool animateToStart = true)
        {
            ITwirlyWordsTile tileToBeRemoved = _tile;
            _tile = null;
            tileToBeRemoved.CurrentTarget = null;

            if (animateToStart)
            {
                return tileToBeRemoved.ReturnToStart(false);
            }

            return Promise.Resolved();
        }

        public bool HasCorrectAnswer()
        {
            // The comparison ignores case, matching the "i" to "I" change made when the ghost text
            // is set; Text stays null when Init got no text, which throws once a tile is placed.
            if (HasTile && _tile.Text.ToLower().Equals(Text.ToLower()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void AttachTile()
        {
            _tile.SetParent(transform, Vector3.zero, false, false);

            if(_ghostTile != null)
            {
                _ghostTile.Enable(false);
            }
        }

        /// <summary>
        /// The placed tile is dropped but not destroyed; only the ghost tile is destroyed.
        /// </summary>
        public void Reset()
        {
            _tile = null;
            
            if (_ghostTile != null)
            {
                _ghostTile.Destroy();
                _ghostTile = null;
            }
        }
	}
}
