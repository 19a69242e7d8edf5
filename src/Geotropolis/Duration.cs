/*
 * Holds one duration as text in a body of its own.
 */
namespace Geotropolis
{
    public class Duration
    {
        public string duration;
    }
}
