/*
 * Provider for TransformFacade; it declares nothing, so everything comes from FacadeProvider.
 */
using UnityEngine;

namespace CYDAVIK.FacadeService.Unity.V1.Core
{
    public class TransformFacadeProvider : FacadeProvider<TransformFacade, Transform>
    {
    }
}
