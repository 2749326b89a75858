// Stand-in for Xamarin.Essentials: Location with great-circle distances, the GPS (Geolocation) and runtime permissions.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DistanceUnits { Kilometers, Miles }

    public class Location
    {
        const double EarthRadiusKm = 6371.0, MilesPerKm = 0.621371192;

        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.UtcNow; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }

        public static double CalculateDistance(Location locationStart, double latitudeEnd, double longitudeEnd, DistanceUnits units) =>
            CalculateDistance(locationStart.Latitude, locationStart.Longitude, latitudeEnd, longitudeEnd, units);

        // Haversine distance on a sphere of the Earth's mean radius.
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double rad(double deg) => deg * Math.PI / 180.0;
            double dLat = rad(latitudeEnd - latitudeStart), dLon = rad(longitudeEnd - longitudeStart);
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(rad(latitudeStart)) * Math.Cos(rad(latitudeEnd)) * Math.Pow(Math.Sin(dLon / 2), 2);
            double km = 2 * EarthRadiusKm * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            return units == DistanceUnits.Miles ? km * MilesPerKm : km;
        }
    }

    public static class Geolocation
    {
        // The position comes from VALSANO_GPS="lat,lon"; without it the device knows no position.
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var parts = (Environment.GetEnvironmentVariable("VALSANO_GPS") ?? string.Empty).Split(',');
            Location location = null;
            // Only two numbers with a dot as decimal point give a position. "48,1,11,5" splits
            // into four parts and gives null, just as an unset variable does.
            if (parts.Length == 2 && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                location = new Location(lat, lon);
            Console.WriteLine($"[Geolocation] {(location == null ? "no position" : $"{location.Latitude.ToString(CultureInfo.InvariantCulture)},{location.Longitude.ToString(CultureInfo.InvariantCulture)}")}");
            return Task.FromResult(location);
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    // Every permission the app asks about is granted.
    public static class Permissions
    {
        public abstract class BasePermission { }
        public class LocationWhenInUse : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            Console.WriteLine($"[Permissions] {typeof(TPermission).Name}: Granted");
            return Task.FromResult(PermissionStatus.Granted);
        }
    }
}
