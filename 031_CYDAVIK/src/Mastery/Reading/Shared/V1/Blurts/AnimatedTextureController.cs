/*
 * Drives sprite-sheet animation on one or more meshes by moving each mesh material's texture
 * offset to a grid cell chosen from the local scale of a separate controller object. For each mesh
 * data entry, Setup resolves three children by path: the controller object, a layout object whose
 * scale encodes the grid columns and rows, and the MeshRenderer. Run checks those references, sets
 * the texture scale to one cell and subscribes to late update. Each late update then reads the
 * controller scale, filters it and writes the new offset. OnReady must supply the Transform before
 * Setup, and Dispose, also called when the view is destroyed, unsubscribes.
 */
using System;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;
using TransformUtilities = CYDAVIK.Mastery.Reading.Utilities.TransformUtilities;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public class AnimatedTextureController : Controller<IAnimatedTextureView>, IAnimatedTextureController
    {
        #region Nested Types

        /// <summary>
        /// Per-mesh state: the resolved references, the grid size set by Run, the last applied
        /// offset, and the raw and filtered controller scale from the previous late update, which
        /// start at zero.
        /// </summary>
        public class MeshInfo
        {
            #region Fields and Properties

            public GameObject Controller { get; private set; }
            public GameObject Layout { get; private set; }
            public MeshRenderer Renderer { get; private set; }
            public int SpriteRows { get; set; }
            public int SpriteColumns { get; set; }
            public Vector2 Offset { get; set; }
            public string Name { get; private set; }
            public Vector2 previousFrameValue;
            public Vector2Int processedValue;

            #endregion

            #region Constructors

            public MeshInfo(string name,
                GameObject controller,
                GameObject layout,
                MeshRenderer renderer)
            {
                Name = name;
                Controller = controller;
                Layout = layout;
                Renderer = renderer;
            }

            #endregion
        }

        #endregion

        #region Constants

        /// <summary>
        /// Main texture property of Unity materials; both the scale and the offset are applied to
        /// it.
        /// </summary>
        private const string _texturePropertyName = "_MainTex";

        #endregion

        #region Fields and Properties

        [Inject] private ILogService _logService;

        [Inject] private IUpdateService _updateService;

        private Transform _transform;
        private AnimatedTextureSetupData _setupData;
        private MeshInfo[] _locInfos;
        private float _xPosition;
        private float _yPosition;

        #endregion

        #region Event handling

        public override void OnReady()
        {
            base.OnReady();

            _transform = View.Transform;
            View.LifeCycleComponent.Destroyed += OnViewDestroyed;
        }

        public void Setup(AnimatedTextureSetupData setupData)
        {
            _setupData = setupData;
            // If either is missing, _locInfos is not built, and Run stops at its own identical
            // check.
            if (_transform == null || _setupData == null)
            {
                _logService.Fatal("AnimatedTextureOffset cannot be initialized without a valid Transform and SetupData. Exiting.");
                return;
            }

            _locInfos = new MeshInfo[_setupData.MeshDatas.Length];
            for (int i = 0; i < _setupData.MeshDatas.Length; i++)
            {
                AnimatedTextureMeshData currentMeshData = _setupData.MeshDatas[i];
                // Missing children are stored as null here, and TryVerifyAnimatedTexture rejects
                // them before any per-frame work.
                GameObject changeController = _transform.GetChildGameObject(currentMeshData.ChangePath, warnIfNotFound: true);
                GameObject layout = _transform.GetChildGameObject(currentMeshData.LayoutPath, warnIfNotFound: true);
                MeshRenderer renderer = _transform.GetComponentInChild<MeshRenderer>(currentMeshData.MeshPath, warnIfNotFound: true);
                _locInfos[i] = new MeshInfo(currentMeshData.MeshPath, changeController, layout, renderer);
            }
        }

        public void Run()
        {
            if (_transform == null || _setupData == null)
            {
                _logService.Fatal("AnimatedTextureOffset cannot be initialized without SetupData. Exiting.");
                return;
            }

            if (!TryVerifyAnimatedTexture())
            {
                _logService.Fatal("AnimatedTextureOffset cannot be initialized without valid children. Exiting.");
                return;
            }

            foreach (MeshInfo meshInfo in _locInfos)
            {
                // The layout object's scale encodes the grid size, and Convert.ToInt32 rounds to
                // the nearest integer, so a scale of (4, 2) means 4 columns and 2 rows.
                meshInfo.SpriteColumns = Convert.ToInt32(meshInfo.Layout.transform.localScale.x);
                meshInfo.SpriteRows = Convert.ToInt32(meshInfo.Layout.transform.localScale.y);

                // The scale covers one cell of the grid: 4 columns and 2 rows give (0.25, 0.5).
                Vector2 scale = new Vector2(1.0f / meshInfo.SpriteColumns, 1.0f / meshInfo.SpriteRows);

                // Renderer.material gives this renderer its own material instance, so other
                // renderers sharing the asset keep their scale.
                meshInfo.Renderer.material.SetTextureScale(_texturePropertyName, scale);
            }

            if (_updateService == null)
            {
                _logService.Fatal("AnimatedTextureOffset cannot be initialized without an UpdateService. Exiting.");
                return;
            }

            // Removing the handler before adding it keeps a single subscription if Run is called
            // more than once.
            _updateService.OnLateUpdate -= SetAnimatedTextureOffset;
            _updateService.OnLateUpdate += SetAnimatedTextureOffset;
        }

        private bool TryVerifyAnimatedTexture()
        {
            foreach (MeshInfo meshInfo in _locInfos)
            {
                if (meshInfo.Renderer == null)
                {
                    _logService.Fatal("Failed to Initialize the Renderer reference of: " + meshInfo.Name);
                    return false;
                }

                if (meshInfo.Controller == null)
                {
                    _logService.Fatal("Failed to Initialize the Controller object of: " + meshInfo.Name);
                    return false;
                }

                if (meshInfo.Layout == null)
                {
                    _logService.Fatal("Failed to Initialize the locLayout object of: " + meshInfo.Name);
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Custom Methods

        /// <summary>
        /// Matches the late update event signature; the frame index does not depend on time.
        /// </summary>
        private void SetAnimatedTextureOffset(float deltatime)
        {
            SetAnimatedTextureOffset();
        }

        private void SetAnimatedTextureOffset()
        {
            foreach (MeshInfo meshInfo in _locInfos)
            {
                ProcessFrameValue(meshInfo.Controller.transform.localScale, meshInfo);

                Vector2Int controllerIndex = meshInfo.processedValue;

                // The filtered index selects the cell: with 4 columns, index 3 gives an x offset
                // of 0.75.
                float controllerOffsetX = controllerIndex.x * (1.0f / meshInfo.SpriteColumns);
                float controllerOffsetY = controllerIndex.y * (1.0f / meshInfo.SpriteRows);
                var finalOffset = new Vector2(controllerOffsetX, controllerOffsetY);
                // The material is only changed when the offset differs from the last one applied.
                if (finalOffset != meshInfo.Offset)
                {
                    meshInfo.Renderer.material.SetTextureOffset(_texturePropertyName, finalOffset);
                    meshInfo.Offset = finalOffset;
                }
            }
        }

        /// <summary>
        /// The raw scale is stored after filtering, so the next frame compares against this frame's
        /// raw value, not the last accepted one.
        /// </summary>
        private void ProcessFrameValue(Vector3 rawScale, MeshInfo meshInfo)
        {
            meshInfo.processedValue.x = ProcessValue(meshInfo.previousFrameValue.x, rawScale.x, meshInfo.processedValue.x);
            meshInfo.previousFrameValue.x = rawScale.x;

            meshInfo.processedValue.y = ProcessValue(meshInfo.previousFrameValue.y, rawScale.y, meshInfo.processedValue.y);
            meshInfo.previousFrameValue.y = rawScale.y;
        }

        private int ProcessValue(float previousValue, float newValue, int previousProcessedValue)
        {
            // A new index is accepted only when the raw value moved less than 0.2 since the last
            // frame, so a jump is held back for one frame until it settles. Example: raw 2.0 then
            // 2.1 yields 2, while raw 2.0 then 5.0 keeps the previous index, and a second 5.0 on
            // the next frame yields 5.
            int newProcessedValue = Mathf.Abs(previousValue - newValue) < 0.2f
                ? Convert.ToInt32(newValue)
                : previousProcessedValue;

            return newProcessedValue;
        }

        private void OnViewDestroyed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// After this, _locInfos is null, so Setup has to run again before Run is used.
        /// </summary>
        public void Dispose()
        {
            _updateService.OnLateUpdate -= SetAnimatedTextureOffset;
            _locInfos = null;
        }

        #endregion
    }
}
