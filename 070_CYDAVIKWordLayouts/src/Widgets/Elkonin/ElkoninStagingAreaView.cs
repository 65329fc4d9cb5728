/*
 * Manages a row of drop zones holding blurt anchors for an Elkonin exercise: it registers one drop
 * zone per serialized transform, seats the given anchors into them, then moves, compacts and
 * resets anchors with tweens, and plays read-aloud sequences over the filled zones in
 * left-to-right order. Init must run first, because it creates _dropZones and
 * _preplacedBlurtAnchors. Every move removes the drag item from its zone, tweens it, re-adds it in
 * the tween's completion callback and then completes a UniTaskCompletionSource that the caller
 * awaits. Zone index i always matches transform index i, and the move code relies on that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.WordLayouts.Widgets.Elkonin.BlurtComponents;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.BlurtService.SequencePlayer;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
	public class ElkoninStagingAreaView : MonoBehaviour
	{
		/// <summary>
		/// Set by PopulateStagingArea to the last anchor index whose phoneme is not a substring of
		/// the target phoneme; it stays at its previous value (0 by default) when the target is
		/// empty or every phoneme matches.
		/// </summary>
		public int CAPositionIndex { get; private set; }
		public List<ElkoninDropZone> DropZones => _dropZones;

		[FormerlySerializedAs("DropZones")] [SerializeField]
		private List<Transform> _dropZoneTransforms;
		
		private const float _TweenTime = 0.75f;
		
		private IDragAndDropService _dragAndDropService;
		private IBlurtSequenceFactory _blurtSequenceFactory;
		private ITemplatesAudioService _audioService;
		private List<ElkoninDropZone> _dropZones;
		/// <summary>
		/// Anchors passed to PopulateStagingArea, kept so the second pass of ResetAllBlurtPositions
		/// can send any anchor that is not seated back to its start zone.
		/// </summary>
		private List<ElkoninBlurtAnchor> _preplacedBlurtAnchors;

		[Inject]
		public void InjectDependencies(IDragAndDropService dragAndDropService, IBlurtSequenceFactory blurtSequenceFactory,
			ITemplatesAudioService audioService)
		{
			_dragAndDropService = dragAndDropService;
			_blurtSequenceFactory = blurtSequenceFactory;
			_audioService = audioService;
		}

		public void Init()
		{
			_dropZones = new List<ElkoninDropZone>();
			_preplacedBlurtAnchors = new List<ElkoninBlurtAnchor>();
			
			// Zones are registered in list order, so _dropZones[i] and _dropZoneTransforms[i]
			// refer to the same object.
			foreach (var dropZone in _dropZoneTransforms)
				_dropZones.Add((ElkoninDropZone)_dragAndDropService.RegisterDropZone<ElkoninDropZone>(dropZone.gameObject, new DropZoneData(), null));
		}

		public void PopulateStagingArea(List<ElkoninBlurtAnchor> blurtAnchors, string targetPhoneme)
		{
			// Anchor i goes into zone i. An anchor without a drag component is not seated, but it
			// is still checked against the target and kept in the preplaced list.
			for (var i = 0; i < blurtAnchors.Count; i++)
			{
				// Anchors beyond the zone count are skipped entirely, including from
				// _preplacedBlurtAnchors.
				if (i >= _dropZones.Count) break;
			
				var item = blurtAnchors[i].GetDragComponent(); 
				if (item != null)
				{
					_dropZones[i].AddDragItem(item);
					blurtAnchors[i].transform.SetParent(_dropZones[i].transform);
					blurtAnchors[i].transform.localPosition = Vector3.zero;
					// The home zone recorded here is what ResetAllBlurtPositions returns the
					// anchor to.
					blurtAnchors[i].StartPositionIndex = i;

					// A locked anchor stays seated, but both its zone and its drag item are
					// unregistered from the drag-and-drop service.
					if (blurtAnchors[i].BlurtElkoninData.IsLocked)
					{
						_dragAndDropService.UnregisterDropZone(_dropZones[i]);
						_dragAndDropService.UnregisterDragItem(item);
					}
					
				}
				
				if (targetPhoneme.Length > 0)
				{
					// This is a substring test. With target "cat" and phonemes "c", "a", "p", only
					// "p" fails, so CAPositionIndex becomes 2; when several fail, the last one
					// wins.
					if (blurtAnchors[i].BlurtElkoninData != null && !targetPhoneme.Contains(blurtAnchors[i].BlurtElkoninData.Phoneme))
					{
						CAPositionIndex = i;
					}
				}
				
				_preplacedBlurtAnchors.Add(blurtAnchors[i]);
			}
		}

		public async UniTask LeftJustify()
		{
			// Each filled zone shifts left by the number of empty zones before it. With [full,
			// empty, full, empty, full], zone 2 moves to 1 (count 1) and zone 4 moves to 2 (count
			// 2). Each move is awaited, so moves run one at a time.
			int emptyDropZoneCount = 0;
			for (int i = 0; i < _dropZones.Count; i++)
			{
				if(!_dropZones[i].IsFull)
				{
					emptyDropZoneCount++;
				}
				else if(emptyDropZoneCount > 0)
				{
					await MoveBlurtBetweenDropZones(i, i - emptyDropZoneCount);
				}
			}
		}

		public async UniTask ResetAllBlurtPositions()
		{
			// First pass: every unlocked anchor that sits outside its start zone goes either to
			// that zone or, when the start index is negative or the zone is occupied at that
			// moment, to its drag item's origin. Zones are visited in order, so a start zone that
			// is vacated later still counts as occupied here.
			for (var i = 0; i < _dropZones.Count; i++)
			{
				if (_dropZones[i].CurrentBlurtAnchor != null && i != _dropZones[i].CurrentBlurtAnchor.StartPositionIndex)
				{
					var originIndex = _dropZones[i].CurrentBlurtAnchor.StartPositionIndex;
					if (_dropZones[i].CurrentBlurtAnchor.IsLocked) continue;

					if (originIndex < 0 || _dropZones[originIndex].IsFull)
					{
						await ReturnBlurtFromDropZoneToOrigin(i);
					}
					else
					{
						await ReturnBlurtFromDropZoneToStartPosition(i);
					}
				}
			}

			// Second pass: any preplaced anchor that is not the current anchor of its drag item's
			// zone is tweened to its start zone, including anchors sent to their origin above. The
			// destination is not checked for fullness.
			foreach (var blurt in _preplacedBlurtAnchors)
			{
				if (blurt.GetDragComponent() is not null)
				{
					var assignedDropZone = (ElkoninDropZone)blurt.GetDragComponent().CurrentDropZone;
					
					if (assignedDropZone != null && assignedDropZone.CurrentBlurtAnchor == blurt) continue;

					if (blurt.StartPositionIndex >= 0)
					{
						await MoveBlurtToDropZone(blurt, blurt.StartPositionIndex);
					}
				}
			}
		}

		/// <summary>
		/// Returns null without awaiting if the zone is empty; otherwise it awaits the tween and
		/// returns the already-completed source. Only the zone's first drag item is moved.
		/// </summary>
		public async Task<UniTaskCompletionSource> ReturnBlurtFromDropZoneToOrigin(int dropZoneIndex)
		{
			if (!_dropZones[dropZoneIndex].IsFull)
				return null;

			var taskCompletionSource = new UniTaskCompletionSource();
			var dragItem = _dropZones[dropZoneIndex].GetDragItems()[0];
			dragItem.CurrentDropZone.RemoveDragItem(dragItem);
			ReturnDragItemToOrigin(dragItem, _TweenTime, () => 
			{
				UniTaskDone(taskCompletionSource);
			});

			await taskCompletionSource.Task;
			return taskCompletionSource;
		}
		
		public async Task<UniTaskCompletionSource> ReturnBlurtFromDropZoneToStartPosition(int dropZoneIndex)
		{
			if (!_dropZones[dropZoneIndex].IsFull)
				return null;

			// The start index is read before RemoveDragItem runs.
			var originIndex = _dropZones[dropZoneIndex].CurrentBlurtAnchor.StartPositionIndex;
			var taskCompletionSource = new UniTaskCompletionSource();
			var dragItem = _dropZones[dropZoneIndex].GetDragItems()[0];
			dragItem.CurrentDropZone.RemoveDragItem(dragItem);
			MoveDragItemToIndex(originIndex, dragItem, _TweenTime, () => 
			{
				UniTaskDone(taskCompletionSource);
			});

			await taskCompletionSource.Task;
			return taskCompletionSource;
		}
		
		/// <summary>
		/// Returns null when the source zone is empty or the indices are equal. The destination is
		/// not checked for fullness.
		/// </summary>
		public async Task<UniTaskCompletionSource> MoveBlurtBetweenDropZones(int fromDropZoneIndex, int toDropZoneIndex)
		{
			if (!_dropZones[fromDropZoneIndex].IsFull)
				return null;

			if (fromDropZoneIndex == toDropZoneIndex)
				return null;

			var taskCompletionSource = new UniTaskCompletionSource();
			var dragItem = _dropZones[fromDropZoneIndex].GetDragItems()[0];
			dragItem.CurrentDropZone.RemoveDragItem(dragItem);
			MoveDragItemToIndex(toDropZoneIndex, dragItem, _TweenTime, () => 
			{
				UniTaskDone(taskCompletionSource);
			});

			await taskCompletionSource.Task;
			return taskCompletionSource;
		}
		
		public async Task<UniTaskCompletionSource> MoveBlurtToDropZone(ElkoninBlurtAnchor blurtAnchor, int toDropZoneIndex)
		{
			var taskCompletionSource = new UniTaskCompletionSource();
			var dragItem = blurtAnchor.GetDragComponent(); 

			// The bool result is ignored. If the item is in no zone, fromDropZoneIndex is -1, so
			// the move goes ahead unless the target index is also -1.
			TryGetDropZoneIndex(dragItem, out var fromDropZoneIndex);

			if (fromDropZoneIndex == toDropZoneIndex) return null;

			if (dragItem.CurrentDropZone != null)
			{
				dragItem.CurrentDropZone.RemoveDragItem(dragItem);
			}

			MoveDragItemToIndex(toDropZoneIndex, dragItem, _TweenTime, () => 
			{
				UniTaskDone(taskCompletionSource);
			});

			await taskCompletionSource.Task;
			return taskCompletionSource;
		}
		
		/// <summary>
		/// A linear search that returns the first zone whose drag items contain the item; on a miss
		/// it returns false with index -1.
		/// </summary>
		public bool TryGetDropZoneIndex(IDragItem dragItem, out int index)
		{
			index = -1;
			for (var i = 0; i < DropZones.Count; i++)
			{
				if(DropZones[i].GetDragItems().Contains(dragItem))
				{
					index = i;
					return true;
				}
			}

			return false;
		}

		public ElkoninBlurtAnchor GetBlurtAt(int index)
		{
			return _dropZones[index].CurrentBlurtAnchor;
		}

		public async UniTask PlayWrongAnswerAnimation()
		{
			// The Denied animations of all filled zones play at the same time and are awaited
			// together.
			var deniedBlurtTasks = new List<UniTask>();
			for (int i = 0; i < _dropZones.Count; i++)
			{
				if (_dropZones[i].IsFull)
				{
					var blurt = _dropZones[i].CurrentBlurtAnchor;
					var blurtInstance = blurt.InstancedBlurt; 
					
					//Bypass WA animation for tray letter for 3C
					if (blurt.IsLocked && blurt.IsInputCorrect)
					{
						blurtInstance.SetState(BlurtState.StoppingToIdle);
					}
					else
					{
						deniedBlurtTasks.Add(blurtInstance.PlayAnimation(BlurtAction.Denied,
							PhonemeType.Other));
					}
				}
			}

			await UniTask.WhenAll(deniedBlurtTasks);
		}

		public async UniTask SegmentedRead()
		{
			var blurtInstances = new List<Blurt>();
			var audioClips = new List<AudioClip>();

			// Each filled zone adds one blurt and its phoneme clip, so both lists stay the same
			// length and keep zone order; empty zones are skipped.
			for (int i = 0; i < _dropZones.Count; i++)
			{
				if (_dropZones[i].IsFull)
				{
					var blurtAnchor = _dropZones[i].CurrentBlurtAnchor;
					blurtInstances.Add(blurtAnchor.InstancedBlurt);
					audioClips.Add(blurtAnchor.PhonemeAudioClip);
				}
			}
			
			await _blurtSequenceFactory.CreateBlurtSequencePlayerSegmentedRead(new BlurtSequenceDataSegmentedRead(blurtInstances, audioClips)).PlaySequence();
		}

		/// <summary>
		/// The whole word uses one clip, so only the filled zones' blurts are gathered.
		/// </summary>
		public async UniTask NormalRead(AudioClip normalReadAudioClip)
		{
			var blurtInstances = new List<Blurt>();

			for (int i = 0; i < _dropZones.Count; i++)
			{
				var blurtAnchor = _dropZones[i].CurrentBlurtAnchor;
				
				if (_dropZones[i].IsFull)
				{
					blurtInstances.Add(blurtAnchor.InstancedBlurt);
				}
			}

			await _blurtSequenceFactory
				.CreateBlurtSequencePlayerNormalRead(new BlurtSequenceDataNormalRead(blurtInstances, normalReadAudioClip,
					PhonemeType.Other)).PlaySequence();
		}

		public async UniTask ElongatedRead(AudioClip elongatedReadAudioClip, List<float> timeStamps)
		{
			var blurtInstances = new List<Blurt>();

			for (int i = 0; i < _dropZones.Count; i++)
			{
				if (_dropZones[i].IsFull)
				{
					blurtInstances.Add(_dropZones[i].CurrentBlurtAnchor.InstancedBlurt);
				}
			}

			// A count mismatch is only logged, and the sequence still plays.
			if (blurtInstances.Count != timeStamps.Count)
			{
				Debug.LogWarning($"ElongatedRead: Time stamps count does not match the blurts count (blurts: {blurtInstances.Count}, time stamps: {timeStamps.Count})");
			}
			
			await _blurtSequenceFactory
				.CreateBlurtSequencePlayerElongatedRead(new BlurtSequenceDataElongatedRead(blurtInstances, elongatedReadAudioClip, timeStamps)).PlaySequence();
		}

		public async UniTask ElongatedAndNormalRead(AudioClip elongatedReadAudioClip, List<float> timeStamps,
			AudioClip normalReadAudioClip, PhonemeType phoneme)
		{
			var blurtInstances = new List<Blurt>();
			var audioClips = new List<AudioClip>();

			for (int i = 0; i < _dropZones.Count; i++)
			{
				if (_dropZones[i].IsFull)
				{
					var blurtAnchor = _dropZones[i].CurrentBlurtAnchor;
					blurtInstances.Add(blurtAnchor.InstancedBlurt);
					audioClips.Add(blurtAnchor.PhonemeAudioClip);
				}
			}
			
			// The elongated and normal read data share the same blurt list and play as one
			// sequence.
			await _blurtSequenceFactory.CreateBlurtSequencePlayerElongatedAndNormalRead(
					new BlurtSequenceDataElongatedAndNormalRead(new BlurtSequenceDataElongatedRead(blurtInstances, elongatedReadAudioClip, timeStamps),
						new BlurtSequenceDataNormalRead(blurtInstances, normalReadAudioClip, phoneme)))
				.PlaySequence();
		}
		
		/// <summary>
		/// TrySetResult leaves an already completed source as it is instead of throwing.
		/// </summary>
		private void UniTaskDone(UniTaskCompletionSource taskCompletionSource)
		{
			taskCompletionSource.TrySetResult();
		}
		
		/// <summary>
		/// The item is tweened to its origin parent and offset, then reparented there. It is not
		/// added to any drop zone.
		/// </summary>
		private void ReturnDragItemToOrigin(IDragItem dragItem, float tweenTime, Action onComplete = null)
		{
			dragItem.TweenTo(tweenTime, dragItem.OriginParent, dragItem.OriginLocalOffset, () =>
			{
				dragItem.ParentTo(dragItem.OriginParent);
				onComplete?.Invoke();
			});
		}
		
		/// <summary>
		/// The zone gets the item back only in the tween callback, so it reads as empty while the
		/// tween runs.
		/// </summary>
		private void MoveDragItemToIndex(int index, IDragItem dragItem, float tweenTime, Action onComplete = null)
		{
			dragItem.TweenTo(tweenTime, _dropZoneTransforms[index], Vector3.zero, () =>
			{
				dragItem.ParentTo(_dropZoneTransforms[index]);
				_dropZones[index].AddDragItem(dragItem);
				onComplete?.Invoke();
			});
		}

		public bool CheckIfFull()
		{
			// Also returns true when there are no zones.
			foreach (var dropZone in _dropZones)
			{
				if (!dropZone.IsFull)
					return false;
			}

			return true;
		}
		
		public string GetPhonemeWord()
		{
			var phonemeWord = "";
			// Concatenates the BlurtTextData phonemes of the filled zones in order, so "c", empty,
			// "a", "t" gives "cat". With no filled zone the result is "".
			foreach (var dropZone in _dropZones)
			{
				if (!dropZone.IsFull) continue;
				
				phonemeWord += dropZone.CurrentBlurtAnchor.BlurtTextData.Phoneme;
			}

			return phonemeWord;
		}
	}
}
