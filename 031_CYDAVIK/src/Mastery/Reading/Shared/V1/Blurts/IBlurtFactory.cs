/*
 * Configured through either Setup overload, it spawns a blurt at a position under an optional
 * container. The generic Create returns the typed Blurt component and uses the Random material
 * method unless told otherwise.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.GameData;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public interface IBlurtFactory
    {
        void Setup(CharacterSetupInfo characterSetupInfo);
        void Setup(BlurtSetupInfo blurtSetupInfo);

        GameObject Create(Vector3 spawnPosition, Transform containerTransform = null);
        TBlurt Create<TBlurt>(Vector3 spawnPosition, Transform containerTransform = null, BlurtFactory.MaterialMethod matMethod = BlurtFactory.MaterialMethod.Random)
            where TBlurt : Blurt;
    }
}
