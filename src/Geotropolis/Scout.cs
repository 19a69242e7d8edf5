/*
 * Wraps the number of scouts sent on an espionage mission.
 */
namespace Geotropolis
{
    public class Scout
    {
        public int quantity;
    }
}
