/*
 * Keeps one signed-in user's identity, token and available profiles, plus the currently selected
 * classroom and profile. One constructor fills Profiles directly; the other fills Classrooms and
 * leaves Profiles null until SetClassroom or SelectAllClassrooms derives it from them. Selecting a
 * profile raises the profile-change event, which is present only once the container has injected
 * the session.
 */
using CYDAVIK.MasteryUserSession.Events;
using CYDAVIK.MasteryUserSession.Exceptions;
using CYDAVIK.MasteryUserSession.Interfaces;

using System.Collections.Generic;

using Zenject;

namespace CYDAVIK.MasteryUserSession.Classes
{
	public class UserSession : IUserSession
	{
		/// <summary>
		/// Known UserType strings; the session stores UserType as given and never checks it against
		/// these.
		/// </summary>
		public class UserTypes
		{
			public const string Parent = "parent";
			public const string Student = "ssostudent";
			public const string Teacher = "teacher";
		}

		private UserProfileChangeEvent _userProfileChangeEvent;

		private const string _allClassroomName = "All";
		private const string _myChildrenClassroomName = "My Children";

		public string Id { get; }
		public string UserType { get; }
		public bool SSOLogin { get; }
		public string Token { get; }
		public string Name { get; }
		public List<IProfile> Profiles { get; private set; }
		public List<IClassroom> Classrooms { get; }
		public IClassroom SelectedClassroom { get; private set; }
		public IProfile SelectedProfile { get; private set; }

		[Inject]
		private void InjectDependencies(UserProfileChangeEvent userProfileChangeEvent)
		{
			_userProfileChangeEvent = userProfileChangeEvent;
		}

		public void SetClassroom(string classroomId)
		{
			// Needs a session built with classrooms, since Classrooms stays null on the
			// profile-list constructor.
			IClassroom foundClassroom = Classrooms.Find(c => c.Id.Equals(classroomId));

			// Throws on an unknown id before Profiles is touched, so a failed call leaves both the
			// selection and the profile list unchanged.
			SelectedClassroom = foundClassroom ?? throw new UserSessionSetClassroomException();
			Profiles = foundClassroom.Profiles;
		}

		public void SelectAllClassrooms()
		{
			List<IProfile> allProfiles = new List<IProfile>();
			foreach (IClassroom classroom in Classrooms)
			{
				allProfiles.AddRange(classroom.Profiles);
			}

			Profiles = new List<IProfile>(allProfiles);
			// The combined view gets an empty id; a profile listed in two classrooms appears
			// twice, and SetProfile would pick the first copy.
			SelectedClassroom = new Classroom(string.Empty, Profiles, _allClassroomName);
		}

		public void SelectParentClassroom()
		{
			// Wraps whatever Profiles holds right now under the fixed parent label, without
			// reading Classrooms.
			SelectedClassroom = new Classroom(string.Empty, Profiles, _myChildrenClassroomName);
		}

		public void SetProfile(string profileId)
		{
			IProfile foundProfile = Profiles?.Find(p => p.Id.Equals(profileId));

			// The event fires only after a profile was found; a null event (session not yet
			// injected) is skipped.
			SelectedProfile = foundProfile ?? throw new UserSessionSetProfileException();

			_userProfileChangeEvent?.RaiseEvent();
		}

		public void UpdatePassword(string profileId, int passwordId)
		{
			// An unknown id or a null Profiles list is ignored silently, unlike SetProfile.
			IProfile profile = Profiles?.Find(p => p.Id.Equals(profileId));

			if(profile != null)
				profile.PicturePassword = passwordId;
		}

		public UserSession(string userID, string userType, bool isSSOLogin, string token, string name, List<IProfile> profiles)
		{
			Id = userID;
			Token = token;
			Name = name;
			Profiles = profiles;
			UserType = userType;
			SSOLogin = isSSOLogin;
		}

		public UserSession(string userID, string userType, bool isSSOLogin, string token, string name, List<IClassroom> classrooms)
		{
			Id = userID;
			UserType = userType;
			Token = token;
			Name = name;
			Classrooms = classrooms;
			SSOLogin = isSSOLogin;
		}
	}
}
