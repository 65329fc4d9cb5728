/*
 * Names the board spots that TurnAttractOn and TurnAttractOff take as a target.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    internal enum LightAttracts
    {
        ShelfLeft,
        ShelfRight,
        FlipperLeft,
        FlipperRight,
        SlimeSeat,
        Dunk
    }
}
