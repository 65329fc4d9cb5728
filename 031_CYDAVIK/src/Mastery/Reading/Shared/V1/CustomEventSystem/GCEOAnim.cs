/*
 * Sets Animator parameters when the local event fires. OnEnable resolves the Animator (this
 * object's own, or else the first in its children, when _useSelf is set) and hashes each non-empty
 * parameter name. TriggerMyLocalEvent then writes the float, int, bool and trigger values, but
 * only for names whose hash is nonzero, so OnEnable must run before the event fires.
 */
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEOAnim : GameCustomEventObject
	{
		[Space][SerializeField] private bool       _useSelf;
		[SerializeField] private Animator   _anim;
		[Space][SerializeField] private string     _floatName;
		[SerializeField] private float      _fValue;
		[SerializeField] private bool       _randomize;
		[Space][SerializeField] private string     _intName;
		[SerializeField] private int        _iValue;
		                int                _hashFloatName;
		                int                _hashIntName;
		                int                _hashBoolName;
		                int                _hashTriggerName;
		[SerializeField] private bool       _bValue = true;
		[Space][SerializeField] private string     _boolName;
		[Space][SerializeField] private string     _triggerName;

		[SerializeField] private bool _turnOnAnimator;


		protected override void OnEnable()
		{
			base.OnEnable();
			if(_useSelf)
			{
				_anim = gameObject.GetComponent<Animator>();
				if(_anim == null)
				{
					// Reached only when this object has no Animator; GetComponentsInChildren also
					// searches the children, and element 0 is the first one found.
					_anim = gameObject.GetComponentsInChildren<Animator>()[0];
				}
			}
			if(!string.IsNullOrEmpty(_floatName))
			{
				_hashFloatName = Animator.StringToHash(_floatName);
			}
			if(!string.IsNullOrEmpty(_intName))
			{
				_hashIntName = Animator.StringToHash(_intName);
			}
			if(!string.IsNullOrEmpty(_boolName))
			{
				_hashBoolName = Animator.StringToHash(_boolName);
			}
			if(!string.IsNullOrEmpty(_triggerName))
			{
				_hashTriggerName = Animator.StringToHash(_triggerName);
			}
		}
		protected override void OnDisable()
		{
			base.OnDisable();
		}

		public override void TriggerMyLocalEvent()
		{
			base.TriggerMyLocalEvent();
			if(_turnOnAnimator)
			{
				_anim.enabled = true;
			}
			if(_floatName != null)
			{
				// A zero hash means the name was empty at OnEnable, so that parameter is skipped.
				if(_hashFloatName != 0)
				{
					if(_randomize)
					{
						// With _randomize, _fValue is truncated to an int and used as the
						// exclusive upper bound: a _fValue of 3.7 gives 0, 1 or 2, which is then
						// written as a float.
						int randFloat = UnityEngine.Random.Range(0, (int)_fValue);
						_anim.SetFloat(_hashFloatName, randFloat);
					}else{
						_anim.SetFloat(_hashFloatName, _fValue);
					}
				}
			}
			if(_intName != null && _hashIntName != 0)
			{
				_anim.SetInteger(_hashIntName, _iValue);
			}
			if(_boolName != null && _hashBoolName != 0)
			{
				_anim.SetBool(_hashBoolName, _bValue);
			}
			if(_triggerName != null && _hashTriggerName != 0)
			{
				_anim.SetTrigger(_hashTriggerName);
			}
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();
			_anim = null;
		}


	}
}
