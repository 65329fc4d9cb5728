/*
 * Moves a chosen group of GameObjects onto a focus layer and drives an Animator through fade-in
 * and fade-out states. EnableFocus records which collection is current, relayers it and sets the
 * animator bools. DisableFocus only flips the bools. FadeOut_Behaviour, placed on an animator
 * state, calls back into the controller when that state exits and returns the group to the default
 * layer. Separately, every frame the renderer's material alpha is overwritten with the serialized
 * opacity value, keeping the starting RGB.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading
{
    public class FadeOut_Behaviour : StateMachineBehaviour
    {
        private ObjectFocusController _controller;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Finds the controller on the animator's own GameObject once, on the first state
            // entry, and reuses it afterwards.
            if (!_controller)
            {
                _controller = animator.gameObject.GetComponent<ObjectFocusController>();
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Restores the current collection to the default layer; relies on OnStateEnter having
            // found a controller on the same GameObject.
            _controller.SetFocusObjectsToFocusLayer(false);
        }
    }


    public class ObjectFocusController : MonoBehaviour
    {
        [Serializable]
        public class FocusCollection
        {
            [SerializeField, Tooltip("Description of this collection.")]
            private string _description;
            public string Description { get { return _description; } }

            [SerializeField, Tooltip("GameObjects included in this collection.")]
            GameObject[] _focusObjects;
            public GameObject[] Objects { get { return _focusObjects; } }

            /// <summary>
            /// Merges objects into the collection, keeping the existing order and skipping any
            /// already present, e.g. [A, B] plus [B, C] gives [A, B, C]; the array is replaced
            /// rather than resized in place.
            /// </summary>
            public void Add(List<GameObject> gameObjects)
            {
                var newFoundObjects = new List<GameObject>(Objects);
                foreach (GameObject gameObject in gameObjects)
                {
                    if (!newFoundObjects.Contains(gameObject)) newFoundObjects.Add(gameObject);
                }
                _focusObjects = newFoundObjects.ToArray();
            }
        }

        [SerializeField]
        FocusCollection[] _focusCollections;

        [Header("Layer Setup")]
        [SerializeField]
        int _defaultLayer;

        [SerializeField]
        int _focusLayer;

        [SerializeField]
        Animator _animatorCmp;
        [SerializeField]
        Renderer _rendererCmp;

        Material _material;
        Color _baseColor;

        [Range(0.0f, 1.0f), SerializeField]
        float _opacity;

        /// <summary>
        /// Index into _focusCollections read by SetFocusObjectsToFocusLayer; it is set only by
        /// EnableFocus, so it stays 0 until then.
        /// </summary>
        int _currentFocusIndex;

        bool _isPaused;
        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }

            // Disabling the Animator freezes any fade in progress, and enabling it again resumes
            // the fade.
            set
            {
                _isPaused = value;
                if (value)
                {
                    _animatorCmp.enabled = false;
                }
                else
                {
                    _animatorCmp.enabled = true;
                }
            }
        }

        void Start()
        {
            CheckReferences();

            // Renderer.material returns a per-renderer material instance, so the alpha writes in
            // Update affect only this renderer.
            _material = _rendererCmp.material;
            _baseColor = _material.color;
        }

        void Update()
        {
            _material.color = new Color(_baseColor.r, _baseColor.g, _baseColor.b, _opacity);
        }

        public void EnableFocus(int focusObjectIndex)
        {
            _currentFocusIndex = focusObjectIndex;
            SetFocusObjectsToFocusLayer(true);

            _animatorCmp.SetBool("TargetStateFadedIn", true);
            _animatorCmp.SetBool("TargetStateFadedOut", false);
        }

        public void DisableFocus()
        {
            _animatorCmp.SetBool("TargetStateFadedIn", false);
            _animatorCmp.SetBool("TargetStateFadedOut", true);
        }

        public void SetFocusObjectsToFocusLayer(bool doSet)
        {
            // The current index must be a valid position in _focusCollections, or the lookup
            // throws.
            FocusCollection currentCollection = _focusCollections[_currentFocusIndex];

            if (doSet)
            {
                SetLayerForObjects(_focusLayer, currentCollection.Objects);
            }
            else
            {
                SetLayerForObjects(_defaultLayer, currentCollection.Objects);
            }
        }

        public void AddToCollection(string collectionDescription, List<GameObject> gameObjects)
        {
            foreach (FocusCollection focusCollection in _focusCollections)
            {
                // Matching is by exact description, and every collection with that description
                // receives the objects. A warning is logged once for each collection whose
                // description differs.
                if (focusCollection.Description == collectionDescription)
                {
                    Debug.Log("Found: " + collectionDescription);
                    focusCollection.Add(gameObjects);
                }
                else
                {
                    Debug.LogWarning("Did not find: " + collectionDescription);
                }
            }
        }

        private void SetLayerForObjects(int layerIndex, GameObject[] objectList)
        {
            foreach (GameObject go in objectList)
            {
                // Null entries are skipped, and only each object's own layer changes, not its
                // children's.
                if(go != null) go.layer = layerIndex;
            }
        }

        /// <summary>
        /// Only logs problems and carries on, so Start still reads the renderer afterwards.
        /// </summary>
        private void CheckReferences()
        {
            // Check list for null refs
            foreach(FocusCollection collection in _focusCollections)
            {
                foreach(GameObject gameObject in collection.Objects)
                {
                    if (gameObject == null)
                    {
                        Debug.LogError("GameObject not assigned.");
                    }
                }
            }

            if (!_animatorCmp)
            {
                Debug.LogErrorFormat(gameObject, "{0} component not assigned on {1}", "Animator", gameObject.name);
            }

            if (!_rendererCmp)
            {
                Debug.LogErrorFormat(gameObject, "{0} component not assigned on {1}", "Renderer", gameObject.name);
            }
        }
    }
}
