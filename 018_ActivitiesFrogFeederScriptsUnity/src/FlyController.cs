/*
 * Drives one selectable fly. It holds the fly's answer text and board position, shows or hides its
 * picture sprite, and swaps the material on every child mesh renderer to show the base, selected,
 * correct or incorrect look. The renderer list is filled in Awake, so the material methods depend
 * on Awake having run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FlyController : MonoBehaviour
    {
        [SerializeField] private string _choiceText;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private FlyPosition _position;
        [SerializeField] private Material _baseMaterial;
        [SerializeField] private Material _selectedMaterial;
        [SerializeField] private Material _correctAnswerMaterial;
        [SerializeField] private Material _incorrectAnswerMaterial;

        private List<MeshRenderer> _meshRenderers;

        private void Awake()
        {
            // The renderers are collected once here, so mesh renderers added under the fly later
            // are never recolored by the material methods.
            _meshRenderers = GetComponentsInChildren<MeshRenderer>().ToList();
        }

        public FlyPosition Position => _position;

        public string ChoiceText
        {
            get => _choiceText;
            set => _choiceText = value;
        }

        public void SetImage(Sprite image)
        {
            _spriteRenderer.sprite = image;
        }

        public void Select()
        {
            foreach (var mr in _meshRenderers)
            {
                // Assigning Renderer.material rather than sharedMaterial gives each renderer its
                // own material instance, so other flies that share the asset keep their look.
                mr.material = _selectedMaterial;
            }
        }

        public void SetCorrectMaterial(bool correct)
        {
            var material = correct ? _correctAnswerMaterial : _incorrectAnswerMaterial;
            foreach (var mr in _meshRenderers)
            {
                mr.material = material;
            }
        }

        public void Deselect()
        {
            foreach (var mr in _meshRenderers)
            {
                mr.material = _baseMaterial;
            }
        }

        public void HideImage()
        {
            _spriteRenderer.gameObject.SetActive(false);
        }

        public void ShowImage()
        {
            _spriteRenderer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Undoes both HideImage and any Select or SetCorrectMaterial call in one step, taking no
        /// arguments so an animation event can call it.
        /// </summary>
        public void HiddenAnimationEvent()
        {
            ShowImage();
            Deselect();
        }
    }
}
