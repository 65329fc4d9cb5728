/*
 * Carries no data; the type alone marks the teardown.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class GameTornDownEventArgs : EventArgs
    {
    }
}
