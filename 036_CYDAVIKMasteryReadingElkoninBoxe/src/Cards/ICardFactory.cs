/*
 * Contract for creating card controllers once Setup has supplied a prefab, a container, default
 * view data and a material.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal interface ICardFactory
    {
        void Setup(GameObject prefab, Transform containerTransform, CardViewData defaultViewData, Material material);
        ICardController Create();
    }
}
