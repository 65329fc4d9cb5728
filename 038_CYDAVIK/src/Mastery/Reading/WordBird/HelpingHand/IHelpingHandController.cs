/*
 * Declares the helping hand controller. It hovers over world points or transforms, or drags
 * between positions or from a tile, and can optionally punch its scale or follow a moving target.
 */
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.HelpingHand
{
	internal interface IHelpingHandController : IController<IHelpingHandModel, IHelpingHandView>
	{
		void Enable(bool toEnable);
		void HoverWorldPoint(Vector3 worldPoint, bool punch = false);
		void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false);
		void PunchScale(bool toPunch, int loops);
		void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);
		void DragFromTile(WordBirdTile tile, Vector3 toPosition);
	}
}
