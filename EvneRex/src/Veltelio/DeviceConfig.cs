namespace Veltelio
{
    /// <summary>What the web service configures for this device: its SIP device and telemetry.</summary>
    public class DeviceConfig
    {
        /// <summary>Null when calling over the internet is not enabled for the device.</summary>
        public SipDevice SipDevice { get; set; }

        public TelemetryConfig TelemetryConfig { get; set; }
    }
}
