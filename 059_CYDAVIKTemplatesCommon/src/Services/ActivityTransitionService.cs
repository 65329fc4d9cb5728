/*
 * Loads an activity's three transition animations into an AnimationSequenceFactory and plays them
 * on request. Init deserializes the JSON definitions, or uses blank defaults when none are given,
 * and binds the three keys concurrently. Each key is bound as a blank, as a loaded prefab's
 * IAnimationSequence component or as a code-based type resolved by name, with
 * BlankAnimationSequence and a warning when a checked step fails. The Trigger methods create
 * instances by key and forward the load-next-screen and complete callbacks, chaining the intro or
 * outro with the round transition when the link flags are set. Deinit removes all three keys
 * again.
 */
using System;
using System.Reflection;
using CYDAVIK.AnimationSequencing.Factories;
using CYDAVIK.AnimationSequencing.Interfaces;
using Newtonsoft.Json.Linq;
using CYDAVIK.ThemeService;
using CYDAVIK.TemplatesCommon.API.Services;
using Zenject;
using UnityEngine;
using CYDAVIK.TemplatesCommon.Data;
using CYDAVIK.TemplatesCommon.Api.Exceptions;
using Cysharp.Threading.Tasks;
using CYDAVIK.MasteryUtilities.SystemTypeUtilities;
using CYDAVIK.AnimationSequencing;

namespace  CYDAVIK.TemplatesCommon.Services
{
    public class ActivityTransitionService : IActivityTransitionService
    {
        private readonly AnimationSequenceFactory _animationSequenceFactory;
        private readonly ThemeService.ThemeService _themeService;

        /// <summary>
        /// Set only by Init and null until then, so every Trigger method requires Init to have
        /// completed before it reads the link flags.
        /// </summary>
        private ActivityTransitionDefinitions _activityTransitionDefinitions;
        
        // Keys used to reference the factory's prefab dictionary
        private const string _activityIntroSequenceKey = "ActivityIntro";
        private const string _activityOutroSequenceKey = "ActivityOutro";
        private const string _activityRoundTransitionSequenceKey = "ActivityRoundTransition";

        private const string _warningMessageMissingBinding = "No ActivityTransitionDefinition defined for {0}. Binding the fallback instead!";

        private const string _warningMessageAddressableTypeIssue = "Error loading addressable for Animation Sequence Key <color=lime>{0}</color> " +
            "(addressable: <color=lime>{1}</color>). The addressable GameObject (<color=lime>{2}</color>) didn't contain an implementation of IAnimationSequence. Storing the fallback animation instead.";
            
        private const string _warningMessageAddressableLoadIssue = "Error loading addressable for Animation Sequence Key <color=lime>{0}</color> " +
            "(addressable: <color=lime>{1}</color>), it was invalid or the addressable wasn't a GameObject. Storing the fallback animation instead. " +
            "If this is meant to be empty, make sure IsEmpty is set to true.";

        /// <summary>
        /// In this message and the next, {0} is the class name and {1} the sequence key, which is
        /// the reverse of the order used by the addressable messages.
        /// </summary>
        private const string _warningMessageCodeTypeNotFoundIssue = "Code-Based Transition Class type not found (<color=lime>{0}</color>) for sequenceKey <color=lime>{1}</color>. " +
            "Did you include the full namespace? Loading in the Fallback AnimationSequence instead. If this is meant to be empty, make sure IsEmpty is set to true.";
        private const string _warningMessageCodeTypeInvalidIssue = "Code-Based Transition Class type doesn't implement IAnimationSequence (<color=lime>{0}</color>) for sequenceKey <color=lime>{1}</color>. " +
            "Did you include the full namespace? Loading in the Fallback AnimationSequence instead.";


        /// <summary>
        /// The constructor is private and marked Inject, so instances come from the Zenject
        /// container, which supplies the factory and the theme service used for addressable loads.
        /// </summary>
        [Inject]
        private ActivityTransitionService(AnimationSequenceFactory animationSequenceFactory, ThemeService.ThemeService themeService)
        {
            _animationSequenceFactory = animationSequenceFactory;
            _themeService = themeService;
        }

