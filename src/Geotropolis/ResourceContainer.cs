/*
 * Amounts of wood, stone and gold, used for warehouses and costs.
 */
namespace Geotropolis
{
    public class ResourceContainer
    {
        public int wood;
        public int stone;
        public int gold;
    }
}
