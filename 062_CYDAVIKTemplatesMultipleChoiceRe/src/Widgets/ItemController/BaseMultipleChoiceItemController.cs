/*
 * Spawns multiple-choice option buttons through a factory, keeps them in a list, and sends taps
 * and answer feedback to abstract hooks that subclasses implement. Init must run before
 * CreateNewItem, because spawning reads the stored spawn parent and taps call the stored callback.
 * Each new item starts non-interactable and subscribed to ObjectSelected, so EnableButtons must be
 * set to true before taps register. A tap clears earlier selections, marks the tapped item,
 * reports it to the callback and ignores further taps until DoSelectionAction finishes. Deinit
 * destroys every spawned object and empties the list.
 */
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory;
using System;
using System.Collections.Generic;
using CYDAVIK.TemplatesMultipleChoiceReading.Exceptions;
using CYDAVIK.Mastery.Reading.Utilities;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemController
{
    public abstract class BaseMultipleChoiceItemController: IMultipleChoiceItemController
    {
        /// <summary>
        /// Holds items in creation order until AllItemsCreatedArrangeThem reorders them, and every
        /// loop below reads it.
        /// </summary>
        private List<MultipleChoiceInteractiveOption> _items = new List<MultipleChoiceInteractiveOption>();
        private MultipleChoiceItemFactory _itemFactory;
        private Action<MultipleChoiceInteractiveOption> _clickCallbackFunction;

        protected Transform _optionSpawnParent;
        /// <summary>
        /// True while a selection action is being awaited, and ObjectSelected drops any tap that
        /// arrives while it is set.
        /// </summary>
        public bool _selectionRunning = false;
        
        protected abstract void AdditionalInit();
        protected abstract UniTask<GameObject> SpawnAdditionalChildObject(MultipleChoiceOption multipleChoiceOption, Vector3 scale);
        protected abstract UniTask DoSelectionAction(MultipleChoiceInteractiveOption option);
        protected abstract UniTask DoUnselectAction(MultipleChoiceInteractiveOption option);
        protected abstract UniTask DoCorrectAnswerAction(MultipleChoiceInteractiveOption option);
        protected abstract UniTask DoWrongAnswerAction(MultipleChoiceInteractiveOption option);
        protected abstract UniTask DoShowCorrectAnswerAction(MultipleChoiceInteractiveOption option);
        [Inject]
        private void InjectDependencies(DiContainer container)
        {
            // Built through the container so the factory gets its own injected dependencies.
            _itemFactory = container.Instantiate<MultipleChoiceItemFactory>();
        }

        public void Init(Transform optionSpawnParent, Action<MultipleChoiceInteractiveOption> clickCallbackFunction)
        {
            _optionSpawnParent = optionSpawnParent;
            _clickCallbackFunction = clickCallbackFunction;
            AdditionalInit();
        }

        public void Deinit()
        {
            foreach (var item in _items)
            {
                Object.Destroy(item.gameObject);
            }
            _items.Clear();
        }

        public async UniTask<MultipleChoiceInteractiveOption> CreateNewItem(MultipleChoiceOption multipleChoiceOption, int index, string cameraLayer, Vector3 scale)
        {
            var spawnItemSpawnData = new MultipleChoiceItemSpawnData()
            {
                MultipleChoiceOption = multipleChoiceOption,
                SpawnParent = _optionSpawnParent,
                Index = index,
                CameraLayer = cameraLayer
            };
            // The subclass may return null, in which case no extra child is added. A non-null
            // child is hidden while the factory builds the button.
            spawnItemSpawnData.AdditionalChildren = await SpawnAdditionalChildObject(multipleChoiceOption, scale);
            if (spawnItemSpawnData.AdditionalChildren != null)
            {
                spawnItemSpawnData.AdditionalChildren.SetActive(false);
            }
            
            var spawnedOption = await _itemFactory.CreateNewButtonItem(spawnItemSpawnData);
            
            if (spawnItemSpawnData.AdditionalChildren != null)
            {
                spawnItemSpawnData.AdditionalChildren.SetActive(true);
                // The child is moved onto the button's layer, so a camera that culls by layer
                // renders both the same way.
                SetLayerRecursively(spawnItemSpawnData.AdditionalChildren, spawnedOption.gameObject.layer);
            }

            spawnedOption.ClickButtonEvent += ObjectSelected;
            // Buttons stay inactive until EnableButtons is set to true.
            spawnedOption.Interactable = false;
            _items.Add(spawnedOption);

            return spawnedOption;
        }

        private void ObjectSelected(MultipleChoiceInteractiveOption gameObjectSelected)
        {
            if (_selectionRunning)
            {
                return;
            }
            // Clears every selected item first, so at most one item is selected after this tap.
            ResetTheAnimations();
            
            gameObjectSelected.SelectItem();
            ItemWasTapped(gameObjectSelected);

            // The flag is set before the selection action starts and cleared only after it
            // completes. The task is not awaited, so this handler returns at once.
            _selectionRunning = true;
            
            UniTask.Create(async () =>
            {
                await DoSelectionAction(gameObjectSelected);
                _selectionRunning = false;
            });
        }

        private void SetLayerRecursively(GameObject obj, int newLayer)
        {
            obj.layer = newLayer;
            // Enumerating a Transform yields its direct children, and the recursion reaches every
            // descendant.
            foreach (Transform child in obj.transform)
            {
                if (null == child)
                    continue;
                SetLayerRecursively(child.gameObject, newLayer);
            }
        }

        public void AllItemsCreatedArrangeThem(ManipulativeSpawnOrder manipulativeSpawnOrder)
        {
            // Sorts by SpawnData.Index in ascending order, so indices 2, 0, 1 become 0, 1, 2.
            // Equal indices return 1 and never 0, and a null on either side returns 0.
            _items.Sort((item1, item2)
                    =>
                {
                    if (                        
                        item1 == null || item2 == null)
                    {
                        return 0;
                    }

                    return (item1.SpawnData.Index < item2.SpawnData.Index) ? -1 : 1;
                }
            );
            // Random order shuffles the list only after it has been sorted by index.
            if (manipulativeSpawnOrder == ManipulativeSpawnOrder.Random)
            {
                _items.Shuffle();
            }
        }

        public List<MultipleChoiceInteractiveOption> Items => _items;

        public void ResetTheAnimations()
        {
            foreach (var item in _items)
            {
                if(item.IsSelected)
                {
                    item.ClearSelectItem();
                    // The returned UniTask is not awaited, so unselect animations run alongside
                    // the new selection.
                    DoUnselectAction(item);
                }
            }
        }

        public async UniTask HighlightCorrectAnswer(string correctAnswerValue)
        {
            MultipleChoiceInteractiveOption correctOption = null;
            foreach (var item in _items)
            {
                // If several options share the answer value, the last match in list order is used.
                // No match throws.
                if (item.SpawnData.MultipleChoiceOption.AnswerValue == correctAnswerValue)
                {
                    correctOption = item;
                }
            }

            if (correctOption == null)
            {
                throw new MultipleChoiceFailedToFindCorrectAnswerException();
            }
            
            await DoShowCorrectAnswerAction(correctOption);
        }

        /// <summary>
        /// Write-only: sets Interactable on every current item.
        /// </summary>
        public bool EnableButtons
        {
            set
            {
                foreach (var item in _items)
                {
                    item.Interactable = value;
                }
            }
        }
        
        public async UniTask PlayWrongAnswerAnimation()
        {
            var animationQueue = new List<UniTask>();
            
            foreach (var item in _items)
            {
                if (item.IsSelected)
                {
                    // Only selected items play the wrong-answer action. All actions run at once,
                    // and an empty list completes immediately.
                    animationQueue.Add(DoWrongAnswerAction(item));
                }
            }
            await UniTask.WhenAll(animationQueue);
        }

        public async UniTask PlayCorrectAnswerAnimation()
        {
            var animationQueue = new List<UniTask>();
            foreach (var item in _items)
            {
                // Every item gets the correct-answer action, not just the selected one, and the
                // subclass decides what each item shows.
                animationQueue.Add(DoCorrectAnswerAction(item));
            }
            await UniTask.WhenAll(animationQueue);
        }

        private void ItemWasTapped(MultipleChoiceInteractiveOption option)
        {
            // The callback stored by Init receives the tapped option. Calling this before Init
            // throws, because the field is still null.
            _clickCallbackFunction.Invoke(option);
        }
    }
}
