using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree
{
    /// <summary>
    /// Controller of the score tree swing; its view holds the swing, seat and animator.
    /// </summary>
    internal interface IScoreTreeSwingController : IController<IScoreTreeSwingView>
    {
    }
}
