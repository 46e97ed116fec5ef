/*
 * Stand-in for the GeoCoordinatePortable library, which no registry serves: a latitude and
 * longitude in degrees, unknown (NaN) until set, and the great-circle distance between two of them
 * in metres.
 */
namespace GeoCoordinatePortable;

public class GeoCoordinate
{
    private const double EarthRadiusMetres = 6371008.8;

    public double Latitude { get; set; } = double.NaN;

    public double Longitude { get; set; } = double.NaN;

    public GeoCoordinate()
    {
    }

    public GeoCoordinate(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    /// <summary>
    /// Haversine formula on a sphere of the Earth's mean radius.
    /// </summary>
    public double GetDistanceTo(GeoCoordinate other)
    {
        var lat1 = Latitude * Math.PI / 180;
        var lat2 = other.Latitude * Math.PI / 180;
        var dLat = lat2 - lat1;
        var dLon = (other.Longitude - Longitude) * Math.PI / 180;
        var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
        return 2 * EarthRadiusMetres * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }
}
