/*
 * A scene component that holds three lists of event assets, which GameCustomEventObject components
 * look up by list and index, and that hands the injector to each listed asset.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    public class GameCustomEventAssetReference : MonoBehaviour
    {
        [SerializeField] private GameCustomEventAsset[] _introEvent;
        [SerializeField] private GameCustomEventAsset[] _outroEvent;
        [SerializeField] private GameCustomEventAsset[] _otherEvent;

        public GameCustomEventAsset[] IntroEvent
        {
            get { return _introEvent; }
        }

        public GameCustomEventAsset[] OutroEvent
        {
            get { return _outroEvent; }
        }

        public GameCustomEventAsset[] OtherEvent
        {
            get { return _otherEvent; }
        }

        /// <summary>
        /// Drops the arrays; Setup reads them, so Setup has to run before this.
        /// </summary>
        public void Dispose()
        {
            _introEvent = null;
            _outroEvent = null;
            _otherEvent = null;
        }

        /// <summary>
        /// Sets up every asset in the intro, outro and other lists, in that order; an asset listed
        /// twice is injected twice.
        /// </summary>
        public void Setup(IInjector injector)
        {
            for (int i = 0; i < IntroEvent.Length; i++)
            {
                IntroEvent[i].Setup(injector);
            }

            for (int i = 0; i < OutroEvent.Length; i++)
            {
                OutroEvent[i].Setup(injector);
            }

            for (int i = 0; i < OtherEvent.Length; i++)
            {
                OtherEvent[i].Setup(injector);
            }
        }
    }
}
