/*
 * A point on the map as latitude and longitude doubles.
 */
namespace Geotropolis
{
    public class Position
    {
        public double latitude;
        public double longitude;
    }
}
