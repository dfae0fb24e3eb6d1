/*
 * Lets the user pick an XML calibration export, parses it into a CalTable and shows how many
 * tables and points were read and the reported error, then copies the points into one or both tank
 * calibration arrays of the indicator. SetFIObj must run before the form is shown, because Load
 * opens the file dialog at once and parsing reads FI.calRowsCount.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace SeldeRo
{
    public partial class OmnicommImportForm : Form
    {
        /// <summary>
        /// Indicator whose calibration arrays and tank volumes the import overwrites; set only
        /// through SetFIObj.
        /// </summary>
        FuelIndicator FI;
        /// <summary>
        /// Parsed data from the last chosen file; it stays null until a file is picked, and until
        /// then the run button does nothing.
        /// </summary>
        CalTable CT;
        public OmnicommImportForm()
        {
            InitializeComponent();
        }

        public void SetFIObj(ref FuelIndicator FuelInd)
        {
            FI = FuelInd; 
        }

        private void SelectFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog OFD = new OpenFileDialog();
            OFD.Filter = "Omnicomm LLS monitor file (*.xml)|*.xml";

            if (OFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FileFullPath.Text = OFD.FileName;

                // The file is decoded as windows-1251 text, and XmlResolver is cleared so that no
                // external resources are resolved while loading.
                StreamReader sr = new StreamReader(OFD.FileName, Encoding.GetEncoding("windows-1251"));
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                using (sr) xd.Load(sr);

                CT = new CalTable(FI.calRowsCount);
                CT.loadOmnicommLLSMonitorXML(xd);

                // With zero tables the loop body never runs and the labels keep their old text. A
                // second figure follows a slash only when the second table has rows, so 12 and 10
                // points show as "12/10".
                for (int CalTablePos = 0; CalTablePos < CT.CalTablesCount; CalTablePos++)
                {
                    ImportAccuracy.Text =  "Погрешность импорта, л: " + CT.Accuracy[0].ToString();
                    ImportAccuracy.Text += CT.SourceRowsCount[1] == 0 ? "" : ("/" + CT.Accuracy[1].ToString());

                    CalRowsCount.Text =  "Считано точек тарировки: " + CT.SourceRowsCount[0].ToString();
                    CalRowsCount.Text += CT.SourceRowsCount[1] == 0 ? "" : ("/" + CT.SourceRowsCount[1].ToString());
                    
                    CalTablesCount.Text = "Количество тарировочных таблиц: " + CT.CalTablesCount.ToString();
                } 
            }          
        }

        private void StartImport_Click(object sender, EventArgs e)
        {
            if (CT == null) return;

            if (ImportToSecondTank.Checked) FI.ClearCalTable(ref FI.cal1);
            if (ImportToFirstTank.Checked) FI.ClearCalTable(ref FI.cal0);

            // A file with one table feeds both tanks. The second slot takes the first table's
            // arrays, so tank 1 gets the same points as tank 0.
            if (CT.CalTablesCount == 1 && ImportToSecondTank.Checked)
            {
                CT.x[1] = CT.x[0];
                CT.y[1] = CT.y[0];
                CT.CalTablesCount = 2;
            }

            // The continue statements skip unchecked tanks. Column 0 takes x values and column 1
            // takes y values. With auto volume on, the tank volume becomes the largest y copied;
            // for example, y values 0, 20 and 55 give 55.
            for (int TankNumber = 0; TankNumber < 2; TankNumber++)
            {
                switch (TankNumber)
                {
                    case 0:
                        if (!ImportToFirstTank.Checked) continue;
                        if (AutoTankVolume.Checked)  FI.fuelTank[0] = 0;

                        for (int i = 0; i < FI.calRowsCount; i++)
                        {
                            FI.cal0[i,0] = CT.x[0][i];
                            FI.cal0[i,1] = CT.y[0][i];

                            if (AutoTankVolume.Checked && FI.cal0[i, 1] > FI.fuelTank[0]) FI.fuelTank[0] = FI.cal0[i, 1];
                        }
                        break;
                    
                    case 1:
                        if (!ImportToSecondTank.Checked) continue;
                        if (AutoTankVolume.Checked)  FI.fuelTank[1] = 0;

                        for (int i = 0; i < FI.calRowsCount; i++)
                        {
                            FI.cal1[i,0] = CT.x[1][i];
                            FI.cal1[i,1] = CT.y[1][i];

                            if (AutoTankVolume.Checked && FI.cal1[i, 1] > FI.fuelTank[1]) FI.fuelTank[1] = FI.cal1[i, 1];
                        }
                        break;
                }
            }
            Close();
        }

        private void OmnicommImportForm_Load(object sender, EventArgs e)
        {
            // With no path chosen yet, opening the form starts file selection straight away.
            if (FileFullPath.Text == "")  SelectFileButton_Click(null, null);
        }

        private void Close_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
