/*
 * Scrolls a material's main texture offset every frame by fixed per-axis steps times speeds,
 * folding the offset back by the texture scale so it stays bounded.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ABCTrackTracer
{
    public class MaterialOffsetAnimator : MonoBehaviour
    {
        [SerializeField] private float _fXSpeed = 1f;
        [SerializeField] private float _fYSpeed = 1f;
        [SerializeField] private int _materialIndex = default;
        [SerializeField] private float _xMove = default;
        [SerializeField] private float _yMove = default;
        private Material _materialRef;
        private bool _bMove = true;
        private bool _bLoopReset = true;

        /// <summary>
        /// Looks up the material lazily, once, from this object's Renderer; Unity's
        /// Renderer.materials hands back instanced materials, so other renderers sharing the asset
        /// are unaffected.
        /// </summary>
        public void Init()
        {
            if (!_materialRef)
            {
                Renderer rend = GetComponent<Renderer>();
                _materialRef = rend.materials[_materialIndex];
            }
        }

        /// <summary>
        /// The step is added once per frame with no time factor, so scroll speed follows frame
        /// rate.
        /// </summary>
        private void Update()
        {
            if (_bMove)
            {
                MoveUVs(_xMove, _yMove);
            }
        }

        /// <summary>
        /// Example with scale.y 1: offset 0.9 plus step 0.3 gives 1.2, folded to 0.2; the
        /// scale&gt;0 guard keeps the loops from spinning forever, and negative offsets are left
        /// unfolded.
        /// </summary>
        public void MoveUVs(float xVal, float yVal)
        {
            if (!_materialRef)
            {
                Init();
            }
            Vector2 newOffset = _materialRef.mainTextureOffset;

            newOffset += new Vector2(xVal * _fXSpeed, yVal * _fYSpeed);

            while (_materialRef.mainTextureScale.y > 0f && newOffset.y > _materialRef.mainTextureScale.y)
            {
                newOffset.y -= _materialRef.mainTextureScale.y;
            }
            while (_materialRef.mainTextureScale.x > 0f && newOffset.x > _materialRef.mainTextureScale.x)
            {
                newOffset.x -= _materialRef.mainTextureScale.x;
            }
            _materialRef.mainTextureOffset = newOffset;
        }

        /// <summary>
        /// Redirects later scrolling to another material; once set, Init no longer replaces it with
        /// the renderer's one.
        /// </summary>
        public void SetActiveMat(Material newMat)
        {
            _materialRef = newMat;
        }
    }
}
