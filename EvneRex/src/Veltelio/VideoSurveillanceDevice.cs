/*
 * Mutable data shapes for surveillance devices: a wrapper holding a sequence of devices, each with
 * an id, name, zone id, two integer codes and a list of stream entries that carry only a URL.
 */
using System;
using System.Collections.Generic;

namespace Veltelio
{
    public class VideoSurveillanceDevice
    {
        public Guid DeviceId { get; set; }
        public string Name { get; set; }
        public IList<VideoSurveillanceVideoStream> VideoStreams { get; set; }
        public int Tech { get; set; }
        public Guid ZoneId { get; set; }
        public int Type { get; set; }
    }

    public class VideoSurveillanceVideoStream
    {
        public string Url { get; set; }
    }

    public class VideoSurveillanceDevices
    {
        public IEnumerable<VideoSurveillanceDevice> Devices { get; set; }
    }
}
