/*
 * Reads report names from Reports.xml in the configured location into a sorted list, enables Open
 * only while an entry is selected, and on Open or double-click stores that name and closes with
 * OK; Close returns Cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;

namespace MagicCells
{
    /// <summary>
    /// Lets the Report Architect open one of the custom reports (reports marked with a custom
    /// element in Reports.xml, kept in Reports\Custom); after OK report holds its name.
    /// </summary>
    public partial class OpenReport : Form
    {
        public String report;

        public OpenReport(ReportPane pane)
        {
            this.InitializeComponent();
        }

        public void SetMagicSheet(MagicSheetArea magicSheet)
        {
        }

        private void OpenReport_Load(object sender, EventArgs e)
        {
            global::MagicCells.Properties.Settings settings = new global::MagicCells.Properties.Settings();
            string file = settings.location + @"\Reports.xml";
            // Without the file, the list stays empty and Open stays disabled.
            if (!File.Exists(file))
            {
                return;
            }
            XPathNavigator nav;
            // XPathDocument loads the whole stream into memory, so the file is closed before the
            // names are read.
            using (FileStream stream = File.OpenRead(file))
            {
                nav = new XPathDocument(stream).CreateNavigator();
            }
            // Only reports with a custom child count; empty names are skipped, and two reports
            // both named "Sales" give one entry.
            foreach (XPathNavigator name in nav.Select("/content/reportcluster/report[custom]/name"))
            {
                if (name.Value.Length > 0 && !this.listReports.Items.Contains(name.Value))
                {
                    this.listReports.Items.Add(name.Value);
                }
            }
        }

        private void listReports_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.buttonOpen.Enabled = (this.listReports.SelectedIndex >= 0);
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            // A double-click on the list can arrive with nothing selected, so this guard keeps
            // report unset.
            if (this.listReports.SelectedIndex < 0)
            {
                return;
            }
            this.report = (string)this.listReports.SelectedItem;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
