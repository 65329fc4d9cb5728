/*
 * Represents one answer option in the scene. It holds the option data and spawn data, shows an
 * optional custom image, and tracks a selected state with a highlight. After Init, the object is
 * registered with the manipulative input service. That service's clicks are passed on as
 * ClickButtonEvent, and its Interactable flag is exposed directly. Init must run before
 * Interactable or OnDestroy are used, because both rely on the registered manipulative object.
 */
using System;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory
{
    public class MultipleChoiceInteractiveOption : MonoBehaviour
    {
        [SerializeField]
        private Transform _additionalChildrenTransform;
        [SerializeField]
        private Transform _imageRootTransform;
        [SerializeField]
        private SpriteRenderer _imageHighlight;
        [SerializeField]
        private MeshRenderer _imageMeshRenderer;

        /// <summary>
        /// Raised with this option as the argument whenever the registered manipulative reports a
        /// click.
        /// </summary>
        public event Action<MultipleChoiceInteractiveOption> ClickButtonEvent;
        
        public MultipleChoiceOption MultipleChoiceOption { get; private set; }
        public MultipleChoiceItemSpawnData SpawnData { get; private set; }
        public Transform AdditionalChildrenTransform => _additionalChildrenTransform;
        public bool IsSelected { get; private set; }

        private IManipulativeObject _manipulativeObject;
        private IManipulativeRegistrationService _manipulativeRegistrationService;

        [Inject]
        private void InjectDependencies(IManipulativeRegistrationService manipulativeRegistrationService)
        {
            _manipulativeRegistrationService = manipulativeRegistrationService;
        }
        
        public void Init(MultipleChoiceItemSpawnData spawnData, Sprite customSprite)
        {
            SpawnData = spawnData;
            // Each Init starts the option unselected with its highlight hidden.
            _imageHighlight.enabled = IsSelected = false;
            MultipleChoiceOption = spawnData.MultipleChoiceOption;
            AssignSprite(customSprite);

            // This runs after AssignSprite, so any collider added for the image already exists
            // when the object is registered.
            _manipulativeObject = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(gameObject);
            _manipulativeObject.AddClickListener(OnButtonClicked);
        }

        private void OnButtonClicked(GameObject gameObject)
        {
            ClickButtonEvent?.Invoke(this);
        }

        public void SelectItem()
        {
            IsSelected = true;
            // Selection is always recorded, but the highlight only shows for options that have a
            // display image key.
            _imageHighlight.enabled = MultipleChoiceOption.DisplayImage != null;
        }

        public void ClearSelectItem()
        {
            IsSelected = false;
            _imageHighlight.enabled = false;
        }

        /// <summary>
        /// Forwards directly to the registered manipulative, so reading or setting it before Init
        /// has no object to act on.
        /// </summary>
        public bool Interactable
        {
            get => _manipulativeObject.Interactable;
            set => _manipulativeObject.Interactable = value;
        }

        /// <summary>
        /// Removes the click listener attached in Init.
        /// </summary>
        private void OnDestroy()
        {
            _manipulativeObject.RemoveClickListener(OnButtonClicked);
        }

        /// <summary>
        /// With a sprite, its texture replaces the image mesh's material texture. Without one, the
        /// whole image root is hidden and no collider is added.
        /// </summary>
        private void AssignSprite(Sprite selectionSprite)
        {
            if(selectionSprite != null)
            {
                _imageMeshRenderer.material.mainTexture = selectionSprite.texture;
                //A collider is added so the object can be registered as a manipulativeObject.
                AddColliderToMeshRenderer();
            }
            else
            {
                _imageRootTransform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Existing components are reused rather than duplicated, so calling this twice still
        /// leaves one collider and one rigidbody.
        /// </summary>
        private void AddColliderToMeshRenderer()
        {
            //Add a box collider to the mesh renderer
            var gameObject = _imageMeshRenderer.gameObject;
            if (!gameObject.TryGetComponent<BoxCollider>(out _))
            {
                gameObject.AddComponent<BoxCollider>();
            }
            
            //Add a rigidbody to the mesh renderer
            if (gameObject.TryGetComponent<Rigidbody>(out var rigidbody))
            {
                // A kinematic rigidbody without gravity stays where it was placed and is not moved
                // by the physics simulation.
                rigidbody.isKinematic = true;
                rigidbody.useGravity = false;
            }
            else
            {
                var mRigidbody = gameObject.AddComponent<Rigidbody>();
                mRigidbody.isKinematic = true;
                mRigidbody.useGravity = false;
            }
        }
    }
}
