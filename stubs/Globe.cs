// Stand-in for the 3D globe renderer (namespaces Microsoft.MapPoint.Rendering3D and .Utility),
// which can't be had here. It draws and downloads nothing: it keeps what the window hands it,
// raises Initialized when its window handle is made and puts the camera where FlyTo says.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.MapPoint.Rendering3D.Utility;

namespace Microsoft.MapPoint.Rendering3D
{
    public class GlobeControl : Control
    {
        public Host Host { get; } = new Host();

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Host.RenderEngine.RaiseInitialized(this);
        }
    }

    public class Host
    {
        public RenderEngine RenderEngine { get; } = new RenderEngine();
        public List<DataSourceLayerData> DataSources { get; } = new List<DataSourceLayerData>();
        public WorldEngine WorldEngine { get; } = new WorldEngine();
        public GeometryManager Geometry { get; } = new GeometryManager();
        public NavigationManager Navigation { get; } = new NavigationManager();
    }

    public class RenderEngine
    {
        public event EventHandler Initialized;

        internal void RaiseInitialized(object sender)
        {
            Initialized?.Invoke(sender, EventArgs.Empty);
        }
    }

    public enum DataSourceUsage { Elevation, Texture, Model }

    public class DataSourceLayerData
    {
        public DataSourceLayerData(string layerId, string displayName, string manifestUrl, DataSourceUsage usage)
        {
            LayerId = layerId;
            DisplayName = displayName;
            ManifestUrl = manifestUrl;
            Usage = usage;
        }

        public string LayerId { get; }
        public string DisplayName { get; }
        public string ManifestUrl { get; }
        public DataSourceUsage Usage { get; }
    }

    public class WorldEngine
    {
        public bool ShowBuildings { get; set; }
        public bool ShowBuildingTextures { get; set; }
    }

    public class GeometryManager
    {
        public List<PushpinGeometry> Geometries { get; } = new List<PushpinGeometry>();

        public void AddGeometry(PushpinGeometry geometry)
        {
            Geometries.Add(geometry);
        }
    }

    public class NavigationManager
    {
        public LatLonAlt CameraPosition { get; private set; }
        public double Pitch { get; private set; }
        public double Heading { get; private set; }

        public void FlyTo(LatLonAlt position, double pitch, double heading)
        {
            CameraPosition = position;
            Pitch = pitch;
            Heading = heading;
        }
    }
}

namespace Microsoft.MapPoint.Rendering3D.Utility
{
    public class LatLonAlt
    {
        public double LatitudeDegrees { get; private set; }
        public double LongitudeDegrees { get; private set; }
        public double Altitude { get; private set; }

        public static LatLonAlt CreateUsingDegrees(double latitude, double longitude, double altitude)
        {
            return new LatLonAlt { LatitudeDegrees = latitude, LongitudeDegrees = longitude, Altitude = altitude };
        }
    }

    public class PushpinInfo
    {
        public static readonly PushpinInfo Default = new PushpinInfo();
    }

    public class PushpinGeometry
    {
        public PushpinGeometry(string layerId, string id, LatLonAlt position, PushpinInfo info)
        {
            LayerId = layerId;
            Id = id;
            Position = position;
            Info = info;
        }

        public string LayerId { get; }
        public string Id { get; }
        public LatLonAlt Position { get; }
        public PushpinInfo Info { get; }
    }
}
