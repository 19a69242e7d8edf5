/*
 * The answered questions that together make up one survey.
 */
using System.Collections.Generic;

namespace Geotropolis
{
    public class Survey
    {
        public List<Question> questions;
    }
}
