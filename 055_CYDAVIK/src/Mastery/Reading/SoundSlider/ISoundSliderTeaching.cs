/*
 * Contract for the teaching step: given the letters, a camera, a token prefab and a first-play
 * flag, Play returns a promise.
 */
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal interface ISoundSliderTeaching
    {
        IPromise Play(List<LetterData> teachingLetters, Camera camera, SoundSliderTeachingToken teachingTokenPrefab, bool isFirstTimePlaying);
    }
}
