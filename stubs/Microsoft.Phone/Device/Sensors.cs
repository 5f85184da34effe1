// Stand-in for Windows Phone: Microsoft.Devices.Sensors (Accelerometer, Compass), readings from PHONE_ACCELEROMETER / PHONE_COMPASS.
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public enum SensorState
    {
        NotSupported,
        Ready,
        Initializing,
        NoData,
        NoPermissions,
        Disabled
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; set; }
    }

    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; set; }
    }

    public struct CompassReading
    {
        public double TrueHeading { get; set; }
    }

    public abstract class SensorBase<T> : IDisposable
    {
        private Timer timer;

        public static bool IsSupported
        {
            // Always true here; the real property is false on phones without that sensor.
            get { return true; }
        }

        public TimeSpan TimeBetweenUpdates { get; set; } = TimeSpan.FromMilliseconds(20);

        public SensorState State { get; private set; } = SensorState.Disabled;

        public event EventHandler<SensorReadingEventArgs<T>> CurrentValueChanged;

        /// <summary>
        /// State jumps straight to Ready, and every tick re-reads the environment variable, so
        /// readings stay fixed unless it changes; real sensors report live values.
        /// </summary>
        public void Start()
        {
            timer?.Dispose();
            State = SensorState.Ready;
            timer = new Timer(_ => CurrentValueChanged?.Invoke(this, new SensorReadingEventArgs<T> { SensorReading = Read() }), null, TimeBetweenUpdates, TimeBetweenUpdates);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
            State = SensorState.Disabled;
        }

        public void Dispose()
        {
            Stop();
        }

        protected abstract T Read();

        protected static float[] Setting(string name, string fallback)
        {
            string[] parts = (System.Environment.GetEnvironmentVariable(name) ?? fallback).Split(',');
            return Array.ConvertAll(parts, p => float.Parse(p, CultureInfo.InvariantCulture));
        }
    }

    public sealed class Accelerometer : SensorBase<AccelerometerReading>
    {
        protected override AccelerometerReading Read()
        {
            float[] v = Setting("PHONE_ACCELEROMETER", "0,0,-1");
            return new AccelerometerReading { Acceleration = new Vector3(v[0], v[1], v[2]) };
        }
    }

    public sealed class Compass : SensorBase<CompassReading>
    {
        protected override CompassReading Read()
        {
            return new CompassReading { TrueHeading = Setting("PHONE_COMPASS", "0")[0] };
        }
    }
}
