/*
 * Carries the new blurt state to StateChanged handlers. The state is set once, in the constructor.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal class BlurtStateChangedArgs {
        public BlurtState State { get; private set; }
        public BlurtStateChangedArgs(BlurtState state) {
            State = state;
        }
    }
}
