using System;
using System.Windows.Forms;

namespace MagicCells
{
    /// <summary>
    /// A dialog to inform the user to wait
    /// </summary>
    public partial class WaitDlg : Form
    {
        /// <summary>
        /// NativeWindow class enables Hwnd communication between MagicAddin and the dialog
        /// </summary>
        private NativeWindow xlWindow;

        public WaitDlg()
        {
            InitializeComponent();
        }

        private void label1_Click(object sender, EventArgs e)
        {
        }
        
        public void Show(int hwnd, string text)
        {
            labelWait.Text = text;
            if (xlWindow != null)
            {
                // Releases the handle from the previous Show first.
                this.Hide(); 
            }
            xlWindow = new NativeWindow();
            xlWindow.AssignHandle((IntPtr)hwnd);
            // Owned by the host window, so it stays above it.
            base.Show(xlWindow);
            this.Refresh();
        }
        
        /// <summary>
        /// Hides Form.Hide; calls through a Form reference skip the release.
        /// </summary>
        public new void Hide()
        {
            if (xlWindow != null)
            {
                xlWindow.ReleaseHandle();
                xlWindow = null;
            }
            base.Hide();
        }
    }
}
