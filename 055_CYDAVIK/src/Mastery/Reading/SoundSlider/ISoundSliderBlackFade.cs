/*
 * Contract for fading a supplied GameObject's alpha over time, after an optional delay.
 */
using UnityEngine;
using UnityEngine.UI;
 
namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	public interface ISoundSliderBlackFade 
	{
		void SetGameObject(GameObject gameObject);
		void FadeTo(float alphaValue, float time = 1, float delay = 0f);
	}
}
