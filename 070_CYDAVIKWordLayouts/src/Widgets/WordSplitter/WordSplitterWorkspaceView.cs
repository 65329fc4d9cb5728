/*
 * Manages the pooled containers of the word-splitter workspace. Init hides the answer containers
 * and drop zones, then fills the C and V lists from the RefCarrier children of CPool and VPool.
 * Tokens are taken from the front of the C or V list, activated, and moved into UsedCVContainers,
 * and ReturnCV moves them back and hides them again. SetAnswerContainersAvailable reveals answer
 * containers in list order. The vTokens set records which carriers came from the V pool, so
 * ReturnCV can send each one back to the right list.
 */
using System.Collections.Generic;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.Utilities;
using CYDAVIK.WordLayouts.Widgets.WordLabeler;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using CVToken = CYDAVIK.WordLayouts.Widgets.WordLabeler.CVToken;

namespace CYDAVIK.WordLayouts.Widgets.WordSplitter
{
    public class WordSplitterWorkspaceView : MonoBehaviour
    {
        public List<RefCarrier> AnswerContainers;
        public List<RefCarrier> UsedAnswerContainers;
        public List<RefCarrier> CVDropZones;
        public List<RefCarrier> SplitDropZones;
        public Transform CPool;
        public Transform VPool;
        
        public List<RefCarrier> CContainers;
        public List<RefCarrier> VContainers;
        public List<RefCarrier> UsedCVContainers;
        /// <summary>
        /// Holds every carrier ever handed out by GetVToken. Entries are never removed, so a
        /// carrier stays marked as V across later returns and takes.
        /// </summary>
        private readonly HashSet<RefCarrier> vTokens = new HashSet<RefCarrier>();

        public GameObject Splitter;
        public GameObject ButtonPlayingIamge;

        public void Init()
        {
            foreach (RefCarrier RC in AnswerContainers)
            {
                RC.gameObject.SetActive(false);
            }

            foreach (RefCarrier RC in CVDropZones)
            {
                RC.gameObject.SetActive(false);
            }

            foreach (RefCarrier RC in SplitDropZones)
            {
                RC.gameObject.SetActive(false);
            }

            // Iterating a Transform visits only its direct children; children without a RefCarrier
            // are skipped. Init appends to the lists, so a second call would add the same children
            // again.
            foreach (Transform tran in CPool)
            {
                RefCarrier RC = tran.GetComponent<RefCarrier>();
                if (RC != null)
                {
                    CContainers.Add(RC);
                }
            }

            foreach (Transform tran in VPool)
            {
                RefCarrier RC = tran.GetComponent<RefCarrier>();
                if (RC != null)
                {
                    VContainers.Add(RC);
                }
            }
        }

        /// <summary>
        /// Picks the next answer container by position. With 2 already used, index 2 is added, and
        /// Count-1 then points to that same index to activate it. Indexing throws once every
        /// AnswerContainer is in use.
        /// </summary>
        void AddAnswerContainer()
        {
            UsedAnswerContainers.Add(AnswerContainers[UsedAnswerContainers.Count ]) ;
            AnswerContainers[UsedAnswerContainers.Count-1].gameObject.SetActive(true);
        }

        /// <summary>
        /// Adds availCount containers on top of those already shown without resetting the count, so
        /// calling it with 3 twice shows 6.
        /// </summary>
        public void SetAnswerContainersAvailable(int availCount)
        {
            for (int i = 0; i < availCount; i++)
            {
                AddAnswerContainer();
            }
        }

        public void ToggleVisibility(bool active)
        {
            this.gameObject.SetActive(active);
        }

        /// <summary>
        /// Completes at once without changing anything.
        /// </summary>
        public UniTask UpdateView()
        {
            
            
            return UniTask.CompletedTask;
        }

        public RefCarrier GetCToken()
        {
            return GetUnusedContainer(CContainers, UsedCVContainers);
        }

        public RefCarrier GetVToken()
        {
            RefCarrier token = GetUnusedContainer(VContainers, UsedCVContainers);
            if (token != null)
            {
                vTokens.Add(token);
            }
            return token;
        }

        /// <summary>
        /// Always takes the first entry, so carriers come out in child order from Init, and
        /// returned carriers join the back of the list. Returns null when the list is empty.
        /// UsedCVContainers is shared by C and V tokens.
        /// </summary>
        private RefCarrier GetUnusedContainer(List<RefCarrier> containers, List<RefCarrier> usedContainers)
        {
            if (containers.Count > 0)
            {
                usedContainers.Add(containers[0]);
                containers[0].gameObject.SetActive(true);
                containers.RemoveAt(0);
                return usedContainers[usedContainers.Count - 1];
            }  
            return null;
        }

        /// <summary>
        /// A token taken with GetVToken goes back to the V list; every other token goes back to the C list.
        /// </summary>
        public void ReturnCV(RefCarrier refCarrier)
        {
            ReturnContainer(refCarrier, vTokens.Contains(refCarrier) ? VContainers : CContainers, UsedCVContainers);
        }

        /// <summary>
        /// Remove does nothing if the carrier is not in the used list, but the carrier is still
        /// appended to the pool. Returning the same carrier twice therefore puts it in the pool
        /// twice.
        /// </summary>
        private void ReturnContainer(RefCarrier container, List<RefCarrier> containers, List<RefCarrier> usedContainers)
        {
            usedContainers.Remove(container);
            containers.Add(container);
            container.gameObject.SetActive(false);
        }

    }
}
