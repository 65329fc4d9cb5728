/*
 * Exposes a goal box's geometry: the bounds of its hitbox renderer, its root and snap positions,
 * and a snap rotation taken from the root transform rather than the snap child.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes
{
	internal class GoalBoxView : View<IGoalBoxModel>, IGoalBoxView
	{
		[InjectReference] private Transform _transform;
		
		private Renderer _renderer;
		private Transform _snapTransform;

		public Bounds Bounds => _renderer.bounds;
		public Transform Transform => _transform;
		public Vector3 RootPosition => _transform.position;
		public Vector3 SnapPosition => _snapTransform.position;
		public Quaternion SnapRotation => _transform.rotation;

		public override void OnReady()
		{
			base.OnReady();
			// Child paths come from the model's view data, so Bounds and SnapPosition depend on
			// OnReady having run first.
			_renderer = TransformUtilities.GetChild(_transform, Model.ViewData.HitboxPath, true).GetComponent<Renderer>();
			_snapTransform = TransformUtilities.GetChild(_transform, Model.ViewData.BlurtSnapPath, true);
		}
	}
}
