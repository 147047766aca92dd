/*
 * Holds the screen shown while the device restarts. A message is chosen by the "action" query
 * value and the back key is disabled. Once the page gets focus, it enters an endless spin loop so
 * the user cannot interact further.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Threading;

namespace LorsaRex.Views
{
    public partial class ResetWaitPage : PhoneApplicationPage
    {

        public ResetWaitPage()
        {
            InitializeComponent();
        }

        private void FreezeDeviceFunc()
        {
            SpinWait sp = new SpinWait();
            bool freeze = true;
            // freeze is never changed, so the loop runs until the process ends; it runs on the
            // thread that raised OnGotFocus, so no further UI events are handled.
            while (freeze == true)
            {
                //freeze device
                sp.SpinOnce();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            FreezeDeviceFunc();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling every back press keeps the user on this page.
            e.Cancel = true;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            // "rtn" gives the reset text and "SCRTN" gives the plain reboot text; any other or
            // missing action leaves the layout's text, and the comparisons are case-sensitive.
            if (NavigationContext.QueryString.ContainsKey("action") && NavigationContext.QueryString["action"].Equals("rtn"))
            {
                this.textBlockMsg.Text = "Phone shutdown is in progress...\n Phone will reboot and reset.";
            }
            else if (NavigationContext.QueryString.ContainsKey("action") && NavigationContext.QueryString["action"].Equals("SCRTN"))
            {
                this.textBlockMsg.Text = "Phone shutdown is in progress...\n Your device will reboot.";

            }
        }
    }
}
