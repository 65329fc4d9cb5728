/*
 * Reconfigures and controls a set of particle systems when the local event fires. With _useSelf,
 * OnEnable gathers every ParticleSystem on this object and its children. The trigger applies each
 * numeric setting whose field differs from its -1 sentinel, and the loop setting when
 * _setIsLooping is on. It then plays, stops and restarts the systems in that order, each step only
 * if its flag is set.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEOParticle : GameCustomEventObject
	{
		[SerializeField]
		private bool 				_useSelf;
		[SerializeField]
		private ParticleSystem[] 	_particles;
		[SerializeField]
		private bool 				_play;
		[SerializeField]
		private bool 				_stop;
		[SerializeField]
		private bool 				_reStart;
		[SerializeField]	private int                        _setMaxParticleCount = -1;
		[SerializeField]	private float                        _setDuration = -1.0f;
		[SerializeField]	private float                        _setRateOverTime = -1.0f;
		[SerializeField]	private float                        _setFixedStartSize = -1.0f;
		[SerializeField]
		private bool 				_setIsLooping;
		[SerializeField]
		private bool 				_isLoopingValue;
		int 						pCount;
		ParticleSystem 				localref;
		ParticleSystem.MainModule 	part;
		ParticleSystem.EmissionModule 	em;

		protected override void OnEnable()
		{
			base.OnEnable();
			if(_useSelf)
			{
				_particles = gameObject.GetComponentsInChildren<ParticleSystem>();
			}
		}
		protected override void OnDisable()
		{
			base.OnDisable();
		}
		public override void TriggerMyLocalEvent()
		{
			base.TriggerMyLocalEvent();
			pCount = _particles.Length;
			if(_setDuration != -1.0f)
			{
				for(int i = 0; i < pCount; i++)
				{
					localref = _particles[i];
					// Unity allows the main module's duration to change only while the system is
					// not playing, so each system is stopped and cleared first.
					localref.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
					// MainModule is a struct view onto the system; setting its properties writes
					// straight through to the ParticleSystem, so nothing needs to be assigned
					// back.
					part = localref.main;
					part.duration = _setDuration;
				}
			}
			if(_setIsLooping)
			{
				for(int i = 0; i < pCount; i++)
				{
					part = _particles[i].main;
					part.loop = _isLoopingValue;
				}
			}
			if(_setMaxParticleCount != -1)
			{
				for(int i = 0; i < pCount; i++)
				{
					part = _particles[i].main;
					part.maxParticles = _setMaxParticleCount;
				}
			}
			if(_setRateOverTime != -1.0f)
			{
				for(int i = 0; i < pCount; i++)
				{
					em = _particles[i].emission;
					em.rateOverTime = (ParticleSystem.MinMaxCurve)_setRateOverTime;
				}
			}
			if(_setFixedStartSize != -1.0f)
			{
				for(int i = 0; i < pCount; i++)
				{
					part = _particles[i].main;
					part.startSizeMultiplier = _setFixedStartSize;
				}
			}
			if(_play)
			{
				for(int i = 0; i < pCount; i++)
				{
					_particles[i].Play();
				}
			}
			// When both _play and _stop are set, the stop runs last and wins.
			if(_stop)
			{
				for(int i = 0; i < pCount; i++)
				{
					_particles[i].Stop();
				}
			}
			if(_reStart)
			{
				for(int i = 0; i < pCount; i++)
				{
					// Toggling the GameObject off and on resets the system; Play is then called
					// only for systems that did not start playing on their own.
					_particles[i].gameObject.SetActive(false);
					_particles[i].gameObject.SetActive(true);
					if(!_particles[i].isPlaying)
					{
						_particles[i].Play();
					}
				}
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			_particles = null;
		}
	}
}
