// Stand-in for the Windows Phone framework (assembly Microsoft.Phone): the controls and the page that
// the pages, their XAML and the launcher stand-in use, and one type in each namespace that the pages
// import and use nothing from.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    /// <summary>
    /// Imitates the phone's controls only as far as the pages and the launcher use them; a list
    /// box's Items is rebuilt from ItemsSource on every read, and Focus always calls OnGotFocus.
    /// </summary>
    public class Control : FrameworkElement
    {
        // Gives the control focus, as the phone does once it shows a page.
        public void Focus()
        {
            OnGotFocus(new RoutedEventArgs());
        }

        protected internal virtual void OnGotFocus(RoutedEventArgs e)
        {
        }
    }

    public class Grid : FrameworkElement
    {
    }

    public class StackPanel : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
        public String Text { get; set; }
    }

    public class TextBox : Control
    {
        public String Text { get; set; }
    }

    public class ButtonBase : Control
    {
        public Object Content { get; set; }

        public event RoutedEventHandler Click;

        // A tap on the screen.
        public virtual void Tap()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class RadioButton : ButtonBase
    {
        public String GroupName { get; set; }

        public Nullable<Boolean> IsChecked { get; set; } = false;

        // Checks this button and unchecks the others of its group beside it, then clicks.
        public override void Tap()
        {
            // Only sibling buttons under the same parent with the same GroupName are unchecked
            // here, whereas the platform groups radio buttons by GroupName across the whole page.
            foreach (RadioButton other in Parent.Children.OfType<RadioButton>().Where(b => b.GroupName == GroupName))
            {
                other.IsChecked = false;
            }
            IsChecked = true;
            base.Tap();
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(Object sender, SelectionChangedEventArgs e);

    public class ListBox : Control
    {
        private Int32 gSelectedIndex = -1;

        public IEnumerable ItemsSource { get; set; }

        public String DisplayMemberPath { get; set; }

        public event SelectionChangedEventHandler SelectionChanged;

        public List<Object> Items
        {
            get { return null == ItemsSource ? new List<Object>() : ItemsSource.Cast<Object>().ToList(); }
        }

        public Object SelectedItem
        {
            get { return gSelectedIndex < 0 ? null : Items[gSelectedIndex]; }
        }

        public Int32 SelectedIndex
        {
            get { return gSelectedIndex; }
            set
            {
                if (value == gSelectedIndex) return;
                gSelectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : System.Windows.Controls.Control
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public static class SystemTray
    {
    }
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
    }
}
