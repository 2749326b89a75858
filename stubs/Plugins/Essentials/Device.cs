// Stand-in for Xamarin.Essentials: the phone itself (app and device info, network, display, accelerometer, vibration, UI thread).
// The host or a test drives it through the Set*/Raise methods; what the app asks for is written to the console.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// These can be set here and start from fixed defaults, where Xamarin.Essentials reads
        /// these read-only values from the installed package.
        /// </summary>
        public static string PackageName { get; set; } = "com.zenvarix.valsano";
        public static string VersionString { get; set; } = "1.0.0";
        public static string BuildString { get; set; } = "1";
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => name ?? string.Empty;
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;
        DeviceIdiom(string name) => this.name = name;
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public override string ToString() => name ?? string.Empty;
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public static class DeviceInfo
    {
        /// <summary>
        /// Each value is fixed, unlike Xamarin.Essentials, which reports the actual device.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Physical;
        public static string Manufacturer => "Generic";
        public static string Model => "Headless";
        public static Version Version => new Version(13, 0);
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }
    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles) { NetworkAccess = access; ConnectionProfiles = profiles; }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Starts as Internet over WiFi and changes only through SetNetworkAccess;
        /// Xamarin.Essentials follows the device's real network.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles { get; private set; } = new[] { ConnectionProfile.WiFi };
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // Host/test: the network comes and goes.
        public static void SetNetworkAccess(NetworkAccess access, params ConnectionProfile[] profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
            Console.WriteLine($"[Connectivity] {access}");
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, profiles));
        }
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation) { Width = width; Height = height; Density = density; Orientation = orientation; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) => DisplayInfo = displayInfo;
        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; private set; } = new DisplayInfo(1080, 2340, 2.75, DisplayOrientation.Portrait);
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        static bool keepScreenOn;
        public static bool KeepScreenOn
        {
            get => keepScreenOn;
            set { keepScreenOn = value; Console.WriteLine($"[DeviceDisplay] KeepScreenOn={value}"); }
        }

        // Host/test: the phone is turned.
        public static void SetOrientation(DisplayOrientation orientation)
        {
            var d = MainDisplayInfo;
            // Width and height swap only when the new orientation disagrees with the current
            // shape: from 1080×2340 portrait, Landscape gives 2340×1080, and Portrait again leaves
            // it as it is.
            bool swap = (orientation == DisplayOrientation.Landscape) != (d.Width > d.Height);
            MainDisplayInfo = new DisplayInfo(swap ? d.Height : d.Width, swap ? d.Width : d.Height, d.Density, orientation);
            Console.WriteLine($"[DeviceDisplay] {orientation}");
            MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(MainDisplayInfo));
        }
    }

    public enum SensorSpeed { Default, UI, Game, Fastest }

    public readonly struct AccelerometerData
    {
        public AccelerometerData(Vector3 acceleration) => Acceleration = acceleration;
        public Vector3 Acceleration { get; }
    }

    public class AccelerometerChangedEventArgs : EventArgs
    {
        public AccelerometerChangedEventArgs(AccelerometerData reading) => Reading = reading;
        public AccelerometerData Reading { get; }
    }

    public static class Accelerometer
    {
        // A reading above this many g (beyond gravity's 1 g) counts as a shake.
        const float ShakeThreshold = 1.35f;

        public static bool IsMonitoring { get; private set; }
        public static event EventHandler<AccelerometerChangedEventArgs> ReadingChanged;
        public static event EventHandler ShakeDetected;

        public static void Start(SensorSpeed speed)
        {
            if (IsMonitoring) throw new InvalidOperationException("Accelerometer has already been started.");
            IsMonitoring = true;
        }

        public static void Stop() => IsMonitoring = false;

        // Host/test: the sensor reports a reading, in g; nothing is reported while stopped.
        public static void Raise(Vector3 acceleration)
        {
            if (!IsMonitoring) return;
            ReadingChanged?.Invoke(null, new AccelerometerChangedEventArgs(new AccelerometerData(acceleration)));
            // One reading is enough here: (1, 1, 0) has length about 1.41 and counts as a shake,
            // while resting (0, 0, 1) does not; Xamarin.Essentials instead requires strong
            // readings across a short window.
            if (acceleration.Length() > ShakeThreshold) ShakeDetected?.Invoke(null, EventArgs.Empty);
        }
    }

    public static class Vibration
    {
        public static TimeSpan? LastDuration { get; private set; }
        public static int Count { get; private set; }

        public static void Vibrate() => Vibrate(500);
        public static void Vibrate(double duration) => Vibrate(TimeSpan.FromMilliseconds(duration));
        public static void Vibrate(TimeSpan duration)
        {
            LastDuration = duration;
            Count++;
            Console.WriteLine($"[Vibration] {duration.TotalMilliseconds} ms");
        }
    }

    // Headless there is no separate UI thread: work asked for the main thread runs on the caller's.
    public static class MainThread
    {
        public static bool IsMainThread => true;
        public static Task InvokeOnMainThreadAsync(Action action) { action(); return Task.CompletedTask; }
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Task.FromResult(func());
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
    }
}
