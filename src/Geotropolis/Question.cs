/*
 * One survey answer by question id, with agree, disagree and neutral flags.
 */
namespace Geotropolis
{
    public class Question
    {
        public int id;
        public bool agree;
        public bool disAgree;
        public bool neutral;
    }
}
