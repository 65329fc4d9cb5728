/*
 * Contract for a named classroom exposing the profiles that belong to it.
 */
using System.Collections.Generic;

namespace CYDAVIK.MasteryUserSession.Interfaces
{
    public interface IClassroom
    {
        string Id { get; }
        string Name { get; }
        List<IProfile> Profiles { get; }
    }
}
