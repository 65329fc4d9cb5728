/*
 * Pairs a classroom id and display name with the profile list it was given; the list reference is
 * stored as passed.
 */
using CYDAVIK.MasteryUserSession.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.MasteryUserSession.Classes
{
	public class Classroom : IClassroom
	{
		public string Id { get; }
		public string Name { get; }
		public List<IProfile> Profiles { get; }

		public Classroom(string id, List<IProfile> profiles, string name)
		{
			Id = id;
			Profiles = profiles;
			Name = name;
		}
	}
}
