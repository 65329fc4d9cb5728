/*
 * Holds scene references for a word completer. Init places the drop zone on the prefix or suffix
 * side, and answer containers are activated in list order as they are requested.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordCompleter
{
    public class WordCompleterWorkspaceView : MonoBehaviour
    {
        public List<RefCarrier> AnswerContainers;

        public List<RefCarrier> UsedContainers;

        public RefCarrier PrefixDropZone;
        public RefCarrier SuffixDropZone;
        public RefCarrier PrefixNonInteractive;
        public RefCarrier SuffixNonInteractive;
        public RefCarrier DropZone;
        public RefCarrier NonInteractiveContainer;
        public GameObject AnswerBank;
        public TextMeshProUGUI FieldText;

        /// <summary>
        /// Hides every answer container; for a prefix answer the drop zone is the prefix one and
        /// the fixed part shows on the suffix side, and the reverse for a suffix.
        /// </summary>
        public void Init(bool isPrefix)
        {
            foreach (RefCarrier answerContainer in AnswerContainers)
            {
                answerContainer.gameObject.SetActive(false);
            }

            DropZone = isPrefix ? PrefixDropZone : SuffixDropZone;
            NonInteractiveContainer = isPrefix == false ? PrefixNonInteractive : SuffixNonInteractive;

            PrefixNonInteractive.gameObject.SetActive(isPrefix == false);
            SuffixNonInteractive.gameObject.SetActive(isPrefix);
        }

        private void AddContainer()
        {
            // The next container is the one whose index equals the current used count; requesting
            // more than AnswerContainers holds throws ArgumentOutOfRangeException.
            UsedContainers.Add(AnswerContainers[UsedContainers.Count]);
            AnswerContainers[UsedContainers.Count - 1].gameObject.SetActive(true);
        }

        public void SetContainersAvailable(int availCount)
        {
            // UsedContainers is never cleared here, so repeated calls keep appending after the
            // containers already used.
            for (int i = 0; i < availCount; i++)
            {
                AddContainer();
            }
        }

        public void ToggleVisibility(bool active)
        {
            gameObject.SetActive(active);
        }

        public UniTask UpdateView()
        {
            return UniTask.CompletedTask;
        }
    }
}
