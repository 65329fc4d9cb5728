/*
 * Model exposing only the view data that configures look-at behaviour.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    public interface ILookAtTargetModel
    {
        LookAtViewData ViewData { get; }
    }
}
