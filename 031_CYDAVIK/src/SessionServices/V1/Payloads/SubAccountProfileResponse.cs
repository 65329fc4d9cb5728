/*
 * Sub-account profile: a name plus integers for level, bank balance, inventory slot cap,
 * experience points and the experience thresholds of the current and next levels.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class SubAccountProfileResponse : ISubAccountProfileResponse
	{
		public string Name { get; set; }
		public int PlayerLevel { get; set; }
		public int BankAccountBalance { get; set; }
		public int MaxInventorySlots { get; set; }
		public int ExperiencePoints { get; set; }
		public int CurrentLevelExperienceThreshold { get; set; }
		public int NextLevelExperienceThreshold { get; set; }
	}
}
