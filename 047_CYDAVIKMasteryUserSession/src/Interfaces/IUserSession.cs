/*
 * Contract for a signed-in session: identity and token, the available profiles and classrooms, the
 * current selections, and methods that change those selections or a profile's password.
 */
using System.Collections.Generic;

namespace CYDAVIK.MasteryUserSession.Interfaces
{
    public interface IUserSession
    {
        string Id { get; }
        string UserType { get; }
        bool SSOLogin { get; }
        string Token { get; }
        string Name { get; }

        List<IProfile> Profiles { get; }
        List<IClassroom> Classrooms { get; }
        
        IClassroom SelectedClassroom { get; }
        IProfile SelectedProfile { get; }

        void SetClassroom(string classroomId);
        void SelectAllClassrooms();
        void SelectParentClassroom();
        void SetProfile(string profileId);
        void UpdatePassword(string profileId, int passwordId);

    }
}
