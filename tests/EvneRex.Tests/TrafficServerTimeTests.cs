using System;
using Veltelio.Util;
using Xunit;

namespace EvneRex.Tests
{
    // The traffic server reports an offline controller with the seconds since it went away;
    // the client turns that into the "offline since" time of its reconnect message.
    public class TrafficServerTimeTests
    {
        [Fact]
        public void OfflineSinceIsWrittenAsMilitaryTimeWithoutSeconds()
        {
            var since = new DateTime(2026, 12, 13, 18, 5, 59, DateTimeKind.Utc).AddSeconds(-3600);
            Assert.Equal("2026-12-13 17:05", since.ToMilitaryDateTime());
            Assert.Equal("2026-12-13 17:05:59", since.ToMilitaryDateTime(true));
            Assert.Equal("", ((DateTime?)null).ToMilitaryDateTime());
        }
    }
}
