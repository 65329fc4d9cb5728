/*
 * Binds the swing view with no behaviour of its own.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree {
    internal class ScoreTreeSwingController : Controller<IScoreTreeSwingView>, IScoreTreeSwingController {
        
    }
}
