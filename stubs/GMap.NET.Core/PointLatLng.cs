/*
 * Stand-in for GMap.NET's PointLatLng: a latitude and longitude in degrees.
 */
namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
            : this()
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }
    }
}
