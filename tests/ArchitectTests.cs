/*
 * Drives the Report Architect form through the Host helper and checks the report files it writes.
 * Host.Answer runs an action that opens forms and gives each form shown, in order, to the next
 * handler. It returns one text per form, which the assertions read as caption and message joined
 * by "|". Each handler works a form's controls, which Get and Host.Call reach by their field and
 * handler names. The results are read back as XML from Host.Folder: Reports/<name>.xml,
 * Reports/Custom/<name>.xml for custom reports, and the Reports.xml index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.AnalysisServices.AdomdClient;
using Xunit;

namespace MagicCells.Tests
{
    /// <summary>
    /// The Report Architect, opened from the task pane, designs a report from the
    /// cube and saves it, and edits an existing one (link menu, template list, Open dialog).
    /// </summary>
    public class ArchitectTests
    {
        /// <summary>
        /// Appends a space and the first six hex digits of a new GUID (format "N" has no hyphens),
        /// so each run saves under fresh report and category names and never meets files from
        /// earlier runs.
        /// </summary>
        static string Unique(string name) { return name + " " + Guid.NewGuid().ToString("N").Substring(0, 6); }

        /// <summary>
        /// Reads a form's field by name through Host.Field, so the tests reach controls that the
        /// form does not expose.
        /// </summary>
        static T Get<T>(object owner, string name) { return Host.Field<T>(owner, name); }

        /// <summary>Drags the node onto the builder's tree as the UI does: DragEnter, then DragDrop if accepted.</summary>
        static void Drop(ReportBuilder b, string tree, TreeNode node)
        {
            // The data object carries the TreeNode itself, all effects are allowed and Effect
            // starts as None. The DragEnter handler must set Effect, and the same args then go to
            // DragDrop.
            DragEventArgs e = new DragEventArgs(new DataObject(node), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Host.Call(b, tree + "_DragEnter", Get<TreeView>(b, tree), e);
            // A node the tree refuses fails the test here instead of being dropped anyway.
            Assert.NotEqual(DragDropEffects.None, e.Effect);
            Host.Call(b, tree + "_DragDrop", Get<TreeView>(b, tree), e);
        }

        /// <summary>
        /// Walks the cube tree caption by caption; Single throws when a level has no match or
        /// several, so a changed cube tree fails at once. An empty path gives null.
        /// </summary>
        static TreeNode CubeNode(ReportBuilder b, params string[] path)
        {
            TreeNodeCollection nodes = Get<TreeView>(b, "treeCube").Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                node = nodes.Cast<TreeNode>().Single(n => n.Text == text);
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>Answers the Save dialog: types category and name, presses Save.</summary>
        static Action<Form> SaveAs(string category, string name)
        {
            // Sets Text rather than SelectedItem, so a category or name that is not in the lists
            // yet can still be typed.
            return delegate (Form f)
            {
                Get<ComboBox>(f, "comboCategory").Text = category;
                Get<ComboBox>(f, "comboReport").Text = name;
                Get<Button>(f, "buttonSave").PerformClick();
            };
        }

        /// <summary>
        /// The Architect from the pane's button: rows Date/Calendar down to Quarter (set in the
        /// row properties), measure Sales Amount, filter Customer/Geography made mandatory; saved.
        /// </summary>
        static void Design(string category, string name)
        {
            // Two forms are answered: the Architect and the Save dialog. A count of 2 means no
            // message box appeared (no error, no overwrite prompt), which holds because each
            // caller passes fresh names.
            Assert.Equal(2, Host.Answer(delegate { Host.Call(Host.Pane, "buttonReportBuilder_Click", null, EventArgs.Empty); },
                delegate (Form f)
                {
                    ReportBuilder b = (ReportBuilder)f;
                    // The Sales cube must already be selected when the Architect opens.
                    Assert.Equal("Sales", ((ComboItemCube)b.comboCubes.SelectedItem).cube.Name);
                    Drop(b, "treeRows", CubeNode(b, "Date", "Calendar", "Quarter"));
                    // The row properties act on the selected node, so the drilldown level below is
                    // set for the dropped Calendar hierarchy.
                    b.treeRows.SelectedNode = b.treeRows.Nodes[0].FirstNode;
                    b.comboRowDrilldown.SelectedItem = "Quarter";
                    Drop(b, "treeMeasures", CubeNode(b, "Sales Amount"));
                    Drop(b, "treeFilters", CubeNode(b, "Customer"));
                    b.treeFilters.SelectedNode = b.treeFilters.Nodes[0];
                    // Index 1 makes the filter mandatory; the saved page field then carries a
                    // mustfill element.
                    Get<ComboBox>(b, "comboFilterMustFill").SelectedIndex = 1;
                    // Save as opens the Save dialog, which the SaveAs handler answers; Close then
                    // ends the Architect so that Answer returns.
                    Get<Button>(b, "buttonSaveAs").PerformClick();
                    Get<Button>(b, "buttonClose").PerformClick();
                },
                SaveAs(category, name)).Count);
        }

        static XmlDocument Load(params string[] path)
        {
            XmlDocument doc = new XmlDocument();
            // Prefixes Host.Folder to the parts: Load("Reports", "x.xml") reads
            // Host.Folder/Reports/x.xml.
            doc.Load(Path.Combine(new[] { Host.Folder }.Concat(path).ToArray()));
            return doc;
        }

        static string Value(XmlNode node, string xpath)
        {
            XmlNode n = node.SelectSingleNode(xpath);
            // A missing element gives null, so Assert.Equal reports it as a wrong value instead of
            // throwing.
            return n == null ? null : n.InnerText;
        }

        /// <summary>The cube fields of a report file's section (page, row, data, column).</summary>
        static string[] Fields(XmlDocument report, string section)
        {
            // The fields come in document order, so the sequence assertions also check the order
            // of the fields.
            return report.SelectNodes("report/" + section + "/field/cubefield").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Fact]
        public void DesignFromCubeAndSave()
        {
            string name = Unique("Omzet per kwartaal"), category = Unique("Verkoop");
            Design(category, name);

            XmlDocument report = Load("Reports", name + ".xml");
            // The root's naam attribute holds the report name.
            Assert.Equal(name, Value(report, "report/@naam"));
            Assert.Equal("Sales", Value(report, "report/cube"));
            Assert.Equal("[Date].[Calendar]", Value(report, "report/row/field/cubefield"));
            Assert.Equal("Quarter", Value(report, "report/row/field/drilldown/level"));
            Assert.Equal("[Measures].[Sales Amount]", Value(report, "report/data/field/cubefield"));
            Assert.Equal("[Customer].[Geography]", Value(report, "report/page/field/cubefield"));
            Assert.NotNull(report.SelectSingleNode("report/page/field/mustfill"));

            // The index keeps one reportcluster per category. The names are put inside quoted
            // XPath literals, which works because Unique adds no apostrophe.
            XmlNode entry = Load("Reports.xml").SelectSingleNode("content/reportcluster[@name='" + category + "']/report[name='" + name + "']");
            Assert.Equal("Sales", Value(entry, "cube"));
            // A report saved in an ordinary category is not marked custom.
            Assert.Null(entry.SelectSingleNode("custom"));
            // The pane's links for the new category show exactly the one new report.
            Assert.Equal(new[] { name }, Host.Links(category).Select(l => l.Text));
        }

        [Fact]
        public void ArchitectOnExistingReport()
        {
            string category = Unique("Verkoop"), name = Unique("Kwartaal"), copy = Unique("Kopie"), own = Unique("Eigen");
            // The own-reports category; a report saved there is stored under Reports/Custom and is
            // marked custom in the index, as the end of this test checks.
            string ownCategory = ThisAddIn.str("Eigen Rapporten");
            Design(category, name);
            Design(ownCategory, own);

            // The link's menu "Rapport Architect" reads the report into the Architect; the rows'
            // drilldown level is changed, a filter added, and it is saved over (the dialog proposes it).
            List<string> texts = Host.Answer(() => Host.Menu(name, "Rapport Architect"),
                delegate (Form f)
                {
                    ReportBuilder b = (ReportBuilder)f;
                    // Opening the report from its link restores its Customer filter.
                    Assert.Equal(new[] { "Customer" }, b.treeFilters.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    b.treeRows.SelectedNode = b.treeRows.Nodes[0].FirstNode;
                    // The saved drilldown level is read back into the row properties.
                    Assert.Equal("Quarter", b.comboRowDrilldown.SelectedItem);
                    b.comboRowDrilldown.SelectedItem = "Month";
                    Drop(b, "treeFilters", CubeNode(b, "Product", "Categories"));
                    Get<Button>(b, "buttonSaveAs").PerformClick();
                    Get<Button>(b, "buttonClose").PerformClick();
                },
                delegate (Form f)
                {
                    // The Save dialog proposes the opened report's category and name, so saving
                    // writes over that report and the third form is the overwrite prompt.
                    Assert.Equal(category, Get<ComboBox>(f, "comboCategory").Text);
                    Assert.Equal(name, Get<ComboBox>(f, "comboReport").Text);
                    Get<Button>(f, "buttonSave").PerformClick();
                },
                f => Host.Press(f, "Yes"));
            // The exact prompt text, including its double spaces.
            Assert.Equal("Melding|'" + name + "' bestaat reeds !  Overschrijven ?", texts[2]);
            XmlDocument changed = Load("Reports", name + ".xml");
            Assert.Equal("Month", Value(changed, "report/row/field/drilldown/level"));
            Assert.Equal(new[] { "[Customer].[Geography]", "[Product].[Categories]" }, Fields(changed, "page"));
            // The existing filter keeps its mustfill after the report is saved over.
            Assert.NotNull(changed.SelectSingleNode("report/page/field[cubefield='[Customer].[Geography]']/mustfill"));
            Assert.Equal(new[] { "[Measures].[Sales Amount]" }, Fields(changed, "data"));

            // The template list (non-custom reports only) gives a new report that design; Open
            // lists the custom reports only and reads one, which gets a measure and is saved over.
            List<string> listed = null;
            // Five forms follow: the Architect, the Save dialog for the copy, the Open dialog, the
            // Save dialog for the own report and the overwrite prompt for it. The copy's save
            // raises no prompt because its name is new.
            texts = Host.Answer(delegate { Host.Call(Host.Pane, "buttonReportBuilder_Click", null, EventArgs.Empty); },
                delegate (Form f)
                {
                    ReportBuilder b = (ReportBuilder)f;
                    ComboBox templates = Get<ComboBox>(b, "comboTemplate");
                    // The template list leaves out custom reports.
                    Assert.DoesNotContain(own, templates.Items.Cast<string>());
                    // Choosing a template loads that report's design, which is then saved as the
                    // copy.
                    templates.SelectedItem = name;
                    Get<Button>(b, "buttonSaveAs").PerformClick();
                    Get<Button>(b, "buttonOpen").PerformClick();
                    // After Open has read the own report, the Customer filter it was designed with
                    // is shown.
                    Assert.Equal(new[] { "Customer" }, b.treeFilters.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    Drop(b, "treeMeasures", CubeNode(b, "Quantity"));
                    Get<Button>(b, "buttonSaveAs").PerformClick();
                    Get<Button>(b, "buttonClose").PerformClick();
                },
                SaveAs(category, copy),
                delegate (Form f)
                {
                    ListBox list = Get<ListBox>(f, "listReports");
                    listed = list.Items.Cast<string>().ToList();
                    list.SelectedItem = own;
                    Get<Button>(f, "buttonOpen").PerformClick();
                },
                SaveAs(ownCategory, own),
                f => Host.Press(f, "Yes"));
            // Exactly five forms, so the copy's save asked no question.
            Assert.Equal(5, texts.Count);
            // Open lists custom reports only.
            Assert.Contains(own, listed);
            Assert.DoesNotContain(name, listed);
            XmlDocument copied = Load("Reports", copy + ".xml");
            // The copy carries the Month level and both filters of the template it came from.
            Assert.Equal("Month", Value(copied, "report/row/field/drilldown/level"));
            Assert.Equal(new[] { "[Customer].[Geography]", "[Product].[Categories]" }, Fields(copied, "page"));
            Assert.Contains(copy, Host.Links(category).Select(l => l.Text));
            XmlDocument custom = Load("Reports", "Custom", own + ".xml");
            // The custom file gains Quantity after Sales Amount.
            Assert.Equal(new[] { "[Measures].[Sales Amount]", "[Measures].[Quantity]" }, Fields(custom, "data"));
            Assert.NotNull(Load("Reports.xml").SelectSingleNode("content/reportcluster/report[name='" + own + "']/custom"));
        }

        /// <summary>Opens the report on a sheet, then in the Architect from its link's menu, and saves it over.</summary>
        static XmlDocument Resave(string name, string xml)
        {
            // Opens the report on a sheet so that its link menu exists, then saves it through the
            // Architect over itself: Save as, accept the proposed name in the Save dialog, press
            // Yes at the overwrite prompt. The rewritten file is returned.
            Reports.Open(name, xml);
            Host.Answer(() => Host.Menu(name, "Rapport Architect"),
                delegate (Form f)
                {
                    Get<Button>(f, "buttonSaveAs").PerformClick();
                    Get<Button>(f, "buttonClose").PerformClick();
                },
                f => Get<Button>(f, "buttonSave").PerformClick(),
                f => Host.Press(f, "Yes"));
            return Load("Reports", name + ".xml");
        }

        /// <summary>A later row field saved with an empty drilldown gets its own last level, not the earlier field's.</summary>
        [Fact]
        public void Resave_LaterRowFieldWithoutDrilldown_KeepsItsOwnLevels()
        {
            // Adds a second row field P on the Product hierarchy whose drilldown element is empty.
            string xml = Reports.Xml(Reports.Date, "Quarter").Replace("</field></row>",
                "</field><field><caption>P</caption><cubefield>" + Reports.Product + "</cubefield><drilldown /></field></row>");
            Assert.Equal("Product", Value(Resave(Unique("Twee rijen"), xml), "report/row/field/drilldown/level"));
        }

        /// <summary>The column hierarchy's side-by-side level is read and saved again.</summary>
        [Fact]
        public void Resave_ColumnNextToLevel_IsKept()
        {
            // Gives the column field a nexttocol element ahead of its empty drilldown.
            string xml = Reports.Xml(Reports.Date, "Year", Reports.Quantity, Reports.Product)
                .Replace("<drilldown /></field></column>", "<nexttocol>[Category]</nexttocol><drilldown /></field></column>");
            Assert.Equal("[Category]", Value(Resave(Unique("Kolom naast"), xml), "report/column/field/nexttocol"));
        }

        /// <summary>
        /// The properties panel: a row level shown before its hierarchy, a level set side by side
        /// that stays so when the drilldown changes, a hierarchy shown again after another one
        /// filled the drilldown list, and the template prompt that clears the layout.
        /// </summary>
        [Fact]
        public void Properties_RowLevelsDrilldownsAndThePrompt()
        {
            string name = Unique("Sjabloon");
            Host.Run(delegate
            {
                // Writes a report file and registers it as a report in the Tests category, so it
                // shows in the template list.
                Directory.CreateDirectory(Path.Combine(Host.Folder, "Reports"));
                File.WriteAllText(Path.Combine(Host.Folder, "Reports", name + ".xml"), Reports.Xml(Reports.Product, "Category"));
                Host.Pane.WriteReport("Sales", "Tests", name, false);
            });
            Host.Answer(delegate { Host.Call(Host.Pane, "buttonReportBuilder_Click", null, EventArgs.Empty); },
                delegate (Form f)
                {
                    ReportBuilder b = (ReportBuilder)f;
                    ComboBox nextto = Get<ComboBox>(b, "comboRowNextto"), mustfill = Get<ComboBox>(b, "comboFilterMustFill");
                    // Shows the properties panel, where the side-by-side and must-fill combos
                    // live.
                    Get<CheckBox>(b, "checkProperties").Checked = true;
                    Drop(b, "treeRows", CubeNode(b, "Date", "Calendar"));
                    // The second level under the dropped hierarchy, selected before the hierarchy
                    // node itself.
                    TreeNode year = b.treeRows.Nodes[0].FirstNode.Nodes[1];
                    b.treeRows.SelectedNode = year;
                    Assert.True(nextto.Enabled);
                    // Index 1 sets the level side by side; the row property stored under the
                    // level's UniqueName must keep this after the drilldown changes.
                    nextto.SelectedIndex = 1;
                    b.treeRows.SelectedNode = year.Parent;
                    b.comboRowDrilldown.SelectedItem = "Quarter";
                    Assert.True(((RowProperty)b.RowProperties[((Level)year.Tag).UniqueName]).nextto);

                    // Dragging the row back onto the cube tree takes it out of the rows. Product
                    // then fills the drilldown list before Calendar is added again, and the
                    // assertion below expects Calendar's Quarter to be shown again.
                    Drop(b, "treeCube", b.treeRows.Nodes[0]);
                    Drop(b, "treeRows", CubeNode(b, "Product", "Categories"));
                    b.treeRows.SelectedNode = b.treeRows.Nodes[0].FirstNode;
                    Drop(b, "treeCube", b.treeRows.Nodes[0]);
                    Drop(b, "treeRows", CubeNode(b, "Date", "Calendar"));
                    b.treeRows.SelectedNode = b.treeRows.Nodes[0].FirstNode;
                    Assert.Equal("Quarter", b.comboRowDrilldown.SelectedItem);

                    Drop(b, "treeFilters", CubeNode(b, "Customer"));
                    b.treeFilters.SelectedNode = b.treeFilters.Nodes[0];
                    // The must-fill combo shows only while a filter is selected.
                    Assert.True(mustfill.Visible);
                    Get<ComboBox>(b, "comboTemplate").SelectedItem = name;
                    // Index 0 is the prompt entry of the template list; choosing it after a
                    // template clears the layout, so no filter is selected and the must-fill combo
                    // hides.
                    Get<ComboBox>(b, "comboTemplate").SelectedIndex = 0;
                    Assert.False(mustfill.Visible);
                    Get<Button>(b, "buttonClose").PerformClick();
                });
        }

        /// <summary>Save as without a measure, then without a report name: the messages, the dialog stays, nothing is written.</summary>
        [Fact]
        public void Save_NeedsAMeasureAndAReportName()
        {
            string category = Unique("Verkoop");
            // Snapshots the index and every file under the folder, so the end can prove that
            // nothing was written.
            string before = Host.Run(() => File.ReadAllText(Path.Combine(Host.Folder, "Reports.xml")));
            string[] files = Directory.GetFiles(Host.Folder, "*", SearchOption.AllDirectories);
            bool stayedOpen = false;
            // Four forms in order: the Architect, the missing-measure message, the Save dialog and
            // the missing-name message. The empty handlers do nothing with the two message boxes.
            List<string> texts = Host.Answer(delegate { Host.Call(Host.Pane, "buttonReportBuilder_Click", null, EventArgs.Empty); },
                delegate (Form f)
                {
                    ReportBuilder b = (ReportBuilder)f;
                    Drop(b, "treeRows", CubeNode(b, "Product"));
                    // Without a measure, Save as gives only the message and no Save dialog.
                    Get<Button>(b, "buttonSaveAs").PerformClick();
                    Drop(b, "treeMeasures", CubeNode(b, "Quantity"));
                    Get<Button>(b, "buttonSaveAs").PerformClick();
                    Get<Button>(b, "buttonClose").PerformClick();
                },
                f => { },
                delegate (Form f)
                {
                    // A category is typed but no report name, so Save is refused.
                    Get<ComboBox>(f, "comboCategory").Text = category;
                    Get<Button>(f, "buttonSave").PerformClick();
                    // Read before Close: the Save dialog is still visible after the refused save.
                    stayedOpen = f.Visible;
                    Get<Button>(f, "buttonClose").PerformClick();
                },
                f => { });
            // The missing-name message has an empty caption, hence the leading "|".
            Assert.Equal(new[] { "Rapport Architect|", "Opslaan als melding|Geen kengetallen aanwezig.  Selecteer minstens 1 kengetal", "Rapport opslaan als|", "|Rapportnaam ontbreekt !" }, texts);
            Assert.True(stayedOpen);
            // The index, the file list and the category's links are all unchanged.
            Assert.Equal(before, File.ReadAllText(Path.Combine(Host.Folder, "Reports.xml")));
            Assert.Equal(files, Directory.GetFiles(Host.Folder, "*", SearchOption.AllDirectories));
            Assert.Empty(Host.Links(category));
        }
    }
}
