/*
 * Declares the sound sheet model, which exposes only its view data.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using UnityEngine;
namespace CYDAVIK.Mastery.Reading.SoundBlaster.SoundSheet
{
    internal interface ISoundSheetModel
    {
        SoundSheetViewData ViewData { get; }
    }
}
