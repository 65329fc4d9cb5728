/*
 * Loads content items, deserializes JSON text assets and creates entities, always returning
 * promises. The overloads that take a scene or a scene payload first look up the named content
 * set, then hand off to the overload that takes a content-set payload. That overload validates its
 * input and calls the content factory. Any input problem is logged as fatal, reported to the
 * activity service, and returned as a promise that has already failed with
 * InvalidOperationException. The batch methods start one single-item load per name and join the
 * results, in input order, through ResolveGroupFromAll.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading
{
    public class ContentLoadingService : IContentLoadingService
    {
        /// <summary>
        /// Every failure path writes to both of these: a Fatal log entry and an error report whose
        /// severity depends on the failure.
        /// </summary>
        [Inject] private ILogService _logService;
        [Inject] private IReadingActivityService _activityService;

        /// <summary>
        /// Protected with private setters so subclasses overriding the virtual load methods can use
        /// the injected factories but not replace them.
        /// </summary>
        [Inject] protected IContentFactory ContentFactory { get; private set; }
        [Inject] protected IEntityFactory EntityFactory { get; private set; }
        [Inject] protected IJsonService JsonService { get; private set; }

        /// <summary>
        /// A missing scene or content set is not caught here; GetContentSetPayload reports it as
        /// CRITICAL and returns null. The next overload then fails on that null and reports it
        /// again as ERROR, so one missing set gives two reports.
        /// </summary>
        public IPromise<T> LoadContentItem<T>(IScene scene, string contentSetName, string contentItemName) where T : UnityEngine.Object
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scene, contentSetName);

            return LoadContentItem<T>(contentSetPayload, contentItemName);
        }

        public IPromise<T> LoadContentItem<T>(IScenePayload scenePayload, string contentSetName, string contentItemName) where T : UnityEngine.Object
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scenePayload, contentSetName);

            return LoadContentItem<T>(contentSetPayload, contentItemName);
        }

        /// <summary>
        /// The core single-item path, which all name-based overloads reach. The checks run in order
        /// (empty name, null set, unknown name), so the first problem found decides the error
        /// message.
        /// </summary>
        public virtual IPromise<T> LoadContentItem<T>(IContentSetPayload contentSetPayload, string contentItemName) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(contentItemName))
            {
                return FailWithLog<T>($"Content-item name is empty/blank. Cannot load content-item: {contentItemName}");
            }

            if (contentSetPayload == null)
            {
                return FailWithLog<T>($"Content-set-payload is null. Cannot load content-item: {contentItemName}.");
            }

            // A name the set does not contain gives null here, and it is turned into a failed
            // promise instead of being passed on to the factory.
            IContentItemPayload contentItemPayload = contentSetPayload.FindByName(contentItemName);
            if (contentItemPayload == null)
            {
                return FailWithLog<T>($"Content-item-payload is null. Cannot load content-item: {contentItemName}.");
            }

            // The Catch handler only logs and reports a load exception; it takes no part in
            // building the loaded value.
            return ContentFactory.Load<T>(contentItemPayload).Catch(HandleException);
        }

        /// <summary>
        /// Skips the name lookup because the caller already holds the item payload; only a null
        /// payload is rejected.
        /// </summary>
        public virtual IPromise<T> LoadContentItem<T>(IContentItemPayload contentItemPayload) where T : UnityEngine.Object
        {
            if (contentItemPayload == null)
            {
                return FailWithLog<T>("Content-item-payload is null. Cannot load content-item.");
            }

            return ContentFactory.Load<T>(contentItemPayload).Catch(HandleException);
        }

        public IPromise<T[]> LoadContentItems<T>(IScene scene, string contentSetName, string[] contentItemNames) where T : UnityEngine.Object
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scene, contentSetName);

            return LoadContentItems<T>(contentSetPayload, contentItemNames);
        }

        public IPromise<T[]> LoadContentItems<T>(IScenePayload scenePayload, string contentSetName, string[] contentItemNames) where T : UnityEngine.Object
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scenePayload, contentSetName);

            return LoadContentItems<T>(contentSetPayload, contentItemNames);
        }

        /// <summary>
        /// The names array is checked only for null or empty, and each name is then validated by
        /// the single-item load. With a missing content set and three names, the caller gets one
        /// CRITICAL report from the set lookup and then three ERROR reports, one per item.
        /// </summary>
        public virtual IPromise<T[]> LoadContentItems<T>(IContentSetPayload contentSetPayload, string[] contentItemNames) where T : UnityEngine.Object
        {
            if (contentItemNames == null || contentItemNames.Length == 0)
            {
                return FailWithLog<T[]>("Content-item names are empty/blank. Cannot load content-items.");
            }

            // One promise per name, at the same index as the name, so the array result can keep
            // the input order.
            IPromise<T>[] promisesList = new IPromise<T>[contentItemNames.Length];
            for (int index = 0; index < contentItemNames.Length; index++)
            {
                promisesList[index] = LoadContentItem<T>(contentSetPayload, contentItemNames[index]);
            }

            return ResolveGroupFromAll(promisesList);
        }

        public IPromise<T> LoadAndDeserializeJson<T>(IScene scene, string contentSetName, string contentItemName)
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scene, contentSetName);

            return LoadAndDeserializeJson<T>(contentSetPayload, contentItemName);
        }

        public IPromise<T> LoadAndDeserializeJson<T>(IScenePayload scenePayload, string contentSetName, string contentItemName)
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scenePayload, contentSetName);

            return LoadAndDeserializeJson<T>(contentSetPayload, contentItemName);
        }

        /// <summary>
        /// The outer promise is returned at once and is settled later by one of the two handlers
        /// attached below: ParseJson resolves or fails it, and the Catch lambda fails it.
        /// </summary>
        public virtual IPromise<T> LoadAndDeserializeJson<T>(IContentSetPayload contentSetPayload, string contentItemName)
        {
            IPromise<T> jsonDeserialized = new Promise<T>();

            IPromise<TextAsset> textAssetPromise = LoadContentItem<TextAsset>(contentSetPayload, contentItemName);
            // Passes jsonDeserialized through as ParseJson's second argument, so the parser
            // settles the very promise the caller holds.
            textAssetPromise.Then<IPromise<T>>(ParseJson, jsonDeserialized);
            // Without this handler a failed text-asset load would leave jsonDeserialized pending
            // forever. Here the exception is logged and passed on to the caller's promise.
            textAssetPromise.Catch((exception) => { HandleExceptionAndFail(exception, jsonDeserialized); });

            return jsonDeserialized;
        }

        public IPromise<T[]> LoadAndDeserializeJsons<T>(IScene scene, string contentSetName, string[] contentItemNames)
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scene, contentSetName);

            return LoadAndDeserializeJsons<T>(contentSetPayload, contentItemNames);
        }

        public IPromise<T[]> LoadAndDeserializeJsons<T>(IScenePayload scenePayload, string contentSetName, string[] contentItemNames)
        {
            IContentSetPayload contentSetPayload = GetContentSetPayload(scenePayload, contentSetName);

            return LoadAndDeserializeJsons<T>(contentSetPayload, contentItemNames);
        }

        /// <summary>
        /// Same shape as LoadContentItems, but each element goes through load plus JSON parsing, so
        /// an element can fail either while loading or while parsing.
        /// </summary>
        public virtual IPromise<T[]> LoadAndDeserializeJsons<T>(IContentSetPayload contentSetPayload, string[] contentItemNames)
        {
            if (contentItemNames == null || contentItemNames.Length == 0)
            {
                return FailWithLog<T[]>("Content-item names are empty/blank. Cannot load/deserialize content-items.");
            }

            IPromise<T>[] promisesList = new IPromise<T>[contentItemNames.Length];
            for (int index = 0; index < contentItemNames.Length; index++)
            {
                promisesList[index] = LoadAndDeserializeJson<T>(contentSetPayload, contentItemNames[index]);
            }

            return ResolveGroupFromAll(promisesList);
        }

        /// <summary>
        /// Walks scene, then its payload, then the entity type named entityName, failing with a
        /// specific message at the first null link. Only when all are present does it call the
        /// entity factory.
        /// </summary>
        public virtual IPromise<IEntity> CreateEntity(IScene scene, string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                return FailWithLog<IEntity>("Entity name is empty/blank. Cannot create entity.");
            }

            if (scene == null)
            {
                return FailWithLog<IEntity>($"Scene is null. Cannot create entity: {entityName}.");
            }

            IScenePayload scenePayload = scene.ScenePayload;
            if (scenePayload == null)
            {
                return FailWithLog<IEntity>($"Scene-payload is null. Cannot create entity: {entityName}.");
            }

            IEntityTypePayload entityTypePayload = scenePayload.GetEntityType(entityName);
            if (entityTypePayload == null)
            {
                return FailWithLog<IEntity>($"Entity-type-payload is null. Cannot create entity: {entityName}.");
            }

            return EntityFactory.Create(scene, entityTypePayload).Catch(HandleException);
        }

        /// <summary>
        /// The scene is not checked here; a null scene makes each CreateEntity call fail and report
        /// on its own.
        /// </summary>
        public virtual IPromise<IEntity[]> CreateEntities(IScene scene, string[] entityNames)
        {
            if (entityNames == null || entityNames.Length == 0)
            {
                return FailWithLog<IEntity[]>("Entity names are empty/blank. Cannot create entities.");
            }

            IPromise<IEntity>[] promisesList = new IPromise<IEntity>[entityNames.Length];
            for (int index = 0; index < entityNames.Length; index++)
            {
                promisesList[index] = CreateEntity(scene, entityNames[index]);
            }

            return ResolveGroupFromAll(promisesList);
        }

        /// <summary>
        /// Returns null after a CRITICAL report rather than a failed promise. The public callers
        /// pass that null along, and the load overloads turn it into a failed promise.
        /// </summary>
        private IContentSetPayload GetContentSetPayload(IScene scene, string contentSetName)
        {
            if (scene == null)
            {
                string error = "Cannot get content-set-payload from a null scene.";
                _logService.Fatal(error);
                _activityService.ReportError(ErrorSeverity.CRITICAL, error);
                return null;
            }

            IScenePayload scenePayload = scene.ScenePayload;
            return GetContentSetPayload(scenePayload, contentSetName);
        }

        /// <summary>
        /// The set name is not checked for empty here; whatever GetContentSet returns for it
        /// decides the outcome.
        /// </summary>
        private IContentSetPayload GetContentSetPayload(IScenePayload scenePayload, string contentSetName)
        {
            if (scenePayload == null)
            {
                string error = "Cannot get content-set-payload from a scene without a scene-payload.";
                _logService.Fatal(error);
                _activityService.ReportError(ErrorSeverity.CRITICAL, error);
                return null;
            }

            IContentSetPayload contentSetPayload = scenePayload.GetContentSet(contentSetName);
            if (contentSetPayload == null)
            {
                string error = $"Could not content-set-payload: {contentSetName}";
                _logService.Fatal(error);
                _activityService.ReportError(ErrorSeverity.CRITICAL, error);
                return null;
            }

            return contentSetPayload;
        }

        /// <summary>
        /// Runs as the success callback of the text-asset load and settles the caller's promise
        /// directly.
        /// </summary>
        private void ParseJson<T>(TextAsset textAsset, IPromise<T> promise)
        {
            T parsed = JsonService.Deserialize<T>(textAsset.text);
            // A null result can only be checked for reference types. For a value type, failed
            // parsing cannot be told apart from default(T) here, so it resolves as is.
            if (!typeof(T).IsValueType && parsed == null)
            {
                string error = $"Could not parse into {typeof(T)}\nOriginal:\n{textAsset}";
                _logService.Fatal(error);
                _activityService.ReportError(ErrorSeverity.ERROR, error);
                promise.Fail(new Exception(error));
                return;
            }
            promise.Resolve(parsed);
        }

        /// <summary>
        /// Only logs and reports; unlike HandleExceptionAndFail, it settles no promise.
        /// </summary>
        private void HandleException(Exception exception)
        {
            string exceptionError = $"ContentLoadingService exception: {exception}";
            _logService.Fatal(exceptionError);
            _activityService.ReportError(ErrorSeverity.ERROR, exceptionError);
        }

        /// <summary>
        /// Used where this class created the promise the caller holds, so the exception must be
        /// forwarded to that promise as well as logged.
        /// </summary>
        private void HandleExceptionAndFail(Exception exception, IPromise promiseToFail)
        {
            string exceptionError = $"ContentLoadingService exception: {exception}";
            _logService.Fatal(exceptionError);
            _activityService.ReportError(ErrorSeverity.ERROR, exceptionError);
            promiseToFail.Fail(exception);
        }

        private IPromise FailWithLog(string errorMessage)
        {
            _logService.Fatal(errorMessage);
            _activityService.ReportError(ErrorSeverity.ERROR, errorMessage);
            Promise promise = new Promise();
            promise.Fail(new InvalidOperationException(errorMessage));
            return promise;
        }

        /// <summary>
        /// Builds a promise that has already failed, so callers' Then/Catch handlers react to it
        /// like any other failed load.
        /// </summary>
        private IPromise<T> FailWithLog<T>(string errorMessage)
        {
            _logService.Fatal(errorMessage);
            _activityService.ReportError(ErrorSeverity.ERROR, errorMessage);
            Promise<T> promise = new Promise<T>();
            promise.Fail(new InvalidOperationException(errorMessage));
            return promise;
        }

        /// <summary>
        /// The group result is a separate typed promise, because the untyped combined promise only
        /// says that all inputs finished, not what their values were.
        /// </summary>
        private IPromise<T[]> ResolveGroupFromAll<T>(IPromise<T>[] promisesList)
        {
            IPromise<T[]> groupResolved = new Promise<T[]>();
            IPromise promise = new Promise();
            // Waits on every element of promisesList; the Then and Catch below react to the
            // combined outcome.
            promise.All(promisesList);
            // promisesList and groupResolved are passed as the callback's two arguments, so the
            // same array is read back in ResolveFromPromisesList.
            promise.Then(ResolveFromPromisesList, promisesList, groupResolved);
            promise.Catch((exception) => { HandleExceptionAndFail(exception, groupResolved); });
            return groupResolved;
        }

        /// <summary>
        /// Copies each element's Value into a fresh array at the same index. For names
        /// ["a","b","c"], the result is [A, B, C], whatever order the loads finished in.
        /// </summary>
        private static void ResolveFromPromisesList<T>(IList<IPromise<T>> resolvedPromisesList, IPromise<T[]> governingPromise)
        {
            int promisesListCount = resolvedPromisesList.Count;
            T[] resultValues = new T[promisesListCount];
            for (int index = 0; index < promisesListCount; index++)
            {
                // Reads Value directly; this relies on being called only after the combined
                // promise has succeeded, when every element holds its value.
                resultValues[index] = resolvedPromisesList[index].Value;
            }

            governingPromise.Resolve(resultValues);
        }
    }
}
