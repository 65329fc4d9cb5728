/*
 * Empty sealed EventBase subclass with no data of its own, so only its type tells it apart.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.Events
{
    public sealed class PicturePasswordSuccessEvent : EventBase
    {
    }
}
