/*
 * Holds the shadow's ShadowViewData and the enabled flag that ShadowController reads and writes.
 */
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    /// <summary>
    /// Base Model for all Shadows.
    /// </summary>
    public class ShadowModel : IShadowModel
    {
        public ShadowViewData ViewData { get; set; }
        /// <summary>
        /// False by default, so a new shadow stays off until enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        public ShadowModel(ShadowViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
