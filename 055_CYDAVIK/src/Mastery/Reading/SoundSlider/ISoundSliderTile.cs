/*
 * Contract for a letter tile that extends the shared tile interface. It is set up with letter data
 * and a material, reports its letter and correctness, and offers promise-returning motions:
 * spawning, moving to the camera or a slot, showing an animal or letter, and leaving.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal interface ISoundSliderTile : ITile
    {
        string Letter { get; }
        bool Correct { get; }
        void Setup(LetterData letterData, Material material);
        void Reveal(SoundSliderToken token);
        void PlayAnimalAnimation();
        IPromise GoToCamera(Transform camera);
        IPromise GoToCorrectSlot(Transform slot, ParticleSystem slotParticle);
        IPromise ShowAnimal();
        IPromise ShowAnimalV2(ParticleSystem slotParticle);
        IPromise ShowLetter();
        IPromise Spawn();
        IPromise GoAway();
    }
}
