/*
 * Relays frog animation moments to code. TongueHitFly raises OnTongueHitFly if it has a
 * subscriber, and the show and hide methods move one or both of two prompt images into or out of
 * view.
 */
using System;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FrogAnimationEvents : MonoBehaviour
    {
        [SerializeField] private PromptController _promptController1;
        [SerializeField] private PromptController _promptController2;

        /// <summary>
        /// This is a public delegate field, not an event, so a subscriber that assigns with =
        /// replaces every earlier handler.
        /// </summary>
        public Action OnTongueHitFly;

        public void TongueHitFly()
        {
            OnTongueHitFly?.Invoke();
        }

        public void ShowPrompt1()
        {
            _promptController1.SetImageInView(true);
        }

        public void HidePrompt1()
        {
            _promptController1.SetImageInView(false);
        }

        public void ShowPrompt2()
        {
            _promptController2.SetImageInView(true);
        }

        public void HidePrompt2()
        {
            _promptController2.SetImageInView(false);
        }

        public void ShowAllPrompts()
        {
            _promptController1.SetImageInView(true);
            _promptController2.SetImageInView(true);
        }

        public void HideAllPrompts()
        {
            _promptController1.SetImageInView(false);
            _promptController2.SetImageInView(false);
        }
    }
}
