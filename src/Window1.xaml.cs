using System;
using System.Linq;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Interop;
using System.Threading;
using Windows7.Location;
using Windows7.Sensors;

namespace LaptopLoJack
{
    public class GeoHlpr
    {
        public delegate void GeoLocationCallbackDelegate(LljLocation loc);

        public class LljLocation
        {
            public double latitude;
            public double longitude;
        }

        static void _GetLatLong(Object obj)
        {
            bool bRetriedAfterAccessDenied = false;

            var cb = (GeoLocationCallbackDelegate)obj;
            var location = new LljLocation();

            var llp = new LatLongLocationProvider(1000);

            LocationReport llr = null;
            while (true)
            {
                try
                {
                    llr = llp.GetReport();
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (!bRetriedAfterAccessDenied)
                    {
                        // Slow down and retry once if we get an access denied exception, since this probably
                        // just means that the permission has not yet been granted by the user (if we've already
                        // prompted for permission)
                        Thread.CurrentThread.Join(2000);
                        // Only one retry is allowed: a second COMException after the two-second
                        // wait ends this thread without a callback.
                        bRetriedAfterAccessDenied = true;
                        continue;
                    }

                    // give up: an exception left unhandled on this worker thread would end the whole application
                    return;
                }
                // Reached only after GetReport returns, so llr is set when the values are read
                // below.
                break;
            }           

            // The unboxing cast needs a boxed double; a report holding any other type throws
            // InvalidCastException here.
            location.latitude = (double)llr.GetValue(SensorPropertyKeys.SENSOR_DATA_TYPE_LATITUDE_DEGREES);
            location.longitude = (double)llr.GetValue(SensorPropertyKeys.SENSOR_DATA_TYPE_LONGITUDE_DEGREES);
        
            // The callback runs on this worker thread, not on the window's dispatcher thread.
            cb(location);
        }

        public static void RequestUserPermissionForSensorData(IntPtr hwnd)
        {
            // Permission is requested only for the latitude/longitude report category.
            System.Guid[] sensorCategories = { typeof(LatLongLocationReport).GUID };

            LocationProvider.RequestPermissions(hwnd, true, sensorCategories);            
        }
        
        public static void GetCurrentGeoLocation(GeoLocationCallbackDelegate callback)
        {
            // A new thread is foreground by default, so the process stays alive until the report
            // is read or the call fails.
            var thr = new Thread(_GetLatLong);
            thr.Start(callback);
        }
    }

    public class App : Application
    {

        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [STAThread()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            LaptopLoJack.App app = new LaptopLoJack.App();
            app.InitializeComponent();
            app.Run();
        }
    }

    public class LljGlobeControl : GlobeControl
    {
        protected override void Dispose(bool disposing)
        {
            // The base Dispose runs only when disposing is false; an explicit Dispose call skips
            // it.
            if (!disposing)
            {
                base.Dispose(disposing);
            }
        }
    }

    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        private static string LOCATION_LAYER = "Current Location";
        private static double DEFAULT_CAMERA_ALTITUDE = 10000;    // meters

        private delegate void RenderEngineInitializedCallbackDelegate();

        public Window1()
        {
            InitializeComponent();

            this.globeControl.Host.RenderEngine.Initialized += new EventHandler(OnRenderEngineInitialized);
        }

        private void _GeoLocationCallback(GeoHlpr.LljLocation loc)
        {
            // Add pushpin to world geometry

            globeControl.Host.Geometry.AddGeometry(new Microsoft.MapPoint.Rendering3D.Utility.PushpinGeometry(
                LaptopLoJack.Window1.LOCATION_LAYER,
                System.Guid.NewGuid().ToString(),
                LatLonAlt.CreateUsingDegrees(loc.latitude, loc.longitude, 0.0),
                PushpinInfo.Default));

            // The camera target sits 10000 m above the pin, which is placed at altitude 0.
            LatLonAlt position = LatLonAlt.CreateUsingDegrees(loc.latitude, loc.longitude, LaptopLoJack.Window1.DEFAULT_CAMERA_ALTITUDE);
            globeControl.Host.Navigation.FlyTo(position, -90, 0);
        }

        private void _RenderEngineInitializedCallback()
        {
            // The handle comes from Application.Current.MainWindow, so the main window must
            // already exist when this runs.
            GeoHlpr.RequestUserPermissionForSensorData(new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
            var cb = new GeoHlpr.GeoLocationCallbackDelegate(_GeoLocationCallback);
            GeoHlpr.GetCurrentGeoLocation(cb);
        }

        private void OnRenderEngineInitialized(object sender, EventArgs e)
        {                                    
            //
            // Set up the data sources
            //
            globeControl.Host.DataSources.Add(new DataSourceLayerData("Elevation", "Elevation", "http://sc1.maps.live.com//Manifests/HD.xml", DataSourceUsage.Elevation));
            globeControl.Host.DataSources.Add(new DataSourceLayerData("Texture", "Texture", "http://sc1.maps.live.com//Manifests/HT.xml", DataSourceUsage.Texture));
            globeControl.Host.DataSources.Add(new DataSourceLayerData("Models", "Models", "http://sc1.maps.live.com//Manifests/MO.xml", DataSourceUsage.Model));

            // show buildings
            globeControl.Host.WorldEngine.ShowBuildingTextures = true;
            globeControl.Host.WorldEngine.ShowBuildings = true;
                                 
            // We are being called on a thread which is different from ZAM's worker thread.
            // However, if we use a dispatcher, we marshal the Invoke call back onto the worker thread which is desirable
            // as we are calling Zam API calls that must be made on the worker thread.
            RenderEngineInitializedCallbackDelegate cb = new RenderEngineInitializedCallbackDelegate(_RenderEngineInitializedCallback);
            // Invoke is synchronous, so this handler waits until the permission request and thread
            // start have run.
            this.Dispatcher.Invoke(cb, null);
        }
    }
}
