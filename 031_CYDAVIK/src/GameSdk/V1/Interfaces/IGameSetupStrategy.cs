/*
 * Builds a GameObject for a game from its payload.
 */
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IGameSetupStrategy {
        GameObject Setup(IGamePayload instance);
    }
}
