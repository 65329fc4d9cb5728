using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	/// <summary>
	/// OptIn serialization means only members marked JsonProperty are read. The computed properties
	/// below never come from the JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	internal class SoundSliderGameDataPayload : GameDataPayload
	{
		/// <summary>
		/// whether the mechanical tutorial should be forced this session
		/// </summary>
		[JsonProperty]
		public bool ForceMechanicalTutorial { get; private set; }
		
		/// <summary>
		/// whether the phoneme teach screen should appear this session
		/// </summary>
		[JsonProperty]
		public bool ShouldTeachPhonemes { get; private set; }
		
		[JsonProperty]
		public int NodeIndex { get; private set; }
		
		[JsonProperty]
		public SoundSliderRoundDataPayload[] RoundData { get; private set; }

		/// <summary>
		/// Reads only the first round. It throws if RoundData is null or empty.
		/// </summary>
		public bool IsSoundSliderV2 => RoundData[0].IsSoundSliderV2;

		/// <summary>
		/// Lists each distinct round target once, in first-seen order. For example, targets a, b, a
		/// give a, b. A new list is built on every read.
		/// </summary>
		public List<LetterData> TeachingPhonemes
		{
			get
			{
				List<LetterData> teachingPhonemes = new List<LetterData>();
				foreach (SoundSliderRoundDataPayload round in RoundData)
				{
					// The check uses LetterData value equality, so a match needs both Letter and
					// Phoneme to be equal.
					if (!teachingPhonemes.Contains(round.Target))
					{
						teachingPhonemes.Add(round.Target);
					}
				}

				return teachingPhonemes;
			}
		}
	}
}
