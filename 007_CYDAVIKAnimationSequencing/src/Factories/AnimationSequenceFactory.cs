using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AnimationSequencing.Exceptions;
using CYDAVIK.AnimationSequencing.Interfaces;
using CYDAVIK.AnimationSequencing.Managers;
using ModestTree;
using UnityEngine;
using Zenject;

namespace CYDAVIK.AnimationSequencing.Factories
{
    /// <summary>
    /// A Manager class that's used to spawn AnimationSequences from prefabs or generic classes. This class is usually injected in.
    /// </summary>
    public class AnimationSequenceFactory
    {
        // Stores any prefabs with their AnimationSequence Component
        private Dictionary<string, IAnimationSequence> _animationPrefabs;
        
        //Stores any Type References of IAnimationSequence Components
        private Dictionary<string, Type> _codeAnimationSequences;

        // Instance variables
        private DiContainer _container;
        /// <summary>
        /// Every instance this factory creates is registered here for global pause tracking.
        /// </summary>
        private AnimationSequenceManager _animationSequenceManager;
        
        /// <summary>
        /// Do not run this manually. Zenject will run this when it inits this Class. This will always pickup siilarly scoped DiContainers.
        /// </summary>
        /// <param name="container">DiContainer</param>
        /// <param name="animationSequenceManager">AnimationSequenceManager. </param>
        [Inject]
        private AnimationSequenceFactory(DiContainer container, AnimationSequenceManager animationSequenceManager)
        {
            // This container is also used to instantiate sequences, so their dependencies come
            // from the same scope.
            _container = container;
            _animationSequenceManager = animationSequenceManager;
            _codeAnimationSequences = new Dictionary<string, Type>();
            _animationPrefabs = new Dictionary<string, IAnimationSequence>();
        }
        

        /// <summary>
        /// Stores a record of a prefab who has an AnimationSequence.
        /// </summary>
        /// <param name="animationReferenceKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <param name="animationSequencePrefab">This is the reference to the prefab. You can use the AnimationPrefab GetAAnimationPrefab() call on AnimationSequenceFactory to get this prefab as well.</param>
        /// <returns>If it was stored successfully or not.</returns>
        public bool StoreAnimationSequence(string animationReferenceKey, IAnimationSequence animationSequencePrefab)
        {
            // This only ever returns true, because every failure throws instead.
            var storedSuccesfully = false;
            // Only null is rejected here, so an empty string can still be stored even though
            // creation rejects it.
            if (animationReferenceKey != null)
            {
                // Prefab records need a GameObject to clone, so plain class sequences whose
                // GameObject is null are rejected.
                if (animationSequencePrefab != null && animationSequencePrefab.GameObject != null)
                {
                    // Keys are shared across both dictionaries, so one key can never point to both
                    // a prefab and a type.
                    if (!_animationPrefabs.ContainsKey(animationReferenceKey) &&
                        !_codeAnimationSequences.ContainsKey(animationReferenceKey))
                    {
                        _animationPrefabs.Add(animationReferenceKey, animationSequencePrefab);
                        storedSuccesfully = true;
                    }
                    else
                    {
                        throw new AnimationSequenceFactoryReferenceKeyDoubleBindingException(animationReferenceKey);
                    }
                }
                else
                {
                    throw new AnimationSequenceFactoryNullPrefabException(animationReferenceKey);
                }
            }
            else
            {
                throw new AnimationSequenceFactoryStoreNullOrEmptyReferenceKeyException();
            }

            return storedSuccesfully;
        }

