/*
 * Outcome of one level attempt, including stars, credits, record flag and next level.
 */
namespace Daldatix.PlayTheBall
{
    public struct GameResult
    {
        public bool aborted;
        public bool success;
        public uint stars;
        public uint credits;
        public bool isNewRecord;
        public string nextLevel;
    }
}
