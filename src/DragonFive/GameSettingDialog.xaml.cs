/*
 * Collects the settings for a new game and hands them to StartGame subscribers as a
 * GameStartEventArgs; cancel just closes the popup that contains the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Game.Five;
using System.Windows.Controls.Primitives;

namespace DragonFive
{
    public partial class GameSettingDialog : UserControl
    {
        public event EventHandler<GameStartEventArgs> StartGame;

        public GameSettingDialog()
        {
            InitializeComponent();
        }

        void OnCancelButtonClick(object sender, RoutedEventArgs args)
        {
            // Expects the dialog to sit directly inside a Popup; any other parent leaves p null.
            Popup p = this.Parent as Popup;
            p.IsOpen = false;
        }

        /// <summary>
        /// Builds nothing when no one listens. An empty name becomes Unknown, and anything other
        /// than a checked black button yields white.
        /// </summary>
        void OnStartButtonClick(object sender, RoutedEventArgs args)
        {
            if (StartGame != null)
            {
                GameStartEventArgs game = new GameStartEventArgs();
                game.PlayerName = playerName.Text;
                if (checkBanRules.IsChecked == true)
                {
                    game.ApplyBanRules = true;
                }
                else
                {
                    game.ApplyBanRules = false;
                }

                if (string.IsNullOrEmpty(game.PlayerName))
                {
                    game.PlayerName = "Unknown";
                }
                if (BlackRadioButton.IsChecked == true)
                {
                    game.PlayerColor = StoneColor.Black;
                }
                else
                {
                    game.PlayerColor = StoneColor.White;
                }
                StartGame(this, game);
            }
        }
    }
}
