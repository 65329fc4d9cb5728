/*
 * Reads the JSON string in the state container's configuration and deserializes it into
 * WrapUpScreenData. A missing container, a missing configuration, an empty string or a parse
 * failure is each turned into the single exception type that the controller catches.
 */
using System;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.MasteryReadingWrapUpScreen.Data;
using Newtonsoft.Json;
using Zenject;

namespace CYDAVIK.MasteryReadingWrapUpScreen
{
    internal class WrapUpScreenService
    {
        internal class GetWrapUpScreenDataException : Exception
        {
        }

        private StateContainer _stateContainer;

        [Inject]
        private void InjectDependencies(StateContainer stateContainer)
        {
            _stateContainer = stateContainer;
        }

        internal WrapUpScreenData GetWrapUpScreenData()
        {
            // A null container passes through ?. into the null check, so a service whose container
            // was never injected also throws here.
            if (_stateContainer?.Configuration == null
                || string.IsNullOrEmpty(_stateContainer.Configuration.Data))
            {
                throw new GetWrapUpScreenDataException();
            }

            try
            {
                return JsonConvert.DeserializeObject<WrapUpScreenData>(_stateContainer.Configuration.Data);
            }
            catch (Exception)
            {
                throw new GetWrapUpScreenDataException();
            }
        }
    }
}
