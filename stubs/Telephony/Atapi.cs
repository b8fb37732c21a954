// Stand-in for the TAPI telephony library (JulMar.Atapi): this machine has no TAPI service providers, so the
// manager starts with no lines and no phones; it holds the members 002 uses.
namespace JulMar.Atapi
{
    public class TapiManager
    {
        public string Name { get; }
        public TapiLine[] Lines { get; private set; } = new TapiLine[0];
        public TapiPhone[] Phones { get; private set; } = new TapiPhone[0];

        public TapiManager(string name) { Name = name; }

        /// <summary>Finds the telephony devices; true when TAPI is available.</summary>
        public bool Initialize() { return true; }

        public void Shutdown() { Lines = new TapiLine[0]; Phones = new TapiPhone[0]; }
    }

    public class DeviceCapabilities
    {
        public string ProviderInfo { get; set; }
        public string PhoneInfo { get; set; }
        public string PhoneName { get; set; }
    }

    public class TapiLine
    {
        public string Name { get; set; }
        public DeviceCapabilities Capabilities { get; } = new DeviceCapabilities();
    }

    public class TapiPhone
    {
        public string Name { get; set; }
        public DeviceCapabilities Capabilities { get; } = new DeviceCapabilities();
    }
}
