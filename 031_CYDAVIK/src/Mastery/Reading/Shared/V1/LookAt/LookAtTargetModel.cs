/*
 * Read-only holder passing one LookAtViewData to the controller and view; the constructor is the
 * only place it is set.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    using UnityEngine;

    public class LookAtTargetModel : ILookAtTargetModel
    {
        public LookAtViewData ViewData { get; private set; }

        public LookAtTargetModel(LookAtViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
