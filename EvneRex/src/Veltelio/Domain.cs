using System;
using System.Security.Cryptography;
using System.Text;

namespace Veltelio
{
    /// <summary>An event of the project's event log (from the web service or the traffic server).</summary>
    public class Event
    {
        public DateTime Timestamp { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
    }

    /// <summary>The gui and project chosen for this client.</summary>
    public class GuiSelection
    {
        public GuiSelection(Guid guiId, Guid projectId)
        {
            GuiId = guiId;
            ProjectId = projectId;
        }

        public Guid GuiId { get; }
        public Guid ProjectId { get; }
    }

    public class TelemetryConfig
    {
        public TelemetryConfig(string componentName, string instrumentationKey)
        {
            ComponentName = componentName;
            InstrumentationKey = instrumentationKey;
        }

        public string ComponentName { get; }
        public string InstrumentationKey { get; }
    }

    /// <summary>This device as the web service knows it.</summary>
    public static class DeviceInfo
    {
        /// <summary>A stable id of this machine (a name-based id, the same on every start).</summary>
        public static string Id
        {
            get
            {
                using (var md5 = MD5.Create())
                    return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).ToString("N");
            }
        }
    }

    public class NoAccessToProjectException : Exception
    {
        public NoAccessToProjectException(string message) : base(message) { }
    }
}


namespace Veltelio
{
    /// <summary>A field of the support (helpdesk) ticket form; custom fields are named "cf_...".</summary>
    public class FreshdeskField
    {
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("label")]
        public string Label { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }
}
