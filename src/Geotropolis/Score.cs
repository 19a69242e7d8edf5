/*
 * A castle's score: its points and its place in the ranking.
 */
namespace Geotropolis
{
    public class Score
    {
        public int points;
        public int place;
    }
}
