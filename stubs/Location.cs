// Stand-in for the Windows 7 sensor and location library (namespaces Windows7.Location and
// Windows7.Sensors), which wraps a Windows-only COM API and a device. RequestPermissions stands
// for the user saying yes; the position is read at each report from the environment variable
// DEFAULT_LOCATION, "latitude,longitude" in degrees, as Windows 7 lets a user set a default location.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Windows7.Sensors;

namespace Windows7.Sensors
{
    public sealed class PropertyKey
    {
    }

    public static class SensorPropertyKeys
    {
        public static readonly PropertyKey SENSOR_DATA_TYPE_LATITUDE_DEGREES = new PropertyKey();
        public static readonly PropertyKey SENSOR_DATA_TYPE_LONGITUDE_DEGREES = new PropertyKey();
    }
}

namespace Windows7.Location
{
    public class LocationReport
    {
        readonly Dictionary<PropertyKey, object> values = new Dictionary<PropertyKey, object>();

        protected void SetValue(PropertyKey key, object value)
        {
            values[key] = value;
        }

        public object GetValue(PropertyKey key)
        {
            return values[key];
        }
    }

    [Guid("4231fb54-20f5-4544-9cdf-901f19abc8c6")]
    public class LatLongLocationReport : LocationReport
    {
        internal LatLongLocationReport(double latitude, double longitude)
        {
            SetValue(SensorPropertyKeys.SENSOR_DATA_TYPE_LATITUDE_DEGREES, latitude);
            SetValue(SensorPropertyKeys.SENSOR_DATA_TYPE_LONGITUDE_DEGREES, longitude);
        }
    }

    public class LocationProvider
    {
        internal const int E_ACCESSDENIED = unchecked((int)0x80070005);
        internal const int HRESULT_NO_DATA = unchecked((int)0x800700E8);

        internal static readonly HashSet<Guid> granted = new HashSet<Guid>();

        public static void RequestPermissions(IntPtr hwnd, bool modal, params Guid[] reportTypes)
        {
            lock (granted)
            {
                granted.UnionWith(reportTypes);
            }
        }
    }

    public class LatLongLocationProvider : LocationProvider
    {
        /// <summary>
        /// The report interval is ignored here, while the real provider hands it to the location
        /// API as the shortest time between reports.
        /// </summary>
        public LatLongLocationProvider(uint reportInterval)
        {
        }

        public LocationReport GetReport()
        {
            lock (granted)
            {
                if (!granted.Contains(typeof(LatLongLocationReport).GUID))
                    throw new COMException("Access to location reports was denied.", E_ACCESSDENIED);
            }

            string location = Environment.GetEnvironmentVariable("DEFAULT_LOCATION");
            if (string.IsNullOrEmpty(location))
                throw new COMException("No location is set.", HRESULT_NO_DATA);

            string[] parts = location.Split(',');
            return new LatLongLocationReport(
                double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}
