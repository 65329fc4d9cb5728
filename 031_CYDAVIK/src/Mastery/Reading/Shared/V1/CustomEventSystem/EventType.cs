/*
 * Internal enum, since it has no access modifier, that classes an event as intro, outro or other.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    enum EventType
    {
        Intro,
        Outro,
        Other
    }
}
