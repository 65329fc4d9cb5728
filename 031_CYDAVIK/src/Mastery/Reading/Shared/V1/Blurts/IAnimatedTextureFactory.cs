/*
 * Builds an animated texture controller for a game object from the given setup data.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public interface IAnimatedTextureFactory
    {
        IAnimatedTextureController Create(GameObject gameObject, AnimatedTextureSetupData setupData);
    }
}
