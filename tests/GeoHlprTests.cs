using System;
using System.Threading;
using LaptopLoJack;
using Xunit;

namespace LaptopLoJack.Tests
{
    public class GeoHlprTests
    {
        [Fact]
        public void ReadBeforePermissionIsRetriedAndHandsThePositionOn()
        {
            Environment.SetEnvironmentVariable("DEFAULT_LOCATION", "47.6205,-122.3493");
            GeoHlpr.LljLocation received = null;
            var done = new ManualResetEvent(false);

            GeoHlpr.GetCurrentGeoLocation(loc => { received = loc; done.Set(); });
            Thread.Sleep(200);
            GeoHlpr.RequestUserPermissionForSensorData(IntPtr.Zero);

            Assert.True(done.WaitOne(10000), "the callback was not called");
            Assert.Equal(47.6205, received.latitude);
            Assert.Equal(-122.3493, received.longitude);
        }
    }
}
