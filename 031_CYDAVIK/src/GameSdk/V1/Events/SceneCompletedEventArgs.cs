/*
 * Carries no data; the type alone marks the scene as completed.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Events
{
    public class SceneCompletedEventArgs : EventArgs
    {
    }
}
