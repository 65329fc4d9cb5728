/*
 * Adds one public DetailWAF field to SubQuestion, making a sub-question variant that carries that
 * extra value.
 */
using System;
using Cysharp.Threading.Tasks;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.AddressableLoadingFramework;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.TemplatesCommon;
using DG.Tweening;
using CYDAVIK.MasteryPopupService.Service;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Marks instances, including the WAF field, as serializable for serializers that require this
    /// attribute.
    /// </summary>
    [Serializable]
    public class DetailSubQuestion : SubQuestion
    {
        public DetailWAF WAF;
    }
}
