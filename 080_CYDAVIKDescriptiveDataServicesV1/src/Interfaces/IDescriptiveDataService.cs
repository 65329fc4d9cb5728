/*
 * Declares a service that turns per-user activity data into activity descriptions, delivering
 * results through promises instead of returning them directly.
 */
using System.Collections.Generic;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.DescriptiveDataServices.V1.Interfaces
{
    public interface IDescriptiveDataService
    {
        IPromise<Dictionary<string, IActivityInfo>> GetActivityInfos(Dictionary<string, IUserActivityInfo> userActivityInfos);

        IPromise<IActivityInfo> GetActivityInfo(string id, IUserActivityInfo userActivityInfo);
    }
}
