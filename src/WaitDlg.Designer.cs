namespace MagicCells
{
    partial class WaitDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelWait = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelWait
            // 
            this.labelWait.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.labelWait.Location = new System.Drawing.Point(12, 9);
            this.labelWait.Name = "labelWait";
            this.labelWait.Size = new System.Drawing.Size(174, 62);
            this.labelWait.TabIndex = 0;
            this.labelWait.Text = ThisAddIn.str("Please wait ...");
            this.labelWait.UseWaitCursor = true;
            this.labelWait.Click += new System.EventHandler(this.label1_Click);
            // 
            // WaitDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(198, 80);
            this.Controls.Add(this.labelWait);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.Name = "WaitDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = ThisAddIn.str("Wait");
            this.UseWaitCursor = true;
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.Label labelWait;
    }
}
