/*
 * Exposes the bird house view data as the model's only member.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.WordBird.BirdHouse
{
	internal interface IBirdHouseModel
	{
		BirdHouseViewData ViewData { get; }
	}
}
