/*
 * Holds plain data about one student and has no behaviour.
 */
namespace CYDAVIK.MasteryUI.Avatar.Data
{
    public class Student
    {
        public string Id;
        public string Name;
        public string Language;
        public int AvatarId;
        public int PicturePassword;
    }
}
