/*
 * Setup gives the parent transform for created shadows, optionally with setup info. Round and
 * square prefabs are set separately, and Create chooses between them by isRound, from a model or
 * from a named view data entry.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    public interface IShadowFactory
    {
        void Setup(Transform shadowsParentTransform);
        void Setup(Transform shadowsParentTransform, ShadowSetupInfo shadowSetupInfo);
        void SetRoundPrefab(GameObject prefab);
        void SetSquarePrefab(GameObject prefab);

        IShadowController Create(GameObject ownerGo, ShadowModel model, bool isRound);
        IShadowController Create(GameObject ownerGo, string shadowViewDataName, bool isRound);
    }
}
