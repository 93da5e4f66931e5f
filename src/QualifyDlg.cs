/*
 * Edits one qualification setting: a type such as TopCount or Filter, a row level, a measure, an
 * optional comparison operator, a value and a subtotals flag. Each control handler copies its
 * selection into a public field and a private index. Load refills the combos from the MagicCells
 * given to SetMagicCells, then reselects them from those indices, so SetMagicCells must come
 * before the form is shown. Closing only hides the form, so one instance keeps its state across
 * showings. The type handler also mirrors the chosen type into the owning FilterCombo and enables
 * or defaults the other controls, while WriteXml, ReadXml and Copy carry the fields elsewhere.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace MagicCells
{
    public partial class QualifyDlg : Form
    {
        /// <summary>
        /// Each public value field has a private index beside it that holds the combo position Load
        /// reselects; -1 means nothing chosen.
        /// </summary>
        public String qualifyOperator = "";
        private int qualifyoperatorIndex = -1;
        /// <summary>
        /// Taken from magicCells.magicRows at the selected position, or rebuilt by ReadXml;
        /// GetTitle reads it only while qualifylevelIndex is not -1.
        /// </summary>
        public MagicCells.MagicRow qualifyLevel;
        private int qualifylevelIndex = -1;
        public String qualifyValue = "";
        private int measureIndex = -1;
        public MagicCells.MagicMeasure qualifyMeasure;
        private int qualifytypeIndex;
        /// <summary>
        /// Holds the type item's text, except that choosing the first item sets it to empty.
        /// </summary>
        public String qualifyType;
        public bool qualifySubtotals;

        /// <summary>
        /// Supplies the measure and row lists that fill the combos, and that the selected indices
        /// point into.
        /// </summary>
        private MagicCells magicCells;
        /// <summary>
        /// Owner whose combo is emptied and given the chosen type as its only item on every type
        /// change.
        /// </summary>
        private FilterCombo filterCombo;

        /// <summary>
        /// Handlers are wired here as well as in the designer. Measures and Value start disabled;
        /// the type handler enables them once a type other than the first is chosen.
        /// </summary>
        public QualifyDlg(FilterCombo combo)
        {
            this.InitializeComponent();
            this.filterCombo = combo;
            this.QualifyType.SelectedValueChanged += new EventHandler(this.QualifyType_SelectedValueChanged);
            this.Measures.SelectedIndexChanged += new EventHandler(this.Measures_SelectedIndexChanged);
            this.QualifyLevel.SelectedIndexChanged += new EventHandler(this.QualifyLevel_SelectedIndexChanged);
            this.Value.TextChanged += new EventHandler(this.Value_TextChanged);
            this.Value.Leave += new EventHandler(this.Value_Leave);
            this.QualifyOperator.SelectedIndexChanged += new EventHandler(this.qualifyOperator_SelectedIndexChanged);
            this.closeButton.Click += new EventHandler(this.closeButton_Click);

            this.Shown += new EventHandler(this.QualifyDlg_Shown);

            this.Measures.Enabled = false;
            this.Value.Enabled = false;

        }

        /// <summary>
        /// Stores both the position and the symbol text, so WriteXml and ReadXml can keep the two
        /// in step.
        /// </summary>
        private void qualifyOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.qualifyoperatorIndex = this.QualifyOperator.SelectedIndex;
            this.qualifyOperator = this.QualifyOperator.Items[this.QualifyOperator.SelectedIndex].ToString();
        }

        /// <summary>
        /// When a value already exists, as for a restored setting, it is selected so typing
        /// replaces it.
        /// </summary>
        private void QualifyDlg_Shown(object sender, EventArgs e)
        {
            if (qualifyValue.Length > 0)
            {
                this.Value.SelectAll();
                this.Value.Focus();
            }

        }

        /// <summary>
        /// Index -1, as set when the type returns to the first item, keeps the previous level
        /// object; only the index records that nothing is chosen.
        /// </summary>
        private void QualifyLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.qualifylevelIndex = this.QualifyLevel.SelectedIndex;
            if (this.QualifyLevel.SelectedIndex != -1)
            {
                this.qualifyLevel = this.magicCells.magicRows[this.QualifyLevel.SelectedIndex];
            }
        }

        /// <summary>
        /// An emptied value box is refilled on leaving: 10 for TopCount and BottomCount, 0 for the
        /// other types, the same defaults the type handler uses.
        /// </summary>
        private void Value_Leave(object sender, EventArgs e)
        {
            if (this.Value.Text.Length == 0)
            {
                if (this.qualifyType == "TopCount" || this.qualifyType == "BottomCount")
                {
                    this.Value.Text = "10";
                }
                else
                {
                    this.Value.Text = "0";
                }
            }

        }

        /// <summary>
        /// Setting Text from code also raises this event, so the resets in Leave, the type handler,
        /// Copy and ReadXml all update qualifyValue too.
        /// </summary>
        private void Value_TextChanged(object sender, EventArgs e)
        {
            this.qualifyValue = this.Value.Text;
        }

        private void QualifyDlg_Load(object sender, EventArgs e)
        {
            // Items are added in the same order as magicMeasures and magicRows, so an item's
            // position is also the list index that the selection handlers read.
            this.Measures.Items.Clear();
            foreach (MagicCells.MagicMeasure measure in this.magicCells.magicMeasures)
            {
                this.Measures.Items.Add(measure.alias);
            }

            this.QualifyLevel.Items.Clear();
            foreach (MagicCells.MagicRow row in this.magicCells.magicRows)
            {
                this.QualifyLevel.Items.Add(row.level.Caption);
            }

            // Position 0 is the localized no-qualification entry, which the type handler checks by
            // index. The other names are compared elsewhere as literal strings, so they must not
            // be localized.
            this.QualifyType.Items.Clear();
            this.QualifyType.Items.Add(ThisAddIn.str("Geen Kwalificatie"));
            this.QualifyType.Items.Add("TopCount");
            this.QualifyType.Items.Add("TopSum");
            this.QualifyType.Items.Add("BottomCount");
            this.QualifyType.Items.Add("Filter");

            // Level, measure and operator are restored before the type so the type handler finds
            // them set and does not replace them with defaults. qualifytypeIndex starts at 0, so a
            // new dialog opens with everything disabled.
            this.QualifyLevel.SelectedIndex = this.qualifylevelIndex;
            this.Measures.SelectedIndex = this.measureIndex;
            this.QualifyOperator.SelectedIndex = this.qualifyoperatorIndex;
            this.QualifyType.SelectedIndex = this.qualifytypeIndex;

        }

        /// <summary>
        /// Like the level handler, a -1 index keeps the old measure object and only the index marks
        /// it unset.
        /// </summary>
        private void Measures_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.measureIndex = this.Measures.SelectedIndex;
            if (this.Measures.SelectedIndex != -1)
            {
                this.qualifyMeasure = this.magicCells.magicMeasures[this.Measures.SelectedIndex];
            }
        }

        /// <summary>
        /// Builds the summary from the stored fields, not the controls. For example, Filter with
        /// level caption Year, measure alias Sales, operator &gt; and value 100 gives
        /// "Filter,Year,Sales &gt; 100". TopCount with the same level and measure and value 10
        /// gives "TopCount,Year,Sales,10". After a reset to the first type, qualifyType is empty,
        /// both indices are -1 and the value is empty, so only the localized no-qualification text
        /// remains.
        /// </summary>
        public String GetTitle()
        {
            String title = this.qualifyType;
            if(this.qualifytypeIndex == 0)
            {
                title = ThisAddIn.str("Geen Kwalificatie");
            }

            if (qualifyType == "Filter")
            {
                if (this.qualifylevelIndex != -1)
                {
                    title += "," + this.qualifyLevel.level.Caption;
                }
                if (this.measureIndex != -1)
                {
                    title += "," + this.qualifyMeasure.alias;
                }
                // The operator text is shown only for Filter; for other types it stays stored but
                // is hidden.
                if (this.qualifyOperator.Length > 0)
                {
                    title += " " + this.qualifyOperator;
                }
                if (this.qualifyValue.Length > 0)
                {
                    title += " " + this.qualifyValue;
                }

            }
            else
            {
                if (this.qualifylevelIndex != -1)
                {
                    title += "," + this.qualifyLevel.level.Caption;
                }
                if (this.measureIndex != -1)
                {
                    title += "," + this.qualifyMeasure.alias;
                }

                if (this.qualifyValue.Length > 0)
                {
                    title += "," + this.qualifyValue;
                }
            }
               
            return title;
        }

        /// <summary>
        /// Runs when Load or the user selects a type. The first item clears and disables every
        /// other control; any other type fills in missing defaults and enables them, keeping
        /// selections that already exist.
        /// </summary>
        private void QualifyType_SelectedValueChanged(object sender, EventArgs e)
        {
            this.qualifytypeIndex = this.QualifyType.SelectedIndex;
            Object typeItem =  this.QualifyType.Items[this.QualifyType.SelectedIndex];
            this.qualifyType = typeItem.ToString();
            // The owner's combo ends up with exactly one item, the chosen type, which is selected.
            this.filterCombo.combo.Items.Clear();
            this.filterCombo.combo.Items.Add(typeItem);
            this.filterCombo.combo.SelectedIndex = 0;

            if (this.QualifyType.SelectedIndex == 0)
            {
                this.Measures.SelectedIndex = -1;
                this.Measures.Enabled = false;
                this.labelMeasure.Enabled = false;
                this.QualifyLevel.SelectedIndex = -1;
                this.QualifyLevel.Enabled = false;
                this.labelLevel.Enabled = false;
                this.Value.Text = "";
                this.Value.Enabled = false;
                this.labelValue.Enabled = false;
                this.QualifyOperator.Visible = false;
                this.checkBoxSubtotals.Enabled = false;
                // Cleared after the mirror above, so the owner's combo still shows the
                // no-qualification text while the field is empty.
                this.qualifyType = "";
            }
            else
            {
                if (this.qualifyType == "Filter")
                {
                    // Defaults are the first measure and the last row level; with no measures or
                    // no rows (Count-1 is -1) nothing is selected.
                    if (this.Measures.SelectedIndex == -1 && this.Measures.Items.Count > 0)
                    {
                        this.Measures.SelectedIndex = 0;
                    }
                    if (this.QualifyLevel.SelectedIndex == -1)
                    {
                        this.QualifyLevel.SelectedIndex = this.magicCells.magicRows.Count-1;
                    }
                    if (this.Value.Text.Length == 0)
                    {
                        this.Value.Text = "0";
                    }

                    this.QualifyLevel.Enabled = true;
                    this.labelLevel.Enabled = true;
                    this.Measures.Enabled = true;
                    this.labelMeasure.Enabled = true;
                    this.Value.Enabled = true;
                    this.labelValue.Enabled = true;
                    this.checkBoxSubtotals.Enabled = true;
                    // Filter narrows the value box and moves it right of the operator combo. The
                    // designer places that combo at the same left edge, 38 pixels wide, so it ends
                    // at 50.
                    this.Value.Width = 109;
                    this.Value.Left = 57;

                    this.QualifyOperator.Visible = true;
                    // A missing operator defaults to the first symbol, ">".
                    if (this.QualifyOperator.SelectedIndex == -1)
                    {
                        this.QualifyOperator.SelectedIndex = 0;
                    }

                }
                else
                {
                    // The non-filter types restore the full-width value box from the designer
                    // layout.
                    this.Value.Width = 154;
                    this.Value.Left = 12;

                    this.QualifyOperator.Visible = false;
                    if (this.Measures.SelectedIndex == -1 && this.Measures.Items.Count > 0)
                    {
                        this.Measures.SelectedIndex = 0;
                    }
                    if (this.QualifyLevel.SelectedIndex == -1)
                    {
                        this.QualifyLevel.SelectedIndex = this.magicCells.magicRows.Count - 1;
                    }
                    // Only an empty box is filled. Switching from none to TopCount gives 10, but
                    // switching from TopCount to TopSum keeps the 10 already there.
                    if (this.Value.Text.Length == 0)
                    {
                        if (this.qualifyType == "TopCount" || this.qualifyType == "BottomCount")
                        {
                            this.Value.Text = "10";
                        }
                        else
                        {
                            this.Value.Text = "0";
                        }
                    }
                    
                    this.QualifyLevel.Enabled = true;
                    this.labelLevel.Enabled = true;
                    this.Measures.Enabled = true;
                    this.labelMeasure.Enabled = true;
                    this.Value.Enabled = true;
                    this.labelValue.Enabled = true;
                    this.checkBoxSubtotals.Enabled = true;

                }

                // focus on value control
                this.Value.Focus();
            }
        }

        /// <summary>
        /// Hides rather than closes, so the fields and controls stay usable for the next Show, Copy
        /// or WriteXml.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        /// <summary>
        /// Must be called before the form loads, because Load and the level and measure handlers
        /// index into this object's lists.
        /// </summary>
        public void SetMagicCells(MagicCells magicCells)
        {
            this.magicCells = magicCells;
        }

        private void checkBoxSubtotals_CheckedChanged(object sender, EventArgs e)
        {
            this.qualifySubtotals = this.checkBoxSubtotals.Checked;
        }

        /// <summary>
        /// Copies the state fields, and as ReadXml the value box and the subtotals checkbox; the
        /// combos are reselected from the indices in Load. The level and measure objects are
        /// shared with the source.
        /// </summary>
        public void Copy(QualifyDlg from)
        {
            this.qualifyOperator = from.qualifyOperator;
            this.qualifyoperatorIndex = from.qualifyoperatorIndex;
            this.qualifyLevel = from.qualifyLevel;
            this.qualifylevelIndex = from.qualifylevelIndex;
            this.qualifyValue = from.qualifyValue;
            this.qualifyMeasure = from.qualifyMeasure;
            this.measureIndex = from.measureIndex;
            this.qualifytypeIndex = from.qualifytypeIndex;
            this.qualifyType = from.qualifyType;
            this.qualifySubtotals = from.qualifySubtotals;
            // Setting these controls raises their handlers, which write the same values back into
            // qualifyValue and qualifySubtotals.
            this.Value.Text = this.qualifyValue;
            this.checkBoxSubtotals.Checked = this.qualifySubtotals;
        }

        /// <summary>
        /// Writes one QualifyDlg element with one child per field. Level and measure are written by
        /// their own WriteXml and left out when null; ReadXml later finds them as MagicRow or
        /// MagicMeasure elements whose ID equals the string passed. Indices and the flag are
        /// written with ToString, e.g. -1 and True.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("QualifyDlg");
            writer.WriteElementString("QualifyOperator", this.qualifyOperator);
            writer.WriteElementString("QualifyoperatorIndex", this.qualifyoperatorIndex.ToString());
            if (this.qualifyLevel != null)
            {
                this.qualifyLevel.WriteXml(writer, "QualifyLevel");
            }
            writer.WriteElementString("QualifylevelIndex", this.qualifylevelIndex.ToString());
            writer.WriteElementString("QualifyValue", this.qualifyValue);
            if (this.qualifyMeasure != null)
            {
                this.qualifyMeasure.WriteXml(writer, "QualifyMeasure");
            }
            writer.WriteElementString("MeasureIndex", this.measureIndex.ToString());
            writer.WriteElementString("QualifytypeIndex", this.qualifytypeIndex.ToString());
            writer.WriteElementString("QualifyType", this.qualifyType);
            writer.WriteElementString("QualifySubtotals", this.qualifySubtotals.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects nav on the QualifyDlg element. Each child is optional, and a missing one leaves
        /// its field unchanged. Combos are not touched here; they pick up the read indices on the
        /// next Load.
        /// </summary>
        public void ReadXml(XPathNavigator nav)
        {
            XPathNavigator navValue;


            navValue = nav.SelectSingleNode("QualifyOperator");
            if (navValue != null)
            {
                this.qualifyOperator = navValue.Value;
            }
            navValue = nav.SelectSingleNode("QualifyoperatorIndex");
            if (navValue != null)
            {
                this.qualifyoperatorIndex = navValue.ValueAsInt;
            }
            navValue = nav.SelectSingleNode("MagicRow[@ID = \"QualifyLevel\"]");
            if (navValue != null)
            {
                // Builds a new MagicRow from the stored copy, unlike the level handler, which
                // takes the object from magicRows.
                this.qualifyLevel = new MagicCells.MagicRow();
                this.qualifyLevel.ReadXml(navValue);
            }
            navValue = nav.SelectSingleNode("QualifylevelIndex");
            if (navValue != null)
            {
                this.qualifylevelIndex = navValue.ValueAsInt;
            }
            navValue = nav.SelectSingleNode("QualifyValue");
            if (navValue != null)
            {
                this.qualifyValue = navValue.Value;
                this.Value.Text = this.qualifyValue;
            }
            navValue = nav.SelectSingleNode("MagicMeasure[@ID = \"QualifyMeasure\"]");
            if (navValue != null)
            {
                this.qualifyMeasure = new MagicCells.MagicMeasure();
                this.qualifyMeasure.ReadXml(navValue);
            }
            navValue = nav.SelectSingleNode("MeasureIndex");
            if (navValue != null)
            {
                this.measureIndex = navValue.ValueAsInt;
            }
            navValue = nav.SelectSingleNode("QualifytypeIndex");
            if (navValue != null)
            {
                this.qualifytypeIndex = navValue.ValueAsInt;
            }
            navValue = nav.SelectSingleNode("QualifyType");
            if (navValue != null)
            {
                this.qualifyType = navValue.Value;
            }
            navValue = nav.SelectSingleNode("QualifySubtotals");
            if (navValue != null)
            {
                // Boolean.Parse accepts True or False in any letter case and throws on other text.
                this.qualifySubtotals = Boolean.Parse(navValue.Value);
            }
            // Applied even when the element is missing, so the checkbox always matches the field.
            this.checkBoxSubtotals.Checked = this.qualifySubtotals;


        }

    }
}
