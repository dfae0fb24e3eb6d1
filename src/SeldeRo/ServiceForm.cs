/*
 * Shows the indicator's serial number for editing and passes a new value to saveSerialNumber when
 * the user confirms.
 */
using System;
using System.Windows.Forms;

namespace SeldeRo
{
    public partial class ServiceForm : Form
    {
        FuelIndicator FI;
        public ServiceForm(FuelIndicator Indicator)
        {
            InitializeComponent();
            FI = Indicator;
            SerialNumber.Text = FI.serial.ToString();
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // All ten mask digits are required. A value above int.MaxValue, such as 3000000000,
            // fails parsing, and the form stays open without saving.
            if (SerialNumber.MaskCompleted)
            {
                int NewSN;
                if (!int.TryParse(SerialNumber.Text, out NewSN)) return;
                FI.saveSerialNumber(NewSN);
                Close();
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
