/*
 * Asks for a category and a report name when saving a report. On Save, if both are filled, it
 * returns them in the public fields with DialogResult.OK. Load reads Reports.xml from the settings
 * location and lists every reportcluster name as a category. If a report with the preset name is
 * found, Load also takes its cluster as the category and lists that cluster's report names.
 * Leaving the category box relists the names for the category typed, and a ticked lock checkbox on
 * the pane fixes the category.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace MagicCells
{
      public partial class SaveReport : Form
      {
          /// <summary>
          /// Read only for its lock checkbox during Load.
          /// </summary>
          private ReportPane pane;
          private MagicSheetArea magicSheet;
          public String category;
          /// <summary>
          /// Preset by the caller before Load to name an existing report; on OK it is replaced by
          /// the entered name.
          /// </summary>
          public String report;

          public SaveReport(ReportPane pane)
          {
              this.pane = pane;
              this.InitializeComponent();
              
          }

          public void SetMagicSheet(MagicSheetArea magicSheet)
          {
              this.magicSheet = magicSheet;
          }


          private void buttonClose_Click(object sender, EventArgs e)
          {
              this.DialogResult = DialogResult.Cancel;
              Close();

          }

          /// <summary>
          /// An empty category or name shows a message and keeps the dialog open. Otherwise both
          /// texts are copied, and either may be typed text not in the lists.
          /// </summary>
          private void buttonSave_Click(object sender, EventArgs e)
          {
              if (comboCategory.Text.Length == 0)
              {
                  MessageBox.Show(ThisAddIn.str("Categorie ontbreekt !"));
                  return;
              }
              if (comboReport.Text.Length == 0)
              {
                  MessageBox.Show(ThisAddIn.str("Rapportnaam ontbreekt !"));
                  return;
              }
              this.category = comboCategory.Text;
              this.report = comboReport.Text;
              this.DialogResult = DialogResult.OK;
              this.Close();
          }

          private void SaveReport_Load(object sender, EventArgs e)
          {
              global::MagicCells.Properties.Settings settings = new global::MagicCells.Properties.Settings();

              XmlReaderSettings readerSettings = new XmlReaderSettings();
              readerSettings.IgnoreWhitespace = true;
              readerSettings.IgnoreComments = true;
              readerSettings.CloseInput = true;

              this.comboReport.Text = this.report;
              XmlDocument doc = new XmlDocument();
              XmlReader reader = XmlReader.Create(settings.location + "\\Reports.xml", readerSettings);
              doc.Load(reader);

              System.Xml.XPath.XPathNavigator nav = doc.CreateNavigator();

              System.Xml.XPath.XPathNodeIterator iterCats = nav.Select(@"/content/reportcluster/@name");
              while (iterCats.MoveNext())
              {
                  this.comboCategory.Items.Add(iterCats.Current.Value);
              }

              this.comboReport.Items.Clear();
              // Only reports whose name child equals the preset name are used, with null treated
              // as empty. A new name therefore leaves the report list empty and category
              // unchanged.
              System.Xml.XPath.XPathNodeIterator iter = nav.Select("//report");
              while (iter.MoveNext())
              {
                  System.Xml.XPath.XPathNavigator nameNav = iter.Current.SelectSingleNode("name");
                  if (nameNav == null || nameNav.Value != (report ?? ""))
                  {
                      continue;
                  }

                  // neem de categorie
                  System.Xml.XPath.XPathNavigator nav2 = iter.Current.Clone();
                  // A report's parent element is its cluster, and that cluster's name attribute
                  // becomes the category.
                  nav2.MoveToParent();
                  category = nav2.GetAttribute("name", "");


                  // Fills the list with every report name in that cluster. For example, a preset
                  // name found under cluster Finance lists all the names under Finance.
                  System.Xml.XPath.XPathNodeIterator iter2 = nav.Select(@"/content/reportcluster");
                  while (iter2.MoveNext())
                  {
                      if (iter2.Current.GetAttribute("name", "") != category)
                      {
                          continue;
                      }
                      System.Xml.XPath.XPathNodeIterator iter3 = iter2.Current.Select("report/name");
                      while (iter3.MoveNext())
                      {
                          this.comboReport.Items.Add(iter3.Current.Value);
                      }
                  }




              }

              // When locked, the category box is fixed to the localized own-reports entry and
              // disabled, so Save returns that category.
              if (this.pane.checkBoxLock.Checked)
              {
                  this.comboCategory.Text = ThisAddIn.str("Eigen Rapporten");
                  this.comboCategory.Enabled = false;
              }
              else
              {
                  this.comboCategory.Text = this.category;
              }

              reader.Close();

          }

          private void xpPanelGroup1_Paint(object sender, PaintEventArgs e)
          {

          }

          private void comboCategory_TextChanged(object sender, EventArgs e)
          {

          }

          private void comboCategory_TextUpdate(object sender, EventArgs e)
          {
              // The name box and its label are enabled only while category text exists. TextUpdate
              // covers typing, and SelectedIndexChanged covers picking from the list.
              this.comboReport.Enabled = (this.comboCategory.Text.Length > 0);
              this.Rapportnaam.Enabled = (this.comboCategory.Text.Length > 0);
          }

          private void comboCategory_SelectedIndexChanged(object sender, EventArgs e)
          {
              this.comboReport.Enabled = (this.comboCategory.Text.Length > 0);
              this.Rapportnaam.Enabled = (this.comboCategory.Text.Length > 0);
          }

          /// <summary>
          /// Streams Reports.xml and stops at the first reportcluster whose name equals the
          /// category text, adding each of its report names. The reads assume each report has a
          /// name element followed by a cube element.
          /// </summary>
          private void comboCategory_Leave(object sender, EventArgs e)
          {
              this.comboReport.Items.Clear();

              global::MagicCells.Properties.Settings settings = new global::MagicCells.Properties.Settings();

              XmlReaderSettings readerSettings = new XmlReaderSettings();
              readerSettings.IgnoreWhitespace = true;
              readerSettings.IgnoreComments = true;
              readerSettings.CloseInput = true;

              XmlReader reader = XmlReader.Create(settings.location + "\\Reports.xml", readerSettings);

              reader.ReadToFollowing("reportcluster");
              do
              {
                  String cat = reader.GetAttribute("name");
                  if (cat == this.comboCategory.Text)
                  {
                      reader.ReadToFollowing("report");
                      do
                      {
                          reader.ReadToFollowing("name");
                          String report = reader.ReadElementString("name");
                          this.comboReport.Items.Add(report);
                          reader.ReadElementString("cube");
                      } while (reader.ReadToNextSibling("report"));
                      break;
                  }
              } while (reader.ReadToNextSibling("reportcluster"));
              reader.Close();


          }

    }
}
