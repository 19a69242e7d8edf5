namespace Geotropolis
{
    /// <summary>
    /// A castle on the world map and in the highscore.
    /// </summary>
    public class CastleInfo
    {
        public string id;
        public string ownerId;
        public string ownerName;
        public string type;
        public Score score;
        public Position position;
    }
}
