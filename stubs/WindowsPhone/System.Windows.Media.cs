// Stand-in for the Windows Phone SDK (Silverlight's System.Windows.Media): image sources, the
// storyboard that keeps whether it is begun and what its children target, and VisualTreeHelper,
// which the phone's part walks to show the screen. Nothing is drawn or animated.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace System.Windows.Media
{
    public class ImageSource
    {
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return Children(reference).Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return Children(reference)[childIndex];
        }

        public static IEnumerable<Popup> GetOpenPopups()
        {
            return Popup.Open.ToArray();
        }

        /// <summary>
        /// Gives an element's content or children directly, while Silverlight's visual tree runs
        /// through template parts, where a Button's string Content appears as elements; here a
        /// string Content gives no child.
        /// </summary>
        private static List<UIElement> Children(DependencyObject reference)
        {
            List<UIElement> children = new List<UIElement>();
            object child = null;
            if (reference is Panel) children.AddRange((reference as Panel).Children);
            else if (reference is ContentControl) child = (reference as ContentControl).Content;
            else if (reference is UserControl) child = (reference as UserControl).Content;
            else if (reference is Border) child = (reference as Border).Child;
            else if (reference is Popup) child = (reference as Popup).Child;
            if (child is UIElement) children.Add(child as UIElement);
            return children;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }

        public RepeatBehavior RepeatBehavior { get; set; }
    }

    public class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetProperty = new DependencyProperty();

        public static readonly DependencyProperty TargetPropertyProperty = new DependencyProperty();

        public List<Timeline> Children { get; } = new List<Timeline>();

        public bool IsBegun { get; private set; }

        public void Begin()
        {
            IsBegun = true;
        }

        public void Stop()
        {
            IsBegun = false;
        }

        public static void SetTarget(Timeline element, DependencyObject value)
        {
            element.SetValue(TargetProperty, value);
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.SetValue(TargetPropertyProperty, path);
        }
    }

    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
    }

    public class DiscreteObjectKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }

        public object Value { get; set; }
    }

    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }

        public static implicit operator KeyTime(TimeSpan timeSpan)
        {
            KeyTime keyTime = new KeyTime();
            keyTime.TimeSpan = timeSpan;
            return keyTime;
        }
    }

    public struct RepeatBehavior
    {
        /// <summary>
        /// Forever equals default(RepeatBehavior), which is also what an unset
        /// Timeline.RepeatBehavior holds here; in Silverlight the default is one iteration.
        /// </summary>
        public static readonly RepeatBehavior Forever = new RepeatBehavior();
    }
}
