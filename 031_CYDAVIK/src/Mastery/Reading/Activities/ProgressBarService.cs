/*
 * Keeps a per-user play-time progress bar in PlayerPrefs. Play time fills a fraction from 0 to 1
 * over a fixed duration, and a full bar earns a reward. Once that reward is claimed, the bar
 * empties the first time UpdateProgressBar runs on a later calendar day. Every key is a constant
 * prefix joined to UserId, so UserId must be set before other calls or values land under the
 * default id. The added-percent total grows with each gain until ClearAddTime resets it.
 */
using System;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Activities
{
    public class ProgressBarService : IProgressBarService
    {
        private const string PlayerPrefNameLastRewardTime = "MRAHubProgressBarTime";
        private const string PlayerPrefNamePercent = "MRAHubProgressBarPercent";
        private const string PlayerPrefNameAddPercent = "MRAHubProgressBarAddPercent";
        private const string PlayerPrefNameGotReward = "MRAHubProgressBarGotReward";
        private const string PlayerPrefNameHasSeenTutorial = "MRAHubProgressBarHasSeenTutorial";
        /// <summary>
        /// Seconds of play that fill the bar from empty to full, so 900 seconds is fifteen minutes.
        /// </summary>
        private const float Duration = 900.0f;
        
        private string _userId = "1234567890";
        
        private bool PlayerPrefGotReward
        {
            get { return (PlayerPrefs.GetInt(PlayerPrefNameGotReward + UserId,0) != 0) ? true : false; }
            set
            {
                int setVal = (value ? 1 : 0);
                PlayerPrefs.SetInt (PlayerPrefNameGotReward + UserId,setVal);
            }
        }

        /// <summary>
        /// Clamped on write into 0 to 1, so writing 1.2 stores 1 and writing -0.1 stores 0.
        /// </summary>
        private float PlayerPrefPercent
        {
            get { return PlayerPrefs.GetFloat(PlayerPrefNamePercent + UserId,0.0f); }
            set
            {
                float setVal = value;

                if (setVal < 0.0f)
                {
                    setVal = 0.0f;
                }
                if (setVal > 1.0f)
                {
                    setVal = 1.0f;
                }
                
                PlayerPrefs.SetFloat(PlayerPrefNamePercent + UserId,setVal); 
            }
        }

        private DateTime PlayerPrefLastRewardTime
        {
            // Stored as a tick count string; an empty, unparsable or non-positive value falls back
            // to the Unix epoch.
            get
            {
                string timeString = PlayerPrefs.GetString(PlayerPrefNameLastRewardTime + UserId, "");
                var val = 0L;
                DateTime time = new DateTime (1970,1,1);
                if (!string.IsNullOrEmpty(timeString)) {
                    long.TryParse(timeString,out val);
                    if (val > 0L) {
                        time = new DateTime(val);
                    }
                }
                
                return time;
            }
            set
            {
                PlayerPrefs.SetString(PlayerPrefNameLastRewardTime + UserId,value.Ticks.ToString()); 
            }
        }

        private float PlayerPrefAddPercent
        {
            get { return PlayerPrefs.GetFloat(PlayerPrefNameAddPercent + UserId, 0.0f); }
            set { PlayerPrefs.SetFloat(PlayerPrefNameAddPercent + UserId,value); }
        }

        private bool PlayerPrefHasSeenTutorial
        {
            get { return (PlayerPrefs.GetInt(PlayerPrefNameHasSeenTutorial + UserId,0) != 0) ? true : false; }
            set
            {
                int setVal = (value ? 1 : 0);
                PlayerPrefs.SetInt (PlayerPrefNameHasSeenTutorial + UserId,setVal);
            }
        }

        /// <summary>
        /// Acts only after a reward has been claimed. If today's local date differs from the date
        /// recorded when the reward was earned, it clears the claim flag and empties the bar, then
        /// returns true. Otherwise it returns false and changes nothing.
        /// </summary>
        public bool UpdateProgressBar()
        {
            bool showReward = false;
            
            if (PlayerPrefGotReward)
            {
                DateTime lastRewardTime = PlayerPrefLastRewardTime;
                DateTime nowDate = DateTime.Now;

                if ((nowDate.Year.Equals (lastRewardTime.Year) == false) ||
                    (nowDate.Month.Equals (lastRewardTime.Month) == false) ||
                    (nowDate.Day.Equals (lastRewardTime.Day) == false))
                {
                    PlayerPrefGotReward = false;
                    PlayerPrefPercent = 0.0f;
                    showReward = true;
                }
            }

            return showReward;
        }

        public float GetCurrentProgressPercent()
        {
            return PlayerPrefPercent;
        }
        
        /// <summary>
        /// Converts the stored fraction to seconds, adds the new time, caps the total at Duration
        /// and stores the new fraction. At 0.5, adding 300 seconds gives 450 + 300 = 750 seconds, a
        /// fraction of about 0.833, so about 0.333 joins the added total. Adding 600 more reaches
        /// 1350, which is capped to 900, so only about 0.167 is added. Negative time lowers the bar
        /// but never lowers the added total.
        /// </summary>
        public void AddPlayTime(float timeInSeconds)
        {
            float currentPercent = GetCurrentProgressPercent();
            float currentTimeInSeconds = currentPercent * Duration;
            currentTimeInSeconds += timeInSeconds;
            if (currentTimeInSeconds > Duration)
            {
                currentTimeInSeconds = Duration;
            }
            float newPercent = currentTimeInSeconds / Duration;
            float percentIncrease = newPercent - currentPercent;
            if (percentIncrease > 0.0f)
            {
                PlayerPrefAddPercent += percentIncrease;
            }
            PlayerPrefPercent = newPercent;
        }

        public float GetProgressPercentAdded()
        {
            return PlayerPrefAddPercent;
        }

        public void ClearAddTime()
        {
            PlayerPrefAddPercent = 0.0f;
        }

        /// <summary>
        /// True only while the bar is full and no reward has been claimed; each true result
        /// rewrites the reward time to now, which UpdateProgressBar later compares by calendar day.
        /// </summary>
        public bool DidUserEarnReward()
        {
            if ((PlayerPrefGotReward == false) && (PlayerPrefPercent >= 1.0f))
            {
                PlayerPrefLastRewardTime = DateTime.Now;
                return true;
            }
            return false;
        }

        public void ClaimReward()
        {
            PlayerPrefGotReward = true;
        }

        public bool HasSeenTutorial()
        {
            return PlayerPrefHasSeenTutorial;
        }

        public void MarkTutorialSeen()
        {
            PlayerPrefHasSeenTutorial = true;
        }

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// Returns every stored value for the current UserId to its default, the tutorial flag
        /// included.
        /// </summary>
        public void ResetProgressBarForFTUEDone()
        {
            PlayerPrefLastRewardTime = new DateTime(1970,1,1);
            PlayerPrefGotReward = false;
            PlayerPrefAddPercent = 0.0f;
            PlayerPrefPercent = 0.0f;
            PlayerPrefHasSeenTutorial = false;
        }
    }
}
