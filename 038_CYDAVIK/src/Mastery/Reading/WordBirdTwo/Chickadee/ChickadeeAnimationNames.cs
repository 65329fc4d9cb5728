/*
 * Lists the chickadee's animation names with explicit values 0 to 13; by their suffixes, the names
 * mix triggers, flags, animator tags and idle-break integers.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee
{
    public enum ChickadeeAnimationNames
    {
        ResetTrigger = 0,
        AlertedTrigger = 1,
        TapSmallTrigger = 2,
        TapLargeTrigger = 3,
        TapClosedTrigger = 4,
        OpenFlag = 5,
        RattleTrigger = 6,
        SpeakingFlag = 7,
        IntroFinishedAnimatorTag = 8,
        IntroTrigger = 9,
        OpenIdleBreakInt = 10,
        ClosedIdleBreakInt = 11,
        AudioCueAnimatorTag = 12,
        NuhUhTrigger = 13
    }
}
