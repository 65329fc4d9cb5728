/*
 * Contract for one round: Setup takes its index, data, camera, board, blurts and tutorial flags,
 * Play returns a promise, and Score and GetSummary report results.
 */
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal interface ISoundSliderRound
    {
        void Setup(int roundIndex, SoundSliderRoundDataPayload roundData, Camera camera, SoundSliderBoard gameBoard, List<ISoundSliderBlurt> blurts, bool forceMechanicalTutorial, bool canSkipTeachingLetter);
        int Score { get; }
        IPromise Play();
        SoundSliderRoundSummary GetSummary();
    }
}
