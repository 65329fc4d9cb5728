/*
 * Ties ITransform to the Facade base class specialised for Unity's Transform.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.FacadeService.Unity.V1.Core
{
    public class TransformFacade : Facade<Transform>, ITransform
    {
    }
}
