/*
 * Checks launch and the main page: each test builds its own phone, taps a button or menu item, and
 * looks at the page shown, whether the settings dialog is open, or what the phone printed.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Phone.Shell;
using Xunit;

namespace DragonFive.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void LaunchShowsTheMainPageInTheFrame()
        {
            Phone phone = new Phone();
            Assert.IsType<MainPage>(phone.Page);
            Assert.Same(phone.App.RootFrame, phone.App.RootVisual);
        }

        [Fact]
        public void NewGameOpensTheGamePageWithTheSettingsDialog()
        {
            Phone phone = new Phone();
            phone.Tap("New Game");
            Assert.IsType<GamePlayPage>(phone.Page);
            Assert.True(phone.IsOpen("GameSettingDialog"));
        }

        [Fact]
        public void ResumeOpensTheGamePageWithoutTheDialog()
        {
            Phone phone = new Phone();
            phone.Tap("Resume");
            Assert.IsType<GamePlayPage>(phone.Page);
            Assert.False(phone.IsOpen("GameSettingDialog"));
        }

        [Fact]
        public void EmailComposesAMessageToSupport()
        {
            Assert.Contains("email composer: To: support@example.com", TapMenu("email"));
        }

        [Fact]
        public void RateOpensTheStoreReviewPage()
        {
            Assert.Contains("store review page of DragonFive", TapMenu("rate"));
        }

        // What the phone printed for the tap on the app bar's menu item.
        private static string TapMenu(string text)
        {
            Phone phone = new Phone();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Output is captured only during the tap and put back in finally, so later output
            // still reaches the console when the tap throws.
            Console.SetOut(output);
            try
            {
                // The item is found by its text; First throws when none matches.
                phone.Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().First(i => i.Text == text).Tap();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
