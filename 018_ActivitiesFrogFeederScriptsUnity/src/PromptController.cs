/*
 * Shows one prompt picture through an Animator and swaps the material on its child MeshRenderers
 * to mark it highlighted or not. Two flags track whether the prompt is displayed and whether it is
 * in view, and the idle display state plays only when both are true. Text and PromptVoAddress are
 * plain properties set by callers; RoundController finds a prompt by its Text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class PromptController : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private Animator _animator;
        [SerializeField] private Material _highlightedMaterial;
        [SerializeField] private Material _defaultMaterial;

        private readonly int _appearHash = Animator.StringToHash("Appear");
        private readonly int _displayIdleHash = Animator.StringToHash("DisplayIdle");
        private readonly int _outOfViewHash = Animator.StringToHash("OutOfView");
        private readonly int _bounceHash = Animator.StringToHash("Bounce");

        /// <summary>
        /// Starts true, so the first DisplayImage plays Bounce instead of Appear unless HideImage
        /// ran before.
        /// </summary>
        private bool _isDisplayed = true;
        private bool _isInView = false;
        private List<MeshRenderer> _meshRenderers;

        public string PromptVoAddress { get; set; }
        public string Text { get; set; }

        private void Awake()
        {
            // Gathered once; renderers added as children later keep their material.
            _meshRenderers = GetComponentsInChildren<MeshRenderer>().ToList();
        }

        public void SetDefaultMaterial()
        {
            SetHighlightMaterial(false);
        }
        
        public void SetHighlightMaterial(bool isHighlighted)
        {
            var material = isHighlighted ? _highlightedMaterial : _defaultMaterial;
            foreach (var meshRenderer in _meshRenderers)
            {
                meshRenderer.material = material;
            }
        }

        public void SetImage(Sprite image)
        {
            _spriteRenderer.sprite = image;
        }

        public void SetImageInView(bool isInView)
        {
            // Repeating the current in-view state does nothing, so the animation is not restarted.
            if (isInView == _isInView)
                return;

            _isInView = isInView;

            if (_isInView && _isDisplayed)
            {
                _animator.Play(_displayIdleHash);
            }
            else
            {
                _animator.Play(_outOfViewHash);
            }
        }

        public void DisplayImage()
        {
            SetHighlightMaterial(true);
            
            // An already displayed prompt bounces and a hidden one appears; either way it ends
            // displayed and highlighted.
            _animator.Play(_isDisplayed
                ? _bounceHash
                : _appearHash);

            _isDisplayed = true;
        }

        public void HideImage()
        {
            _isDisplayed = false;
            _animator.Play(_outOfViewHash);
        }
    }
}
