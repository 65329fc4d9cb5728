/*
 * Lists the ways a light attract can play; Telephone is the controller's default.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    internal enum LightAttractTypes
    {
        Telephone,
        TurnOn,
        Flash
    }
}
