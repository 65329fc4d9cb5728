/*
 * Moves an injected helping-hand service along a path through the child transforms of a container.
 * Initialize collects the children once and hides the hand. BeginTrace snapshots their world
 * positions and tweens the hand through them, hiding it when the tween completes. EndTrace hides
 * the hand and drops the snapshot, so Initialize must run before BeginTrace.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;
using DG.Tweening;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
	public class HelpingHandTracer : MonoBehaviour
	{
		public bool IsTracing;

		private readonly List<Transform> _pathPoints = new List<Transform>();
		private readonly List<Vector3> _pathPointsVectors = new List<Vector3>();
		private PathType _pathType = PathType.CatmullRom;

		[SerializeField]
		private Transform _pointContainer;

		[Inject]
		private IHelpingHandService _helpingHand;

		public void Initialize()
		{
			for (int pathPointIndex = 0; pathPointIndex < _pointContainer.childCount; pathPointIndex++)
			{
				_pathPoints.Add(_pointContainer.GetChild(pathPointIndex));
			}

			_helpingHand.SetScaleOffset(new Vector3(2700.0f, 2700.0f, 2700.0f));
			_helpingHand.Hide();
		}

		public void BeginTrace()
		{
			IsTracing = true;

			_helpingHand.Show(false);

			// Positions are read now rather than in Initialize, so points moved since then are
			// traced where they currently are.
			SetPathVectors();
			FollowPathPoints();
		}

		public void EndTrace()
		{
			IsTracing = false;
			_helpingHand.Hide();

			// Without this clear, the next BeginTrace would append a second copy of every point.
			_pathPointsVectors.Clear();
		}

		private void FollowPathPoints()
		{
			if (_pathPointsVectors.Count > 1)
			{
				// Half a second per segment: five points give 0.5 × 4 = 2 seconds, and fewer than
				// two points start no tween, leaving the hand shown.
				_helpingHand.TweenMultiplePoints(_pathPointsVectors, 0.5f * (_pathPointsVectors.Count - 1),
						true)
					.Then(PopHelpingHand);
			}
		}

		private void PopHelpingHand()
		{
			_helpingHand.Hide();
		}

		private void SetPathVectors()
		{
			foreach (Transform pathPoint in _pathPoints)
			{
				_pathPointsVectors.Add(pathPoint.position);
			}
		}
	}
}
