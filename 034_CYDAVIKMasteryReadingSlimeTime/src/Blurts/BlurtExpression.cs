/*
 * Expressions a blurt can play, taken by IBlurtController.PlayExpression and by the group's
 * MakeBlurtsPlayExpression.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal enum BlurtExpression
    {
        Attraction,
        Excited,
        Surprised,
        Disappointed,
        NormalJump,
        ElongatedJump,
        Aghast,
        PhonemeJump,
        Celebration,
        Idle
    }
}
