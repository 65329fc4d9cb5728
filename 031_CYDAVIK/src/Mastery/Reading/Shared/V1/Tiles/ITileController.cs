/*
 * Controller joining a tile model and view. It covers the tile life cycle through Init, Setup and
 * Destroy, handles material and animated texture setup, and offers movement and animation calls
 * that return promises.
 */
using System;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public interface ITileController : IController<ITileModel, ITileView>
    {
        /// <summary>
        /// Takes ITile.Init's arguments in the same order, preceded by an int tile size.
        /// </summary>
        void Init(int tileSize, TileSetupData data, string tileGameData, PhonemeToTextData phonemeToTextData, BlendData phonemeBlendData, BlendData wordBlendData, PathFinding.WalkStyle[] walkStyles);

        /// <summary>
        /// The first five arguments match the second ITileModel.SetupModel overload. The four
        /// optional callbacks each receive the controller along with the event args, so one handler
        /// can serve many tiles and still tell them apart.
        /// </summary>
        void Setup(string tileValue, string soundId, int index, bool interactable, string analyticsTag, Action<ITileController, DraggableEventArgs> dragAction = null, Action<ITileController, ClickableEventArgs> buttonClickAction = null, Action<ITileController, ClickableEventArgs> buttonDownAction = null, Action<ITileController, ClickableEventArgs> buttonUpAction = null);
        void Destroy();
        void SetMaterial(Material material);
        void SetAnimatedTextureController(IAnimatedTextureController animatedTextureController);
        IPromise PlayExpression(string expressionTrigger, float waitTime = 0);

        void LookAt(Transform transform);
        IPromise WalkToTarget(Vector3 target, bool shouldUseSafePhysicsSurface = true, bool shouldWalkLeft = true);
        IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration);
        IPromise RotateToValue(Quaternion finalRotation, float duration);

        IPromise PlayPhonemeAnimation(string phoneme);
        IPromise PlayWordAnimation(string word);

        IShadowController GetTileShadow();
    }
}
