/*
 * Wraps the number of donkeys sent on a trade.
 */
namespace Geotropolis
{
    public class Donkey
    {
        public int quantity;
    }
}
