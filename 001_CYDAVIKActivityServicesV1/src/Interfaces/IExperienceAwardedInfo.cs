/*
 * Experience awarded, split into normal and honor integer point amounts.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IExperienceAwardedInfo
	{
		int ExperiencePoints { get; set; }
		int HonorExperiencePoints { get; set; }
	}
}
