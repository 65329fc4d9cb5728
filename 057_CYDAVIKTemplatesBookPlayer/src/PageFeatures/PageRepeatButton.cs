/*
 * A repeat button with only the base behaviour, set to hide the other page features when tapped.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class PageRepeatButton : RepeatButton
    {
        public override bool ShouldHideOtherFeaturesWhenTapped => true;

    }
}
