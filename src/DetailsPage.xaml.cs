/*
 * Lists the items of one engine group and shows the value of the item the user picks. OnNavigatedTo
 * takes the group id and an editable flag from the query string, and RefreshItems fetches that
 * group's items through the shared bridge. Only when editable is True are the value box and the Set
 * button shown; Set writes the typed text into the picked item, flags it modified and sends the
 * group to the engine.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using LorsaRex.Runtime;

namespace LorsaRex.Views
{
    public partial class DetailsPage : PhoneApplicationPage
    {
        private LorsaRexGroup gGroup;
        private LorsaRexItem gItem;
        private Boolean gEditMode = false;

        public DetailsPage()
        {
            InitializeComponent();
        }

        // Load the group's items into the list
        private async void RefreshItems(Int32 groupid)
        {
            try
            {
                LorsaRexCellularBridge service = LorsaRexCellularBridge.GetInstance();
                gGroup = service.GroupFromId(groupid);
                if (null != gGroup)
                {
                    await service.GetItemsAsync(gGroup, false);
                    this.DataContext = gGroup;
                }
            }
            catch (Exception ex)
            {
                MessageArea.Text = "Fetching the items failed: " + ex.Message;
            }
        }

        private void ItemListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageArea.Text = "";
            gItem = ItemListBox.SelectedItem as LorsaRexItem;
            if (null != gItem)
            {
                ValueArea.Text = gItem.Value;
                ValueBox.Text = gItem.Value;
            }
        }

        // "Set" Button Handler
        private void SetButton_Click(object sender, RoutedEventArgs e)
        {
            MessageArea.Text = "";
            if (null == gItem) return;
            gItem.Value = ValueBox.Text;
            gItem.IsValueModified = true;
            Int32 nErr = LorsaRexCellularBridge.GetInstance().SetGroup(gGroup);
            if (0 != nErr)
            {
                MessageArea.Text = "Setting the value failed: " + nErr.ToString("X8");
            }
            else
            {
                ValueArea.Text = gItem.Value;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            String value;
            Int32 groupid = -1;
            if (NavigationContext.QueryString.TryGetValue("id", out value))
            {
                Int32.TryParse(value, out groupid);
            }
            if (NavigationContext.QueryString.TryGetValue("editable", out value))
            {
                Boolean.TryParse(value, out gEditMode);
            }
            ValueBox.Visibility = gEditMode ? Visibility.Visible : Visibility.Collapsed;
            SetButton.Visibility = ValueBox.Visibility;
            RefreshItems(groupid);
        }
    }
}
