/*
 * A static lookup table maps each listed TilesAnimationType to the animator key, end behavior and
 * duration used to play it. The static constructor builds it once, before first access.
 */
using System.Collections.Generic;

namespace CYDAVIK.Reading.TilesService.Data
{
    internal static class TilesAnimationSettings
    {
        /// <summary>
        /// The field is public and not readonly, so both the dictionary and its entries can be
        /// replaced at runtime by any code in the assembly.
        /// </summary>
        public static Dictionary<TilesAnimationType, TileAnimationInfo> TileAnimationData;

        static TilesAnimationSettings()
        {
            // Several types share animator keys. Tapped, TappedNoJump and SayWord all trigger
            // "Tapped" for 1.633, and PersistentSelectNoJump reuses "Idle". None maps to
            // default(TileAnimationInfo), whose key is null rather than the empty string of
            // TileAnimationInfo.Default, and whose end option is the enum's zero value. Looping
            // entries carry a zero duration, while entries that reset to idle on completion carry
            // positive durations. Flip alone uses ClearTriggerButNoResetToIdleOnComplete, and
            // FlipReturn resets to idle.
            TileAnimationData = new Dictionary<TilesAnimationType, TileAnimationInfo>()
            {
                {
                    TilesAnimationType.None, default(TileAnimationInfo)
                },
                {
                    TilesAnimationType.Idle, new TileAnimationInfo("Idle", SequenceEndOptions.Loop, 0f)
                },
                {
                    TilesAnimationType.Tapped, new TileAnimationInfo("Tapped", SequenceEndOptions.ResetToIdleOnComplete, 1.633f)
                },
                {
                    TilesAnimationType.TappedNoJump, new TileAnimationInfo("Tapped", SequenceEndOptions.ResetToIdleOnComplete, 1.633f)
                },
                {
                    TilesAnimationType.Attract, new TileAnimationInfo("Celebrate", SequenceEndOptions.ResetToIdleOnComplete, 2.6f)
                },
                {
                    TilesAnimationType.Dragging, new TileAnimationInfo("Drag", SequenceEndOptions.Loop, 0f)
                },
                {
                    TilesAnimationType.Dropped, new TileAnimationInfo("Drop", SequenceEndOptions.ResetToIdleOnComplete, .5f)
                },
                {
                    TilesAnimationType.CorrectAnswer, new TileAnimationInfo("CorrectAnswer", SequenceEndOptions.ResetToIdleOnComplete, 1.933f)
                },
                {
                    TilesAnimationType.PersistentCorrectAnswer, new TileAnimationInfo("PersistentCorrectAnswer", SequenceEndOptions.Loop, 0f)
                },
                {
                    TilesAnimationType.WrongAnswer, new TileAnimationInfo("WrongAnswer", SequenceEndOptions.ResetToIdleOnComplete, 3.6f)
                },
                {
                    TilesAnimationType.PersistentSelect, new TileAnimationInfo("PersistentSelect", SequenceEndOptions.Loop, 0f)
                },
                {
                    TilesAnimationType.Flip, new TileAnimationInfo("Flip", SequenceEndOptions.ClearTriggerButNoResetToIdleOnComplete, 0.533f)
                },
                {
                    TilesAnimationType.FlipReturn, new TileAnimationInfo("FlipReturn", SequenceEndOptions.ResetToIdleOnComplete, 1.133f)
                },
                {
                    TilesAnimationType.SayWord, new TileAnimationInfo("Tapped", SequenceEndOptions.ResetToIdleOnComplete, 1.633f)
                },
                {
                    TilesAnimationType.DragDisabled, new TileAnimationInfo("DragDisabled", SequenceEndOptions.ResetToIdleOnComplete, 1.233f)
                },
                {
                    TilesAnimationType.Still, new TileAnimationInfo("Still", SequenceEndOptions.Loop, 0f)
                },
                {
                    TilesAnimationType.Morph, new TileAnimationInfo("Morph", SequenceEndOptions.ResetToIdleOnComplete, 0.833f)
                },
                {
                    TilesAnimationType.PersistentSelectNoJump, new TileAnimationInfo("Idle", SequenceEndOptions.Loop, 0f)
                }
            };
        } 
    }
}
