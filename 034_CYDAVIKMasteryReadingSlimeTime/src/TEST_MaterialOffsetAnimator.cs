/*
 * Scrolls the texture offset of one material on this object every frame, by a fixed amount
 * multiplied by per-axis speeds. The offset wraps by the material's texture scale. The material is
 * looked up lazily from the Renderer at the serialized index, or it can be replaced through
 * SetActiveMat.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime
{
    public class TEST_MaterialOffsetAnimator : MonoBehaviour
    {
        /// <summary>
        /// Index into the renderer's materials array; a value outside that array throws when Init
        /// runs.
        /// </summary>
        [SerializeField]
        private int _materialIndex;
        [SerializeField] private float _fXSpeed = 1.0f;
        [SerializeField] private float _fYSpeed = 1.0f;

        [SerializeField] private float _xMove;
        [SerializeField] private float _yMove;

        /// <summary>
        /// Always true here, so Update moves the offset every frame.
        /// </summary>
        private bool _bMove = true;
        private bool _bLoopReset = true;

        private Material _materialRef;

        public void Init()
        {
            if (!_materialRef)
            {
                var renderer = GetComponent<Renderer>();
                // Unity's Renderer.materials returns instance copies, so the offset changes affect
                // only this renderer.
                _materialRef = renderer.materials[_materialIndex];
            }
        }

        private void Update()
        {
            if (_bMove)
            {
                // The step is per frame and not scaled by time, so the scroll speed follows the
                // frame rate.
                MoveUVs(_xMove, _yMove);
            }
        }

        public void MoveUVs(float xVal, float yVal)
        {
            if (!_materialRef)
            {
                Init();
            }

            var pos = _materialRef.mainTextureOffset;
            pos += new Vector2(xVal * _fXSpeed, yVal * _fYSpeed);
            // Example: with scale.y 1 and an offset of 1.3, y becomes 0.3. The greater-than-zero
            // check stops an endless loop when the scale is zero or negative. Values at or below
            // the scale, including negative values, are left as they are.
            while (_materialRef.mainTextureScale.y > 0f && pos.y > _materialRef.mainTextureScale.y)
            {
                pos.y -= _materialRef.mainTextureScale.y;
            }

            while (_materialRef.mainTextureScale.x > 0f && pos.x > _materialRef.mainTextureScale.x)
            {
                pos.x -= _materialRef.mainTextureScale.x;
            }

            _materialRef.mainTextureOffset = pos;
        }

        public void SetActiveMat(Material newMat)
        {
            // Once a material is set here, the next MoveUVs skips Init and scrolls this material
            // instead.
            _materialRef = newMat;
        }
    }
}
