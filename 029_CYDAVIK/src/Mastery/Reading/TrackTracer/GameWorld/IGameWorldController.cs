using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld.Data;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
    /// <summary>
    /// Builds the tracing world (camera, shadows, letter and animal painters) under the gameplay root.
    /// </summary>
    internal interface IGameWorldController
    {
        event ClickableEventHandler HomeButtonClicked;
        IHelpingHandService HelpingHand { get; set; }
        IPromise Setup(Transform transform, GameWorldData data, IScene scene, IContentSetPayload contentSet, string[] colorsBlacklist);
    }
}
