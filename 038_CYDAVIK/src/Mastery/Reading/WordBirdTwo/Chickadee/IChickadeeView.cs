/*
 * Declares the chickadee view, exposing its root game object and its animator.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee
{
    public interface IChickadeeView : IView
    {
        GameObject ChickadeeGameObject { get; }
        Animator ChickadeeAnimator { get; }
    }
}
