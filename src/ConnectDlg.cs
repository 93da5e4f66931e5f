using System;
using System.Windows.Forms;

namespace MagicCells
{
    /// <summary>
    /// Asks for the Analysis Services server and database; the caller sets both before showing
    /// and reads them back after OK.
    /// </summary>
    public partial class ConnectDlg : Form
    {
        public String server;
        public String db;

        public ConnectDlg()
        {
            this.InitializeComponent();
        }

        private void ConnectDlg_Load(object sender, EventArgs e)
        {
            this.textBoxServer.Text = this.server;
            this.textBoxDb.Text = this.db;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.server = this.textBoxServer.Text.Trim();
            this.db = this.textBoxDb.Text.Trim();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
