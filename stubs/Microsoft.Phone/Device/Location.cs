// Stand-in for Windows Phone: System.Device.Location (GeoCoordinateWatcher), the fix from PHONE_GPS=lat,lon.
using System;
using System.Globalization;
using System.Windows;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy
    {
        Default,
        High
    }

    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public bool IsUnknown
        {
            get { return double.IsNaN(Latitude) || double.IsNaN(Longitude); }
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location)
        {
            Location = location;
        }

        public T Location { get; private set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoCoordinateWatcher
    {
        private bool started;

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
        }

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        /// <summary>
        /// At most one PositionChanged, parsed from PHONE_GPS as "lat,lon", and none when it is
        /// unset; the accuracy is ignored. The real watcher keeps reporting positions and status.
        /// </summary>
        public void Start()
        {
            started = true;
            string gps = System.Environment.GetEnvironmentVariable("PHONE_GPS");
            if (string.IsNullOrEmpty(gps))
            {
                return;
            }
            string[] parts = gps.Split(',');
            var location = new GeoCoordinate(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (started)
                {
                    PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(location)));
                }
            });
        }

        public void Stop()
        {
            started = false;
        }
    }
}
