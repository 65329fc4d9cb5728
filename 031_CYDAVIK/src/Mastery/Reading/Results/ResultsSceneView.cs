/*
 * Results screen view that holds scene references injected by path and picks the game or book box
 * to use. It textures that box and drops it in with a bounce tween, and scales confetti emission
 * to the star count. OnReady must run first: it builds the box map that ShowActivityBox and
 * HideActivityBox iterate, and it resets the locator and star lists and the ticket text.
 * ShowActivityBox must come before SetBoxTexture, which works on the box ShowActivityBox chose.
 */
using DG.Tweening;

namespace CYDAVIK.Mastery.Reading.Results
{
    using System.Collections.Generic;
    using CYDAVIK.Mastery.Reading.Activities;
    using CYDAVIK.SpruceMVC.Unity.Core.Injection;
    using CYDAVIK.SpruceMVC.Unity.Core;
    using CYDAVIK.SpruceMVC.Core;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class ResultsSceneView : View, IResultsSceneView
    {
        /// <summary>
        /// Cached once, so each SetTexture call skips the string-to-ID lookup.
        /// </summary>
        private static readonly int _mainTexId = Shader.PropertyToID("_MainTex");
        [InjectReference("ToySlots/GameBox")]
        private GameObject _gameBoxGo;
        [InjectReference("ToySlots/BookBox")]
        private GameObject _bookBoxGo;

        private Dictionary<ActivityType, GameObject> _activityBoxes;

        public GameObject ActiveActivityBox { get; private set; }

        [InjectReference]
        public GameObject ResultsScenePrefab { get; private set; }

        [InjectReference("Camera_ResultsScene/Stars")]
        public GameObject StarsParent { get; private set; }
        [InjectReference("Blurts")]
        public GameObject BlurtLocatorParent { get; private set; }
        [InjectReference("Tiles")]
        public GameObject TilesLocatorParent { get; private set; }

        [InjectReference("TicketCanvas/Ticket_SidePanel/TicketScaler/Ticket/TicketValue")]
        public TextMeshProUGUI TicketValue { get; set; }

        [InjectReference("TicketCanvas/Ticket_SidePanel/ContinueButton")]
        public Button ContinueButton { get; set; }
        [InjectReference("Camera_ResultsScene/Particles/Confetti_VFX/Confetti")]
        public ParticleSystem Confetti { get; set; }

        [InjectReference("BoxFall")]
        public AudioSource BoxFallSFX { get; set; }
        [InjectReference("DrumRoll")]
        public AudioSource DrumRollSFX { get; set; }
        [InjectReference("Crash")]
        public AudioSource CrashSFX { get; set; }

        [InjectReference("BlurtLookUp")]
        public AudioSource BlurtLookUpSFX { get; set; }
        [InjectReference("BlurtReaction_1Star")]
        public AudioSource BlurtCheer1StarSFX { get; set; }
        [InjectReference("BlurtReaction_2Stars")]
        public AudioSource BlurtCheer2StarSFX { get; set; }
        [InjectReference("BlurtReaction_3Stars")]
        public AudioSource BlurtCheer3StarSFX { get; set; }

        public List<StarView> StarView { get; set; }
        public List<Transform> BlurtPositionLocators { get; set; }
        public List<Transform> TilePositionLocators { get; set; }

        public override void OnReady()
        {
            base.OnReady();

            BlurtPositionLocators = new List<Transform>();
            TilePositionLocators = new List<Transform>();

            StarView = new List<StarView>();
            TicketValue.text = "0";

            _activityBoxes = new Dictionary<ActivityType, GameObject>()
            {
                { ActivityType.Book, _bookBoxGo },
                { ActivityType.Game, _gameBoxGo }
            };
        }

        /// <summary>
        /// Records the box matching activityType as ActiveActivityBox but deactivates every box,
        /// the chosen one included, and SetBoxTexture later reactivates it. If no entry matches,
        /// ActiveActivityBox keeps its previous value.
        /// </summary>
        public void ShowActivityBox(ActivityType activityType)
        {
            foreach (KeyValuePair<ActivityType, GameObject> boxCache in _activityBoxes)
            {
                bool activeActivityBoxFound = boxCache.Key == activityType;
                GameObject activityBox = boxCache.Value;

                if (activeActivityBoxFound)
                {
                    ActiveActivityBox = activityBox;
                }

                activityBox.SetActive(false);
            }
        }

        public void HideActivityBox()
        {
            foreach (KeyValuePair<ActivityType, GameObject> boxCache in _activityBoxes)
            {
                boxCache.Value.SetActive(false);
            }
        }

        public void SetBoxTexture(Texture2D texture)
        {
            // Relies on ShowActivityBox having set ActiveActivityBox and on that box carrying a
            // Renderer; a null ActiveActivityBox throws here.
            Renderer renderer = ActiveActivityBox.GetComponent<Renderer>();
            renderer.gameObject.SetActive(true);

            // In Unity, renderer.material gives this renderer its own material instance, so the
            // texture change does not alter a shared material asset.
            renderer.material.SetTexture(_mainTexId, texture);
            // From() turns 0.25 into the starting local Y, and the box moves back to its current
            // position over 1.25 seconds with a bouncing landing.
            renderer.gameObject.transform.DOLocalMoveY(0.25f, 1.25f).From().SetEase(Ease.OutBounce);
        }

        /// <summary>
        /// With three stars the emission rate is random between 0 and 100 per second, with a
        /// 150-particle burst at time 0. Two stars halve both values, to 50 and 75. Any other
        /// count, including 0 or more than 3, uses 25 and 50.
        /// </summary>
        public void PlayConfetti(int starCount)
        {
            // EmissionModule is a struct that forwards to its particle system, so the edits below
            // change Confetti directly.
            ParticleSystem.EmissionModule emission = Confetti.emission;
            if (starCount == 3)
            {
                emission.rateOverTime = new ParticleSystem.MinMaxCurve(0, 100);
                emission.SetBurst(0, new ParticleSystem.Burst(0, 150));
            }
            else if (starCount == 2)
            {
                emission.rateOverTime = new ParticleSystem.MinMaxCurve(0, 50);
                emission.SetBurst(0, new ParticleSystem.Burst(0, 75));
            }
            else
            {
                emission.rateOverTime = new ParticleSystem.MinMaxCurve(0, 25);
                emission.SetBurst(0, new ParticleSystem.Burst(0, 50));
            }
            Confetti.Play();
        }
    }
}
