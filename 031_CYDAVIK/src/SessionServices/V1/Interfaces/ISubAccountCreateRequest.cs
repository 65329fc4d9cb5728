#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Create a new sub account
    /// </summary>
    public interface ISubAccountCreateRequest
    {
        /// <summary>
        /// User name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Birthday month
        /// </summary>
        int BirthdayMonth { get; set; }

        /// <summary>
        /// Birthday day
        /// </summary>
        int BirthdayDay { get; set; }

        /// <summary>
        /// Birthday year
        /// </summary>
        int BirthdayYear { get; set; }

        /// <summary>
        /// Master account's relationship to the sub account user (e.g. Mother/Father)
        /// </summary>
        string MasterAccountUserRelationshipToSubaccountUser { get; set; }

        /// <summary>
        /// Avatar associated with user identity
        /// </summary>
        object Avatar { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// User's academic difficulty
        /// </summary>
        string AcademicDifficulty { get; set; }
    }
}
