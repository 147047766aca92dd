/*
 * Resets the phone to factory defaults after the user confirms a warning. OnNavigatedTo asks
 * first: Cancel ends the app, and OK starts RefreshItems. RefreshItems loads the groups, fetches
 * the items of group 60 and calls Trigger_RTN. Trigger_RTN flags the first item modified, sends
 * the group, and uses the bridge's operation status to choose between an error message and
 * ResetWaitPage with action=rtn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using LorsaRex.Runtime;

namespace LorsaRex.Views
{
    public partial class RtnPage : PhoneApplicationPage
    {
        /// <summary>
        /// Engine group whose first item triggers the return to factory state.
        /// </summary>
        private const Int32 RETURN_TO_FACTORY_GROUP_ID = 60;

        LorsaRexGroup gGroup;
        LorsaRexCellularBridge ftdBridge;

        public RtnPage()
        {
            InitializeComponent();
        }

        private void Trigger_RTN()
        {
            // The item's value stays as read from the engine; only the modified flag is set.
            LorsaRexItem ftdItem = gGroup.Items[0];
            ftdItem.IsValueModified = true;
            ftdBridge.SetGroup(gGroup);
            // The return value of SetGroup is not used; success is judged from GetOperationResult.
            Int32 nErr = ftdBridge.GetOperationResult();
            if (0 != nErr)
            {
                MessageArea.Text = "Phone reset failed. Please reset device manually.";
            }
            else
            {
                string uriStr = "/CyreLia;component/Views/ResetWaitPage.xaml?action=rtn";
                this.NavigationService.Navigate(new Uri(uriStr, UriKind.Relative));
            }
        }

        // Load data for the ViewModel Items
        private async void RefreshItems()
        {
            // Any exception here, including one from Trigger_RTN, is caught and shown as a failed
            // reset.
            try
            {
                ftdBridge = LorsaRexCellularBridge.GetInstance();
                await ftdBridge.GetGroupsAsync();
                gGroup = ftdBridge.GroupFromId(RETURN_TO_FACTORY_GROUP_ID);
                await ftdBridge.GetItemsAsync(gGroup, false);
                Trigger_RTN();  
            }
            catch (Exception)
            {
                MessageArea.Text = "Phone reset failed. Please reset device manually.";
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            this.LayoutRoot.Visibility = System.Windows.Visibility.Visible;
            MessageBoxResult Result = MessageBox.Show("This operation will reset your phone to factory defaults. All personal information will be lost. Do you want to continue?", "WARNING:", MessageBoxButton.OKCancel);
            if (Result == MessageBoxResult.OK)
            {
               RefreshItems();
            }
            else
            {
                // Cancel closes the whole application rather than navigating back.
                Application.Current.Terminate();

            }
        }
    }
}
