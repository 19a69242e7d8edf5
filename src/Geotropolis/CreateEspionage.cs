/*
 * Request body naming a target castle and a scout count.
 */
namespace Geotropolis
{
    public class CreateEspionage
    {
        public string targetCastleId;
        public Scout scout;
    }
}
