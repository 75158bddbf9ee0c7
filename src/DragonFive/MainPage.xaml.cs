/*
 * The start page: one button opens GamePlayPage for a new game and another resumes the saved one.
 * Two more handlers open the phone's e-mail composer and the store review page.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace DragonFive
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        private void NewGameButton_Click(object sender, RoutedEventArgs e)
        {
            // Navigate only starts navigation, so the isNewGame flag written right after is in
            // place when GamePlayPage.OnNavigatedTo reads it. True makes that page open its
            // settings popup.
            NavigationService.Navigate(new Uri("/GamePlayPage.xaml", UriKind.Relative));
            IsolatedStorageSettings.ApplicationSettings["isNewGame"] = true;
        }

        private void ResumeButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/GamePlayPage.xaml", UriKind.Relative));
            // False makes GamePlayPage skip the settings popup and continue the loaded board.
            IsolatedStorageSettings.ApplicationSettings["isNewGame"] = false;

        }

        private void email_Click(object sender, EventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            emailComposeTask.To = "support@example.com";
            emailComposeTask.Subject = "";
            emailComposeTask.Body = "";

            emailComposeTask.Show();
        }

        private void rate_Click(object sender, EventArgs e)
        {
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();

            marketplaceReviewTask.Show();
        }
    }
}