        /// <summary>
        /// Stores a record of an AnimationSequence type that does not require a prefab (Primarily used for a code based AnimationSequence)
        /// </summary>
        /// <param name="animationReferenceKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <typeparam name="TAnimationSequenceType">This is the reference to the Type that can be spawned using CreateAnimationInstance.</typeparam>
        /// <returns>If it was stored successfully or not.</returns>
        public bool StoreCodeBasedAnimationSequence<TAnimationSequenceType>(string animationReferenceKey) where TAnimationSequenceType : IAnimationSequence
        {
            // This only ever returns true, because every failure throws instead.
            var storedSuccesfully = false;
            if (animationReferenceKey != null)
            {
                //Do not allow the generic IAnimationSequence be stored. It must have type code. The Generic typing below only covers Objects, so this must be checked.
                if (typeof(TAnimationSequenceType) != typeof(IAnimationSequence))
                {
                    // Do no allow the generic be a Monobehaviour. The Generic typing below only covers Objects, so this must be checked.
                    if (!typeof(TAnimationSequenceType).GetParentTypes().Contains(typeof(MonoBehaviour)))
                    {
                        if (!_codeAnimationSequences.ContainsKey(animationReferenceKey) &&
                            !_animationPrefabs.ContainsKey(animationReferenceKey))
                        {
                            _codeAnimationSequences.Add(animationReferenceKey, typeof(TAnimationSequenceType));
                            storedSuccesfully = true;
                        }
                        else
                        {
                            throw new AnimationSequenceFactoryReferenceKeyDoubleBindingException(animationReferenceKey);
                        }
                    }
                    else
                    {
                        throw new AnimationSequenceFactoryCodeBasedAnimationSequenceWithMonoBehaviourException(typeof(TAnimationSequenceType));
                    }
                }
                else
                {
                    throw new AnimationSequenceFactoryNoIAnimationSequenceImplementationException();
                }
            }
            else
            {
                throw new AnimationSequenceFactoryStoreNullOrEmptyReferenceKeyException();
            }

            return storedSuccesfully;
        } 
        
        /// <summary>
        /// Deletes a record of a prefab part of the stored prefab or type records based on a reference key given.
        /// </summary>
        /// <param name="animationReferenceKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        public void RemoveAnimationSequence(string animationReferenceKey)
        {
            if (animationReferenceKey != null)
            {
                // Prefab records are checked first. A missing or null key does nothing and throws
                // nothing.
                if (_animationPrefabs.ContainsKey(animationReferenceKey))
                {
                    _animationPrefabs.Remove(animationReferenceKey);
                }else if (_codeAnimationSequences.ContainsKey(animationReferenceKey))
                {
                    _codeAnimationSequences.Remove(animationReferenceKey);
                }
            }
        }

        /// <summary>
        /// Create a animation instance under the given parent that will be globally paused by default.
        /// </summary>
        /// <param name="animationAddressableKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <param name="parentTransform">Instantiates the animation in that transform for a Parent.</param>
        /// <returns>The spawned animation with IAnimationSequence.</returns>
        public IAnimationSequence CreateAnimationInstance(string animationAddressableKey, Transform parentTransform) =>
            CreateAnimationInstance(animationAddressableKey, false, parentTransform);

        /// <summary>
        /// Spawn a new animation using a Key given by the designer. Prefab records are checked before code based records.
        /// </summary>
        /// <param name="parentTransform">Instantiates the animation in that transform for a Parent.</param>
        /// <param name="ignoreGlobalPauseOnCreation">Even if the Global Pause is enabled, by default setting this will ignore the global pause status on creation. This only affects this new instance.</param>
        /// <param name="animationAddressableKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <returns>The spawned animation with IAnimationSequence.</returns>
        public IAnimationSequence CreateAnimationInstance(string animationAddressableKey, bool ignoreGlobalPauseOnCreation = false, Transform parentTransform = null)
        {
            IAnimationSequence animationClone = null;
            // Empty keys are rejected here but not when storing, so a record under an empty key
            // can never be created.
            if (!string.IsNullOrEmpty(animationAddressableKey))
            {
                // Find the component and create an instance of it
                animationClone = CreateAnimationFromPrefab(animationAddressableKey, parentTransform);
                
                // If the animation couldn't be created, then it maybe exists as a non-mono. Try to create an instance of it that way.
                if (animationClone == null)
                {
                    animationClone = CreateAnimationFromCode(animationAddressableKey);
                    if (animationClone == null)
                    {
                        throw new AnimationFactoryMissingKeyException(animationAddressableKey);
                    }
                }
            }
            else
            {
                throw new AnimationSequenceFactoryCreateNullOrEmptyReferenceKeyException();
            }

            // Register it with the Manager
            _animationSequenceManager.AddActiveAnimationSequence(animationClone, ignoreGlobalPauseOnCreation);

            return animationClone;
        }
        
