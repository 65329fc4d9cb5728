/*
 * Plain value type holding what is needed to place one item: its spawn parent, camera layer and
 * index, an extra child object and the option data.
 */
using System;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory
{
    public struct MultipleChoiceItemSpawnData
    {
        public Transform SpawnParent;
        public string CameraLayer;
        public int Index;
        public GameObject AdditionalChildren;
        public MultipleChoiceOption MultipleChoiceOption;
    }
}
