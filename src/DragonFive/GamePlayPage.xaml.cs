/*
 * Hosts a game of five in a row between the player and an AI engine, with a start-settings popup
 * and three game-over popups. Game state lives in ChessBoard and in application settings under
 * PlayerName, PlayerColor, GameMode and isNewGame: OnNavigatedFrom saves the board, and
 * OnNavigatedTo reloads it and runs InitGame. A dropped player stone queues engine.Play on the
 * dispatcher. The answer returns through OnComputerMove into CheckComputerMove, which may open a
 * game-over popup. Confirming that popup switches to review mode, where the arrow buttons step
 * through the moves.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Game.Five;

namespace DragonFive
{
    public partial class GamePlayPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        public GamePlayPage()
        {
            InitializeComponent();
            InitEnvi();
        }
        /// <summary>
        /// Built once in InitEnvi and afterwards only opened or closed. Each of the three game-over
        /// popups holds a GameOverMessageBox whose confirm leads to OnGameOver.
        /// </summary>
        private Popup GameSettings = new Popup();
        private Popup GameWinDialog = new Popup();
        private Popup GameWinByRuleDialog = new Popup();
        private Popup GameLoseDialog = new Popup();

        /// <summary>
        /// One engine per page; its RaiseComputerMove event is subscribed once, in InitEnvi.
        /// </summary>
        private FiveGameAIEngine engine = new FiveGameAIEngine();
        /// <summary>
        /// The app-wide settings store, the same one OnGameStart also writes through
        /// IsolatedStorageSettings.ApplicationSettings.
        /// </summary>
        private IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// Shown as the name of whichever side the engine plays.
        /// </summary>
        private static string EngineName = "Dragon 1.0";
        /// <summary>
        /// Handles the settings dialog's start request. It resets the board in play mode, places
        /// the opening stone at cursor (7, 7), stores the chosen name, colour and mode, and closes
        /// the popup. isNewGame is set true here and only turns false when the page is navigated
        /// away from.
        /// </summary>
        private void OnGameStart(object sender, GameStartEventArgs args)
        {
            IsolatedStorageSettings.ApplicationSettings["isNewGame"] = true; 
            IsolatedStorageSettings.ApplicationSettings["GameMode"] = GameMode.PlayMode;
             
            ClearGameOverAnimation();
            submitButton.IsEnabled = true;
            withdrawButton.IsEnabled = true;
            newGameButton.IsEnabled = true;
            chessboard.IsHitTestVisible = true;
            crosscursor.Visibility = Visibility.Visible;
            ChessBoard.Mode = GameMode.PlayMode;
            ChessBoard.ResetMoves();
            ChessBoard.ResetCursor(7, 7);
            // The opening stone goes down before the player's colour is looked at.
            ChessBoard.DropStoneAtCursor();

            ExaminedPattern.UseBanRules = args.ApplyBanRules;
            userSettings["PlayerName"] = args.PlayerName;
            userSettings["PlayerColor"] = args.PlayerColor;
            userSettings["GameMode"] = ChessBoard.Mode;
            ShowPlayers();
            GameSettings.IsOpen = false;
            // Only a black player gets an engine reply queued here, so for a white player the
            // centre stone stands as the first move and the player answers it.
            if (args.PlayerColor == StoneColor.Black)
            {
                // Queued on the dispatcher rather than called directly, so the engine runs after
                // this handler has returned.
                Dispatcher.BeginInvoke(engine.Play);
            }
        }

        /// <summary>
        /// Reads the name and colour back from settings and writes the name onto the label matching
        /// the player's colour. The cast needs a stored PlayerColor, which InitEnvi ensures.
        /// </summary>
        private void ShowPlayers()
        {
            StoneColor color = (StoneColor)userSettings["PlayerColor"];
            string playerName = userSettings["PlayerName"] as string;
            
            if (color == StoneColor.Black)
            {
                black_player.Text = playerName;
                white_player.Text = EngineName;
            }
            else
            {
                black_player.Text = EngineName;
                white_player.Text = playerName;
            }
            
        }

        /// <summary>
        /// Runs once, from the constructor. It adds the defaults that ShowPlayers reads without
        /// checking, builds the four popups, and attaches the board and cursor images before
        /// loading the saved board.
        /// </summary>
        private void InitEnvi()
        {
            if (userSettings.Contains("PlayerName") == false)
            {
                userSettings.Add("PlayerName", "Unknown");
            }

            if (userSettings.Contains("PlayerColor") == false)
            {
                userSettings.Add("PlayerColor", StoneColor.Black);
            }
            
            GameSettingDialog dialog1 = new GameSettingDialog();
            dialog1.StartGame += OnGameStart;
            GameSettings.Child = dialog1;
            GameSettings.VerticalOffset = 20;
            GameOverMessageBox box1 = new GameOverMessageBox();
            box1.Message = "Congratulations, You Win!";
            box1.GameOver += OnGameOver;
            GameWinDialog.Child = box1;
            GameWinDialog.VerticalOffset = 100;
            GameWinDialog.HorizontalOffset = 0;
            GameOverMessageBox box2 = new GameOverMessageBox();
            box2.Message = "Try Again!";
            box2.GameOver += OnGameOver;
            GameLoseDialog.Child = box2;
            GameLoseDialog.VerticalOffset = 100;
            GameLoseDialog.HorizontalOffset = 0;

            GameOverMessageBox box3 = new GameOverMessageBox();
            box3.Message = "You Made A Forbidden Move!";
            box3.GameOver += OnGameOver;
            GameWinByRuleDialog.Child = box3;
            GameWinByRuleDialog.VerticalOffset = 100;
            GameWinByRuleDialog.HorizontalOffset = 0;

            ChessBoard.SetBackGroundImage(chessboard);
            ChessBoard.SetCursorImage(crosscursor);
            ChessBoard.Load();
            ShowPlayers();
            engine.RaiseComputerMove += OnComputerMove;
        }

        /// <summary>
        /// Closes any game-over popup and sets the controls for the stored GameMode, which counts
        /// as play mode when missing. In review mode the pattern of the last move blinks, and board
        /// input, submit, withdraw and the cursor are turned off.
        /// </summary>
        private void InitGame()    //基本的初始化
        {
            GameWinDialog.IsOpen = false;
            GameLoseDialog.IsOpen = false;
            GameWinByRuleDialog.IsOpen = false;


            newGameButton.IsEnabled = true;
            GameMode mode = GameMode.PlayMode;
            if (userSettings.TryGetValue<GameMode>("GameMode", out mode) == false)
            {
                mode = GameMode.PlayMode;
            }
            ChessBoard.Mode = mode;

            if (ChessBoard.Mode == GameMode.ReviewMode)  //当此时皮质呢GAME REVIEW模式下时候的初始化
            {
                ChessBoard.ResetReviewMove();
                ExaminedPattern lastPattern = FiveGameAIEngine.FindExamedPatternOfLastMove();

                CreateGameOverAnimation(lastPattern);
                submitButton.IsEnabled = false;
                withdrawButton.IsEnabled = false;
                chessboard.IsHitTestVisible = false;
                crosscursor.Visibility = Visibility.Collapsed;
            }
            else
            {
                submitButton.IsEnabled = true;
                withdrawButton.IsEnabled = true;
                chessboard.IsHitTestVisible = true;
                crosscursor.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs when a game-over popup is confirmed. It closes all three popups, locks input,
        /// switches to review mode and stores it, rewinds review, and blinks the last move's
        /// pattern when there is a move. It also re-enables the page that CheckComputerMove
        /// disabled while the popup was open.
        /// </summary>
        private void OnGameOver(object sender, RoutedEventArgs args)
        {
            GameWinDialog.IsOpen = false;
            GameLoseDialog.IsOpen = false;
            GameWinByRuleDialog.IsOpen = false;
            submitButton.IsEnabled = false;
            withdrawButton.IsEnabled = false;
            chessboard.IsHitTestVisible = false;
            crosscursor.Visibility = Visibility.Collapsed;
            ChessBoard.Mode = GameMode.ReviewMode;
            userSettings["GameMode"] = ChessBoard.Mode;
            ChessBoard.ResetReviewMove();

            DropStoneMove lastMove = ChessBoard.LastStoneMove();
   
            if (lastMove != null)
            {
                CreateGameOverAnimation(lastMove.Pattern);
            }
            this.IsEnabled = true;
        }

        /// <summary>
        /// Re-enables the page first; CheckComputerMove may disable it again when the move ends the
        /// game.
        /// </summary>
        private void OnComputerMove(object sender, ComputerMoveEventArg args)
        {
            this.IsEnabled = true;
            CheckComputerMove(args.Move);
        }

        private void Tap_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas parent = sender as Canvas;
            ChessBoard.MoveCursorTo(e.GetPosition(parent));
        }

        /// <summary>
        /// A DropStoneMove is placed, and a pattern with MaxValidLength above 4 (five or more)
        /// means the player lost. A ResignMove opens the win popup and a WinByBanRuleMove the
        /// forbidden-move popup. GameMode is stored as review before OnGameOver runs, so a reload
        /// in between still lands in review mode. Any other move type changes nothing.
        /// </summary>
        public void CheckComputerMove(IMove move)
        {
            if (move is DropStoneMove)
            {
                DropStoneMove dropMove = move as DropStoneMove;
                ChessBoard.DropStone(dropMove);

                if (dropMove.Pattern.MaxValidLength > 4)
                {
                    userSettings["GameMode"] = GameMode.ReviewMode;
                    this.IsEnabled = false;
                    GameLoseDialog.IsOpen = true;
                }
            }
            else if (move is ResignMove)
            {
                userSettings["GameMode"] = GameMode.ReviewMode;
                this.IsEnabled = false;
                GameWinDialog.IsOpen = true;
            }
            else if (move is WinByBanRuleMove)
            {
                userSettings["GameMode"] = GameMode.ReviewMode;
                this.IsEnabled = false;
                GameWinByRuleDialog.IsOpen = true;
            }
        }

        /// <summary>
        /// Queues the engine only when the stone was actually placed; a refused drop leaves the
        /// turn with the player.
        /// </summary>
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (ChessBoard.DropStoneAtCursor() == false)
            {
                return;
            }
            Dispatcher.BeginInvoke(engine.Play);
        }

        /// <summary>
        /// Makes each image of the pattern blink: visible at 0 ms, collapsed at 500 ms, repeating
        /// every 1 s, so each cycle is half shown and half hidden. The storyboard is cleared first
        /// so repeated calls do not stack animations. A null pattern or no images leaves it stopped
        /// and empty.
        /// </summary>
        private void CreateGameOverAnimation(ExaminedPattern ep)
        {
            ClearGameOverAnimation();
            if (ep == null) return;
            List<Image> images = ep.GetImages();
            if (images.Count < 1) return;
            foreach (Image image in images)
            {
                ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();

                DiscreteObjectKeyFrame k1 = new DiscreteObjectKeyFrame();
                k1.KeyTime = TimeSpan.FromSeconds(0);
                k1.Value = "Visible";
                DiscreteObjectKeyFrame k2 = new DiscreteObjectKeyFrame();
                k2.KeyTime = TimeSpan.FromMilliseconds(500);
                k2.Value = "Collapsed";
                animation.KeyFrames.Add(k1);
                animation.KeyFrames.Add(k2);
                animation.Duration = new Duration(new TimeSpan(0, 0, 1));
                animation.RepeatBehavior = RepeatBehavior.Forever;

                // Each animation is added to the storyboard and targeted at its image's Visibility
                // before the single Begin call below.
                this.gameOver.Children.Add(animation);
                Storyboard.SetTargetProperty(animation, new PropertyPath("Visibility"));
                Storyboard.SetTarget(animation, image);
            }
            gameOver.Begin();
        }

        private void ClearGameOverAnimation()
        {
            gameOver.Stop();
            gameOver.Children.Clear();
        }

        /// <summary>
        /// Only reopens the settings popup; the board is reset when the dialog raises StartGame.
        /// </summary>
        private void Restart_Click(object sender, RoutedEventArgs e)
        {
            GameSettings.IsOpen = true;
        }

        /// <summary>
        /// One press calls Withdraw twice; in review mode the button does nothing.
        /// </summary>
        private void Withdraw_Click(object sender, RoutedEventArgs e)
        {
            if (ChessBoard.Mode == GameMode.PlayMode)
            {
                ChessBoard.Withdraw();
                ChessBoard.Withdraw();
            }
        }

        /// <summary>
        /// Queues the engine with no player stone dropped first.
        /// </summary>
        private void Exchage_Click(object sender, RoutedEventArgs e)
        {
             Dispatcher.BeginInvoke(engine.Play);
        }

        /// <summary>
        /// In play mode the four arrows move the cursor. In review mode they stop the blinking, Up
        /// and Left step back, and Right and Down step forward.
        /// </summary>
        private void Up_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ChessBoard.Mode == GameMode.PlayMode)
            {
                ChessBoard.CursorMoveUp();
            }
            else
            {
                gameOver.Stop();
                ChessBoard.ReviewLastMove();
            }
        }

        private void Left_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ChessBoard.Mode == GameMode.PlayMode)
            {
                ChessBoard.CursorMoveLeft();
            }
            else
            {
                gameOver.Stop();
                ChessBoard.ReviewLastMove();
            }
        }

        private void Right_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ChessBoard.Mode == GameMode.PlayMode)
            {
                ChessBoard.CursorMoveRight();
            }
            else
            {
                gameOver.Stop();
                ChessBoard.ReviewNextMove();
            }
        }

        private void Down_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ChessBoard.Mode == GameMode.PlayMode)
            {
                ChessBoard.CursorMoveDown();
            }
            else
            {
                gameOver.Stop();
                ChessBoard.ReviewNextMove();
            }
        }

        /// <summary>
        /// Tapping the cursor works the same way as the submit button.
        /// </summary>
        private void crosscursor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ChessBoard.DropStoneAtCursor() == false)
            {
                return;
            }
            Dispatcher.BeginInvoke(engine.Play);
        }

        /// <summary>
        /// Reloads the saved board and restores the mode each time the page is shown. isNewGame,
        /// which counts as true when missing, decides whether the settings popup opens; MainPage
        /// sets it from its buttons.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            bool isNewGame;
            if (userSettings.TryGetValue<bool>("isNewGame", out isNewGame) == false)
            {
                isNewGame = true;
            }
            ChessBoard.Load();           //载入今次的棋盘
            InitGame();
            newGameButton.IsEnabled = true;

            if (isNewGame)
            {
                GameSettings.IsOpen = true;//开启游戏的设置界面
            }
            else
            {
                GameSettings.IsOpen = false;
            }
             
        }

        /// <summary>
        /// Closes every popup, marks the game as not new so the next visit resumes it, and saves
        /// the board.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            GameSettings.IsOpen = false;
            GameWinDialog.IsOpen = false;
            GameWinByRuleDialog.IsOpen = false;
            GameLoseDialog.IsOpen = false;

            base.OnNavigatedFrom(e);
            userSettings["isNewGame"] = false;
            ChessBoard.Save();
        }
    }
}
