/*
 * Blurt states held in IBlurtModel.BlurtState and set across a whole group by SetStatesAll.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal enum BlurtState
    {
        Idle,
        Held,
        Placed,
        Finished,
        Celebrating,
        DomeIdle
    }
}
