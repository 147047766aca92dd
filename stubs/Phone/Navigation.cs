// Stand-in for the Windows Phone framework (assembly Microsoft.Phone), namespace
// System.Windows.Navigation: the app's journal, shared by its pages, with the back key of the phone.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationContext
    {
        public IDictionary<String, String> QueryString { get; } = new Dictionary<String, String>();
    }

    public class JournalEntry
    {
        internal PhoneApplicationPage Page;

        public Uri Source { get; internal set; }
    }

    public sealed class NavigationService
    {
        // Most recent first, as the phone lists it.
        private readonly List<JournalEntry> gBackStack = new List<JournalEntry>();
        private JournalEntry gCurrent;

        public Uri CurrentSource
        {
            get { return gCurrent?.Source; }
        }

        // The page shown; null for a URI with no XAML behind it, such as the launcher's own page.
        public Object Content
        {
            get { return gCurrent?.Page; }
        }

        public Boolean CanGoBack
        {
            get { return 0 < gBackStack.Count; }
        }

        public IEnumerable<JournalEntry> BackStack
        {
            get { return gBackStack; }
        }

        public JournalEntry RemoveBackEntry()
        {
            JournalEntry entry = gBackStack[0];
            gBackStack.RemoveAt(0);
            return entry;
        }

        // "/Assembly;component/path.xaml?query": the page left stays in the back stack.
        public void Navigate(Uri source)
        {
            String[] parts = source.OriginalString.Split('?', 2);
            PhoneApplicationPage page = (PhoneApplicationPage)Application.CreatePage(parts[0]);
            if (null != gCurrent)
            {
                gCurrent.Page?.OnNavigatedFrom(new NavigationEventArgs());
                gBackStack.Insert(0, gCurrent);
            }
            gCurrent = new JournalEntry { Source = source, Page = page };
            if (null != page)
            {
                page.NavigationService = this;
                page.NavigationContext = new NavigationContext();
                foreach (String[] pair in parts.Skip(1).SelectMany(q => q.Split('&')).Select(p => p.Split('=', 2)))
                {
                    page.NavigationContext.QueryString[pair[0]] = Uri.UnescapeDataString(pair.Length > 1 ? pair[1] : "");
                }
                page.OnNavigatedTo(new NavigationEventArgs());
            }
        }

        // Unless the page cancels it, goes back to the previous page, or ends the app when there is none.
        public void PressBackKey()
        {
            CancelEventArgs e = new CancelEventArgs();
            gCurrent.Page?.OnBackKeyPress(e);
            if (e.Cancel) return;
            if (!CanGoBack)
            {
                Application.Current.Terminate();
                return;
            }
            gCurrent.Page?.OnNavigatedFrom(new NavigationEventArgs());
            gCurrent = RemoveBackEntry();
            gCurrent.Page?.OnNavigatedTo(new NavigationEventArgs());
        }
    }
}
