/*
 * Declares the helping hand view. Its movement members match the controller's, with Show in place
 * of Enable, and its HoverWorldPoint and HoverWorldTransform require every flag instead of
 * defaulting them.
 */
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.HelpingHand
{
	internal interface IHelpingHandView : IView<IHelpingHandModel>
	{
		void Show(bool toShow);
		void HoverWorldPoint(Vector3 worldPoint, bool punch);
		void HoverWorldTransform(Transform worldTransform, bool punch, bool follow);
		void PunchScale(bool toPunch, int loops);
		void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);
		void DragFromTile(WordBirdTile tile, Vector3 toPosition);
	}
}
