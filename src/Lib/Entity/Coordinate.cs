/*
 * Optional latitude and longitude pair. HasCoordinates is true only when both are set, so a
 * half-filled pair counts as absent.
 */
namespace Lib.Entity
{
    public class Coordinate
    {
        public double? Latitude{get;set;}

        public double? Longitude { get; set; }

        public bool HasCoordinates
        {
            get { return Latitude.HasValue && Longitude.HasValue; }
        }
    }
}
