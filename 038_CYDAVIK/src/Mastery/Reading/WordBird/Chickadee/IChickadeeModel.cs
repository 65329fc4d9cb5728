/*
 * Exposes the chickadee view data as the model's only member.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.WordBird.Chickadee
{
	internal interface IChickadeeModel
	{
		ChickadeeViewData ViewData { get; }
	}
}
