// Stand-in for the two busy-light device libraries (BusylightSDK and Blynclight): no light is attached to this
// machine, so each keeps the colour it was last set to; it holds the members 002 uses.
namespace BusylightSDK
{
    public enum BusylightColor { Off, Red, Green, White }

    public class SDK
    {
        public BusylightColor Color { get; private set; }
        public bool Pulsing { get; private set; }

        public void Light(BusylightColor color) { Color = color; Pulsing = false; }
        public void Pulse(BusylightColor color) { Color = color; Pulsing = true; }
    }
}

namespace Blynclight
{
    public enum DeviceResult { Success, NoDevice }

    public class BlynclightController
    {
        public string Color { get; private set; } = "OFF";

        /// <summary>The number of lights attached.</summary>
        public int InitBlyncDevices() { return 0; }

        public DeviceResult TurnOn(string color, int device) { Color = color; return DeviceResult.NoDevice; }
    }
}
