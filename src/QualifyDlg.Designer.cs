namespace MagicCells
{
    partial class QualifyDlg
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
            this.QualifyType = new System.Windows.Forms.ComboBox();
            this.Measures = new System.Windows.Forms.ComboBox();
            this.Value = new System.Windows.Forms.TextBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.QualifyLevel = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelLevel = new System.Windows.Forms.Label();
            this.labelMeasure = new System.Windows.Forms.Label();
            this.labelValue = new System.Windows.Forms.Label();
            this.QualifyOperator = new System.Windows.Forms.ComboBox();
            this.checkBoxSubtotals = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // QualifyType
            // 
            this.QualifyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.QualifyType.FormattingEnabled = true;
            this.QualifyType.Location = new System.Drawing.Point(12, 27);
            this.QualifyType.Name = "QualifyType";
            this.QualifyType.Size = new System.Drawing.Size(154, 21);
            this.QualifyType.TabIndex = 0;
            // 
            // Measures
            // 
            this.Measures.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Measures.FormattingEnabled = true;
            this.Measures.Location = new System.Drawing.Point(12, 125);
            this.Measures.Name = "Measures";
            this.Measures.Size = new System.Drawing.Size(154, 21);
            this.Measures.TabIndex = 2;
            // 
            // Value
            // 
            this.Value.Location = new System.Drawing.Point(12, 174);
            this.Value.Name = "Value";
            this.Value.Size = new System.Drawing.Size(154, 20);
            this.Value.TabIndex = 4;
            // 
            // closeButton
            // 
            this.closeButton.ForeColor = System.Drawing.Color.Blue;
            this.closeButton.Location = new System.Drawing.Point(91, 229);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 5;
            this.closeButton.Text = ThisAddIn.str("Sluiten");
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // QualifyLevel
            // 
            this.QualifyLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.QualifyLevel.FormattingEnabled = true;
            this.QualifyLevel.Location = new System.Drawing.Point(12, 76);
            this.QualifyLevel.Name = "QualifyLevel";
            this.QualifyLevel.Size = new System.Drawing.Size(154, 21);
            this.QualifyLevel.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = ThisAddIn.str("Type");
            // 
            // labelLevel
            // 
            this.labelLevel.AutoSize = true;
            this.labelLevel.ForeColor = System.Drawing.Color.Blue;
            this.labelLevel.Location = new System.Drawing.Point(9, 59);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.Size = new System.Drawing.Size(41, 13);
            this.labelLevel.TabIndex = 6;
            this.labelLevel.Text = ThisAddIn.str("Niveau");
            // 
            // labelMeasure
            // 
            this.labelMeasure.AutoSize = true;
            this.labelMeasure.ForeColor = System.Drawing.Color.Blue;
            this.labelMeasure.Location = new System.Drawing.Point(8, 108);
            this.labelMeasure.Name = "labelMeasure";
            this.labelMeasure.Size = new System.Drawing.Size(49, 13);
            this.labelMeasure.TabIndex = 7;
            this.labelMeasure.Text = ThisAddIn.str("Kengetal");
            // 
            // labelValue
            // 
            this.labelValue.AutoSize = true;
            this.labelValue.ForeColor = System.Drawing.Color.Blue;
            this.labelValue.Location = new System.Drawing.Point(9, 157);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new System.Drawing.Size(45, 13);
            this.labelValue.TabIndex = 8;
            this.labelValue.Text = ThisAddIn.str("Waarde");
            // 
            // QualifyOperator
            // 
            this.QualifyOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.QualifyOperator.FormattingEnabled = true;
            this.QualifyOperator.Items.AddRange(new object[] {
            ">",
            "<",
            ">=",
            "<=",
            "=",
            "<>"});
            this.QualifyOperator.Location = new System.Drawing.Point(12, 174);
            this.QualifyOperator.Name = "QualifyOperator";
            this.QualifyOperator.Size = new System.Drawing.Size(38, 21);
            this.QualifyOperator.TabIndex = 3;
            this.QualifyOperator.Visible = false;
            // 
            // checkBoxSubtotals
            // 
            this.checkBoxSubtotals.AutoSize = true;
            this.checkBoxSubtotals.Location = new System.Drawing.Point(11, 202);
            this.checkBoxSubtotals.Name = "checkBoxSubtotals";
            this.checkBoxSubtotals.Size = new System.Drawing.Size(70, 17);
            this.checkBoxSubtotals.TabIndex = 9;
            this.checkBoxSubtotals.Text = ThisAddIn.str("Subtotals");
            this.checkBoxSubtotals.UseVisualStyleBackColor = true;
            this.checkBoxSubtotals.CheckedChanged += new System.EventHandler(this.checkBoxSubtotals_CheckedChanged);
            // 
            // QualifyDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(227, 239, 255);
            this.ClientSize = new System.Drawing.Size(178, 294);
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxSubtotals);
            this.Controls.Add(this.QualifyOperator);
            this.Controls.Add(this.labelValue);
            this.Controls.Add(this.labelMeasure);
            this.Controls.Add(this.labelLevel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.QualifyLevel);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.Value);
            this.Controls.Add(this.Measures);
            this.Controls.Add(this.QualifyType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QualifyDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = ThisAddIn.str("Kwalificatie instellingen");
            this.TopMost = true;
            this.Load += new System.EventHandler(this.QualifyDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox QualifyType;
        private System.Windows.Forms.ComboBox Measures;
        private System.Windows.Forms.TextBox Value;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.ComboBox QualifyLevel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelLevel;
        private System.Windows.Forms.Label labelMeasure;
        private System.Windows.Forms.Label labelValue;
        private System.Windows.Forms.ComboBox QualifyOperator;
        private System.Windows.Forms.CheckBox checkBoxSubtotals;
    }
}
