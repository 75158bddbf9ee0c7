/*
 * Two enums name board patterns: FriendlyExaminedPattern lists examined outcomes, three of them
 * prohibited, and FriendlyPatternName lists line shapes ending in None.
 */
namespace Game.Five
{
    /// <summary>
    /// Constant define all examined pattern types
    /// </summary>
    public enum FriendlyExaminedPattern
    {
        Overline ,
        FiveInRow,
        ActiveFour,
        DoubleFour,
        DoubleThree,
        ThreeFour,
        SingleThree,
        SingleFour,
        OverLineProhibited,
        DoubleThreeProhibited,
        DoubleFourProhibited,
        None
    }

    public enum FriendlyPatternName
    {
        Overline,
        FiveInRow,
        Five,
        Four,
        ActiveFour,
        Three,
        ActiveThree,
        None
    }





}
