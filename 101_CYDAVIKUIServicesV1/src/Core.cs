using System.Collections.Generic;
using CYDAVIK.UIServices.V1.Interfaces;

namespace CYDAVIK.UIServices.V1.Core
{
    /// <summary>
    /// A device form and the largest screen diagonal, in inches, it covers.
    /// </summary>
    public class DeviceFormFactor
    {
        public DeviceFormFactor(string name, float maxDiagonalInches)
        {
            Name = name;
            MaxDiagonalInches = maxDiagonalInches;
        }

        public string Name { get; }
        public float MaxDiagonalInches { get; }
    }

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

    public class DeviceOrientationDataFactory : IDeviceOrientationDataFactory
    {
    }

    public class CursorInputService : ICursorInputService
    {
    }

    public class CursorResolver : ICursorResolver
    {
    }

    public class CursorService : ICursorService
    {
    }
}