        /// <summary>
        /// Helper method to both store and create a prefab based IAnimationSequence instance.
        /// </summary>
        /// <param name="animationAddressableKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <param name="animationSequencePrefab">This is the reference to the prefab. You can use the AnimationPrefab GetAAnimationPrefab() call on AnimationSequenceFactory to get this prefab as well.</param>
        /// <param name="ignoreGlobalPauseOnCreation">Even if the Global Pause is enabled, by default setting this will ignore the global pause status on creation. This only affects this new instance.</param>
        /// <param name="parentTransform">Instantiates the animation in that transform for a Parent.</param>
        /// <returns>The spawned animation with IAnimationSequence.</returns>
        public IAnimationSequence StoreAndCreateAnimationInstance(string animationAddressableKey,
            IAnimationSequence animationSequencePrefab, bool ignoreGlobalPauseOnCreation = false, Transform parentTransform = null)
        {
            IAnimationSequence animationClone = null;
            // Any store or create error is logged and then wrapped, so callers see only this
            // factory's exception type.
            try
            {
                // Storing throws when the key is already used, so this helper cannot create again
                // from an existing key.
                if (StoreAnimationSequence(animationAddressableKey, animationSequencePrefab))
                {
                    animationClone =
                        CreateAnimationInstance(animationAddressableKey, ignoreGlobalPauseOnCreation, parentTransform);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                throw new AnimationFactoryStoreAndCreatePrefabRecordException(animationAddressableKey);
            }
            
            return animationClone;
        }

        /// <summary>
        /// Helper method to both store and create a code-based IAnimationSequence instance.
        /// </summary>
        /// <param name="animationAddressableKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <param name="ignoreGlobalPauseOnCreation">Even if the Global Pause is enabled, by default setting this will ignore the global pause status on creation. This only affects this new instance.</param>
        /// <typeparam name="TAnimationSequenceType">This is the reference to the Type that can be spawned using CreateAnimationInstance.</typeparam>
        /// <returns>The spawned animation with IAnimationSequence.</returns>
        public IAnimationSequence StoreAndCreateCodeBasedAnimation<TAnimationSequenceType>(string animationAddressableKey, bool ignoreGlobalPauseOnCreation = false) where TAnimationSequenceType : IAnimationSequence
        {
            IAnimationSequence animationClone = null;

            try
            {
                // Storing throws when the key is already used, so this helper cannot create again
                // from an existing key.
                if (StoreCodeBasedAnimationSequence<TAnimationSequenceType>(animationAddressableKey))
                {
                    // No parent is passed, because code-based sequences have no transform.
                    animationClone = CreateAnimationInstance(animationAddressableKey, ignoreGlobalPauseOnCreation);

                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                throw new AnimationFactoryStoreAndCreateCodeBasedRecordException(animationAddressableKey);
            }
            
            return animationClone;
        }
    
        /// <summary>
        /// Spawns a prefab based animation sequence.
        /// </summary>
        /// <param name="animationAddressableKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <param name="parentTransform">Instantiates the animation in that transform for a Parent.</param>
        /// <returns>The spawned animation with IAnimationSequence.</returns>
        private IAnimationSequence CreateAnimationFromPrefab(string animationAddressableKey, Transform parentTransform)
        {
            IAnimationSequence animationClone = null;
            if (_animationPrefabs.ContainsKey(animationAddressableKey))
            {
                // The stored record acts as a template. Each call clones its GameObject through
                // the container, which injects it.
                animationClone =
                    _container.InstantiatePrefabForComponent<IAnimationSequence>(_animationPrefabs[animationAddressableKey].GameObject, parentTransform);
            }

            return animationClone;
        }

        /// <summary>
        /// Spawns a code based animation sequence.
        /// </summary>
        /// <param name="animationAddressableKey">The Key used to get the animation when calling CreateAnimationInstance.</param>
        /// <returns>The spawned animation with IAnimationSequence.</returns>
        private IAnimationSequence CreateAnimationFromCode(string animationAddressableKey)
        {
            IAnimationSequence animationClone = null;
            
            if (_codeAnimationSequences.ContainsKey(animationAddressableKey))
            {
                // The container builds the type through its injectable constructor. A result that
                // is not an IAnimationSequence becomes null.
                animationClone = _container.Instantiate(_codeAnimationSequences[animationAddressableKey]) as IAnimationSequence;
            }

            return animationClone;
        }
    }
}
