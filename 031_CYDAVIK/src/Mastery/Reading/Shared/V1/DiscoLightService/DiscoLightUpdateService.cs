/*
 * Drives disco tile groups from the fixed-update loop and starts light patterns on them. Init
 * takes the group list and a style guide and registers DiscoFixedUpdate with the injected update
 * service. Each fixed step then advances every group unless the service is inactive, paused or has
 * no groups. The Start methods pick a style, restart one group with it, and return loops ×
 * Framerate × frame count, or 0 for endless or unavailable patterns. Disposing unregisters the
 * callback and clears the groups.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    public class DiscoLightUpdateService : IDiscoLightUpdateService, IDisposable
    {
        [Inject]
        private IUpdateService _updateService;
        
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }

        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }
            set
            {
                _isPaused = value;
            }
        }

        /// <summary>
        /// Init stores the caller's list itself, so Add, Remove and Dispose change that same list.
        /// </summary>
        private List<DiscoTileGroupController> _tileGroups = new List<DiscoTileGroupController>();
        
        private DiscoTileStyleGuide _styles;
        private bool _isActive;
        private bool _isPaused;
        /// <summary>
        /// Cached count that DiscoFixedUpdate loops over. Each list change in this class adjusts it
        /// alongside.
        /// </summary>
        private int _tileGroupsCount;
        /// <summary>
        /// Scratch value shared by the Start methods; it keeps only the latest call's loop count.
        /// </summary>
        private int _loopCount;
        
        public void Init(List<DiscoTileGroupController> tileGroups, DiscoTileStyleGuide styleGuide)
        {
            _tileGroups = tileGroups;
            _styles = styleGuide;
            _tileGroupsCount = _tileGroups.Count;
            _updateService.AddUpdateCallback(UpdateType.Fixed, DiscoFixedUpdate);
            // Clearing the pause here restarts a service that paused itself on an empty list.
            // AddTileGroup does not unpause.
            _isPaused = false;
            _isActive = true;
        }
        
        public void RemoveAllTileGroups()
        {
            _tileGroups.Clear();
            _tileGroupsCount = 0;
        }

        public void AddTileGroup(DiscoTileGroupController newTiles)
        {
            _tileGroups.Add(newTiles);
            _tileGroupsCount++;
        }

        public void RemoveTileGroup(DiscoTileGroupController oldTiles)
        {
            _tileGroups.Remove(oldTiles);
            _tileGroupsCount--;
        }

        private void DiscoFixedUpdate(float deltaTime)
        {
            if (!_isActive)
            {
                return;
            }

            if (_isPaused)
            {
                return;
            }

            // With no groups the service pauses itself. It stays paused until IsPaused is set
            // false or Init runs again.
            if (_tileGroupsCount <= 0)
            {
                IsPaused = true;
                return;
            }
            
            for (int i = 0; i < _tileGroupsCount; i++)
            {
                _tileGroups[i].UpdateGroup(deltaTime);
            }
        }

        /// <summary>
        /// targetTileGroup must be a valid index. Replays the group's current style and returns
        /// TotalLoops × Framerate × FrameCount: 3 loops of 10 frames at 0.1 gives 3.
        /// </summary>
        public float StartTargetGroupWithCurrentPattern(int targetTileGroup)
        {
            _tileGroups[targetTileGroup].StartWithCurrentPattern();
            return (_tileGroups[targetTileGroup].Style.TotalLoops * _tileGroups[targetTileGroup].Style.Framerate * _tileGroups[targetTileGroup].Style.FrameCount);
        }
        
        public float StartTargetGroupWithNewIntroPattern(int targetTileGroup, int targetPattern)
        {
            // An out-of-range group index or pattern index, or a missing style guide, returns 0
            // without starting anything.
            if (_tileGroups.Count <= targetTileGroup || _styles == null || _styles.Intros.Length <= targetPattern)
            {
                return 0f;
            }
            else
            {
                _tileGroups[targetTileGroup].StartWithNewPattern(_styles.Intros[targetPattern]);
                _loopCount = _styles.Intros[targetPattern].TotalLoops;
                // A TotalLoops of -1 plays forever, so there is no finite duration; 0 is returned
                // while the pattern keeps running.
                if (_loopCount == -1)
                {
                    return 0f;
                }
                // After StartWithNewPattern the group's Style is the new pattern, so FrameCount is
                // the pattern's own: 2 loops × 0.05 × 20 frames gives 2.
                return _loopCount * _styles.Intros[targetPattern].Framerate * _tileGroups[targetTileGroup].Style.FrameCount;
            }
        }
        
        /// <summary>
        /// Same checks and duration rule as the intro starter, drawing from Outros.
        /// </summary>
        public float StartTargetGroupWithNewOutroPattern(int targetTileGroup, int targetPattern)
        {
            if (_tileGroups.Count <= targetTileGroup || _styles == null || _styles.Outros.Length <= targetPattern)
            {
                return 0f;
            }
            else
            {
                _tileGroups[targetTileGroup].StartWithNewPattern(_styles.Outros[targetPattern]);
                _loopCount = _styles.Outros[targetPattern].TotalLoops;
                if (_loopCount == -1)
                {
                    return 0f;
                }
                return _loopCount * _styles.Outros[targetPattern].Framerate * _tileGroups[targetTileGroup].Style.FrameCount;
            }
        }
        
        /// <summary>
        /// Same checks and duration rule again, drawing from Gameplay.
        /// </summary>
        public float StartTargetGroupWithNewGameplayPattern(int targetTileGroup, int targetPattern)
        {
            if (_tileGroups.Count <= targetTileGroup || _styles == null || _styles.Gameplay.Length <= targetPattern)
            {
                return 0f;
            }
            else
            {
                _tileGroups[targetTileGroup].StartWithNewPattern(_styles.Gameplay[targetPattern]);
                _loopCount = _styles.Gameplay[targetPattern].TotalLoops;
                if (_loopCount == -1)
                {
                    return 0f;
                }
                return _loopCount * _styles.Gameplay[targetPattern].Framerate * _tileGroups[targetTileGroup].Style.FrameCount;
            }
        }
        
        /// <summary>
        /// Picks the first lane style whose asset name, after its last underscore, equals colorName
        /// ignoring case, so "Lanes_Blue" matches "blue". A name with no underscore is compared
        /// whole.
        /// </summary>
        public float StartTargetGroupWithNewLanePattern(int targetTileGroup, string colorName)
        {
            for (int i = 0; i < _styles.Lanes.Length; i++)
            {
                string fullName = _styles.Lanes[i].name;
                // The group index is checked only inside the match, so an out-of-range group falls
                // through to the error log and returns 0.
                if (fullName.Substring(fullName.LastIndexOf("_") + 1).ToLower() == colorName.ToLower() && _tileGroups.Count > targetTileGroup)
                {
                    _tileGroups[targetTileGroup].StartWithNewPattern(_styles.Lanes[i]);
                    _loopCount = _styles.Lanes[i].TotalLoops;
                    if (_loopCount == -1)
                    {
                        return 0f;
                    }
                    return _loopCount * _styles.Lanes[i].Framerate * _styles.Lanes[i].FrameCount;
                }
            }
            
            Debug.LogError("No lane pattern for: " + colorName);
            return 0f;    
        }

        /// <summary>
        /// Explicit implementation, so this is reachable only through an IDisposable reference. It
        /// also empties the list that was handed to Init.
        /// </summary>
        void IDisposable.Dispose()
        {
            _updateService.RemoveUpdateCallback(UpdateType.Fixed, DiscoFixedUpdate);
            RemoveAllTileGroups();
        }
    }
}
