/*
 * Wraps one sortable item whose visual is either a Blurt3d or an ITile child, chosen by the type
 * passed to Setup. It maps drag, hover, tap and result events onto that visual's animations and
 * sound effects. Setup must run before most members, because IsPersist, Tags, Hide and the
 * animation methods read the data and visual references it fills. The current dropzone and placed
 * flag are set from outside, for example by SortingAnchor, and ForceReset lets listeners react to
 * a cancelled drag. Sound calls are skipped until SetAudioService supplies a service.
 */
using System.Collections.Generic;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingDraggable: DragItemBase
    {
        private ITemplatesAudioService _audioService;
        private IRuntimeDataService _runtimeData;
        
        /// <summary>
        /// Applied to the Blurt child in Setup: 1.75 times unit scale on every axis.
        /// </summary>
        private readonly Vector3 _blurtScale = new Vector3(1.75f, 1.75f, 1.75f);

        private DragItemListener _onForceResetCallback;
        
        private SortingDraggableData _data;
        private SortingDraggableType _type;
        private ITile _tile;
        private Blurt3d _blurt;

        private bool _isPlaced;
        
        private SortingDropzone _currentSortingDropzone;
        public SortingDropzone CurrentSortingDropzone => _currentSortingDropzone;

        public void RegisterOnForceResetCallback(DragItemListener callback)
        {
            // Removing before adding keeps each delegate registered once, so registering the same
            // callback twice still calls it once per reset.
            _onForceResetCallback -= callback;
            _onForceResetCallback += callback;
        }
        
        public void UnregisterOnForceResetCallback(DragItemListener callback) =>
            _onForceResetCallback -= callback;
        
        /// <summary>
        /// Listeners receive this item and a null second argument.
        /// </summary>
        public void ForceReset() => _onForceResetCallback?.Invoke(this, null);
        
        public void Setup(SortingDraggableData data, SortingDraggableType type)
        {
            _data = data;
            // Persisted items start out already placed.
            _isPlaced = _data.IsPersist;
            _type = type;
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    // The visual child is looked up once here and recentred, and a matching child
                    // must exist below this object. A type with no case leaves both visual
                    // references null.
                    _blurt = gameObject.GetComponentInChildren<Blurt3d>();
                    _blurt.gameObject.transform.localPosition = Vector3.zero;
                    _blurt.gameObject.transform.localScale = _blurtScale;
                    break;
                case SortingDraggableType.Tile:
                    _tile = gameObject.GetComponentInChildren<ITile>();
                    _tile.GameObject.transform.localPosition = Vector3.zero;
                    break;
            }
        }
        
        /// <summary>
        /// Both must be set together: PlayLabelSound reads the round label from runtimeData once a
        /// service is present.
        /// </summary>
        public void SetAudioService(ITemplatesAudioService audioService, IRuntimeDataService runtimeData) {
            _audioService = audioService;
            _runtimeData = runtimeData;
        }

        public bool IsPersist
        {
            get => _data.IsPersist;
            set
            {
                // Only true is written, so once an item is persisted, setting false through this
                // property has no effect.
                if (value) _data.IsPersist = value;
            }
        }
        
        /// <summary>
        /// Toggles only the child visual; this GameObject itself stays active.
        /// </summary>
        public void Hide(bool hide = true)
        {
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    _blurt.gameObject.SetActive(!hide);
                    break;
                case SortingDraggableType.Tile:
                    _tile.GameObject.SetActive(!hide);
                    break;
            }
        }

        public bool IsHidden
        {
            get
            {
                switch (_type)
                {
                    case SortingDraggableType.Blurt: return !_blurt.gameObject.activeSelf;
                    case SortingDraggableType.Tile: return !_tile.GameObject.activeSelf;
                }
                // A type with no visual case counts as hidden.
                return true;
            }
            
        }
        
        public void SetCurrentDropzone(SortingDropzone dropzone) => _currentSortingDropzone = dropzone;
        
        public bool IsPlaced
        {
            get => _isPlaced;
            set => _isPlaced = value;
        }

        public SortingDraggableType Type => _type;
        
        /// <summary>
        /// Each tag has its spaces removed and is lowercased, so "Short A" becomes "shorta"; a new
        /// array is built on every read.
        /// </summary>
        public string[] Tags
        {
            get {
                List<string> tags = new List<string>();
                foreach (string tag  in _data.Tags) {
                    string cleanedTag = tag.Replace(" ", "");
                    tags.Add(cleanedTag.ToLower());
                }
                
                return tags.ToArray();
            }
        }
        
        public string AudioAddressableKey => _data.AudioAddressableKey;
        protected override void OnInit() { }
        public async UniTask PlayLabelSound()
        { 
            // Without a service the label is skipped without a message; otherwise the clip plays
            // on the VO group with the Restart multi-play handling.
            if (_audioService == null) return;
            await _audioService.PlayAudio(AudioAddressableKey, 
                new List<string> { _runtimeData.RuntimeData.AddressableRoundLabel} , MixerGroupNames.VO,
                MultiPlayHandlingType.Restart);
        }
        
        #region Animating
        
        /// <summary>
        /// Plays the celebration sound and animation for whichever visual this item has; if that
        /// visual is missing, both sound and animation are skipped.
        /// </summary>
        public void CorrectHighlight()
        {
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    if (_blurt!=null)
                    {
                        _audioService?.PlayAudio("SFXTileYay",null, MixerGroupNames.VO);
                        _blurt.PlayAnimation(global::CYDAVIK.Reading.BlurtService.Shared.BlurtAction.Celebration, PhonemeType.Other);
                    }
                    break;
                case SortingDraggableType.Tile:
                    if (_tile!=null)
                    {
                        _audioService?.PlayAudio("SFXTileYay",null, MixerGroupNames.VO);
                        _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.Celebrate);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Same shape as CorrectHighlight, but the disappointed sound differs between Blurt and
        /// Tile.
        /// </summary>
        public void WrongHighlight()
        {
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    if (_blurt!=null)
                    {      
                        _audioService?.PlayAudio("SFXBlurtDisappointed", null, MixerGroupNames.VO);
                        _blurt.PlayAnimation(global::CYDAVIK.Reading.BlurtService.Shared.BlurtAction.Disappointed, PhonemeType.Other);
                    }
                    break;
                case SortingDraggableType.Tile:
                    if (_tile!=null)
                    {
                        _audioService?.PlayAudio("SFXTileDisappointed", null, MixerGroupNames.VO);
                        _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.Disappointed);
                    }
                    break;
            }
        }

        /// <summary>
        /// The animation is awaited, so the state or outline set before it is restored only after
        /// it finishes.
        /// </summary>
        public async UniTask TapAnimation()
        {
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    if (_blurt != null)
                    {
                        // The Blurt is put into Idle for the drag-while-idle animation and
                        // returned to Default afterwards.
                        _blurt.SetState(BlurtState.Idle);
                        await _blurt.PlayAnimation(BlurtAction.DragWhileIdle, PhonemeType.Other);
                        _blurt.SetState(BlurtState.Default);
                    }
                    break;
                case SortingDraggableType.Tile:
                    if (_tile != null)
                    {
                        // A tile already playing Selected is left alone, so repeated taps do not
                        // restart it.
                        if(_tile.CurrentAnimationType != CYDAVIK.Reading.TilesService.Data.TilesAnimationType.Selected)
                        {
                            _tile.OuterLineActive = true;
                            await _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.Selected);
                            _tile.OuterLineActive = false;
                        }                        
                    }
                    break;
            }
        }

        /// <summary>
        /// Animations start without being awaited; a tile already in Selected is skipped.
        /// </summary>
        public async void UnableToDragAnimation()
        {
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    if (_blurt!=null)
                    { 
                        _blurt.PlayAnimation(global::CYDAVIK.Reading.BlurtService.Shared.BlurtAction.HoverDrag, PhonemeType.Other);
                    }
                    break;
                case SortingDraggableType.Tile:
                    if (_tile!=null &&
                        _tile.CurrentAnimationType != CYDAVIK.Reading.TilesService.Data.TilesAnimationType.Selected)
                    {
                        _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.CantDrag);
                    }
                    break;
            }
        }        
        
        /// <summary>
        /// True plays the pickup sound and animation, false the drop ones; each visual type has its
        /// own animation names.
        /// </summary>
        public void DragAnimation(bool dragBegin)
        {
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    if (_blurt!=null)
                    {
                        if (dragBegin)
                        {
                            _audioService?.PlayAudio("SFXManipulativePickup", null, MixerGroupNames.VO);
                            _blurt.PlayAnimation(global::CYDAVIK.Reading.BlurtService.Shared.BlurtAction.PickupAndDrag, PhonemeType.Other);
                        }
                        else
                        {
                            _audioService?.PlayAudio("SFXDrop", null, MixerGroupNames.VO);
                            _blurt.PlayAnimation(global::CYDAVIK.Reading.BlurtService.Shared.BlurtAction.Drop, PhonemeType.Other);
                        }
                    }
                    break;
                case SortingDraggableType.Tile:
                    if (_tile!=null)
                    {
                        if (dragBegin)
                        {
                            _audioService?.PlayAudio("SFXManipulativePickup", null, MixerGroupNames.VO);
                            _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.PickedUp);
                        }
                        else
                        {
                            _audioService?.PlayAudio("SFXDrop",null, MixerGroupNames.VO);
                            _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.Dropped);
                        }
                    }
                    break;
            }
        }
        
        public void HoverAnimation(bool enter)
        {
            switch (_type)
            {
                case SortingDraggableType.Blurt:
                    // The Blurt reacts only on enter; exit plays nothing for it.
                    if (_blurt!=null && enter)
                    {
                        _blurt.PlayAnimation(global::CYDAVIK.Reading.BlurtService.Shared.BlurtAction.HoverIdle, PhonemeType.Other);
                    }
                    break;
                case SortingDraggableType.Tile:
                    if (_tile!=null)
                    {
                        if (enter)
                        {
                            _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.HoverPickup);
                        }
                        else
                        {
                            _tile.PlayAnimation(CYDAVIK.Reading.TilesService.Data.TilesAnimationType.HoverOut);
                        }
                    }
                    break;
            }
        }

        #endregion
    }
}
