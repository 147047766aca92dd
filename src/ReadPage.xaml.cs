/*
 * Lists engine groups of one kind and opens a detail page for the group the user taps.
 * OnNavigatedTo takes the group kind and an editable flag from the query string. UpdateGroups then
 * refreshes the group list through the shared bridge, and UpdateDataContext filters it by id range
 * into a GroupModel bound to GroupListBox. Selecting an entry navigates to DetailsPage with the
 * group id and the editable flag. Pressing back on this page calls DeInit on the shared bridge
 * instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Resources;
using Microsoft.Phone.Controls;

using LorsaRex.Runtime;

namespace LorsaRex.Views
{
    public partial class ReadPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set from the "group" query value; only "data" and "debug" select any groups, so any
        /// other value shows an empty list.
        /// </summary>
        private String gGroupType = "";
        /// <summary>
        /// Not reset on navigation, so if "editable" is missing, the value from an earlier visit to
        /// this page instance remains.
        /// </summary>
        private Boolean gEditMode = false;

        public ReadPage()
        {
            InitializeComponent();
        }

        // Populate the "Cellular" UI with the engine-based items.
        // Okay now we are updating the UI. Pass the model's methods to the UI
        // to re-populate all available data.
        private void UpdateDataContext()
        {
            LorsaRex.ViewModels.GroupModel model = new ViewModels.GroupModel();

            // setup already created the support for constructing models. All we need to do is enumerate the groups
            // and use proper group IDs to assign.

            LorsaRexCellularBridge service = LorsaRexCellularBridge.GetInstance();
            LorsaRexGroup[] groups = service.Groups;
            // A null Groups array still produces an empty model below.
            if (null != groups)
            {
                foreach (LorsaRexGroup group in groups)
                {
                    // Enum based on Action
                    if ((gGroupType.Equals("data")) && (null != group) && (group.Id > 19) && (group.Id < 28))
                    {
                        // For "data", only groups with ids 20 to 27 inclusive pass the test above.
                        model.Groups.Add(new LorsaRex.ViewModels.GroupViewItem(group));
                    }
                    else if ((gGroupType.Equals("debug")) && (null != group) && (group.Id > 0) && (group.Id < 10))
                    {
                        // For "debug", ids 1 to 9 inclusive pass; the string comparisons are
                        // case-sensitive, so "Data" matches neither branch.
                        model.Groups.Add(new LorsaRex.ViewModels.GroupViewItem(group));
                    }
                }
            }

            // Okay now add to the UI
            this.DataContext = model;
        }

        // Trigger the updateDataContext function to actually update the UI 
        // first we have to query for groups, the engine refreshes from its internal cache.
        private async void UpdateGroups()
        {
            try
            {
                LorsaRexCellularBridge service = LorsaRexCellularBridge.GetInstance();
                await service.GetGroupsAsync();
                // The status is read after the await and checked apart from any exception.
                Int32 nErr = service.GetOperationResult();
                if (0 != nErr)
                {
                    // Formatted as eight hex digits, for example 255 becomes "000000FF".
                    String Msg = "Fetching Groups failed: " + nErr.ToString("X8");
                    MessageBox.Show(Msg);
                }
                // Runs even after a non-zero status, so whatever groups the bridge holds are still
                // shown.
                UpdateDataContext();
            }
            // If any exception occurs, we will NOT update the UI.
            catch (Exception ex)
            {
                // Only this path skips UpdateDataContext, so the list keeps its previous content.
                String Msg = "Fetching Groups Failed: " + ex;
                MessageBox.Show(Msg);
            }
        }

        // Handle when the "Group" content is selected, allow user to navigate to
        // particular item to which they can change the value and/or see the options
        // available to that item.
        private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox selection = (sender as ListBox);
            // Resetting SelectedIndex to -1 at the end raises this handler again, and this check
            // ends that second call.
            if (selection.SelectedIndex < 0) return;

            LorsaRex.ViewModels.GroupViewItem item = selection.SelectedItem as LorsaRex.ViewModels.GroupViewItem;
            if (null != item)
            {
                String uriStr;
                // gEditMode is written as "True" or "False", giving for example
                // "...DetailsPage.xaml?id=22&editable=False".
                uriStr = "/CyreLia;component/Views/DetailsPage.xaml?id=" + item.Id + "&editable=" + gEditMode;
                this.NavigationService.Navigate(new Uri(uriStr, UriKind.Relative));
            }
            // Clearing the selection lets the same group be tapped again after returning.
            selection.SelectedIndex = -1;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            LorsaRexCellularBridge service = LorsaRexCellularBridge.GetInstance();
            // DeInit runs after the base handler, on every back press made on this page.
            service.DeInit();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            String value;
            gGroupType = "";
            if (NavigationContext.QueryString.TryGetValue("group", out value))
            {
                gGroupType = value;
            }

            value = "";
            if (NavigationContext.QueryString.TryGetValue("editable", out value))
            {
                // A value other than "true" or "false" in any letter case makes TryParse set
                // gEditMode to false.
                Boolean.TryParse(value, out gEditMode);
            }

            // Not awaited, so the back-stack cleanup below runs before the groups arrive.
            UpdateGroups();


            // clear any backoff, hack until we properly can cleanly restart. prior to this page this causes an issue with refocus after subpage.
            if (NavigationService.CanGoBack)
            {
                // When the last entry in BackStack comes from the launcher's MainPage, the most
                // recent back entry is removed.
                string strSource = NavigationService.BackStack.Last<JournalEntry>().Source.OriginalString;
                string Target = "/Launcher;component/MainPage.xaml";
                if (strSource != null&& strSource.Contains(Target))
                {
                    this.NavigationService.RemoveBackEntry();
                }
            }
        }
    }
}
