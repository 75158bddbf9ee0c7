/*
 * Drives the game page through the phone's taps, with a fresh phone per test whose constructor
 * opens the game page and its settings dialog. Start fills in that dialog and starts the game.
 * Play then drops earlier stones straight onto the static ChessBoard, bypassing the page, so a
 * test can set up a position before making the deciding move with TapCell and Move. The test then
 * checks the computer's reply, the ending dialog and the review that follows.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Game.Five;
using Xunit;

namespace DragonFive.Tests
{
    /// <summary>
    /// The game page's jobs, through its elements and popups as the phone's part taps them.
    /// </summary>
    public class GamePageTests
    {
        private readonly Phone phone = new Phone();

        public GamePageTests()
        {
            phone.Tap("New Game");
        }

        private void Start(string name = "", bool white = false, bool forbiddenMoves = false)
        {
            phone.Named<TextBox>("playerName").Text = name;
            if (white) phone.Tap("White");
            if (forbiddenMoves) phone.Tap("Forbidden moves");
            phone.Tap("Start");
        }

        // Earlier stones of a set position, alternating from the colour whose turn it is.
        private static void Play(params int[] cells)
        {
            // Cells come in x, y pairs, so Play(3, 1, 0, 14) drops (3, 1) and then (0, 14); every
            // drop must be accepted, so a taken cell fails the test.
            for (int i = 0; i < cells.Length; i += 2)
            {
                Assert.True(ChessBoard.DropStone(new DropStoneMove((short)cells[i], (short)cells[i + 1])));
            }
        }

        private static int Stones()
        {
            // Counts the non-zero cells over all columns, since an empty cell is zero.
            return ChessBoard.GetStoneArray().Sum(column => column.Count(cell => cell != 0));
        }

        private void TapCell(int x, int y)
        {
            // Taps the middle of a 32-pixel cell: (3, 6) lands at (112, 208).
            phone.Tap(phone.Named<Canvas>("chessboard"), x * 32 + 16, y * 32 + 16);
        }

        private Border Arrow(int index)
        {
            // Going by the tests below, in play Arrow(0) moves the cursor up a row and Arrow(2)
            // right a column; in review Arrow(0) and Arrow(1) hide stones while Arrow(2) and
            // Arrow(3) show them again.
            return phone.Elements().OfType<Border>().ElementAt(index);
        }

        // The dialog shows the message; OK turns to review with the deciding stones flashing.
        private void AssertEndingAndReview(string message, params int[] line)
        {
            // The page is disabled while the ending dialog shows; after OK it is enabled, but the
            // submit and withdraw buttons, board taps and cursor stay off.
            Assert.Equal(message, phone.Named<TextBlock>("msg").Text);
            Assert.False(phone.Page.IsEnabled);
            phone.Tap("OK");
            Assert.True(phone.Page.IsEnabled);
            Assert.False(phone.Named<Button>("submitButton").IsEnabled);
            Assert.False(phone.Named<Button>("withdrawButton").IsEnabled);
            Assert.False(phone.Named<Canvas>("chessboard").IsHitTestVisible);
            Assert.Equal(Visibility.Collapsed, phone.Named<Image>("crosscursor").Visibility);
            // Pairs in line become stone images, so ten numbers name the five stones that must
            // flash.
            phone.AssertFlashing(Enumerable.Range(0, line.Length / 2).Select(i => ChessBoard.StoneArray[line[2 * i], line[2 * i + 1]].IMG));
        }

        [Fact]
        public void StartAsWhiteShowsThePlayersAndTheCentreStoneOnly()
        {
            Start("Ann", white: true);
            Assert.False(phone.IsOpen("GameSettingDialog"));
            Assert.Equal("Dragon 1.0", phone.Named<TextBlock>("black_player").Text);
            Assert.Equal("Ann", phone.Named<TextBlock>("white_player").Text);
            // With the player as White, the computer, Black, has only its centre stone at (7, 7).
            Assert.Equal(1, Stones());
            Assert.Equal(StoneColor.Black, ChessBoard.StoneArray[7, 7].Color);
        }

        [Fact]
        public void StartAsBlackWithoutANameIsUnknownAndTheComputerReplies()
        {
            Start();
            Assert.Equal("Unknown", phone.Named<TextBlock>("black_player").Text);
            Assert.Equal("Dragon 1.0", phone.Named<TextBlock>("white_player").Text);
            // A blank name shows as Unknown, and the last of the two stones is White's, so the
            // computer has already answered.
            Assert.Equal(2, Stones());
            Assert.Equal(StoneColor.White, ChessBoard.LastStoneMove().Color);
        }

        [Fact]
        public void CancelClosesTheDialog()
        {
            phone.Tap("Cancel");
            Assert.False(phone.IsOpen("GameSettingDialog"));
        }

        [Fact]
        public void BoardTapAndArrowsMoveTheCursor()
        {
            Start(white: true);
            Image cursor = phone.Named<Image>("crosscursor");
            TapCell(3, 6);
            // Traced: the cursor sits at XP[3] - 6, YP[6] - 6; Arrow(0) moves it to row 5 and
            // Arrow(2) to column 4.
            Assert.Equal(ChessBoard.XP[3] - 6, cursor.GetValue(Canvas.LeftProperty));
            Assert.Equal(ChessBoard.YP[6] - 6, cursor.GetValue(Canvas.TopProperty));
            phone.Tap(Arrow(0));
            Assert.Equal(ChessBoard.YP[5] - 6, cursor.GetValue(Canvas.TopProperty));
            phone.Tap(Arrow(2));
            Assert.Equal(ChessBoard.XP[4] - 6, cursor.GetValue(Canvas.LeftProperty));
        }

        [Fact]
        public void MoveAndATapOnTheCursorPlaceAStoneAndBringAReply()
        {
            Start(white: true);
            TapCell(5, 5);
            phone.Tap("Move");
            Assert.Equal(StoneColor.White, ChessBoard.StoneArray[5, 5].Color);
            // Counts go 1, 3, 5: the centre stone, then each stone of the player's with the
            // computer's reply; tapping the cursor image places a stone as Move does.
            Assert.Equal(3, Stones());
            TapCell(0, 14);
            phone.Tap(phone.Named<Image>("crosscursor"));
            Assert.Equal(StoneColor.White, ChessBoard.StoneArray[0, 14].Color);
            Assert.Equal(5, Stones());
        }

        [Fact]
        public void AnOccupiedCellBringsNeitherStoneNorReply()
        {
            Start(white: true);
            TapCell(7, 7);
            phone.Tap("Move");
            // (7, 7) holds the computer's centre stone, so neither the player nor the computer
            // adds a stone.
            Assert.Equal(1, Stones());
        }

        // The player, Black, makes five on the row y = 1.
        private void PlayersFive()
        {
            Start();
            // After the two opening stones, Black gets (3, 1) to (6, 1) and White (0, 14), (14,
            // 14), (14, 0) and (0, 7), making ten moves; (7, 1) is move 11 and completes the five.
            Play(3, 1, 0, 14, 4, 1, 14, 14, 5, 1, 14, 0, 6, 1, 0, 7);
            TapCell(7, 1);
            phone.Tap("Move");
        }

        [Fact]
        public void PlayersFiveMakesTheComputerResign()
        {
            PlayersFive();
            AssertEndingAndReview("Congratulations, You Win!", 3, 1, 4, 1, 5, 1, 6, 1, 7, 1);
        }

        [Fact]
        public void ComputersFiveEndsWithTryAgain()
        {
            Start();
            // White gets four from (10, 12) to (13, 12) while Black's stones stand apart on x = 0;
            // the player's (2, 10) blocks neither end, so the computer's fifth stone is read back
            // from the last move.
            Play(0, 0, 10, 12, 0, 2, 11, 12, 0, 4, 12, 12, 0, 6, 13, 12);
            TapCell(2, 10);
            phone.Tap("Move");
            DropStoneMove five = ChessBoard.LastStoneMove();
            AssertEndingAndReview("Try Again!", 10, 12, 11, 12, 12, 12, 13, 12, five.X, five.Y);
        }

        [Fact]
        public void ForbiddenDoubleThreeEndsTheGameUnderTheRule()
        {
            Start(forbiddenMoves: true);
            // (3, 11) makes a three on the row y = 11 with (1, 11) and (2, 11), and one on the
            // column x = 3 with (3, 9) and (3, 10); those five stones flash.
            Play(1, 11, 14, 0, 2, 11, 14, 2, 3, 9, 14, 4, 3, 10, 14, 6);
            TapCell(3, 11);
            phone.Tap("Move");
            AssertEndingAndReview("You Made A Forbidden Move!", 1, 11, 2, 11, 3, 11, 3, 9, 3, 10);
        }

        [Fact]
        public void ReviewStepsBackAndForwardThroughTheMoves()
        {
            PlayersFive();
            phone.Tap("OK");
            Image last = ChessBoard.StoneArray[7, 1].IMG;
            Image before = ChessBoard.StoneArray[6, 1].IMG;
            phone.Tap(Arrow(0));
            Assert.Equal(Visibility.Collapsed, last.Visibility);
            Assert.False(phone.GameOver.IsBegun);
            phone.Tap(Arrow(1));
            Assert.Equal(Visibility.Collapsed, ChessBoard.StoneArray[0, 7].IMG.Visibility);
            phone.Tap(Arrow(2));
            Assert.Equal(Visibility.Visible, ChessBoard.StoneArray[0, 7].IMG.Visibility);
            Assert.Equal(Visibility.Collapsed, last.Visibility);
            phone.Tap(Arrow(3));
            Assert.Equal(Visibility.Visible, last.Visibility);
            Assert.Equal(Visibility.Visible, before.Visibility);
            // a jump to move 9, (6, 1), then a step back
            ChessBoard.GoToMove(9);
            phone.Tap(Arrow(0));
            Assert.Equal(Visibility.Collapsed, before.Visibility);
            ChessBoard.GoToMove(11);
            Assert.Equal(Visibility.Visible, before.Visibility);
        }

        [Fact]
        public void UndoTakesBackTheReplyAndThePlayersStone()
        {
            Start();
            DropStoneMove reply = ChessBoard.LastStoneMove();
            TapCell(0, 14);
            phone.Tap("Move");
            Assert.Equal(4, Stones());
            // Undo takes back two stones, the player's at (0, 14) and the computer's answer, going
            // from 4 to 2.
            phone.Tap("Undo");
            Assert.Equal(2, Stones());
            Assert.Null(ChessBoard.StoneArray[0, 14]);
            Assert.Same(reply, ChessBoard.LastStoneMove());
        }

        [Fact]
        public void ExchangeLetsTheComputerPlayThePlayersTurn()
        {
            Start(white: true);
            phone.Tap("Exchange");
            Assert.Equal(2, Stones());
            // Exchange has the computer play White's move in the player's place, so White's stone
            // joins the centre one.
            Assert.Equal(StoneColor.White, ChessBoard.LastStoneMove().Color);
        }

        [Fact]
        public void NewOpensTheSettingsDialogAgain()
        {
            Start();
            phone.Tap("New");
            Assert.True(phone.IsOpen("GameSettingDialog"));
        }
    }
}
