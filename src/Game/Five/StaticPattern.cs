/*
 * Plain data holders. StaticPattern keeps a fixed set of integer fields and a friendly name, all
 * set by its constructor and left public and writable; Pattern pairs one StaticPattern with a
 * short position.
 */
namespace Game.Five
{
    public class StaticPattern
    {
        public StaticPattern(int Mask, int Length, int StoneCount, int StopMask, int GoMask,
            int Score, int UsefulCount, FriendlyPatternName friendly)
        {
            this.Mask         = Mask;
            this.Length       = Length;
            this.StoneCount   = StoneCount;
            this.StopMask     = StopMask;
            this.GoMask       = GoMask;
            this.Score        = Score;
            this.UsefulCount  = UsefulCount;
            this.friendly     = friendly;

        }

        public int Mask;
        public int Length;
        public int StoneCount;
        public int UsefulCount;
        public int StopMask;
        public int GoMask;
        public int Score;
        public FriendlyPatternName friendly = FriendlyPatternName.None;
    }

    public class Pattern
    {
        /// <summary>
        /// Keeps a reference to the given StaticPattern, so several Patterns can share one.
        /// </summary>
        public Pattern(StaticPattern pattern, short pos)
        {
            staticPattern = pattern;
            this.pos = pos;
        }

        public StaticPattern staticPattern;
        public short pos;
    }
}
