using System;
using System.Windows.Forms;

namespace DorteRa.Core.Radio
{
    /// <summary>
    /// Asks for the station code the Nikkan Sports feed takes, four digits such as 0054.
    /// </summary>
    public partial class NikkanSportsDialog : Form
    {
        public NikkanSportsDialog()
        {
            InitializeComponent();
        }

        public string SelectID
        {
            get { return formTextBox_ID.Text; }
            set { formTextBox_ID.Text = value; }
        }
    }
}
