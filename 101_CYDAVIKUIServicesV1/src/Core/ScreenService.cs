using System.Collections.Generic;
using CYDAVIK.UIServices.V1.Interfaces;

namespace CYDAVIK.UIServices.V1.Core
{
    /// <summary>
    /// Holds the device forms in the order added (rising size limit).
    /// </summary>
    public class ScreenService : IScreenService
    {
        private readonly List<DeviceFormFactor> _deviceForms = new List<DeviceFormFactor>();

        public void AddDeviceForm(DeviceFormFactor deviceForm)
        {
            _deviceForms.Add(deviceForm);
        }
    }
}
