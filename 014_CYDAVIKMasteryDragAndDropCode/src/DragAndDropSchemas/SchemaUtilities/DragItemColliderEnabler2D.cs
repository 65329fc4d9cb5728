/*
 * Turns the item's 2D physics colliders off and back on around a drag.
 */
using System.Linq;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities
{
    public class DragItemColliderEnabler2D : IDragItemColliderEnabler
    {
        private Collider2D[] _collider2Ds;

        public DragItemColliderEnabler2D(GameObject gameObject)
        {
            // Captures only colliders that are enabled at construction, so re-enabling never
            // switches on ones that started disabled.
            _collider2Ds = gameObject
                .GetComponentsInChildren<Collider2D>()
                .Where(collider2d => collider2d.enabled)
                .ToArray();
        }

        public void EnableColliders(bool enable)
        {
            for (int i = 0; i < _collider2Ds.Length; i++)
            {
                _collider2Ds[i].enabled = enable;
            }
        }
    }
}
