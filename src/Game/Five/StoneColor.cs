namespace Game.Five
{
    /// <summary>
    /// Constant define board states 
    /// </summary>
    public enum StoneColor
    {
        None,
        Black,
        White
    }
}
