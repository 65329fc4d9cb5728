/*
 * Back button service: Initialize takes a MenuType and a parent Transform, and the service raises
 * back, cancel, yes and no events and can be enabled or disabled.
 */
using CYDAVIK.Promises.V1.Interfaces;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.BackButton
{
    /// <summary>
    /// Only Game, Hub and Pretest are distinct values; every later name equals Game, so code cannot
    /// tell those names apart.
    /// </summary>
    public enum MenuType { Game, Hub, Pretest, BaseMenu = Game, FullGameCanvasMenu = Game, InApp = Game, PAMQ = Game, Short = Game, Simple = Game, Small = Game, Standard = Game }

    public interface IBackButtonService
    {
        IPromise Initialize(MenuType menu, Transform parentTransform);

        event Action BackButtonSelected;
        event Action CancelButtonSelected;
        event Action YesButtonSelected;
        event Action NoButtonSelected;

        bool IsEnabled { get; set; }
    }
}