        /// <summary>
        /// Must complete before any Trigger call. A null token gives all-blank bindings with both
        /// link flags off. Otherwise, properties absent from the JSON keep their initializer
        /// defaults: a token that sets only ActivityIntro binds the outro and the round transition
        /// as blanks and keeps both links on.
        /// </summary>
        public async UniTask Init(JToken activityTransitionAddressableKeys)
        {
            if (activityTransitionAddressableKeys == null)
            {
                await HandleUndefinedTransitionDefinitions();
            }
            else
            {
                _activityTransitionDefinitions = activityTransitionAddressableKeys.ToObject<ActivityTransitionDefinitions>();
                
                // Full Deserialization successful! Bind the prefab keys to the Factory.
                if (_activityTransitionDefinitions != null)
                {
                    await BindKeysToFactory();
                }
                
                // Something else went wrong, throw an Exception
                else
                {
                    // Reached when ToObject yields null, for example when the token holds a JSON
                    // null value; nothing is bound to the factory in that case.
                    throw new ActivityTransitionServiceDeserializationException();
                }
            }
        }

        /// <summary>
        /// With the intro link on, the round-transition sequence is created only when the intro
        /// fires its link callback. The caller's callbacks are attached to that second sequence, so
        /// they report the round transition rather than the intro. Without the link, they go
        /// straight on the intro.
        /// </summary>
        public void TriggerIntroAnimation(Action onLoadNextScreenReady, Action onAnimationComplete = null, Transform introParentTransform = null, Transform transitionParentTransform = null)
        {
            if (_activityTransitionDefinitions.LinkIntroAndRoundTransition)
            {
                CreateAnimationSequence(_activityIntroSequenceKey, introParentTransform)
                    .AddAnimationLinkCallback((animationSequence) => 
                    {
                        CreateAnimationSequence(_activityRoundTransitionSequenceKey, transitionParentTransform)
                            .AddLoadNextScreenCallback((as_) =>
                            {
                                onLoadNextScreenReady?.Invoke();
                            })
                            .AddAnimationCompleteCallback((by) =>
                            {
                                onAnimationComplete?.Invoke();
                            });
                    });
            }
            else
            {
                CreateAnimationSequence(_activityIntroSequenceKey, introParentTransform)
                .AddLoadNextScreenCallback((animationSequence) =>
                {
                    onLoadNextScreenReady?.Invoke();
                })
                .AddAnimationCompleteCallback((animationSequence) =>
                {
                    onAnimationComplete?.Invoke();
                });
            }
        }
        
        /// <summary>
        /// The order is the reverse of the intro. With the link on, the round transition plays
        /// first, and the outro sequence, which carries the caller's callbacks, is created from its
        /// link callback.
        /// </summary>
        public void TriggerOutroAnimation(Action onLoadNextScreenReady, Action onAnimationComplete = null, Transform outroParentTransform = null, Transform transitionParentTransform = null)
        {
            if (_activityTransitionDefinitions.LinkOutroAndRoundTransition)
            {
                CreateAnimationSequence(_activityRoundTransitionSequenceKey, transitionParentTransform)
                    .AddAnimationLinkCallback((animationSequence) => 
                    {
                        CreateAnimationSequence(_activityOutroSequenceKey, outroParentTransform)
                        .AddLoadNextScreenCallback((as_) =>
                        {
                            onLoadNextScreenReady?.Invoke();
                        })
                        .AddAnimationCompleteCallback((by) =>
                        {
                            onAnimationComplete?.Invoke();
                        });
                });
            }
            else
            {
                CreateAnimationSequence(_activityOutroSequenceKey, outroParentTransform)
                .AddLoadNextScreenCallback((animationSequence) =>
                {
                    onLoadNextScreenReady?.Invoke();
                })
                .AddAnimationCompleteCallback((animationSequence) =>
                {
                    onAnimationComplete?.Invoke();
                });
            }
        }
        
