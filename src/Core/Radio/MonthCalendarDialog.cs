/*
 * Shows a borderless month calendar sized to its calendar and exposes the selected day as Date.
 * Clicking a day or pressing Enter raises DateSelected and closes the form, and the form also
 * closes as soon as it loses activation.
 */
using System;
using System.Windows.Forms;

namespace DorteRa.Core.Radio
{
    public partial class MonthCalendarDialog : Form
    {
        public event EventHandler DateSelected;

        public MonthCalendarDialog()
        {
            InitializeComponent();
        }

        private void MonthCalendarDialog_Load(object sender, EventArgs e)
        {
            this.Size = monthCalendar1.Size;
        }

        public DateTime Date
        {
            get { return monthCalendar1.SelectionStart; }
            set { monthCalendar1.SelectionStart = value; }
        }

        private void MonthCalendarDialog_Deactivate(object sender, EventArgs e)
        {
            // Close is posted with BeginInvoke instead of being called directly, so it runs after
            // the current event handler has returned.
            BeginInvoke(new MethodInvoker(Close));
        }

        private void monthCalendar1_DateSelected(object sender, DateRangeEventArgs e)
        {
            if (DateSelected != null)
            {
                DateSelected(this, new EventArgs());
            }
            BeginInvoke(new MethodInvoker(Close));
        }

        private void monthCalendar1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                if (DateSelected != null)
                {
                    DateSelected(this, new EventArgs());
                }
                BeginInvoke(new MethodInvoker(Close));
            }
        }
    }
}
