using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Game.Five;
using Microsoft.Phone.Controls;
using Xunit;

namespace DragonFive.Tests
{
    /// <summary>
    /// Drives the app as the phone's part does: launch, taps, then the dispatcher's queue.
    /// </summary>
    internal class Phone
    {
        public readonly App App;

        // A phone with no saved game or settings and an empty board, the app launched.
        public Phone()
        {
            IsolatedStorageSettings.ApplicationSettings.Clear();
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Deleting the file means the board loaded at launch starts empty.
                if (storage.FileExists("currentGame.xml")) storage.DeleteFile("currentGame.xml");
            }
            foreach (Popup popup in VisualTreeHelper.GetOpenPopups())
            {
                popup.IsOpen = false;
            }
            ChessBoard.Mode = GameMode.PlayMode;
            ChessBoard.SetBackGroundImage(new Canvas());
            ChessBoard.ResetMoves();
            ExaminedPattern.UseBanRules = false;
            App = Example.Program.Launch();
            // Drains whatever the launch queued before the constructor returns.
            Run();
        }

        public PhoneApplicationPage Page { get { return (PhoneApplicationPage)App.RootFrame.Content; } }

        public void Run()
        {
            App.RootFrame.Dispatcher.ProcessQueue();
        }

        // The page's elements, then those of each open popup.
        public IEnumerable<DependencyObject> Elements()
        {
            return Tree(Page).Concat(VisualTreeHelper.GetOpenPopups().SelectMany(Tree));
        }

        private static IEnumerable<DependencyObject> Tree(DependencyObject element)
        {
            // Depth-first and pre-order: each element comes before its children, in child index
            // order.
            return new[] { element }.Concat(Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element))
                .SelectMany(i => Tree(VisualTreeHelper.GetChild(element, i))));
        }

        public T Named<T>(string name) where T : FrameworkElement
        {
            // First throws if no element of that type carries the name.
            return Elements().OfType<T>().First(e => e.Name == name);
        }

        public void Tap(UIElement element, double x = 0, double y = 0)
        {
            element.Tap(new Point(x, y));
            Run();
        }

        // Taps the button or radio button that shows this text.
        public void Tap(string content)
        {
            Tap(Elements().OfType<ContentControl>().First(e => (string)e.Content == content));
        }

        public void Back()
        {
            App.RootFrame.GoBack();
            Run();
        }

        public Storyboard GameOver { get { return (Storyboard)Page.FindName("gameOver"); } }

        // The game-over storyboard is begun on exactly these stones.
        public void AssertFlashing(IEnumerable<Image> stones)
        {
            Assert.True(GameOver.IsBegun);
            // Sorting both sides by hash code lets the comparison ignore the order in which the
            // animations were added.
            Assert.Equal(stones.OrderBy(i => i.GetHashCode()),
                GameOver.Children.Select(c => c.GetValue(Storyboard.TargetProperty)).OrderBy(i => i.GetHashCode()));
        }

        public bool IsOpen(string dialog)
        {
            // Matches by the child's type name, so "GameOverMessageBox" is true for any of the
            // three result dialogs.
            return VisualTreeHelper.GetOpenPopups().Any(p => p.Child.GetType().Name == dialog);
        }
    }
}
