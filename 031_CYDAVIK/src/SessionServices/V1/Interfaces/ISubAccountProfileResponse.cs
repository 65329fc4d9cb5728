
#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Response of sub account profile request
    /// </summary>
    public interface ISubAccountProfileResponse
    {
        /// <summary>
        /// Name of profile (user name of profile)
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// User's player level
        /// </summary>
        int PlayerLevel { get; set; }

        /// <summary>
        /// Amount of coins user has
        /// </summary>
        int BankAccountBalance { get; set; }

        /// <summary>
        /// Maximum number of inventory slots user has
        /// </summary>
        int MaxInventorySlots { get; set; }

        /// <summary>
        /// User experience points
        /// </summary>
        int ExperiencePoints { get; set; }

        /// <summary>
        /// Current experience point limit
        /// </summary>
        int CurrentLevelExperienceThreshold { get; set; }

        /// <summary>
        /// Next experience point limit
        /// </summary>
        int NextLevelExperienceThreshold { get; set; }
    }
}
