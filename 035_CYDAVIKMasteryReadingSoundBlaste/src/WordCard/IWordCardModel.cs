/*
 * Declares the word card model, which exposes only its view data.
 */
using UnityEngine;
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.WordCard
{
    internal interface IWordCardModel
    {
        WordCardViewData ViewData { get; }
    }
}
