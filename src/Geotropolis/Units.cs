/*
 * Unit configs, deployed units and trainings, fetched and stored together.
 */
using System.Collections.Generic;

namespace Geotropolis
{
    public class Units
    {
        public List<UnitConfig> configs;
        public List<Unit> deployed;
        public List<Training> trainings;
    }
}
