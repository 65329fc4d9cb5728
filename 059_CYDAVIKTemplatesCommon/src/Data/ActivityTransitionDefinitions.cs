/*
 * Holds the deserialized transition settings for an activity. There is one definition each for the
 * intro, the outro and the round transition, plus two flags that decide whether the intro and the
 * outro are chained with the round transition.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesCommon.Data
{
	internal class ActivityTransitionDefinitions
	{
		[JsonProperty]
		public TransitionDefinition ActivityIntro { get; private set; } = new TransitionDefinition();

		[JsonProperty]
		public TransitionDefinition ActivityOutro { get; private set; } = new TransitionDefinition();

		[JsonProperty]
		public TransitionDefinition ActivityRoundTransition { get; private set; } = new TransitionDefinition();

		[JsonProperty]
        public bool LinkIntroAndRoundTransition { get; internal set; } = true;
		
		[JsonProperty]
        public bool LinkOutroAndRoundTransition { get; internal set; } = true;
	}
}
