namespace Geotropolis
{
    /// <summary>
    /// trainingDuration is an XML Schema duration for one unit.
    /// </summary>
    public class UnitConfig
    {
        public string id;
        public int atk;
        public int def;
        public int capacity;
        public ResourceContainer cost;
        public string trainingDuration;
    }
}
