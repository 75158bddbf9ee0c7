/*
 * Checks that Back then Resume brings the game back: a game in play continues, and a finished one
 * returns in review. Stones snapshots the board as text, each column's cells joined and the
 * columns separated by spaces, for comparing before and after.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Game.Five;
using Xunit;

namespace DragonFive.Tests
{
    /// <summary>
    /// Back saves the game; Resume continues it, through App's frame.
    /// </summary>
    public class ResumeTests
    {
        private readonly Phone phone = new Phone();

        private static string Stones()
        {
            return string.Join(" ", ChessBoard.GetStoneArray().Select(column => string.Concat(column)));
        }

        private void BackThenResume()
        {
            phone.Back();
            Assert.IsType<MainPage>(phone.Page);
            phone.Tap("Resume");
            Assert.IsType<GamePlayPage>(phone.Page);
            Assert.False(phone.IsOpen("GameSettingDialog"));
        }

        [Fact]
        public void ResumeContinuesAGameInPlay()
        {
            phone.Tap("New Game");
            phone.Named<TextBox>("playerName").Text = "Ann";
            phone.Tap("Start");
            // Pixel (16, 16) is cell (0, 0); Move gives four stones, the opening two plus the
            // player's stone and the reply.
            phone.Tap(phone.Named<Canvas>("chessboard"), 16, 16);
            phone.Tap("Move");
            string stones = Stones();
            DropStoneMove last = ChessBoard.LastStoneMove();

            BackThenResume();
            Assert.Equal(stones, Stones());
            Assert.Equal((last.X, last.Y), (ChessBoard.LastStoneMove().X, ChessBoard.LastStoneMove().Y));
            Assert.Equal("Ann", phone.Named<TextBlock>("black_player").Text);
            Assert.Equal("Dragon 1.0", phone.Named<TextBlock>("white_player").Text);
            // Pixel (16, 464) is cell (0, 14); the player is still Black and the computer still
            // answers, making six stones.
            phone.Tap(phone.Named<Canvas>("chessboard"), 16, 464);
            phone.Tap("Move");
            Assert.Equal(StoneColor.Black, ChessBoard.StoneArray[0, 14].Color);
            Assert.Equal(StoneColor.White, ChessBoard.LastStoneMove().Color);
            Assert.Equal(6, ChessBoard.GetStoneArray().Sum(column => column.Count(cell => cell != 0)));
        }

        [Fact]
        public void ResumeShowsAFinishedGameInReview()
        {
            phone.Tap("New Game");
            phone.Tap("Start");
            // Dropped straight onto the board, Black gets (3, 1) to (6, 1) and White (3, 13) to
            // (6, 13); the tap at (240, 48) is cell (7, 1), Black's fifth.
            foreach (short x in new short[] { 3, 4, 5, 6 })
            {
                ChessBoard.DropStone(new DropStoneMove(x, 1));
                ChessBoard.DropStone(new DropStoneMove(x, 13));
            }
            phone.Tap(phone.Named<Canvas>("chessboard"), 7 * 32 + 16, 48);
            phone.Tap("Move");
            // OK closes the win dialog and the game turns to review, which comes back after
            // Resume.
            phone.Tap("OK");

            BackThenResume();
            Assert.Equal(GameMode.ReviewMode, ChessBoard.Mode);
            Assert.False(phone.Named<Button>("submitButton").IsEnabled);
            Assert.False(phone.Named<Button>("withdrawButton").IsEnabled);
            Assert.Equal(Visibility.Collapsed, phone.Named<Image>("crosscursor").Visibility);
            phone.AssertFlashing(Enumerable.Range(3, 5).Select(x => ChessBoard.StoneArray[x, 1].IMG));
        }
    }
}
