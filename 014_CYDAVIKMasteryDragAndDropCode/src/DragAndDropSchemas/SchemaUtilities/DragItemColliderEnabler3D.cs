/*
 * Turns the item's 3D physics colliders off and back on around a drag.
 */
using System.Linq;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities
{
    public class DragItemColliderEnabler3D : IDragItemColliderEnabler
    {
        private Collider[] _colliders;

        public DragItemColliderEnabler3D(GameObject gameObject)
        {
            // The capture is limited to colliders enabled at this moment, so colliders that
            // started disabled stay disabled after a drag.
            _colliders = gameObject
                .GetComponentsInChildren<Collider>()
                .Where(collider3d => collider3d.enabled)
                .ToArray();
        }

        public void EnableColliders(bool enable)
        {
            for (int i = 0; i < _colliders.Length; i++)
            {
                _colliders[i].enabled = enable;
            }
        }
    }
}
