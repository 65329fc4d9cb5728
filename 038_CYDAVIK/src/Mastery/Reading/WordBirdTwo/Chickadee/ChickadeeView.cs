/*
 * Exposes the chickadee's root object and the Animator referenced by the path "Chick", both filled
 * in by reference injection for ChickadeeController.
 */
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee
{
	public class ChickadeeView : View, IChickadeeView
	{
		[ InjectReference ]
		public GameObject ChickadeeGameObject { get; private set; }
		
		[InjectReference("Chick")]
		public Animator ChickadeeAnimator { get; private set; }
	}
}
