/*
 * Contract for controllers that build and animate multiple-choice items. Init takes the spawn
 * parent and click callback, CreateNewItem builds one option, and AllItemsCreatedArrangeThem
 * orders the built items. The remaining members reset, enable or animate the Items list.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemController
{
    public interface IMultipleChoiceItemController
    {
        void Init(Transform whereToSpawnStuff,
            Action<MultipleChoiceInteractiveOption> clickCallbackFunction);

        void Deinit();

        UniTask<MultipleChoiceInteractiveOption> CreateNewItem(MultipleChoiceOption multipleChoiceOption, int index,
            string cameraLayer, Vector3 scale);

        void AllItemsCreatedArrangeThem(ManipulativeSpawnOrder manipulativeSpawnOrder);

        List<MultipleChoiceInteractiveOption> Items { get; }
        void ResetTheAnimations();
        /// <summary>
        /// Write-only: callers can enable or disable item buttons but cannot read the state back.
        /// </summary>
        bool EnableButtons { set; }

        UniTask HighlightCorrectAnswer(string correctAnswerValue);

        UniTask PlayCorrectAnswerAnimation();

        UniTask PlayWrongAnswerAnimation();
    }
}
