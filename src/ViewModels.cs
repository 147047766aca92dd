/*
 * View models that the pages bind their lists to. GroupModel holds the groups that ReadPage lists,
 * each a GroupViewItem shown by name and opened by id. LTEAvailableModel holds the four-field LTE
 * records that LTEAvailableViewPage lists.
 */
using System;
using System.Collections.ObjectModel;

using LorsaRex.Runtime;

namespace LorsaRex.ViewModels
{
    public class GroupModel
    {
        public ObservableCollection<GroupViewItem> Groups { get; } = new ObservableCollection<GroupViewItem>();
    }

    public class GroupViewItem
    {
        public GroupViewItem(LorsaRexGroup group)
        {
            Id = group.Id;
            Name = group.Name;
        }

        public Int32 Id { get; private set; }

        public String Name { get; private set; }

        public override String ToString()
        {
            return Name;
        }
    }

    public class LTEAvailableModel
    {
        public ObservableCollection<LTERecord> Records { get; } = new ObservableCollection<LTERecord>();

        public void AddRecord(String a, String b, String c, String d)
        {
            Records.Add(new LTERecord { Fields = new String[] { a, b, c, d } });
        }
    }

    public class LTERecord
    {
        public String[] Fields { get; set; }

        public override String ToString()
        {
            return String.Join(", ", Fields);
        }
    }
}
