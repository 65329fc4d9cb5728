/*
 * Fades a mesh's material toward a target alpha with a DOTween colour tween, which also sets the
 * colour to white. SetGameObject must run before FadeTo, because it is what fetches the renderer's
 * material.
 */
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    public class SoundSliderBlackFade : ISoundSliderBlackFade
    {
        private Material _material;

        public void SetGameObject(GameObject gameObject)
        {
            _material = gameObject.GetComponent<MeshRenderer>().material;
        }

        public void FadeTo(float targetAlpha, float time = 1, float delay = 0)
        {
            _material.DOColor(new Color(1, 1, 1, targetAlpha), time).SetDelay(delay);
        }
    }
}
