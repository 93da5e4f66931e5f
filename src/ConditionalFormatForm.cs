using System;
using System.Windows.Forms;

namespace MagicCells
{
    public partial class MagicCells
    {
        /// <summary>
        /// Sets the standard (icon set threshold) of one row level and measure. The caller
        /// preselects both and the clicked value; on OK the entered value is stored in
        /// standardvalues and marked dirty, so SetConditionalFormats applies it.
        /// </summary>
        public partial class ConditionalFormatForm : System.Windows.Forms.Form
        {
            private MagicCells mc;

            public ConditionalFormatForm(MagicCells mc)
            {
                this.mc = mc;
                this.InitializeComponent();
                // Filled here, in the order of magicRows and magicMeasures (the indexes of
                // standardvalues), because the caller sets SelectedIndex before showing.
                foreach (MagicRow row in mc.magicRows)
                {
                    this.comboBoxRow.Items.Add(row.level.Caption);
                }
                foreach (MagicMeasure measure in mc.magicMeasures)
                {
                    this.comboBoxMeasure.Items.Add(measure.alias);
                }
            }

            /// <summary>
            /// Shown modal and owned by the host window (Excel's handle), like WaitDlg.Show.
            /// </summary>
            public DialogResult ShowDialog(int hwnd)
            {
                NativeWindow xlWindow = new NativeWindow();
                xlWindow.AssignHandle((IntPtr)hwnd);
                try
                {
                    return base.ShowDialog(xlWindow);
                }
                finally
                {
                    xlWindow.ReleaseHandle();
                }
            }

            private bool IsValid(int row, int measure)
            {
                return row >= 0 && measure >= 0 && mc.standardvalues != null &&
                    row < mc.standardvalues.GetLength(0) && measure < mc.standardvalues.GetLength(1);
            }

            /// <summary>
            /// Shows the standard of the chosen pair; OK needs a pair.
            /// </summary>
            private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
            {
                int row = this.comboBoxRow.SelectedIndex;
                int measure = this.comboBoxMeasure.SelectedIndex;
                this.buttonOK.Enabled = IsValid(row, measure);
                StandardItem item = this.buttonOK.Enabled ? mc.standardvalues[row, measure] : null;
                this.CurrentValue.Text = (item == null) ? "" : item.standard;
            }

            /// <summary>
            /// An empty value removes the formatting of the pair when it is applied.
            /// </summary>
            private void buttonOK_Click(object sender, EventArgs e)
            {
                int row = this.comboBoxRow.SelectedIndex;
                int measure = this.comboBoxMeasure.SelectedIndex;
                if (!IsValid(row, measure))
                {
                    return;
                }
                if (mc.standardvalues[row, measure] == null)
                {
                    mc.standardvalues[row, measure] = new StandardItem();
                }
                mc.standardvalues[row, measure].standard = this.textBoxValue.Text.Trim();
                mc.standardvalues[row, measure].dirty = true;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
