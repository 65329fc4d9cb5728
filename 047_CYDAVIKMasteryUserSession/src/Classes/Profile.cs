/*
 * Holds one profile's id, name and avatar number, fixed at construction, plus a picture password
 * that stays writable so a session can update it.
 */
using CYDAVIK.MasteryUserSession.Interfaces;

namespace CYDAVIK.MasteryUserSession.Classes
{
	public class Profile : IProfile
	{
		public string Id { get; }
		public string Name { get; }
		public int Avatar { get; }

		public int PicturePassword { get; set; }

		public Profile(string id, string name, int avatar, int picturePassword)
		{
			Id = id;
			Name = name;
			Avatar = avatar;
			PicturePassword = picturePassword;
		}
	}
}
