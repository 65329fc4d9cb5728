/*
 * Contract for device details; every value is a string except processor count and system memory,
 * which are integers.
 */
namespace CYDAVIK.Core.Analytics.Client.Device
{
    public interface IDeviceInfoProvider
    {
        string GetDeviceId();
        string GetManufacturerName();
        string GetDeviceType();
        string GetDeviceName();
        string GetDeviceModel();
        string GetDeviceOSFamily();
        string GetOSName();
        string GetOSVersion();
        int GetProcessorCount();
        string GetProcessorType();
        int GetSystemMemory();
        string GetCurrentResolution();
        string GetConnectionType();
    }
}
