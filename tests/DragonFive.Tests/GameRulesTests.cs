/*
 * Checks the board's rules and the computer's choice of move against set positions. The
 * constructor resets the static ChessBoard before each test, and Play lays down a position.
 * FiveGameAIEngine.FindBestMove is then asked for its answer: in these tests a ResignMove when
 * Black already has five, a WinByBanRuleMove for a forbidden black move under the rule, and
 * otherwise a DropStoneMove. Examine, DropStone, Withdraw, and Save with Load are checked on their
 * own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Game.Five;
using Xunit;

namespace DragonFive.Tests
{
    /// <summary>
    /// The game's rules, through ChessBoard and FiveGameAIEngine as the game page drives them.
    /// </summary>
    public class GameRulesTests
    {
        public GameRulesTests()
        {
            // xUnit makes a new instance per test, so every test starts in play mode with no moves
            // and the forbidden-move rule off.
            ChessBoard.SetBackGroundImage(new Canvas());
            ChessBoard.SetCursorImage(new Image());
            ChessBoard.Mode = GameMode.PlayMode;
            ChessBoard.ResetMoves();
            ExaminedPattern.UseBanRules = false;
        }

        // Black's last stone makes five on the row y = 5.
        private static readonly int[] BlackFive = { 3, 5, 0, 0, 4, 5, 14, 14, 5, 5, 0, 14, 6, 5, 14, 0, 7, 5 };

        // Stones alternate from black, as the board gives them.
        private static void Play(params int[] cells)
        {
            // The first stone is Black's, so odd pairs are Black's and even pairs White's; a
            // refused drop fails the test.
            for (int i = 0; i < cells.Length; i += 2)
            {
                Assert.True(ChessBoard.DropStone(new DropStoneMove((short)cells[i], (short)cells[i + 1])));
            }
        }

        [Fact]
        public void ComputerCompletesItsOwnFour()
        {
            // White's four runs up the column x = 10 from y = 3 to 6, so the move completing five
            // is at y = 2 or y = 7.
            Play(2, 2, 10, 3, 4, 12, 10, 4, 12, 12, 10, 5, 2, 12, 10, 6, 7, 14);
            DropStoneMove move = Assert.IsType<DropStoneMove>(FiveGameAIEngine.FindBestMove());
            Assert.Equal(10, move.X);
            Assert.Contains((int)move.Y, new[] { 2, 7 });
        }

        [Fact]
        public void ComputerBlocksThePlayersFiveFourAndThreeWithItsOwnStone()
        {
            // Black's four from (3, 5) to (6, 5) is closed at (2, 5) by White, so (7, 5) alone
            // stops five.
            Play(3, 5, 2, 5, 4, 5, 12, 0, 5, 5, 12, 14, 6, 5);
            DropStoneMove move = Assert.IsType<DropStoneMove>(FiveGameAIEngine.FindBestMove());
            Assert.Equal((7, 5), (move.X, move.Y));
            // Black's four at (7, 7) can't be refuted: after White's (8, 7), (7, 8) is a double four.
            ChessBoard.ResetMoves();
            Play(4, 7, 3, 7, 5, 7, 3, 4, 6, 7, 7, 11, 4, 5, 14, 0, 5, 6, 14, 14, 7, 9, 0, 14, 7, 10);
            move = Assert.IsType<DropStoneMove>(FiveGameAIEngine.FindBestMove());
            Assert.Equal((7, 7, StoneColor.White), (move.X, move.Y, move.Pattern.color));
            // Black's three on the row y = 7
            ChessBoard.ResetMoves();
            Play(7, 7, 6, 8, 9, 7, 7, 9, 7, 6);
            move = Assert.IsType<DropStoneMove>(FiveGameAIEngine.FindBestMove());
            Assert.Equal((8, 7, StoneColor.White), (move.X, move.Y, move.Pattern.color));
        }

        [Fact]
        public void ComputerResignsWhenThePlayerMadeFive()
        {
            Play(BlackFive);
            // BlackFive ends with Black's fifth stone at (7, 5), so the computer resigns.
            Assert.IsType<ResignMove>(FiveGameAIEngine.FindBestMove());
        }

        [Fact]
        public void ForbiddenMovesOfBlackWinForTheComputerUnderTheRule()
        {
            ExaminedPattern.UseBanRules = true;
            // double three
            Play(5, 7, 0, 0, 6, 7, 14, 14, 7, 5, 0, 14, 7, 6, 14, 0, 7, 7);
            // (7, 7) makes threes on the row from x = 5 and on the column from y = 5.
            Assert.IsType<WinByBanRuleMove>(FiveGameAIEngine.FindBestMove());
            // double four
            ChessBoard.ResetMoves();
            // Black's (7, 7) makes four on the row from x = 4 and on the column from y = 4 at
            // once.
            Play(4, 7, 0, 0, 5, 7, 14, 14, 6, 7, 0, 14, 7, 4, 14, 0, 7, 5, 0, 3, 7, 6, 14, 11, 7, 7);
            Assert.IsType<WinByBanRuleMove>(FiveGameAIEngine.FindBestMove());
            // overline
            ChessBoard.ResetMoves();
            // Black's (5, 7) fills the gap between (2, 7) and (7, 7), giving six in a row.
            Play(2, 7, 0, 0, 3, 7, 14, 14, 4, 7, 0, 14, 6, 7, 14, 0, 7, 7, 14, 11, 5, 7);
            Assert.IsType<WinByBanRuleMove>(FiveGameAIEngine.FindBestMove());
            // a five still wins
            ChessBoard.ResetMoves();
            Play(BlackFive);
            Assert.IsType<ResignMove>(FiveGameAIEngine.FindBestMove());
        }

        [Fact]
        public void DoubleThreeIsAllowedWithoutTheRule()
        {
            Play(5, 7, 0, 0, 6, 7, 14, 14, 7, 5, 0, 14, 7, 6, 14, 0, 7, 7);
            Assert.IsType<DropStoneMove>(FiveGameAIEngine.FindBestMove());
        }

        [Fact]
        public void ExamineRatesAWhiteOverlineAndGetImagesGivesTheFive()
        {
            ExaminedPattern.UseBanRules = true;
            // The board is indexed [x][y] with zero as empty; six White stones from x = 2 to 7 on
            // y = 4 rate as Overline from (4, 4).
            short[][] board = Enumerable.Range(0, 15).Select(i => new short[15]).ToArray();
            for (int x = 2; x < 8; x++)
            {
                board[x][4] = (short)StoneColor.White;
            }
            Assert.Equal(FriendlyExaminedPattern.Overline, ExaminedPattern.Examine(board, 4, 4, StoneColor.White).Friendly);

            Play(BlackFive);
            List<Image> images = ExaminedPattern.Examine(ChessBoard.GetStoneArray(), 7, 5, StoneColor.Black).GetImages();
            // Ordering both by hash code compares them as sets, whatever order GetImages gives.
            Assert.Equal(Enumerable.Range(3, 5).Select(x => ChessBoard.StoneArray[x, 5].IMG).OrderBy(i => i.GetHashCode()),
                images.OrderBy(i => i.GetHashCode()));
        }

        [Fact]
        public void DropStoneRefusesOccupiedCellsAndReviewAndAlternatesColours()
        {
            Play(7, 7, 8, 8);
            Assert.False(ChessBoard.DropStone(new DropStoneMove(7, 7)));
            Assert.Equal(StoneColor.Black, ChessBoard.StoneArray[7, 7].Color);
            Assert.Equal(StoneColor.White, ChessBoard.StoneArray[8, 8].Color);
            ChessBoard.Mode = GameMode.ReviewMode;
            // Review mode refuses a drop even on an empty cell.
            Assert.False(ChessBoard.DropStone(new DropStoneMove(1, 1)));
            Assert.Null(ChessBoard.StoneArray[1, 1]);
        }

        [Fact]
        public void WithdrawNeverTakesTheFirstTwoMoves()
        {
            Play(7, 7, 8, 8, 9, 9);
            // The first Withdraw takes (9, 9), and the second leaves (8, 8) because moves 1 and 2
            // are kept; with two stones down the turn is Black's again.
            ChessBoard.Withdraw();
            ChessBoard.Withdraw();
            Assert.Null(ChessBoard.StoneArray[9, 9]);
            Assert.NotNull(ChessBoard.StoneArray[8, 8]);
            Assert.Same(ChessBoard.StoneArray[8, 8], ChessBoard.LastStoneMove());
            // the turn is black's again
            Play(9, 9);
            Assert.Equal(StoneColor.Black, ChessBoard.StoneArray[9, 9].Color);
        }

        [Fact]
        public void SaveThenLoadGivesBackTheStonesInOrderAndTheMode()
        {
            Play(7, 7, 8, 8, 6, 9);
            ChessBoard.Mode = GameMode.ReviewMode;
            // ReviewMode set before Save comes back after Load, although play mode and an empty
            // board were set in between.
            ChessBoard.Save();
            ChessBoard.Mode = GameMode.PlayMode;
            ChessBoard.ResetMoves();
            ChessBoard.Load();
            Assert.Equal(GameMode.ReviewMode, ChessBoard.Mode);
            Assert.Equal(StoneColor.Black, ChessBoard.StoneArray[7, 7].Color);
            Assert.Equal(StoneColor.White, ChessBoard.StoneArray[8, 8].Color);
            Assert.Equal(StoneColor.Black, ChessBoard.StoneArray[6, 9].Color);
            Assert.Same(ChessBoard.StoneArray[6, 9], ChessBoard.LastStoneMove());
        }
    }
}
