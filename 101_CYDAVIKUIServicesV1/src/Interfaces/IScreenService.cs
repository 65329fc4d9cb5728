using CYDAVIK.UIServices.V1.Core;

namespace CYDAVIK.UIServices.V1.Interfaces
{
    /// <summary>
    /// Knows the device forms (phone, tablet, ...) by the largest screen diagonal each covers.
    /// </summary>
    public interface IScreenService
    {
        void AddDeviceForm(DeviceFormFactor deviceForm);
    }
}
