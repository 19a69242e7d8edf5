/*
 * A unit type id with a quantity, deployed or in training.
 */
namespace Geotropolis
{
    public class Unit
    {
        public string id;
        public int quantity;
    }
}
