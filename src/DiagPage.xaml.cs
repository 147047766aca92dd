/*
 * Lets the user switch the device's USB configuration between a default and a serial mode, then
 * moves to the restart screen. On arrival, RefreshItems loads the engine groups through the shared
 * bridge and fetches the items of group 50. It maps the first item's text to a mode and ticks the
 * matching radio button. The Set button writes the chosen text back into that same item, flags it
 * modified and sends the group to the engine; success navigates to ResetWaitPage. Set does nothing
 * until RefreshItems has filled gGroup and ftdBridge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyreLia.Resources;

using LorsaRex.Runtime;

namespace LorsaRex.Views
{
    public partial class DiagPage : PhoneApplicationPage
    {
        /// <summary>
        /// Engine group whose first item holds the USB configuration name.
        /// </summary>
        private const Int32 SET_USB_MODE_GROUP_ID = 50;

        private LorsaRexGroup gGroup;
        private LorsaRexCellularBridge ftdBridge;
        private enum UsbMode { USB_MODE_DEFAULT = 0, USB_MODE_SERIAL, USB_MODE_INVALID };
        /// <summary>
        /// Static, so the last known mode survives leaving and re-creating the page; it starts as
        /// invalid until the engine has been read.
        /// </summary>
        private static Int32 usbMode = (Int32)UsbMode.USB_MODE_INVALID;

        public DiagPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called only after GetUsbMode, so any value other than the two known modes, including the
        /// initial invalid one, shows the error text and leaves both buttons as they were.
        /// </summary>
        private void UpdatePage()
        {
            MessageArea.Text = "";
            // Check USB Mode	

            switch (usbMode)  
            {  
                case (Int32)UsbMode.USB_MODE_DEFAULT:  
                    RB_default.IsChecked = true;
                    break;  
                case (Int32)UsbMode.USB_MODE_SERIAL: 
                    RB_serial.IsChecked = true;
                    break;  
                default:  
                    MessageArea.Text = "Engine returned unknown USB mode";
                    break;  
            }  
        }

        /// <summary>
        /// Clears a stale status or error message as soon as the user picks another mode.
        /// </summary>
        private void RbClick(object sender, RoutedEventArgs e)
        {
            MessageArea.Text = "";
        }

        // "Set" Button Handler
        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            // The mode is set to default before the null check, so a press before loading finishes
            // leaves usbMode at default.
            usbMode = (Int32)UsbMode.USB_MODE_DEFAULT;
            MessageArea.Text = "";
            if (null == gGroup || null == gGroup.Items) return;
            // If neither button is checked, the item keeps the value read from the engine and is
            // still sent below.
            if (RB_default.IsChecked == true)
            {
                usbMode = (Int32)UsbMode.USB_MODE_DEFAULT;
                gGroup.Items[0].Value = "RetailConfig";
            }
            else if (RB_serial.IsChecked == true)
            {
                usbMode = (Int32)UsbMode.USB_MODE_SERIAL;
                gGroup.Items[0].Value = "SerialCompositeConfig";
            }

            // apply to engine now.
            try
            {
                // Flagged on every press, even when the chosen value matches the one read from the
                // engine.
                gGroup.Items[0].IsValueModified = true;
                int nErr = ftdBridge.SetGroup(gGroup);
                // A non-zero return from SetGroup keeps the user on this page with a manual-reboot
                // hint.
                if (nErr != 0)
                {
                    MessageArea.Text = "System reset failed. Please reboot device manually.";
                }
                else
                {
                    string uriStr = "/CyreLia;component/Views/ResetWaitPage.xaml";
                    // No action parameter is passed, so ResetWaitPage keeps the message text from
                    // its layout.
                    this.NavigationService.Navigate(new Uri(uriStr, UriKind.Relative));
                }
            }
            catch (Exception)
            {
                MessageArea.Text = "System reset failed. Please reboot device manually.";
            }

        }

        // capture whether this device is using default usb drivers or not
        private void GetUsbMode(LorsaRexGroup group)
        {
            // Only the first item is examined, and a null group or item list leaves usbMode
            // unchanged. Example: "SerialCompositeConfig" gives USB_MODE_SERIAL, and any unknown
            // text gives USB_MODE_INVALID.
            if (null != group && null != group.Items)
            {
                if (group.Items[0].Value == "RetailConfig")
                    usbMode = (Int32)UsbMode.USB_MODE_DEFAULT;
                else if (group.Items[0].Value == "SerialCompositeConfig")
                    usbMode = (Int32)UsbMode.USB_MODE_SERIAL;
                else
                    usbMode = (Int32)UsbMode.USB_MODE_INVALID;
            }
        }

        // Load data for the ViewModel Items
        private async void RefreshItems()
        {
            // Runs as async void, so the caller continues before loading ends, and any exception
            // from the bridge is caught and shown in place of the mode.
            try
            {
                ftdBridge = LorsaRexCellularBridge.GetInstance();
                await ftdBridge.GetGroupsAsync();
                // If group 50 is not found, no items are fetched and the radio buttons stay unset.
                gGroup = ftdBridge.GroupFromId(SET_USB_MODE_GROUP_ID);
                if (null != gGroup)
                {
                    await ftdBridge.GetItemsAsync(gGroup, false);
                    GetUsbMode(gGroup);
                    UpdatePage();
                }
            }
            catch (Exception ex)
            {
                MessageArea.Text = "Reading the USB mode failed: " + ex.Message;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Not awaited, so the back-stack check below runs while the engine query is still
            // pending.
            RefreshItems();
            if (NavigationService.CanGoBack)
            {
                // When the last entry in BackStack comes from the launcher's MainPage, the most
                // recent back entry is removed, which changes where the back key leads from here.
                string strSource = NavigationService.BackStack.Last<JournalEntry>().Source.OriginalString;
                string Target = "/Launcher;component/MainPage.xaml";
                if (strSource != null && strSource.Contains(Target))
                {
                    this.NavigationService.RemoveBackEntry();
                }
            }
        }
    }
}
