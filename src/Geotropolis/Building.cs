namespace Geotropolis
{
    /// <summary>
    /// duration is an XML Schema duration and bonus a percentage. bonusAmountForNextUpgrade is null for a
    /// building that produces resources instead.
    /// </summary>
    public class Building
    {
        public string id;
        public int level;
        public ResourceContainer cost;
        public string duration;
        public string bonus;
        public int? bonusAmountForNextUpgrade;
        public int productionAmountForNextUpgrade;
        public int scoringPointsForNextUpgrade;
    }
}
