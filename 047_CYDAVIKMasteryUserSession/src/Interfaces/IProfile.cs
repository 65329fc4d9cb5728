/*
 * Contract for a selectable profile; only its picture password can change.
 */
namespace CYDAVIK.MasteryUserSession.Interfaces
{
    public interface IProfile
    {
        string Id { get; }
        string Name { get; }
        int Avatar { get; }
        int PicturePassword { get; set; }
    }
}
