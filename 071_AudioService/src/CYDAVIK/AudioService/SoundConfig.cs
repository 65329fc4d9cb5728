/*
 * Holds the playback settings for one audio clip, either authored as an asset through the Create
 * menu or built at runtime by Create. AudioService uses each config as a dictionary key for its
 * active play instances, and uses DoesMatch to swap a freshly built config for an equal existing
 * key, so repeated plays with the same settings share one key and its multi-play handling.
 */
using UnityEngine;

namespace CYDAVIK.AudioService
{
	/// <summary>
	/// A Config will be used by the Audio system to define all properties for the playback of a sound
	/// </summary>
	[CreateAssetMenu(menuName = "Audio Service/SoundConfig")]
	public class SoundConfig : ScriptableObject
	{
		/// <summary>
		/// These bounds drive both the inspector sliders on the pitch fields and the clamping in
		/// Create, so changing them affects authored assets and runtime configs alike.
		/// </summary>
		public const float MinAllowedPitch =  0.1f;
		public const float MaxAllowedPitch = 3f;

		[Tooltip("The audio clip that this config is setup for")]
		[SerializeField] private AudioClip _audioClip;
		public AudioClip AudioClip
		{
			get { return _audioClip; }
		}

		[Tooltip("The mixer channel that an instance of this sound will be played into")]
		[SerializeField] private MixerGroupNames _audioMixerGroup = MixerGroupNames.AmbientSFX;
		public MixerGroupNames AudioMixerGroup
		{
			get { return _audioMixerGroup; }
		}

		[Tooltip("What happens when a 2nd instance of this sound is played by the AudioService")]
		[SerializeField] private MultiPlayHandlingType _multiPlayHandlingType;
		public MultiPlayHandlingType MultiPlayHandlingType
		{
			get { return _multiPlayHandlingType; }
		}


		[Tooltip("How does this sound loop?")]
		[SerializeField] private LoopType _loopType;
		public LoopType LoopType
		{
			get { return _loopType; }
		}

		/// <summary>
		/// Range only limits the inspector slider; runtime configs get the same 0 to 1 bound from
		/// the clamp in Create.
		/// </summary>
		[Tooltip("The volume this sound will play at")]
		[Range( 0, 1)]
		[SerializeField] private float _volume = 1f;
		public float Volume
		{
			get { return _volume; }
		}

		[Tooltip("The minimum pitch this sound will be set to when randomly selecting a pitch.")]
		[Range(MinAllowedPitch, MaxAllowedPitch)]
		[SerializeField] private float _minPitch = 1f;
		public float MinPitch
		{
			get { return _minPitch; }
		}

		[Tooltip("The maximum pitch this sound will be set to when randomly selecting a pitch.")]
		[Range(MinAllowedPitch, MaxAllowedPitch)]
		[SerializeField] private float _maxPitch = 1f;
		public float MaxPitch
		{
			get { return _maxPitch; }
		}

		[Tooltip("A delay in seconds that will be added to the playback of this sound (delays are applied to loops)")]
		[SerializeField] private float _delay;
		public float Delay
		{
			get { return _delay; }
		}

		[Tooltip("sets an ease in duration for the playback of this sound (will be adjusted based on the pitch)")]
		[SerializeField] private float _fadeInSeconds;
		public float FadeInSeconds {
			get { return _fadeInSeconds;}
		}

		[Tooltip("sets an ease out duration for the playback of this sound (will be adjusted based on the pitch)")]
		[SerializeField] private float _fadeOutSeconds;
		public float FadeOutSeconds {
			get { return _fadeOutSeconds;}
		}

		/// <summary>
		/// The clip's name is read straight away, so callers must pass a non-null clip;
		/// AudioService.PlaySound checks for null before calling this.
		/// </summary>
		internal static SoundConfig Create(AudioClip  audioClip, MixerGroupNames mixerGroupName, MultiPlayHandlingType multiPlayHandlingType, LoopType loopType, float delaySeconds, float volume, float minPitch, float maxPitch, float fadeInSeconds, float fadeOutSeconds)
		{
			var config = CreateInstance<SoundConfig>();

			config.name                   = audioClip.name;
			config._audioClip             = audioClip;
			config._audioMixerGroup       = mixerGroupName;
			config._multiPlayHandlingType = multiPlayHandlingType;
			config._loopType              = loopType;
			// Out-of-range inputs are clamped rather than rejected: a delay of -2 becomes 0,
			// volume 1.4 becomes 1, and minPitch 0.05 becomes 0.1.
			config._delay                 = Mathf.Max(0, delaySeconds);
			config._volume                = Mathf.Clamp(volume, 0f, 1f);
			config._minPitch              = Mathf.Clamp(minPitch, MinAllowedPitch, MaxAllowedPitch);
			config._maxPitch              = Mathf.Clamp(maxPitch, MinAllowedPitch, MaxAllowedPitch);
			config._fadeInSeconds         = Mathf.Max(0, fadeInSeconds);
			config._fadeOutSeconds        = Mathf.Max(0, fadeOutSeconds);

			return config;
		}

		/// <summary>
		/// Compares every field with exact equality, floats included. Because Create clamps before
		/// storing, a call with volume 1.2 and one with volume 1.0 both store 1 and therefore
		/// match.
		/// </summary>
		internal bool DoesMatch(SoundConfig soundConfig)
		{
			return this.AudioClip == soundConfig.AudioClip &&
			       this.AudioMixerGroup == soundConfig.AudioMixerGroup &&
			       this.MultiPlayHandlingType == soundConfig.MultiPlayHandlingType &&
			       this.LoopType == soundConfig.LoopType &&
			       this.Volume == soundConfig.Volume  &&
			       this.Delay == soundConfig.Delay &&
			       this.MinPitch == soundConfig.MinPitch &&
			       this.MaxPitch == soundConfig.MaxPitch &&
			       this.FadeInSeconds == soundConfig.FadeInSeconds &&
			       this.FadeOutSeconds == soundConfig.FadeOutSeconds;
		}
	}
}
