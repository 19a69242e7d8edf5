using System.Collections.Generic;

namespace Geotropolis
{
    /// <summary>
    /// The logged-in player's castle.
    /// </summary>
    public class Castle
    {
        public ResourceContainer warehouse;
        public List<Building> buildings;
    }
}
