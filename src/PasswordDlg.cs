using System;
using System.Windows.Forms;

namespace MagicCells
{
    /// <summary>
    /// Asks for the password that locks the reports; after OK wachtwoord holds it.
    /// </summary>
    public partial class PasswordDlg : Form
    {
        public String wachtwoord;

        public PasswordDlg()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// An empty password would not lock anything, so OK waits for one.
        /// </summary>
        private void textBoxPw_TextChanged(object sender, EventArgs e)
        {
            this.buttonOK.Enabled = (this.textBoxPw.Text.Length > 0);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.wachtwoord = this.textBoxPw.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
