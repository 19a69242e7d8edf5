/*
 * Request body for a trade: target castle, donkeys and resources.
 */
namespace Geotropolis
{
    public class CreateTrade
    {
        public string targetCastleId;
        public Donkey donkey;
        public ResourceContainer resources;
    }
}
