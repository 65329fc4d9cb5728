/*
 * Routes Unity audio into groups of one master AudioMixer, loaded from Resources by name when the
 * service is constructed, and reads or writes per-channel volume on that mixer. Each channel maps
 * to a mixer group by its enum name and to an exposed mixer parameter by that name plus a "Volume"
 * suffix, so a channel named Music would use group "Music" and parameter "MusicVolume". Every
 * public method works on the same loaded mixer. If the mixer failed to load, each one logs through
 * the injected services and reports an error to the activity service instead of touching audio.
 */
using CYDAVIK.AudioServices.V1.Core;
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using UnityEngine;
using UnityEngine.Audio;

namespace CYDAVIK.Mastery.Reading.Audio
{
    public class VolumeOutputService : IAudioOutputService
        , IVolumeService
    {
        /// <summary>
        /// Resources.Load finds this asset by name only, so it must sit in a Resources folder.
        /// </summary>
        private const string _masterOutputMixerName = "ReadingMasterAudioMixer";
        private const string _volumeParameterFormat = "{0}Volume";
        /// <summary>
        /// GetVolume returns this value when the mixer or its parameter is missing.
        /// </summary>
        private const float _defaultVolume = 0f;

        [Inject]
        private ILogService _logService;
        [Inject]
        private IReadingActivityService _activityService;

        private readonly AudioMixer _masterOutputMixer;

        /// <summary>
        /// Injected fields are not yet set while the constructor runs, so the failure branch below
        /// also logs to the Unity console and only uses them when they are available.
        /// </summary>
        public VolumeOutputService()
        {
            // This is the only place the mixer is loaded, and the field is readonly, so a failed
            // load stays null for the service's lifetime and every later call takes its null
            // branch.
            _masterOutputMixer = Resources.Load<AudioMixer>(_masterOutputMixerName);
            if (_masterOutputMixer == null)
            {
                string message = "Could not initialize master output mixer.";
                Debug.LogError(message);
                _logService?.Fatal(message);
                _activityService?.ReportError(ErrorSeverity.ERROR, message, "", null);
            }
        }

        public void OutputAudioMixerToChannel(AudioMixer mixer
                                            , AudioOutputChannel channel)
        {
            if (mixer == null)
            {
                return;
            }
            // A null group means the mixer is missing or no group matches the channel, and the
            // mixer's current output is then left as it was.
            var masterMixerGroup = GetMixerGroup(channel);
            if (masterMixerGroup != null)
            {
                mixer.outputAudioMixerGroup = masterMixerGroup;
            }
        }

        public void OutputAudioSourceToChannel(AudioSource source
                                            , AudioOutputChannel channel)
        {
            if (source == null)
            {
                return;
            }
            var masterMixerGroup = GetMixerGroup(channel);
            if (masterMixerGroup != null)
            {
                source.outputAudioMixerGroup = masterMixerGroup;
            }
        }

        public void OutputISoundToChannel(ISound sound
                                        , AudioOutputChannel channel)
        {
            if (sound == null)
            {
                return;
            }

            AudioMixerGroup masterMixerGroup = GetMixerGroup(channel);
            if (masterMixerGroup != null)
            {
                sound.SetAudioMixerGroup(masterMixerGroup);
            }
        }

        public void SetVolume(AudioOutputChannel channel, float volume)
        {
            if (_masterOutputMixer == null)
            {
                string message = "Master output mixer does not exist.";
                _logService.Fatal(message);
                _activityService.ReportError(ErrorSeverity.ERROR, message, "", null);
                return;
            }
            var volumeParameter = GetVolumeParameter(channel);
            // GetFloat serves only to check that the exposed parameter exists. The volume is
            // written unchanged, so its units are whatever the mixer parameter expects.
            if (_masterOutputMixer.GetFloat(volumeParameter, out float t))
            {
                _masterOutputMixer.SetFloat(volumeParameter, volume);
            }
            else
            {
                _logService.Warn("Could not find parameter " + volumeParameter + " for channel " + GetChannelName(channel));
            }
        }

        public float GetVolume(AudioOutputChannel channel)
        {
            if (_masterOutputMixer == null)
            {
                string message = "Master output mixer does not exist.";
                _logService.Fatal(message);
                _activityService.ReportError(ErrorSeverity.ERROR, message, "", null);
                return _defaultVolume;
            }
            var volumeParameter = GetVolumeParameter(channel);
            // When the parameter isn't exposed, a warning is logged and _defaultVolume is
            // returned, so callers can't tell a missing parameter from a stored 0.
            if (_masterOutputMixer.GetFloat(volumeParameter, out float volumeValue))
            {
                return volumeValue;
            }
            else
            {
                _logService.Warn("Could not find parameter " + volumeParameter + " for channel " + GetChannelName(channel));
                return _defaultVolume;
            }
        }

        /// <summary>
        /// Resolves a channel to a group of the master mixer by searching with the channel's enum
        /// name and taking the first match. It returns null after logging when the mixer is missing
        /// or nothing matches.
        /// </summary>
        private AudioMixerGroup GetMixerGroup(AudioOutputChannel channel)
        {
            if (_masterOutputMixer == null)
            {
                string message = "Master output mixer does not exist.";
                _logService.Fatal(message);
                _activityService.ReportError(ErrorSeverity.CRITICAL, message, "", null);
                return null;
            }
            var channelName = GetChannelName(channel);
            var groups = _masterOutputMixer.FindMatchingGroups(channelName);
            if (groups == null || groups.Length == 0)
            {
                _logService.Warn($"No audio-mixer group found for channel: {channelName}; at path: {channelName}");
                return null;
            }
            return groups[0];
        }

        private static string GetChannelName(AudioOutputChannel channel)
        {
            // The "g" format gives the member name for a defined enum value and its number
            // otherwise, so an undefined value finds no group or parameter.
            return channel.ToString("g");
        }

        private static string GetVolumeParameter(AudioOutputChannel channel)
        {
            return string.Format(_volumeParameterFormat, GetChannelName(channel));
        }
    }
}
