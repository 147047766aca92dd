/*
 * Shows the LTE records that the engine reports in one item of a chosen group. OnNavigatedTo reads
 * the group id from the query string, and UpdatePageContent fetches that group's items through the
 * shared bridge. UpdateDataContext splits the text of item 125 into records of four
 * comma-separated fields and binds them as an LTEAvailableModel. Unlike the other pages, this one
 * makes no GetGroupsAsync call before GroupFromId.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyreLia.Resources;

using LorsaRex.Runtime;
using LorsaRex.ViewModels;

namespace LorsaRex.Views
{
    public partial class LTEAvailableViewPage : PhoneApplicationPage
    {
        private const char TOKEN_SEPARATOR = ',';
        private const char LTE_RECORD_SEPARATOR = ';';
        /// <summary>
        /// Only the item with this id is parsed; every other item in the group is ignored.
        /// </summary>
        private const Int32 LTE_AVAILABLE_ITEM_ID = 125;

        public LTEAvailableViewPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs as async void and shows any exception in a message box, so a failed query leaves
        /// the previous DataContext in place.
        /// </summary>
        private async void UpdatePageContent(Int32 groupid)
        {
            try
            {
                LorsaRexCellularBridge service = LorsaRexCellularBridge.GetInstance();
                LorsaRexGroup group = service.GroupFromId(groupid);
                // An unknown id gives null, and the page is then left without a model.
                if (null != group)
                {
                    // we need to query the engine to populate the list of items.
                    await service.GetItemsAsync(group, false);
                    UpdateDataContext(group);
                }
            }
            catch (Exception ex) 
            {
                MessageBox.Show("Fetching LTE records failed: " + ex.Message);
            }
        }

        private void UpdateDataContext(LorsaRexGroup group)
        {
            LTEAvailableModel model = new LTEAvailableModel();
            String value = "";
            // If several items carry id 125, all of them append records to the same model.
            foreach (LorsaRexItem item in group.Items)
            {
                if (item.Id == LTE_AVAILABLE_ITEM_ID)
                {
                    value = item.Value;
                    if (null != value)
                    {
                        // Example: "a,b,c,d;e,f;;" yields the records "a,b,c,d" and "e,f"; the
                        // empty pieces are removed here.
                        String []records = value.Split(new char[] { LTE_RECORD_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                        if (null == records) break;
                        foreach (String record in records)
                        {
                            // Whitespace-only records such as " " survive RemoveEmptyEntries and
                            // are dropped here.
                            if (record.Trim() != "")
                            {
                                String[] tokens = record.Split(new char[] { TOKEN_SEPARATOR }, StringSplitOptions.None);
                                if (null != tokens)
                                {
                                    // Records without exactly four fields, like "e,f" above, are
                                    // skipped without a message; StringSplitOptions.None keeps
                                    // empty fields, so "a,,c,d" still counts as four.
                                    if (tokens.Length == 4)
                                    {

                                        model.AddRecord(tokens[0], tokens[1], tokens[2], tokens[3]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The model is assigned even when nothing matched, which gives an empty list.
            this.DataContext = model;
        }

        /// <summary>
        /// When navigated to, we are passed the group id to view.
        /// We will use this information to query the engine and update the list.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            //we will query for the group now.
            String value;
            Int32 groupindex = -1;
            if (NavigationContext.QueryString.TryGetValue("groupid", out value))
            {
                // -1 remains only when the key is absent; a present but non-numeric value makes
                // TryParse set groupindex to 0.
                Int32.TryParse(value, out groupindex);
            }
            UpdatePageContent(groupindex);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }
    }
}
