/*
 * Defines the light states and the string identifiers that TaxiToyDirector.ActivateSequence
 * switches on, plus the list that SequenceAvailable checks identifiers against.
 */
using System.Collections.Generic;

namespace CYDAVIK.ReadingTaxiToyTheme
{
    /// <summary>
    /// Constants used when referring to various branch triggers.
    /// </summary>
    public static class TaxiToyConstants
    {
        /// <summary>
        /// In this declaration order, ca is 0, neutral is 1 and wa is 2, so default(LightStates) is
        /// ca and not neutral.
        /// </summary>
        public enum LightStates
        {
            ca,
            neutral,
            wa
        }

        // Sequences
        public const string initLights_3            = "InitLights_3";
        /// <summary>
        /// The InitLights_ identifiers make the director call ScoreBoard.Initialize with the number
        /// in their name, from 3 to 6.
        /// </summary>
        public const string initLights_4            = "InitLights_4";
        public const string initLights_5            = "InitLights_5";
        public const string initLights_6            = "InitLights_6";

        /// <summary>
        /// Each SetLightState_ identifier names a light index from 0 to 5 and one of the three
        /// LightStates. Changing a string value also changes which identifier callers have to send.
        /// </summary>
        public const string setLightState_0_Neutral = "SetLightState_0_Neutral";
        public const string setLightState_0_CA      = "SetLightState_0_CA";
        public const string setLightState_0_WA      = "SetLightState_0_WA";

        public const string setLightState_1_Neutral = "SetLightState_1_Neutral";
        public const string setLightState_1_CA      = "SetLightState_1_CA";
        public const string setLightState_1_WA      = "SetLightState_1_WA";

        public const string setLightState_2_Neutral = "SetLightState_2_Neutral";
        public const string setLightState_2_CA      = "SetLightState_2_CA";
        public const string setLightState_2_WA      = "SetLightState_2_WA";

        public const string setLightState_3_Neutral = "SetLightState_3_Neutral";
        public const string setLightState_3_CA      = "SetLightState_3_CA";
        public const string setLightState_3_WA      = "SetLightState_3_WA";

        public const string setLightState_4_Neutral = "SetLightState_4_Neutral";
        public const string setLightState_4_CA      = "SetLightState_4_CA";
        public const string setLightState_4_WA      = "SetLightState_4_WA";

        public const string setLightState_5_Neutral = "SetLightState_5_Neutral";
        public const string setLightState_5_CA      = "SetLightState_5_CA";
        public const string setLightState_5_WA      = "SetLightState_5_WA";

        /// <summary>
        /// The TriggerDropper_ and reset_ identifiers pick dropper 0 to 3 in the director's
        /// _droppers list, which must hold at least four entries for them.
        /// </summary>
        public const string triggerDropper_0        = "TriggerDropper_0";
        public const string triggerDropper_1        = "TriggerDropper_1";
        public const string triggerDropper_2        = "TriggerDropper_2";
        public const string triggerDropper_3        = "TriggerDropper_3";

        public const string reset_0                 = "reset_0";
        public const string reset_1                 = "reset_1";
        public const string reset_2                 = "reset_2";
        public const string reset_3                 = "reset_3";

        /// <summary>
        /// The list holds every identifier above except the four reset_ ones, so SequenceAvailable
        /// returns false for those even though ActivateSequence handles them. A new identifier has
        /// to be added both here and to the director's switch.
        /// </summary>
        public static readonly List<string> constantsList =
            new List<string>
            {
                initLights_3,
                initLights_4,
                initLights_5,
                initLights_6,
                setLightState_0_Neutral,
                setLightState_0_CA,
                setLightState_0_WA,
                setLightState_1_Neutral,
                setLightState_1_CA,
                setLightState_1_WA,
                setLightState_2_Neutral,
                setLightState_2_CA,
                setLightState_2_WA,
                setLightState_3_Neutral,
                setLightState_3_CA,
                setLightState_3_WA,
                setLightState_4_Neutral,
                setLightState_4_CA,
                setLightState_4_WA,
                setLightState_5_Neutral,
                setLightState_5_CA,
                setLightState_5_WA,
                triggerDropper_0,
                triggerDropper_1,
                triggerDropper_2,
                triggerDropper_3
            };
    }
}
