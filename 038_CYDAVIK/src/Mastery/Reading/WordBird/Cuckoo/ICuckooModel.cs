/*
 * Supplies the cuckoo view with its configuration through a single ViewData property.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.Cuckoo
{
	internal interface ICuckooModel
	{
		CuckooViewData ViewData { get; }
	}
}