        /// <summary>
        /// Plays the round transition on its own, whatever the link flags say.
        /// </summary>
        public void TriggerTransitionAnimation(Action onLoadNextScreenReady, Action onAnimationComplete = null, Transform transitionParentTransform = null)
        {
            CreateAnimationSequence(_activityRoundTransitionSequenceKey, transitionParentTransform)
            .AddLoadNextScreenCallback((animationSequence) =>
            {
                onLoadNextScreenReady?.Invoke();
            })
            .AddAnimationCompleteCallback((animationSequence) =>
            {
                onAnimationComplete?.Invoke();
            });
        }

        /// <summary>
        /// Removes all three keys from the factory, so Init has to run again before any Trigger
        /// method can create these sequences.
        /// </summary>
        public void Deinit()
        {
            RemoveSequenceFromFactory(_activityIntroSequenceKey);
            RemoveSequenceFromFactory(_activityOutroSequenceKey);
            RemoveSequenceFromFactory(_activityRoundTransitionSequenceKey);
        }

        /// <summary>
        /// Any exception from the factory, not only a missing key, is logged and rethrown as
        /// ActivityTransitionServiceMissingKeyException for that key, so callers see one exception
        /// type.
        /// </summary>
        private IAnimationSequence CreateAnimationSequence(string sequenceKey, Transform parentTransform)
        {
            IAnimationSequence createdSequence = null;

            try
            {
                createdSequence = _animationSequenceFactory.CreateAnimationInstance(sequenceKey, parentTransform);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw new ActivityTransitionServiceMissingKeyException(sequenceKey);
            }

            return createdSequence;
        }

        /// <summary>
        /// All three binds are started before anything is awaited, so prefab loads for different
        /// keys overlap. Blank and code-based binds finish without awaiting, and WhenAll completes
        /// once all three are done.
        /// </summary>
        private async UniTask BindKeysToFactory()
        {
            UniTask bindActivityIntroTask = BindKeyToFactory(_activityIntroSequenceKey, _activityTransitionDefinitions.ActivityIntro);
            UniTask bindActivityOutroTask = BindKeyToFactory(_activityOutroSequenceKey, _activityTransitionDefinitions.ActivityOutro);
            UniTask bindActivityRoundTransitionTask = BindKeyToFactory(_activityRoundTransitionSequenceKey, _activityTransitionDefinitions.ActivityRoundTransition);

            await UniTask.WhenAll(
                bindActivityIntroTask,
                bindActivityOutroTask,
                bindActivityRoundTransitionTask
            );
        }

        private async UniTask HandleUndefinedTransitionDefinitions()
        {
            // The definitions built here keep each TransitionDefinition's default IsEmpty of true,
            // so BindKeysToFactory stores BlankAnimationSequence for all three keys. The links are
            // switched off, so each trigger creates a single blank sequence.
            _activityTransitionDefinitions = new ActivityTransitionDefinitions
            {
                LinkIntroAndRoundTransition = false,
                LinkOutroAndRoundTransition = false
            };

            await BindKeysToFactory();
        }

        #nullable enable
        /// <summary>
        /// The checks run in a fixed order: null, then IsEmpty, then IsPrefab, then the class name.
        /// IsEmpty wins even when AddressableKey or FullClassName is filled in. A definition with
        /// IsEmpty false and AddressableKey Intro loads that prefab and ignores FullClassName.
        /// </summary>
        private async UniTask BindKeyToFactory(string sequenceKey, TransitionDefinition transitionDefinition)
        {
            // The Key wasn't found! Bind to the factory as an empty!
            if (transitionDefinition == null)
            {
                // A property missing from the JSON keeps its default definition, so this warning
                // appears when the property is present but set to null.
                Debug.LogWarningFormat(_warningMessageMissingBinding, sequenceKey);
                _animationSequenceFactory.StoreCodeBasedAnimationSequence<BlankAnimationSequence>(sequenceKey);
                return;
            }

            // Leave this prefab key empty! Bind as a blank animation on the factory!
            if (transitionDefinition.IsEmpty)
            {
                _animationSequenceFactory.StoreCodeBasedAnimationSequence<BlankAnimationSequence>(sequenceKey);
                return;
            }

            // Attempt to load in the Prefab from an addressable key
            if (transitionDefinition.IsPrefab)
            {
                await StorePrefabInFactory(sequenceKey, transitionDefinition.AddressableKey);
            }

            // Otherwise Store the transition type that needs to be instantiated
            else
            {
                StoreCodeBasedSequenceOnFactory(sequenceKey,  transitionDefinition.FullClassName);
            }
        }
        #nullable disable

