/*
 * Holds the labeller board: an ordered set of tile anchors and matching drop zones, activated in
 * order for as many letter teams as the prompt has, plus consonant and vowel token pools built
 * from the children of CPool and VPool. Init must run before anything else, because it hides all
 * anchors and zones and creates the pool lists. A token moves from its pool list to
 * UsedCVContainers when handed out and back when returned, and its GameObject is active only while
 * it is out. Answer checks, locking, wiggling and the reveal all walk UsedTileAnchors and read the
 * first drag item in each anchor's drop zone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.Utilities;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using CYDAVIK.Reading.TilesService.Data;

namespace CYDAVIK.WordLayouts.Widgets.WordLabeler
{
    public class WordLabelerWorkspaceView: MonoBehaviour
    {
        /// <summary>
        /// Ordered anchors; DropZones is indexed the same way.
        /// </summary>
        public List<LabelerTileAnchor> TileAnchors;
        /// <summary>
        /// Grown as a prefix of TileAnchors, since AddTileContainer always takes
        /// TileAnchors[UsedTileAnchors.Count].
        /// </summary>
        public List<LabelerTileAnchor> UsedTileAnchors;
        public CVToken CToken;
        public CVToken VToken;
        public List<Transform> DropZones;
        public Transform CPool;
        public Transform VPool;

        /// <summary>
        /// Free consonant tokens, in child order of CPool; VContainers holds the free vowel tokens
        /// from VPool.
        /// </summary>
        private List<CVToken> CContainers;
        private List<CVToken> VContainers;
        /// <summary>
        /// Shared by both pools, so it holds every token currently handed out of either type.
        /// </summary>
        private List<CVToken> UsedCVContainers;

        public GameObject AnswerBank;

        private IDragAndDropService _dragAndDropService;
        private ITemplatesAudioService _audioService;
        private const string ConsonantVOName = "consonant";
        private const string VowelVOName = "vowel";

        /// <summary>
        /// Completed by WiggleDone; replaced on each WiggleDropZone call.
        /// </summary>
        private UniTaskCompletionSource _thewiggle;
        
        [Inject]
        public void InjectDependencies (IDragAndDropService dragAndDropService, ITemplatesAudioService audioService)
        {
            _dragAndDropService = dragAndDropService;
            _audioService = audioService;
        }

        public void Init()
        {
            foreach (var tileAnchor in TileAnchors)
            {
                // Hides the anchor's parent object, which AddTileContainer shows again.
                tileAnchor.transform.parent.gameObject.SetActive(false);
            }

            foreach (Transform dropZone in DropZones)
            {
                dropZone.gameObject.SetActive(false);
            }

            CContainers = new List<CVToken>();
            // Only children that carry a CVToken enter the pool.
            foreach (Transform token in CPool)
            {
                var tokenObject = token.GetComponent<CVToken>();
                if (tokenObject != null)
                {
                    CContainers.Add(tokenObject);
                }
            }

            VContainers = new List<CVToken>();
            foreach (Transform token in VPool)
            {
                var tokenObject = token.GetComponent<CVToken>();
                if (tokenObject != null)
                {
                    VContainers.Add(tokenObject);
                }
            }

            UsedCVContainers = new List<CVToken>();
        }

        /// <summary>
        /// With two anchors already used it appends TileAnchors[2]; asking for more anchors than
        /// TileAnchors holds throws an index exception.
        /// </summary>
        private void AddTileContainer()
        {
            UsedTileAnchors.Add(TileAnchors[UsedTileAnchors.Count]);
            UsedTileAnchors[UsedTileAnchors.Count - 1].transform.parent.gameObject.SetActive(true);
        }

        public void SetTileContainersAvailable(int availCount)
        {
            for (int i = 0; i < availCount; i++)
            {
                AddTileContainer();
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

        public CVToken GetCToken()
        {
            return GetUnusedContainer(CContainers, UsedCVContainers);
        }
        
        public CVToken GetVToken()
        {
            return GetUnusedContainer(VContainers, UsedCVContainers);
        }

        /// <summary>
        /// Hands out the first free entry: it is activated and moved to the used list. Returns null
        /// when the pool is empty.
        /// </summary>
        private T GetUnusedContainer<T>(List<T> containers, List<T> usedContainers) where T : MonoBehaviour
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

        public void ReturnCToken (CVToken cvToken)
        {
            ReturnContainer(cvToken, CContainers, UsedCVContainers);
        }

        public void ReturnVToken (CVToken cvToken)
        {
            ReturnContainer(cvToken, VContainers, UsedCVContainers);
        }

        /// <summary>
        /// A returned token is appended at the end, so tokens that were never used are handed out
        /// before recycled ones.
        /// </summary>
        private void ReturnContainer<T>(T container, List<T> containers, List<T> usedContainers) where T : MonoBehaviour
        {
            usedContainers.Remove(container);
            containers.Add(container);
            container.gameObject.SetActive(false);
        }

        /// <summary>
        /// For each unlocked anchor that needs a drop zone, reads the first placed item. If its
        /// token's Type matches the team's Type, the zone and item are unregistered so the service
        /// no longer moves them, the anchor is locked, and a pointer-down listener is added.
        /// </summary>
        public void LockCorrectAnswers()
        {
            foreach (var anchor in UsedTileAnchors)
            {
                if (!anchor.Locked && anchor.LetterTeam.ShouldHaveDropZone)
                {
                    var dropZone = anchor.GetDropZone();
                    var dragItem = dropZone.GetDragItems();
                    var token = dragItem[0].Transform.gameObject.GetComponent<CVToken>();
                    if (token != null)
                    {
                        if (token.Type == anchor.LetterTeam.Type)
                        {
                            _dragAndDropService.UnregisterDropZone(dropZone);
                            _dragAndDropService.UnregisterDragItem(dragItem[0]);
                            
                            anchor.Lock();
                            token.AddPointerDownListener(eventData =>
                            {
                                OnLockedTokenClicked(token);
                            });
                        }
                    }
                }
            }
        }

        private void OnLockedTokenClicked(CVToken cvToken)
        {
            // A locked token gleams for 0.5 and replays its consonant or vowel voice-over.
            cvToken.PlayGleam(0.5f);
            if (cvToken.Type == SyllableType.Consonant)
            {
                _audioService.PlayAudio(ConsonantVOName);
            }
            else
            {
                _audioService.PlayAudio(VowelVOName);
            }
        }

        /// <summary>
        /// Anchors without a drop zone are skipped; input is valid when every existing zone is
        /// full, and also when there are no zones.
        /// </summary>
        public bool IsInputValid()
        {
            foreach (var anchor in UsedTileAnchors)
            {
                IDropZone dropZone = anchor.GetDropZone();
                if (dropZone != null)
                {
                    if (!dropZone.IsFull)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares only the first item in each zone with the team's Type; a missing CVToken counts
        /// as wrong.
        /// </summary>
        public bool IsCorrect()
        {
            foreach (var anchor in UsedTileAnchors)
            {
                var dropZone = anchor.GetDropZone();
                if (dropZone != null)
                {
                    var token = dropZone.GetDragItems()[0].Transform.gameObject.GetComponent<CVToken>();
                    if (token == null || token.Type != anchor.LetterTeam.Type)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Starts a punch rotation on the first item in each unlocked zone: 20 degrees about z for
        /// 0.75 s, with vibrato 15 and elasticity 0.55. Each tween calls WiggleDone on completion.
        /// </summary>
        public async Task<UniTaskCompletionSource> WiggleDropZone()
        {
            _thewiggle = new UniTaskCompletionSource();
            
            foreach (var anchor in UsedTileAnchors)
            {
                var dropZone = anchor.GetDropZone();
                if (!anchor.Locked && dropZone != null)
                {
                    var dragItem = dropZone.GetDragItems();
                    if (dragItem.Length > 0)
                    {
                        var tween1 = dragItem[0].Transform.DOPunchRotation(new Vector3(0, 0, 20), 0.75f, 15, 0.55f);
                        tween1.onComplete = WiggleDone;
                    }
                }
            }
            
            await _thewiggle.Task;
            
            return _thewiggle;
        }
        private void WiggleDone()
        {
            // TrySetResult ignores calls after the first, so the await ends when the first wiggle
            // completes, and all the wiggles share the same duration.
            _thewiggle.TrySetResult();

        }
        
        /// <summary>
        /// For each unlocked anchor that has a zone, takes a pooled token of the team's type and
        /// parents it at the local origin of DropZones[i]. Its voice-over is awaited before moving
        /// on, so the reveals play one at a time; these tokens are not registered as drag items.
        /// </summary>
        public async UniTask CorrectAnswerAnimation()
        {
           var vo = ConsonantVOName;
            
            for (var i = 0; i < UsedTileAnchors.Count; i++)
            {
                LabelerTileAnchor tileAnchor = UsedTileAnchors[i];
                
                if (tileAnchor.GetDropZone() != null)
                {
                    if (!tileAnchor.Locked)
                    {
                        var isConsonant = tileAnchor.LetterTeam.Type == SyllableType.Consonant;
                        var token = isConsonant ? GetCToken() : GetVToken();
                        token.transform.parent = DropZones[i];
                        token.transform.localPosition = new Vector3(0, 0, 0);

                        vo = isConsonant ? ConsonantVOName : VowelVOName;
                        await _audioService.PlayAudioUntilDone(vo, new List<string>(), MixerGroupNames.VO, MultiPlayHandlingType.Restart);
                    }
                }
            }
        }

        public async UniTask PlayTileAnimation(TilesAnimationType tileAnimationType)
        {
            for (var i = 0; i < UsedTileAnchors.Count; i++)
            {
                LabelerTileAnchor tileAnchor = UsedTileAnchors[i];
                
                // All tiles start their animation together, and only the last one is awaited.
                if (i == (UsedTileAnchors.Count-1))
                {
                    await tileAnchor.InstancedTile.PlayAnimation(tileAnimationType);
                }
                else
                {
                    tileAnchor.InstancedTile.PlayAnimation(tileAnimationType);
                }
            }
        }

        public void HighlightDropZones(bool highlight)
        {
            // Sets the highlight for every used anchor, including anchors without a drop zone.
            foreach (var anchor in UsedTileAnchors)
            {
                anchor.HighlightDropZone(highlight);
            }
        }
    }
}
