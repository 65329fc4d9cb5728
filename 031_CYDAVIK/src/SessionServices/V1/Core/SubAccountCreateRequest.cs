/*
 * Data holder for the fields of a sub-account creation request, with the birthday split into
 * separate month, day and year integers.
 */
using CYDAVIK.SessionServices.V1.Interfaces;


namespace CYDAVIK.SessionServices.V1.Core
{
	public class SubAccountCreateRequest : ISubAccountCreateRequest
	{
		public string Name { get; set; }
		public int BirthdayMonth { get; set; }
		public int BirthdayDay { get; set; }
		public int BirthdayYear { get; set; }
		public string MasterAccountUserRelationshipToSubaccountUser { get; set; }
		public object Avatar { get; set; }
		public string Password { get; set; }
		public string AcademicDifficulty { get; set; }
	}
}
