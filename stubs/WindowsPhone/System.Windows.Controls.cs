// Stand-in for the Windows Phone SDK (Silverlight's System.Windows.Controls): the controls that
// DragonFive's pages use, as plain properties, events and lists. Each child knows its Parent, a
// tap on a button raises Click, and a RadioButton unchecks the others of its GroupName.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set { content = value; Adopt(value, this); }
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set { content = value; Adopt(value, this); }
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly DependencyObject owner;

        internal UIElementCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            FrameworkElement.Adopt(item, owner);
        }

        protected override void RemoveItem(int index)
        {
            FrameworkElement.Adopt(this[index], null);
            base.RemoveItem(index);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
    }

    public class Canvas : Panel
    {
        /// <summary>
        /// An unset Left or Top reads as null in this stub, where Silverlight gives 0.
        /// </summary>
        public static readonly DependencyProperty LeftProperty = new DependencyProperty();

        public static readonly DependencyProperty TopProperty = new DependencyProperty();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Border : FrameworkElement
    {
        private UIElement child;

        public UIElement Child
        {
            get { return child; }
            set { child = value; Adopt(value, this); }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        internal override void OnTap(Point position)
        {
            DependencyObject root = this;
            while ((root as FrameworkElement).Parent != null)
            {
                root = (root as FrameworkElement).Parent;
            }
            Uncheck(root);
            IsChecked = true;
            RaiseClick();
        }

        private void Uncheck(DependencyObject element)
        {
            RadioButton other = element as RadioButton;
            // Every RadioButton with the same GroupName anywhere under the root is unchecked,
            // buttons with no GroupName included; in Silverlight, buttons with no GroupName group
            // only with the others in the same parent.
            if (other != null && other.GroupName == GroupName)
            {
                other.IsChecked = false;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Uncheck(VisualTreeHelper.GetChild(element, i));
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        internal override void OnTap(Point position)
        {
            RaiseClick();
        }

        internal void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
        }
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        internal override void OnTap(Point position)
        {
            IsChecked = IsChecked != true;
            RaiseClick();
        }
    }

    public class Popup : FrameworkElement
    {
        // Open popups show above the page, in the order they were opened.
        internal static readonly List<Popup> Open = new List<Popup>();
        private UIElement child;

        public UIElement Child
        {
            get { return child; }
            set { child = value; Adopt(value, this); }
        }

        public bool IsOpen
        {
            get { return Open.Contains(this); }
            set
            {
                Open.Remove(this);
                if (value)
                {
                    Open.Add(this);
                }
            }
        }

        public double VerticalOffset { get; set; }

        public double HorizontalOffset { get; set; }
    }
}
