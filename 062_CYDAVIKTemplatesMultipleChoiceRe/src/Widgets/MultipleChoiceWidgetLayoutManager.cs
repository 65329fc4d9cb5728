/*
 * Positions option items on fixed anchor sets chosen by item count. Init records the count, and
 * each PlaceItemOntoWorkspace call parents one item under _transform and copies the pose of the
 * anchor at index child count minus one. In the editor, gizmos draw each active anchor set in its
 * own colour.
 */
using System;
using System.Linq;
using CYDAVIK.TemplatesMultipleChoiceReading.Exceptions;
using UnityEngine;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets
{
    public class MultipleChoiceWidgetLayoutManager : MonoBehaviour
    {
        /// <summary>
        /// Items are parented here, and its child count drives anchor choice, so it should be empty
        /// at Init.
        /// </summary>
        [SerializeField] protected Transform _transform;
        /// <summary>
        /// One entry per supported item count; the first entry whose AnchorCount equals the count
        /// is used.
        /// </summary>
        [SerializeField] private Layout[] _layouts;

        /// <summary>
        /// Width and height are used only to size the gizmo boxes.
        /// </summary>
        [SerializeField, Header("Expected manipulative size. Only used for gizmo preview.")] private float _supportedWidth;
        [SerializeField] private float _supportedHeight;

        protected int _numberOfItems;

        private const string _childCountWarning = "The transform <color=lime>{0}</color> has children already during the init for <color=lime>{1}</color>, " +
            "this will causes unexpected shifts in manipulatice positions";
        
        [Serializable]
        private class Layout
        {
            public int AnchorCount;
            public Transform AnchorParent;
        }
        
        public void Init(int numberOfItems)
        {
            _numberOfItems = numberOfItems;
            // Existing children would shift every anchor index, so this is logged as an error, but
            // init still goes on.
            if (_transform.childCount > 0)
            {
                Debug.LogErrorFormat(_childCountWarning, _transform.name, GetType().Name);
            }
        }
        
        public void PlaceItemOntoWorkspace(Transform itemTransform)
        {
            // The item is parented first, so the child count includes it: the first item gets
            // anchor 0 and the third gets anchor 2.
            itemTransform.SetParent(_transform);

            try
            {
                // First throws InvalidOperationException when no layout matches the count, and
                // that is rethrown as the unsupported-layout exception.
                var anchor = _layouts.First(l => l.AnchorCount == _numberOfItems).AnchorParent.GetChild(_transform.childCount - 1);
                // Position is copied in world space, while scale and rotation are copied as local
                // values.
                itemTransform.position = anchor.position;
                itemTransform.localScale = anchor.localScale;
                itemTransform.localRotation = anchor.localRotation;
            }
            catch (InvalidOperationException)
            {
                throw new MultipleChoiceUnsupportedLayoutSetupException(_numberOfItems);
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // A 1920 by 1080 wire box centred on the world origin.
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(1920, 1080));

            for (int i = 0; i < _layouts.Length; i++)
            {
                Transform layout = _layouts[i].AnchorParent;
                
                if (layout != null && layout.gameObject.activeInHierarchy)
                {
                    // Hue is i times 0.618033, wrapped to 0–1: layout 0 gets 0, layout 1 gets
                    // 0.618033, and layout 2 gets about 0.236.
                    Gizmos.color = Color.HSVToRGB(i * 0.618033f % 1, 1, 1);
                    for (int childIndex = 0; childIndex < layout.childCount; childIndex++)
                    {
                        Gizmos.DrawWireCube(layout.GetChild(childIndex).position, new Vector3(_supportedWidth, _supportedHeight));
                    }
                }
            }
        }
    }
}
