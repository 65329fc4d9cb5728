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
}
