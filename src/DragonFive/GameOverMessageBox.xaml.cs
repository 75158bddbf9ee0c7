/*
 * A popup body that shows a settable message and raises GameOver when its confirm handler runs,
 * leaving the listening page to decide what follows. Nothing is raised when no handler is
 * attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DragonFive
{
    public partial class GameOverMessageBox : UserControl
    {
        public GameOverMessageBox()
        {
            InitializeComponent();
        }

        public string Message
        {
            set
            {
                msg.Text = value;
            }
        }

        private void Comfirm_MouseLeftButtonDown(object sender, RoutedEventArgs args)
        {
            if (GameOver != null)
            {
                GameOver(this, args);
            }
        }

        public event EventHandler<RoutedEventArgs> GameOver;

    }
}
