/*
 * Defines the string key names used to save and look up stored values, so code that writes a value
 * and code that reads it use the same spelling. Two keys are built from a shared prefix and the
 * rest are fixed constants.
 */
namespace CYDAVIK.MasteryClientInfoConfiguration.PlayerPreferenceKeys.Data
{
    public class PlayerPrefKeys
    {
        // Prefix and postfixes
        public static string PlayerPrefPrefix = "CIDTestingToolPlayerPref_";
        /// <summary>
        /// Declared after PlayerPrefPrefix so that, in textual initialization order, the prefix is
        /// set first; this yields "CIDTestingToolPlayerPref_Active". Reassigning the prefix later
        /// does not update this key.
        /// </summary>
        public static string PlayerPrefActiveName = PlayerPrefPrefix + "Active";
        public static string PlayerPrefList = PlayerPrefPrefix + "List";

        // Those used in runtime
        public const string ServerURL = "server_url";
        public const string ContentURL = "content_url";
        public const string LegacyContentURL = "legacy_content_url";
        public const string Application = "application";
        public const string Version = "version";
        public const string Locale = "locale";
        public const string USER_TOKEN_PLAYERPREF = "user_token";
        public const string USERNAME_PLAYERPREF = "username";
        public const string NAME_PLAYERPREF = "teacher_name";
        public const string USER_EMAIL_PLAYERPREF = "user_email";
        public const string PROVIDER = "provider";

        /// <summary>
        /// Private, so only code inside this class can use these keys.
        /// </summary>
        private const string _prefsKey = "token";
        private const string _authPrefsKey = "token_is_auth";

        private const string PlayerPrefNameLastRewardTime = "MRAHubProgressBarTime";
        private const string PlayerPrefNamePercent = "MRAHubProgressBarPercent";
        private const string PlayerPrefNameAddPercent = "MRAHubProgressBarAddPercent";
        private const string PlayerPrefNameGotReward = "MRAHubProgressBarGotReward";
        private const string PlayerPrefNameHasSeenTutorial = "MRAHubProgressBarHasSeenTutorial";
    }
}
