namespace MagicCells
{
    partial class MagicTreeFilter
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeFilter = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeFilter
            // 
            this.treeFilter.BackColor = System.Drawing.Color.FromArgb(227, 239, 255);
            this.treeFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeFilter.HideSelection = false;
            this.treeFilter.Name = "treeFilter";
            this.treeFilter.TabIndex = 0;
            this.treeFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeFilter_KeyDown);
            // 
            // MagicTreeFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(250, 300);
            this.Controls.Add(this.treeFilter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MagicTreeFilter";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.Deactivate += new System.EventHandler(this.MagicTreeFilter_Deactivate);
            this.VisibleChanged += new System.EventHandler(this.MagicTreeFilter_VisibleChanged);
            this.ResumeLayout(false);
        }

        internal System.Windows.Forms.TreeView treeFilter;
    }
}
