namespace Game.Five
{
    /// <summary>
    /// Directions of a line, in the order of ExaminedPattern.Examine: (0,1), (1,1), (1,0), (1,-1).
    /// </summary>
    public enum TrendIndex
    {
        WE,
        NS,
        NW_SE,
        SW_NE
    }
}
