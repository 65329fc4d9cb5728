/*
 * Each frame, unless paused, reads the local scale of each enabled entry's Change object as a
 * frame code and turns it into a texture offset on a sprite-sheet material. The x and y scale pick
 * the column and row, and z picks the sheet from _textureSheets. ProcessFrameValue first debounces
 * each axis and stores the result in processedValue, which AnimateTexture then converts to an
 * offset. The renderer is touched only when that offset differs from the stored Offset.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace CYDAVIK.Reading.PhonemeService
{
    public class AnimatedTextureMonoBehavior : MonoBehaviour
    {
        /// <summary>
        /// Besides its settings, each entry carries the per-frame state previousFrameValue,
        /// processedValue and Offset between Update calls.
        /// </summary>
        [Serializable]
        public class MeshInfo {
            public string Name;
            public bool DoUpdate = true;
            public GameObject Change;
            public GameObject Layout;
            public MeshRenderer Renderer;

            public int SpriteRows;
            public int SpriteColumns;
            public string TexturePropertyName = "_BaseMap";
            public Vector3 Offset;

            /// <summary>
            /// Raw scale from the previous frame, compared with the current scale to decide whether
            /// to accept a new value.
            /// </summary>
            public Vector3 previousFrameValue;

            public Vector3Int processedValue;
            
            public MeshInfo(string name, GameObject change, GameObject layout, MeshRenderer renderer)
            {
                Name = name;
                Change = change;
                Layout = layout;
                Renderer = renderer;
            }
        }
        
        [FormerlySerializedAs("Info")] 
        [SerializeField]
        private MeshInfo[] _info;
        
        [FormerlySerializedAs("TextureSheets")] 
        [SerializeField]
        private Material[] _textureSheets;    //must be ordered 1,2,3 for file numbers.
        
        
        [SerializeField]
        private bool _isPaused = false;

        public bool Paused
        {
            get => _isPaused;
            set => _isPaused = value;
        }

        /// <summary>
        /// Scratch values reused for every entry within one pass; they carry nothing from one entry
        /// to the next.
        /// </summary>
        private Vector3 _locScaleFloat;
        private Vector3Int _locScale;
        private float _updatedOffsetX;
        private float _updatedOffsetY;
        private float _updatedOffsetZ;
        private Vector3 _updatedOffset;
        private int _updatedValue;
        private float _valueDelta;

        private void Update() {
            if (!_isPaused)
            {
                AnimateTexture();   
            }

        }

        private void AnimateTexture()
        {
            foreach (MeshInfo i in _info)
                 {
                     if (!i.DoUpdate)
                     {
                         continue;
                     }
                     ProcessFrameValue(i.Change.transform.localScale, i);

                     _locScale = i.processedValue;
                     
                     // Example: with 4 columns and a processed x of 2, the x offset is 2 * 0.25 =
                     // 0.5, while z passes through unscaled as the sheet number.
                     _updatedOffsetX = _locScale.x * (1f / i.SpriteColumns);
                     _updatedOffsetY = _locScale.y * (1f / i.SpriteRows);
                     _updatedOffsetZ = _locScale.z;
                     // Unity's Vector3 inequality is approximate, so tiny float differences do not
                     // cause a write.
                     _updatedOffset = new Vector3(_updatedOffsetX, _updatedOffsetY, _updatedOffsetZ);
                     //if animation position has changed, update.
                     if (_updatedOffset != i.Offset)
                     {
                         i.Renderer.material.SetTextureOffset(i.TexturePropertyName, _updatedOffset);
                         
                         //if z has changed, swap material
                         if (i.Offset.z != _updatedOffsetZ)
                         {
                             // The material is swapped after the offset is set, so the offset is
                             // set again on the new sheet.
                             SwapMaterial(i.Renderer, (int)_updatedOffsetZ);
                             i.Renderer.material.SetTextureOffset(i.TexturePropertyName, _updatedOffset);
                         }
                         
                         // Storing the offset lets later frames with the same code skip the
                         // renderer.
                         i.Offset = _updatedOffset;
                     }
                 }
        }

        private void ProcessFrameValue(Vector3 rawScale, MeshInfo meshInfo)
        {
            // Each axis is processed before its previousFrameValue is overwritten, so ProcessValue
            // compares against last frame's raw value.
            meshInfo.processedValue.x = ProcessValue(meshInfo.previousFrameValue.x, rawScale.x, meshInfo.processedValue.x);
            meshInfo.previousFrameValue.x = rawScale.x;
            
            meshInfo.processedValue.y = ProcessValue(meshInfo.previousFrameValue.y, rawScale.y, meshInfo.processedValue.y);
            meshInfo.previousFrameValue.y = rawScale.y;
            
            meshInfo.processedValue.z = ProcessValue(meshInfo.previousFrameValue.z, rawScale.z, meshInfo.processedValue.z);
            meshInfo.previousFrameValue.z = rawScale.z;
        }

        private int ProcessValue(float previousValue, float newValue, int previousProcessedValue)
        {
            // Example: raw 2.9 then 3.0 gives a delta of 0.1, so 3 is accepted; raw 1.0 then 3.0
            // gives 2.0, so the old code is kept, and 3 is accepted next frame if the scale stays
            // at 3.0.
            _valueDelta = Mathf.Abs(previousValue - newValue);
            if (_valueDelta < 0.2f)
            {
                // Convert.ToInt32 rounds halves to the even number, so 2.5 becomes 2.
                _updatedValue = Convert.ToInt32(newValue);
            }
            else
            {
                _updatedValue = previousProcessedValue;
            }
            return _updatedValue;
        }

        private void SwapMaterial(Renderer sourceRenderer, int z = 1)
        {
            // Sheet numbers start at 1 while the array starts at 0.
            int i = z - 1;
            sourceRenderer.material = _textureSheets[i];
        }
    }
}
