/*
 * Keeps one shared, read-only event-args instance per WalkState value, built once in the static
 * constructor. Walk-state events can then pass the same instance each time instead of allocating
 * new args. With the constructor private, GetDefault is the only way to get an instance, and a
 * value missing from the enum's enumeration makes the dictionary lookup throw.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public class WalkStateUpdatedArgs : EventArgs
    {
        private static readonly Dictionary<WalkState, WalkStateUpdatedArgs> _defaults;

        static WalkStateUpdatedArgs()
        {
            _defaults = new Dictionary<WalkState, WalkStateUpdatedArgs>();
            foreach (WalkState state in EnumUtilities.EnumerateValues<WalkState>())
            {
                _defaults[state] = new WalkStateUpdatedArgs(state);
            }
        }
        private WalkStateUpdatedArgs(WalkState walkState)
        {
            WalkState = walkState;
        }

        public static WalkStateUpdatedArgs GetDefault(WalkState walkState)
        {
            return _defaults[walkState];
        }

        public WalkState WalkState { get; private set; }
    }
}
