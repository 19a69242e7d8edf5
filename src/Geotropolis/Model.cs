using System.Collections.Generic;

namespace Geotropolis
{
    /// <summary>
    /// The logged-in player's data, shared by the screens.
    /// </summary>
    public class Model
    {
        private static Model instance;
        private Castle castle;
        private Units units;
        private int countNewMessages;

        public static Model getInstance()
        {
            if (instance == null)
            {
                instance = new Model();
            }
            return instance;
        }

        public Castle getCastle()
        {
            return castle;
        }

        public void setCastle(Castle castle)
        {
            this.castle = castle;
        }

        public Units getUnits()
        {
            return units;
        }

        public void setUnits(Units units)
        {
            this.units = units;
        }

        /// <summary>
        /// The castle's own list, so changes to it are the castle's.
        /// </summary>
        public List<Building> getBuildings()
        {
            return castle.buildings;
        }

        public void setCountNewMessages(int countNewMessages)
        {
            this.countNewMessages = countNewMessages;
        }
    }
}
