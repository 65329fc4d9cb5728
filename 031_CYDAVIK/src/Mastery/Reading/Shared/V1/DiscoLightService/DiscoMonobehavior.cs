/*
 * Base component for one disco tile. ResetLocalReference caches its own GameObject, and two empty
 * virtual hooks let subclasses react to a new texture and refresh cached components.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService
{
    public class DiscoMonobehavior : MonoBehaviour
    {
        protected GameObject Myself;

        public virtual void ResetLocalReference()
        {
            Myself = gameObject;
        }
                  
        public virtual void SetProperties(Texture newTexture)
        {
        }
        
        public virtual void UpdateLocalReferences()
        {
        }
    }
}
