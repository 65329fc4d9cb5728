/*
 * The contract for building a facade object over a given GameObject.
 */
using UnityEngine;

namespace CYDAVIK.FacadeService.V1.Interfaces
{
    public interface IFacadeProvider
    {
        object Create(GameObject target);
    }
}
