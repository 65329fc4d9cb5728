/*
 * Declares the cuckoo view. Its animation setters, Reset, tag check, tile parent and transform
 * match the controller's members name for name, and it adds the root GameObject.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Cuckoo
{
	internal interface ICuckooView : IView<ICuckooModel>
	{
		void SetTrigger(CuckooAnimationNames name);
		void SetBool(CuckooAnimationNames name, bool isOn);
		void SetFloat(CuckooAnimationNames name, float value);
		void SetInt(CuckooAnimationNames name, int value);
		void SetDropTileTrigger(int num);
		void Reset();

		GameObject GameObject { get; }
		GameObject TileParentGameObject { get; }
		bool IsCurrentTag(string tag);

		string GetCuckooAnimString(CuckooAnimationNames animName);

		Transform MyTransform { get; }
	}
}
