using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The <see cref="PageContent"/> class serves as the entry point for initializing and managing the content of a book page.
    /// It is responsible for handling the setup, pause, resume, and cancel operations related to the page content.
    /// </summary>
    public class PageContent : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        
        /// <summary>
        /// A list that contains page features associated with the current page content.
        /// </summary>
        [SerializeField]
        private List<PageFeature> _pageFeatures = new List<PageFeature>();

        /// <summary>
        /// Initializes the page content by calling the Initialize method on each page feature and awaiting its completion.
        /// This allows for asynchronous initialization of page features when setting up the page content.
        /// </summary>
        public async UniTask Initialize()
        {
            // Every feature's Initialize is started before any is awaited, so the features
            // initialize concurrently rather than one after another.
            var ops = new List<UniTask>();
            
            foreach (var feature in _pageFeatures)
            {
                ops.Add(feature.Initialize());
            }
            
            // The button is hidden as soon as initialization has been started, before any feature
            // finishes. When no button is assigned, this step is skipped.
            if (_button != null)
            {
                _button.gameObject.SetActive(false);
            }
            
            // This completes only once every feature has finished. With no features the array is
            // empty and it completes at once.
            await UniTask.WhenAll(ops.ToArray());
        }

        /// <summary>
        /// Pauses the functionality of all page features associated with the current page content.
        /// </summary>
        public void Pause()
        {
            foreach (var feature in _pageFeatures)
            {
                feature.Pause();
            }
        }

        /// <summary>
        /// Resumes the functionality of all page features associated with the current page content.
        /// </summary>
        public void Resume()
        {
            foreach (var feature in _pageFeatures)
            {
                feature.Resume();
            }
        }

        /// <summary>
        /// Cancels the functionality of all page features associated with the current page content.
        /// </summary>
        public void Cancel()
        {
            foreach (var feature in _pageFeatures)
            {
                feature.Cancel();
            }
        }

        /// <summary>
        /// Disposes all page features associated with the current page content and sets the collection to null.
        /// </summary>
        public void Dispose()
        {
            foreach (var feature in _pageFeatures)
            {
                feature.Dispose();
            }
            
            // After this the list is null, so any later call to Pause, Resume, Cancel, the Get,
            // Add or Remove methods throws. Dispose must be the last call made on this instance.
            _pageFeatures = null;
        }

        /// <summary>
        /// Retrieves the first page feature of the specified type from the current collection of page features.
        /// </summary>
        /// <typeparam name="TFeatureType">The type of page feature to retrieve. Must be derived from <see cref="PageFeature"/>.</typeparam>
        /// <returns>
        /// The first instance of the specified feature type found in the collection, or <c>default</c> if no matching feature is found.
        /// </returns>
        public TFeatureType GetFeature<TFeatureType>() where TFeatureType : PageFeature
        {
            // This matches the exact type or any subclass of it. When several features match, the
            // first in list order wins.
            var specificFeature = _pageFeatures.Find(x => x.GetType() == typeof(TFeatureType) || x.GetType().IsSubclassOf(typeof(TFeatureType)));
            if (specificFeature != null)
            {
                return specificFeature as TFeatureType;
            }

            return default;
        }

        /// <summary>
        /// Retrieves all page features of the specified type from the current collection of page features.
        /// </summary>
        /// <typeparam name="TFeatureType">The type of page feature to retrieve. Must be derived from <see cref="PageFeature"/>.</typeparam>
        /// <returns>
        /// A list containing all instances of the specified feature type found in the current collection.
        /// </returns>
        public List<TFeatureType> GetFeatures<TFeatureType>() where TFeatureType : PageFeature
        {
            var returnList = new List<TFeatureType>();

            // This uses the same type-or-subclass test as GetFeature and keeps list order. When
            // nothing matches, the result is an empty list, never null.
            var specificFeatures = _pageFeatures.Where(x => x.GetType() == typeof(TFeatureType) || x.GetType().IsSubclassOf(typeof(TFeatureType))).ToList();
            foreach (var specificFeature in specificFeatures)
            {
                returnList.Add(specificFeature as TFeatureType);
            }

            return returnList;
        }

        /// <summary>
        /// Removes the specified page feature from the current collection of page features, disposes it, and destroys its game object.
        /// </summary>
        /// <param name="feature">The page feature to be removed from the current collection.</param>
        public void RemoveFeature(PageFeature feature)
        {
            // The feature is disposed and its GameObject destroyed even when the feature is not in
            // this page's list.
            feature.Dispose();
            Destroy(feature.gameObject);
            
            if (_pageFeatures.Contains(feature))
            {
                _pageFeatures.Remove(feature);
            }
        }

        /// <summary>
        /// Removes all instances of the specified page feature type from the current collection of page features, disposes them, and destroys their game objects.
        /// </summary>
        /// <typeparam name="TFeatureType">The type of page feature to remove. Must be derived from <see cref="PageFeature"/>.</typeparam>
        public void RemoveFeatures<TFeatureType>() where TFeatureType : PageFeature
        {
            // This loops over the separate list returned by GetFeatures, so removing items from
            // _pageFeatures inside the loop does not break the enumeration.
            var specificFeatures = this.GetFeatures<TFeatureType>();
            
            foreach (var specificFeature in specificFeatures)
            {
                // Dispose the feature
                if (specificFeature != null)
                {
                    specificFeature.Dispose();
                    Destroy(specificFeature.gameObject);
                    
                    // Remove it from the list
                    if (_pageFeatures.Contains(specificFeature))
                    {
                        _pageFeatures.Remove(specificFeature);
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves a list of page features that do not match any of the specified exemption types.
        /// </summary>
        /// <param name="exemptionTypes">An array of types to exclude from the returned list of page features.</param>
        /// <returns>
        /// A list containing page features that do not match any of the specified exemption types.
        /// </returns>
        public List<PageFeature> GetAllFeaturesExcept(params Type[] exemptionTypes)
        {
            var featureList = new List<PageFeature>();

            foreach (var pageFeature in _pageFeatures)
            {
                var isExempt = false;
                // An empty exemption array exempts nothing, so every feature is returned.
                // Subclasses of an exempt type are excluded as well.
                foreach (var exemptionType in exemptionTypes)
                {
                    if (pageFeature.GetType() == exemptionType || pageFeature.GetType().IsSubclassOf(exemptionType))
                    {
                        isExempt = true;
                        break;
                    }
                }
                
                if (!isExempt)
                {
                    featureList.Add(pageFeature);
                }
            }

            return featureList;
        }

        /// <summary>
        /// Adds a single page feature to the current collection of page features.
        /// </summary>
        /// <param name="feature">The page feature to be added to the collection.</param>
        public void AddFeature(PageFeature feature)
        {
            // Duplicates are not checked. A feature added twice is paused, resumed, cancelled and
            // disposed twice.
            _pageFeatures.Add(feature);
        }

        /// <summary>
        /// Adds a list of page features to the current collection of page features.
        /// </summary>
        /// <param name="features">The list of page features to be added to the collection.</param>
        public void AddFeatures(List<PageFeature> features)
        {
            // The whole list is appended in its given order, duplicates included.
            _pageFeatures.AddRange(features);
        }
    }
}
