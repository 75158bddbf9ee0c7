/*
 * Selects whether ChessBoard accepts new stones or steps through recorded moves.
 */
namespace Game.Five
{
    public enum GameMode
    {
        PlayMode,
        ReviewMode
    }
}
