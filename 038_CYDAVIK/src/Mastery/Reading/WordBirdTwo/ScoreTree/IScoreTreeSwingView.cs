/*
 * Declares the score tree swing view: its transform, animator and seat attachment point.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree
{
    internal interface IScoreTreeSwingView : IView
    {
        Transform SwingTransform { get; }
        Animator SwingAnimator { get; }
        Transform SeatAttachTransform { get; }
    }
}
