/*
 * Maps each animation type to its settings through a table built once in the static constructor;
 * Token and Token2d look entries up by type and fall back to the None entry for types missing from
 * the table.
 */
using System.Collections.Generic;

namespace CYDAVIK.Reading.TokensService.Data
{
    internal static class TokenAnimationSettings
    {
        #region Public Fields

        public static Dictionary<TokenAnimationType, TokenAnimationInfo> TokenAnimationData;

        #endregion

        #region Constructors

        static TokenAnimationSettings()
        {
            // Non-looping entries use Duration as the wait before returning to idle, e.g. Tapped
            // waits 1.633 s, rounded to 1633 ms; looping entries keep 0 because their Duration is
            // never awaited. Wiggle is non-looping with 0, so it returns to idle after a zero
            // delay.
            TokenAnimationData = new Dictionary<TokenAnimationType, TokenAnimationInfo>
            {
                { TokenAnimationType.None, new TokenAnimationInfo("", true, 0) },
                { TokenAnimationType.Idle, new TokenAnimationInfo("Idle", true, 0) },
                { TokenAnimationType.Tapped, new TokenAnimationInfo("Tapped", false, 1.633f) },
                { TokenAnimationType.Dragging, new TokenAnimationInfo("Drag", true, 0) },
                { TokenAnimationType.Dropped, new TokenAnimationInfo("Drop", false, .5f) },
                { TokenAnimationType.CorrectAnswer, new TokenAnimationInfo("CorrectAnswer", false, 1.933f) },
                { TokenAnimationType.PersistentCorrectAnswer, new TokenAnimationInfo("PersistentCorrectAnswer", true, 0) },
                { TokenAnimationType.WrongAnswer, new TokenAnimationInfo("WrongAnswer", false, 3.6f) },
                { TokenAnimationType.PersistentSelect, new TokenAnimationInfo("PersistentSelect", true, 0) },
                { TokenAnimationType.Wiggle, new TokenAnimationInfo("Wiggle", false, 0) },
            };
        }

        #endregion
    }
}
