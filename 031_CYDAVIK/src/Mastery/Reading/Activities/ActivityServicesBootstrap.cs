/*
 * Registers the reading activity services in the IoC container as singletons. It then exposes the
 * reading activity service under the generic activity interface as well, and tells the JSON
 * service which reading payload class stands behind each generic activity interop interface. Each
 * binding is made before the resolve that depends on it.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ApiServices;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.LearningAnalytics.LegacyPort;

namespace CYDAVIK.Mastery.Reading.Activities
{
    public class ActivityServicesBootstrap : IBootstrap
    {
        public void SetupBindings(IContainer container)
        {
            // Individual services first
            container.Bind<IApiRetryRequestHelper>().To<ApiRetryRequestHelper>().AsSingleton();
            container.Bind<IReadingActivityService>().To<ReadingActivityService>().AsSingleton();
            container.Bind<IProgressBarService>().To<ProgressBarService>().AsSingleton();
            
            // Bind our implementation to the generic ActivityService interface
            var legacyPortActivityService = container.Resolve<IReadingActivityService>();
            // Binding the resolved instance rather than a type makes both interfaces hand out the
            // same object; the explicit cast throws if that object does not implement
            // IActivityService.
            container.Bind<IActivityService>((IActivityService)legacyPortActivityService);

            // Map our types to the generic interop interfaces
            var jsonService = container.Resolve<IJsonService>();
            jsonService.MapInteropType<IActivityStartResponse, ReadingActivityStartResponse>();
            jsonService.MapInteropType<IActivityEndResponse, ReadingActivityEndResponse>();
            jsonService.MapInteropType<IActivityInfo, ActivityDataPayload>();
            jsonService.MapInteropType<ILegacyPortActivityInfo, LegacyPortActivityDataPayload>();
        }
    }
}
