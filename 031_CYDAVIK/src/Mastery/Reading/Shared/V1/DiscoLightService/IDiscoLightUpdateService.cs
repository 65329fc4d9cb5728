/*
 * Drives disco tile group controllers styled by a style guide. Init supplies the groups, and the
 * add and remove calls edit them. Each StartTargetGroup method starts a pattern on a group chosen
 * by int index and returns a float; the lane variant selects its pattern by colour name instead of
 * by number.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    public interface IDiscoLightUpdateService
    {
        bool IsActive { get; set; }
        bool IsPaused { get; set; }

        void Init(List<DiscoTileGroupController> tileGroups, DiscoTileStyleGuide styleGuide);

        void RemoveAllTileGroups();
        void AddTileGroup(DiscoTileGroupController newTiles);
        void RemoveTileGroup(DiscoTileGroupController oldTiles);
        float StartTargetGroupWithCurrentPattern(int target);
        float StartTargetGroupWithNewIntroPattern(int target, int targetPattern);
        float StartTargetGroupWithNewOutroPattern(int target, int targetPattern);
        float StartTargetGroupWithNewGameplayPattern(int target, int targetPattern);
        float StartTargetGroupWithNewLanePattern(int targetTileGroup, string colorName);
    }
}
