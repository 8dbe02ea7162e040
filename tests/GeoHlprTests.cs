/*
 * Tests drive GeoHlpr through the location stub, steering it only by the process-wide
 * DEFAULT_LOCATION variable and the stub's permission set, which nothing clears. Only the first
 * test grants permission, but the second holds in either order, because with no location set the
 * stub throws whether access was granted or not.
 */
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
            // The pause lets the worker make its first read before permission exists, so the
            // request below has to be picked up by the retry.
            Thread.Sleep(200);
            GeoHlpr.RequestUserPermissionForSensorData(IntPtr.Zero);

            Assert.True(done.WaitOne(10000), "the callback was not called");
            Assert.Equal(47.6205, received.latitude);
            Assert.Equal(-122.3493, received.longitude);
        }

        [Fact]
        public void ASecondRefusedReadEndsTheWorkerWithoutCallbackOrCrash()
        {
            Environment.SetEnvironmentVariable("DEFAULT_LOCATION", null);
            object unhandled = null;
            UnhandledExceptionEventHandler onUnhandled = (s, e) => unhandled = e.ExceptionObject;
            AppDomain.CurrentDomain.UnhandledException += onUnhandled;
            var done = new ManualResetEvent(false);

            GeoHlpr.GetCurrentGeoLocation(loc => done.Set());

            // The worker gives up after its one two-second retry.
            Assert.False(done.WaitOne(3000), "the callback was called without a location");
            AppDomain.CurrentDomain.UnhandledException -= onUnhandled;
            Assert.Null(unhandled);
        }
    }
}
