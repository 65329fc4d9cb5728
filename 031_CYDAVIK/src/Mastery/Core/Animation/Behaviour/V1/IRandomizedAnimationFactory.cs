/*
 * Takes random animation behaviour data through Setup, then creates a list of random animation
 * controllers for an owner GameObject and animator path.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Core.Animation.Behaviour.V1
{
    public interface IRandomizedAnimationFactory
    {
        void Setup(RandomAnimBehaviorData[] randomAnimBehaviorData);

        List<IRandomAnimationController> Create(GameObject ownerGo, string animatorPath);
    }
}
