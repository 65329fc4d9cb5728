using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// The arrow button: goes to the next page.
    /// </summary>
    internal class NextButton : ProjectorButton
    {
    }
}
