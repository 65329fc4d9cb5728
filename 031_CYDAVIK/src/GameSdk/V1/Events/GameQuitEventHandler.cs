/*
 * Older quit delegate and quit-type enum, both marked Obsolete so any use draws a compiler
 * warning.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    [Obsolete("Use CYDAVIK.GameSdk.V1.Events.GameEndedHandler")]
    public delegate void GameQuitHandler(object sender, GameQuitEventArgs e);

    /// <summary>
    /// Its three values match the first three of GameEndType in name and order, so they share the
    /// numbers 0, 1 and 2.
    /// </summary>
    [Obsolete("Use CYDAVIK.GameSdk.V1.Events.GameEndedType")]
    public enum GameQuitType
    {
        Complete,
        Cancel,
        Exception
    }
}