        /// <summary>
        /// Any load exception is logged and leaves prefab null, which then takes the same blank
        /// fallback as a load that returns null.
        /// </summary>
        private async UniTask StorePrefabInFactory(string sequenceKey, string addressableKey)
        {
            GameObject prefab = null;

            try
            {
                prefab = await _themeService.LoadAssetAsync<GameObject>(addressableKey);
            }
            catch (Exception ex)
            {
                Debug.LogWarningFormat(_warningMessageAddressableLoadIssue, sequenceKey, addressableKey);
                Debug.LogWarning(ex);
            }
            
            // Key wasn't a valid Prefab. Store the fallback animation
            if (prefab == null)
            {
                _animationSequenceFactory.StoreCodeBasedAnimationSequence<BlankAnimationSequence>(sequenceKey);
                return;
            }

            // GetComponent is called on the loaded asset itself and searches only its root
            // GameObject, so a sequence component placed on a child is not found and the blank
            // fallback is stored.
            IAnimationSequence sequence = prefab.GetComponent<IAnimationSequence>();

            // The Instantiated GameObject contains an Animation Sequence! Store it on the Factory!
            if (sequence != null)
            {
                _animationSequenceFactory.StoreAnimationSequence(sequenceKey, sequence);
            }

            // This GameObject doesn't contain an animation Sequence! Log a warning, store the fallback animation!
            else
            {
                Debug.LogWarningFormat(_warningMessageAddressableTypeIssue, sequenceKey, addressableKey, prefab.gameObject.name);
                _animationSequenceFactory.StoreCodeBasedAnimationSequence<BlankAnimationSequence>(sequenceKey);
            }
        }

        private void StoreCodeBasedSequenceOnFactory(string sequenceKey, string fullClassName)
        {
            // The type is known only as a string from the data, so the generic store method
            // further down has to be called through reflection.
            Type transitionType = SystemTypeUtilities.ConvertStringToType(fullClassName);

            // The type is valid
            if (transitionType != null)
            {
                bool implementsIAnimationSequence = SystemTypeUtilities.TypeImplementsInterface<IAnimationSequence>(transitionType);

                // The type implements IAnimationSequence! Store a sequence on the Factory!
                if (implementsIAnimationSequence)
                {
                    // The resolved type is stored as the code-based sequence for this key.
                    MethodInfo storeMethod = typeof(AnimationSequenceFactory)
                        .GetMethod(nameof(AnimationSequenceFactory.StoreCodeBasedAnimationSequence), new[] { typeof(string) })
                        .MakeGenericMethod(transitionType);
                    // GetMethod with a single string parameter selects the one-argument overload,
                    // and MakeGenericMethod closes it over the resolved type. This call therefore
                    // matches StoreCodeBasedAnimationSequence of that type with sequenceKey.
                    storeMethod.Invoke(_animationSequenceFactory, new object[] { sequenceKey });
                }

                // Invalid - Type doesn't implement IAnimationSequence! Log a warning, store the fallback
                else
                {
                    Debug.LogWarningFormat(_warningMessageCodeTypeInvalidIssue, fullClassName, sequenceKey);
                    _animationSequenceFactory.StoreCodeBasedAnimationSequence<BlankAnimationSequence>(sequenceKey);
                }
            }
            
            // Invalid - Type not found aka Null! Log warning, store the fallback
            else
            {
                Debug.LogWarningFormat(_warningMessageCodeTypeNotFoundIssue, fullClassName, sequenceKey);
                _animationSequenceFactory.StoreCodeBasedAnimationSequence<BlankAnimationSequence>(sequenceKey);
            }
        }

        private void RemoveSequenceFromFactory(string sequenceKey)
        {
            _animationSequenceFactory.RemoveAnimationSequence(sequenceKey);
        }
    }
}
