namespace Geotropolis
{
    /// <summary>
    /// finishedAt is UTC with no zone suffix.
    /// </summary>
    public class Training
    {
        public Unit unit;
        public string finishedAt;
    }
}
