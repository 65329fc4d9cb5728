/*
 * Contract for a tile character with the same draggable, rigid body, shadow and random animation
 * members as IBlurt. It adds word animations, walk styles and an attachable animated texture
 * controller, and its motion and animation calls return promises for sequencing.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public interface ITile
    {
        bool LastTrackedRigidBodyEnabledState { get; }
        List<IRandomAnimationController> RandomAnimationControllers { get; set; }
        IShadowController Shadow { get; set; }

        Transform Transform { get; }
        Transform ShadowOwnerTransform { get; }

        bool IsDraggableEnabled { get; set; }
        bool IsRigidBodyEnabled { get; set; }
        Vector3 RootPosition { get; set; }
        Vector3 CenterPosition { get; }
        int AnimatorLinkPosition { get; set; }
        int AnimatorVersionParam { get; set; }
        bool AreIdleBreaksEnabled { get; set; }
        string SoundId { get; set; }

        event DraggableEventHandler Dragged;

        /// <summary>
        /// Compared with IBlurt.Init, the game data string comes second, and word blend data and
        /// walk styles are extra arguments.
        /// </summary>
        void Init(TileSetupData data, string tileGameData, PhonemeToTextData phonemeToTextData, BlendData phonemeBlendData, BlendData wordBlendData, WalkStyle[] walkStyles);
        /// <summary>
        /// Takes a controller of the kind that IAnimatedTextureFactory.Create returns.
        /// </summary>
        void SetAnimatedTextureController(IAnimatedTextureController animatedTextureController);
        void SetRigidBodyEnabled(bool toEnable, bool toTrack = true);
        void LookAt(Transform transform);

        Promises.V1.Interfaces.IPromise PlayExpression(string expressionTrigger, float waitTime = 0);
        /// <summary>
        /// Adds shouldWalkLeft to the IBlurt signature; both flags default to true.
        /// </summary>
        Promises.V1.Interfaces.IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true, bool shouldWalkLeft = true);
        void OnWalkCompleted(Promises.V1.Interfaces.IPromise walkPromise);
        Promises.V1.Interfaces.IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration);
        Promises.V1.Interfaces.IPromise RotateToValue(Quaternion finalRotation, float duration);
        Promises.V1.Interfaces.IPromise PlayPhonemeAnimation(string phoneme);
        /// <summary>
        /// Word counterpart of PlayPhonemeAnimation; IBlurt has no such member.
        /// </summary>
        Promises.V1.Interfaces.IPromise PlayWordAnimation(string word);

        void SetAnimatorTrigger(string trigger);
        void SetMaterial(Material material);
        void ForceDesyncAnimator();
    }
}
