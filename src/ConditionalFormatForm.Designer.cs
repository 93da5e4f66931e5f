namespace MagicCells
{
    partial class MagicCells
    {
        partial class ConditionalFormatForm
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
                this.labelRow = new System.Windows.Forms.Label();
                this.comboBoxRow = new System.Windows.Forms.ComboBox();
                this.labelMeasure = new System.Windows.Forms.Label();
                this.comboBoxMeasure = new System.Windows.Forms.ComboBox();
                this.labelCurrent = new System.Windows.Forms.Label();
                this.CurrentValue = new System.Windows.Forms.TextBox();
                this.labelValue = new System.Windows.Forms.Label();
                this.textBoxValue = new System.Windows.Forms.TextBox();
                this.buttonOK = new System.Windows.Forms.Button();
                this.buttonCancel = new System.Windows.Forms.Button();
                this.SuspendLayout();
                // 
                // labelRow
                // 
                this.labelRow.AutoSize = true;
                this.labelRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.labelRow.ForeColor = System.Drawing.Color.Blue;
                this.labelRow.Location = new System.Drawing.Point(12, 15);
                this.labelRow.Name = "labelRow";
                this.labelRow.TabIndex = 6;
                this.labelRow.Text = ThisAddIn.str("Niveau");
                // 
                // comboBoxRow
                // 
                this.comboBoxRow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.comboBoxRow.Location = new System.Drawing.Point(12, 35);
                this.comboBoxRow.Name = "comboBoxRow";
                this.comboBoxRow.Size = new System.Drawing.Size(316, 21);
                this.comboBoxRow.TabIndex = 0;
                this.comboBoxRow.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
                // 
                // labelMeasure
                // 
                this.labelMeasure.AutoSize = true;
                this.labelMeasure.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.labelMeasure.ForeColor = System.Drawing.Color.Blue;
                this.labelMeasure.Location = new System.Drawing.Point(12, 62);
                this.labelMeasure.Name = "labelMeasure";
                this.labelMeasure.TabIndex = 7;
                this.labelMeasure.Text = ThisAddIn.str("Kengetal");
                // 
                // comboBoxMeasure
                // 
                this.comboBoxMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.comboBoxMeasure.Location = new System.Drawing.Point(12, 82);
                this.comboBoxMeasure.Name = "comboBoxMeasure";
                this.comboBoxMeasure.Size = new System.Drawing.Size(316, 21);
                this.comboBoxMeasure.TabIndex = 1;
                this.comboBoxMeasure.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
                // 
                // labelCurrent
                // 
                this.labelCurrent.AutoSize = true;
                this.labelCurrent.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.labelCurrent.ForeColor = System.Drawing.Color.Blue;
                this.labelCurrent.Location = new System.Drawing.Point(12, 109);
                this.labelCurrent.Name = "labelCurrent";
                this.labelCurrent.TabIndex = 8;
                this.labelCurrent.Text = ThisAddIn.str("Huidige standaardwaarde");
                // 
                // CurrentValue
                // 
                this.CurrentValue.Location = new System.Drawing.Point(12, 129);
                this.CurrentValue.Name = "CurrentValue";
                this.CurrentValue.ReadOnly = true;
                this.CurrentValue.Size = new System.Drawing.Size(316, 20);
                this.CurrentValue.TabStop = false;
                // 
                // labelValue
                // 
                this.labelValue.AutoSize = true;
                this.labelValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.labelValue.ForeColor = System.Drawing.Color.Blue;
                this.labelValue.Location = new System.Drawing.Point(12, 156);
                this.labelValue.Name = "labelValue";
                this.labelValue.TabIndex = 9;
                this.labelValue.Text = ThisAddIn.str("Standaardwaarde");
                // 
                // textBoxValue
                // 
                this.textBoxValue.Location = new System.Drawing.Point(12, 176);
                this.textBoxValue.Name = "textBoxValue";
                this.textBoxValue.Size = new System.Drawing.Size(316, 20);
                this.textBoxValue.TabIndex = 2;
                // 
                // buttonOK
                // 
                this.buttonOK.Enabled = false;
                this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.buttonOK.ForeColor = System.Drawing.Color.Blue;
                this.buttonOK.Location = new System.Drawing.Point(172, 216);
                this.buttonOK.Name = "buttonOK";
                this.buttonOK.Size = new System.Drawing.Size(75, 23);
                this.buttonOK.TabIndex = 3;
                this.buttonOK.Text = ThisAddIn.str("OK");
                this.buttonOK.UseVisualStyleBackColor = true;
                this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
                // 
                // buttonCancel
                // 
                this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.buttonCancel.ForeColor = System.Drawing.Color.Blue;
                this.buttonCancel.Location = new System.Drawing.Point(253, 216);
                this.buttonCancel.Name = "buttonCancel";
                this.buttonCancel.Size = new System.Drawing.Size(75, 23);
                this.buttonCancel.TabIndex = 4;
                this.buttonCancel.Text = ThisAddIn.str("Annuleren");
                this.buttonCancel.UseVisualStyleBackColor = true;
                // 
                // ConditionalFormatForm
                // 
                this.AcceptButton = this.buttonOK;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.BackColor = System.Drawing.Color.FromArgb(227, 239, 255);
                this.CancelButton = this.buttonCancel;
                this.ClientSize = new System.Drawing.Size(344, 256);
                this.Controls.Add(this.buttonCancel);
                this.Controls.Add(this.buttonOK);
                this.Controls.Add(this.textBoxValue);
                this.Controls.Add(this.labelValue);
                this.Controls.Add(this.CurrentValue);
                this.Controls.Add(this.labelCurrent);
                this.Controls.Add(this.comboBoxMeasure);
                this.Controls.Add(this.labelMeasure);
                this.Controls.Add(this.comboBoxRow);
                this.Controls.Add(this.labelRow);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "ConditionalFormatForm";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = ThisAddIn.str("Conditioneel formatteren");
                this.ResumeLayout(false);
                this.PerformLayout();
            }

            private System.Windows.Forms.Label labelRow;
            internal System.Windows.Forms.ComboBox comboBoxRow;
            private System.Windows.Forms.Label labelMeasure;
            internal System.Windows.Forms.ComboBox comboBoxMeasure;
            private System.Windows.Forms.Label labelCurrent;
            internal System.Windows.Forms.TextBox CurrentValue;
            private System.Windows.Forms.Label labelValue;
            internal System.Windows.Forms.TextBox textBoxValue;
            private System.Windows.Forms.Button buttonOK;
            private System.Windows.Forms.Button buttonCancel;
        }
    }
}
