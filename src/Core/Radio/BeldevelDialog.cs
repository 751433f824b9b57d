using System;
using System.Windows.Forms;

namespace DorteRa.Core.Radio
{
    /// <summary>
    /// Lets the user pick one of the Mufi stations of BaseBeldevelGeter by name, frequency and id.
    /// </summary>
    public partial class BeldevelDialog : Form
    {
        public BeldevelDialog(BaseBeldevelGeter geter)
        {
            InitializeComponent();
            foreach (BaseBeldevelGeter.BeldevelStation station in BaseBeldevelGeter._stations)
            {
                ListViewItem item = listView1.Items.Add(station.Name);
                item.SubItems.Add(station.Freq.ToString());
                item.SubItems.Add(station.ID);
                item.Tag = station;
            }
        }

        /// <summary>
        /// The id of the selected station, or null when none is selected; setting an id that is
        /// not in the table clears the selection.
        /// </summary>
        public string SelectID
        {
            get
            {
                if (listView1.SelectedItems.Count == 0)
                {
                    return null;
                }
                return ((BaseBeldevelGeter.BeldevelStation)listView1.SelectedItems[0].Tag).ID;
            }
            set
            {
                foreach (ListViewItem item in listView1.Items)
                {
                    item.Selected = ((BaseBeldevelGeter.BeldevelStation)item.Tag).ID == value;
                    if (item.Selected)
                    {
                        item.EnsureVisible();
                    }
                }
            }
        }
    }
}
