/*
 * Loads a saved report definition from an XML file and replays it into one or both of two targets:
 * a ReportBuilder gets tree nodes dropped into its filter, row, measure and column areas plus
 * property entries, and a MagicSheetArea gets filters, rows, measures and columns added. It can
 * also write the builder's current layout back to such a file. The public overloads only store
 * their target, and for the sheet area a connection, in fields, then run one shared private reader
 * or writer that checks each field for null. Reading goes page, row, data, column in that order,
 * and the saver writes the same element names so a saved file reads back.
 */
using Microsoft.AnalysisServices.AdomdClient;
using System.Configuration.Assemblies;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

namespace MagicCells
{
    /// <summary>
    /// The builder and sheetarea fields are never reset, so after calls through both overload
    /// families on one instance, a later read or save works with every target still set.
    /// </summary>
    public class MagicReport
    {
        /// <summary>
        /// Designer target; when null the reader skips all tree and property work and the saver
        /// returns without writing.
        /// </summary>
        private ReportBuilder builder;
        /// <summary>
        /// Worksheet target; only the reader calls into it, and when it is non-null the rest of the
        /// report is gated by its Active check.
        /// </summary>
        private MagicSheetArea sheetarea;
        /// <summary>
        /// Only the sheet-area read overload assigns this; the reader hands it to the sheet area
        /// before setting the cube.
        /// </summary>
        private AdomdConnection connection;

        /// <summary>
        /// Reads into the designer; any sheetarea stored by an earlier call on this instance is fed
        /// as well.
        /// </summary>
        public void ReadReport(ReportBuilder builder, string report, bool custom)
        {
            this.builder = builder;
            ReadReport(report, custom);
        }

        /// <summary>
        /// The connection is stored first because the reader passes it to the sheet area ahead of
        /// SetCube and the Active check.
        /// </summary>
        public void ReadReport(MagicSheetArea sheetarea, AdomdConnection connection, string report, bool custom)
        {
            this.sheetarea = sheetarea;
            this.connection = connection;
            ReadReport(report, custom);
        }

        /// <summary>
        /// DTDs are skipped and no resolver is set, so no DTD or external resource is fetched while
        /// parsing. XPathDocument reads all input in its constructor, so disposing the reader on
        /// return leaves the document usable.
        /// </summary>
        private static XPathDocument LoadDocument(string path)
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(path, readerSettings))
            {
                return new XPathDocument(reader);
            }
        }

        /// <summary>
        /// Clears the builder, then reads the file section by section, feeding each field to the
        /// builder and the sheet area in document order. An early return, for no report root or an
        /// inactive sheet area, leaves the builder cleared and skips ReportDoneReading.
        /// </summary>
        private void ReadReport(string report, bool custom)
        {
            // Clearing happens before the file is opened, so an exception from LoadDocument still
            // leaves the builder emptied.
            if (builder != null)
            {
                builder.ClearSelections();
            }

            // Measure properties generated at read time
            if( builder != null ) {
                // All four collections are refilled below with Add, so they must start empty for
                // entries of a previous report not to mix in.
                builder.FilterProperties.Clear();
                builder.RowHierarchyProperties.Clear();
                builder.RowProperties.Clear();
                builder.MeasureProperties.Clear();
            }

            XPathDocument document;
            // For report "Sales" the custom path is location + \Reports\Custom\Sales.xml,
            // otherwise location + \Reports\Sales.xml, the same paths SaveReport writes to.
            if (custom)
            {
                document = LoadDocument(settings.location + @"\Reports\Custom\" + report + ".xml");
            }
            else
            {
                document = LoadDocument(settings.location + @"\Reports\" + report + ".xml");
            }
            //	Begin lezen report
            string filereport;
            string filecube;

            XPathNavigator nav = document.CreateNavigator();

            XPathNavigator r = nav.SelectSingleNode("report/@naam");
            if (r != null)
            {
                filereport = r.Value;
            }
            XPathNavigator root = nav.SelectSingleNode(@"report");
            // Without a report root nothing else is read and the sheet area gets no calls at all.
            if (root == null)
            {
                return;
            }
            // An absent cube element leaves the cube name empty rather than null when it goes to
            // SetCube.
            filecube = "";
            r = root.SelectSingleNode("cube");
            if (r != null) {
                filecube = r.Value; 
            }


            r = root.SelectSingleNode("defaultmeasure");
            if (r != null)
            {
                string defaultmeasure = r.Value;
            }

            r = root.SelectSingleNode("measuresgroup");
            if (r != null)
            {
                string measures_group = r.Value;
            }
            //	Controle cube
            if (sheetarea != null)
            {
                // Order matters: connection, then cube, then Active; when Active returns false the
                // sheet area gets no filters, rows, measures, columns or ReportDoneReading.
                sheetarea.SetConnection(connection);
                sheetarea.SetCube(filecube);
                if (!sheetarea.Active(report))
                {
                    return;
                }
            }

            // caption and cube_field are declared outside the loops, so a field lacking one of
            // these elements reuses the value of the field read before it.
            string caption = "";
            string cube_field = "";
            XPathNodeIterator thelist;
            XPathNavigator field;

            //	Lees Paginastapel
            XPathNavigator page = root.SelectSingleNode("page");
            if (page != null)
            {
                // lees alle velden in pagina - tegelijk velden in filterstrip creeren
                thelist = page.Select("field");
                while (thelist.MoveNext())
                {
                    field = thelist.Current;
                    // The three flags are reset per field and set only by the presence of an
                    // element; its text is ignored, which matches the empty elements SaveReport
                    // writes.
                    bool singleselect = false;
                    bool read_only = false;
                    bool must_fill = false;
                    r = field.SelectSingleNode("caption");
                    if (r != null)
                    {
                        caption = r.Value;
                    }

                    r = field.SelectSingleNode("cubefield");
                    if (r != null)
                    {
                        cube_field = r.Value;
                    }

                    r = field.SelectSingleNode("singleselect");
                    if (r != null)
                    {
                        singleselect = true;
                    }

                    r = field.SelectSingleNode("readonly");
                    if (r != null)
                    {
                        read_only = true;
                    }

                    r = field.SelectSingleNode("mustfill");
                    if (r != null)
                    {
                        must_fill = true;
                    }

                    // isdefault also marks whether a FilterCombo has been created for this field.
                    FilterProperty filterproperty = new FilterProperty();
                    FilterCombo combo = null;
                    filterproperty.isdefault = false;

                    // results stays null unless a sheet area exists; it is only touched in
                    // branches guarded by that same check.
                    Collection<MagicMember> results = null;
                    if (sheetarea != null)
                    {
                        results = new Collection<MagicMember>(); 
                    }

                    // Default selection(s)
                    r = field.SelectSingleNode("filter");
                    // Each MagicMember child is a default selection. For the builder the first
                    // member creates the combo and sets isdefault, and later members join the same
                    // combo; three members give one combo with three defaults.
                    if (r != null)
                    {
                        XPathNodeIterator filter_list;
                        filter_list = r.Select("MagicMember");
                        while (filter_list.MoveNext())
                        {
                            MagicMember member = new MagicMember();
                            member.ReadXml(filter_list.Current);
                            if( builder != null ) {
                                if (!filterproperty.isdefault)
                                {
                                    filterproperty.isdefault = true;
                                    combo = new FilterCombo();
                                }
                                combo.AddDefault(member);
                            }
                            if (sheetarea != null)
                            {
                                results.Add(member);
                            }
                        }
                    }

                    // Bij alle velden: voeg veld ook toe aan filterstrip
                    if (builder != null)
                    {
                        // A field whose cubefield matches no tree node gets no builder entry, but
                        // the sheet area still receives it below.
                        TreeNode node = builder.SearchNode(cube_field);
                        if (node != null)
                        {
                            builder.DropToFilters(node);
                            // These values come from the Hierarchy in the node's Tag, so the
                            // property takes the cube's caption rather than the caption in the
                            // file.
                            filterproperty.cube_field = ((Hierarchy)node.Tag).UniqueName;
                            filterproperty.name = ((Hierarchy)node.Tag).Name;
                            filterproperty.caption = ((Hierarchy)node.Tag).Caption;
                            filterproperty.mustfill = must_fill;
                            filterproperty.read_only = read_only;
                            filterproperty.singleselect = singleselect;

                            if (filterproperty.isdefault) {
                                // The combo is built only when defaults exist, at the builder's
                                // filter position with a 200 by 200 size and the selected cube's
                                // name, then hidden; SaveReport later writes its results back as
                                // the filter element.
                                combo.Create(builder.panelProperties.Controls, builder.connection, filterproperty.name,
                                             builder.xfilter, builder.yfilter, 200, 200, ((ComboItemCube)builder.comboCubes.SelectedItem).cube.Name,
                                             filterproperty.cube_field, filterproperty.caption);
                                combo.combo.Visible = false;
                                filterproperty.filtercombo = combo;
                            }
                            // Keyed by the hierarchy's unique name, the same key SaveReport looks
                            // up.
                            builder.FilterProperties.Add(filterproperty.cube_field, filterproperty);
                        }
                    }

                    // Werkblad
                    if (sheetarea != null)
                    {
                        // results holds the default members read above, or is empty when the field
                        // has none.
                        sheetarea.AddFilter(caption, cube_field, singleselect, read_only, must_fill, "", results);
                    }
                }
            }
            if (sheetarea != null)
            {
                // Called once after the page section, even when the report has no page element.
                sheetarea.SetButton();
            }

            //	Lees rij
            XPathNavigator rows = root.SelectSingleNode("row");
            if (rows != null)
            {
                // row_hierarchy keeps its last value after the loop, and the builder block below
                // uses only that value, so just the last row field is dropped to the builder's
                // rows.
                string row_hierarchy = "";
                string row_drilldown = "";
                // nexttorow is shared by every row field, so each AddRow call gets the nexttorow
                // values of all fields read so far.
                StringCollection nexttorow = new StringCollection();

                // lees alle velden in rij - tegelijk velden in rijboom creeren
                thelist = rows.Select("field");
                while (thelist.MoveNext())
                {
                    field = thelist.Current;
                    r = field.SelectSingleNode("caption");
                    if (r != null)
                    {
                        caption = r.Value;
                    }

                    r = field.SelectSingleNode("cubefield");
                    if (r != null)
                    {
                        row_hierarchy = r.Value;
                    }

                    // Each value is a bracketed level name, such as "[Month]" as SaveReport writes
                    // it, and SearchNode receives it with the hierarchy to find that level's node.
                    XPathNodeIterator next_list = field.Select("nexttorow");
                    while (next_list.MoveNext())
                    {
                        string nexttorow_value = next_list.Current.Value;
                        nexttorow.Add(nexttorow_value);

                        // Bij dimensies met nexttorow settings moeten extra properties aangemaakt worden - 
                        // otherwise: in builder.dropToRows()
                        if (builder != null)
                        {
                            // Levels found here get a RowProperty with nextto set, which is the
                            // flag SaveReport checks to write nexttorow again.
                            TreeNode node = builder.SearchNode(row_hierarchy, nexttorow_value);
                            if (node != null)
                            {
                                RowProperty rowProperty = new RowProperty();
                                rowProperty.level = (Level)node.Tag;
                                rowProperty.nextto = true;
                                builder.RowProperties.Add(rowProperty.level.UniqueName, rowProperty);
                            }
                        }
                    }

                    // Reset per field so a field without drilldown/level does not inherit the
                    // previous field's drilldown.
                    row_drilldown = "";
                    r = field.SelectSingleNode("drilldown/level");
                    if (r != null)
                    {
                        row_drilldown = r.Value;
                    }

                    //	Werkblad
                    if (sheetarea != null)
                    {
                        sheetarea.AddRow(row_hierarchy, row_drilldown, nexttorow);
                    }
                }

                // TreeNode aanmaken
                if (builder != null)
                {
                    // Runs once after the loop, with the last row field's hierarchy and drilldown.
                    TreeNode node = builder.SearchNode(row_hierarchy);
                    if (node != null)
                    {
                        builder.DropToRows(node);
                        Hierarchy row_grp = (Hierarchy)node.Tag;
                        // The drilldown combo is refilled with every level name of the hierarchy
                        // so the chosen drilldown can be selected by name below.
                        builder.comboRowDrilldown.Items.Clear();
                        foreach (Level lv in row_grp.Levels)
                        {
                            builder.comboRowDrilldown.Items.Add(lv.Name);
                        }

                        RowHierarchyProperty rowhierarchyProperty = new RowHierarchyProperty();
                        rowhierarchyProperty.hierarchy = row_grp;
                        // An empty drilldown falls back to the deepest level: for levels Year,
                        // Quarter, Month and no drilldown element, Count - 1 = 2 picks Month.
                        if (row_drilldown.Length > 0)
                        {
                            rowhierarchyProperty.drilldown = row_drilldown;
                        }
                        else
                        {
                            rowhierarchyProperty.drilldown = row_grp.Levels[row_grp.Levels.Count - 1].Name;
                        }
                        rowhierarchyProperty.node = node;
                        builder.RowHierarchyProperties.Add(rowhierarchyProperty.hierarchy.UniqueName, rowhierarchyProperty);
                        builder.currentRowHierarchyProperty = rowhierarchyProperty;
                        builder.comboRowDrilldown.SelectedItem = rowhierarchyProperty.drilldown;

                        // Takes the node two levels under the row tree's first root, which relies
                        // on DropToRows having placed nodes there.
                        builder.SetRowColors(builder.treeRows.Nodes[0].FirstNode.FirstNode);
                    }
                }
            }

            //	Lees waarde(velden).
            XPathNavigator data = root.SelectSingleNode("data");
            if (data != null)
            {
                // measurement and measure persist across fields too, so a field missing caption or
                // cubefield repeats the previous value.
                string measurement = "";
                string measure = "";

                // lees alle velden in data
                thelist = data.Select("field");
                while (thelist.MoveNext())
                {
                    field = thelist.Current;
                    r = field.SelectSingleNode("caption");
                    if (r != null)
                    {
                        measurement = r.Value;
                    }

                    r = field.SelectSingleNode("cubefield");
                    if (r != null)
                    {
                        measure = r.Value;
                    }
                    // TreeNode aanmaken
                    if (builder != null)
                    {
                        // Unlike rows and columns, every measure field found in the tree is
                        // dropped, not only the last.
                        TreeNode node = builder.SearchNode(measure);
                        if (node != null)
                        {
                            builder.DropToMeasures(node);
                            MeasureProperty measureProperty = new MeasureProperty();
                            measureProperty.measure = (Measure)node.Tag;
                            // The file's caption is kept on the property; SaveReport writes it
                            // back in preference to the measure's own caption.
                            measureProperty.caption = measurement;
                            builder.MeasureProperties.Add(measureProperty.measure.UniqueName, measureProperty);
                        }
                    }
                    //	Werkblad
                    if (sheetarea != null)
                    {
                        // The sheet area receives the cube field first and the caption second.
                        sheetarea.AddMeasure(measure, measurement);
                    }
                }
            }

            //	Lees kolom
            XPathNavigator columns = root.SelectSingleNode("column");
            if (columns != null)
            {
                // As with rows, only the last column hierarchy reaches DropToCols after the loop,
                // while the sheet area gets AddColumn for every field.
                string column_hierarchy = "";
                StringCollection nexttocol = new StringCollection();

                // lees alle velden in kolom   
                thelist = columns.Select("field");
                while (thelist.MoveNext())
                {
                    field = thelist.Current;
                    r = field.SelectSingleNode("caption");
                    if (r != null)
                    {
                        caption = r.Value;
                    }

                    r = field.SelectSingleNode("cubefield");
                    if (r != null)
                    {
                        column_hierarchy = r.Value;
                    }

                    // Column levels marked here are stored in RowProperties with nextto set, the
                    // same collection the row section fills, and SaveReport reads them from there
                    // for both sections.
                    XPathNodeIterator next_list = field.Select("nexttocol");
                    while (next_list.MoveNext())
                    {
                        string nexttocol_value = next_list.Current.Value;
                        nexttocol.Add(nexttocol_value);

                        // Bij dimensies met nexttorow settings moeten extra properties aangemaakt worden - 
                        // otherwise: in builder.dropToCols()
                        if (builder != null)
                        {
                            TreeNode node = builder.SearchNode(column_hierarchy, nexttocol_value);
                            if (node != null)
                            {
                                RowProperty rowProperty = new RowProperty();
                                rowProperty.level = (Level)node.Tag;
                                rowProperty.nextto = true;
                                builder.RowProperties.Add(rowProperty.level.UniqueName, rowProperty);
                            }
                        }
                    }
                    // Werkblad
                    if (sheetarea != null)
                    {
                        sheetarea.AddColumn(column_hierarchy);
                    }
                }

                // TreeNode aanmaken
                if (builder != null)
                {
                    TreeNode node = builder.SearchNode(column_hierarchy);
                    if (node != null)
                    {
                        builder.DropToCols(node);
                    }
                }
            }
            if (sheetarea != null)
            {
                // Reached only when neither early return above was taken.
                sheetarea.ReportDoneReading();
            }
        }

        /// <summary>
        /// Saves the designer's layout; the writer reads nothing from sheetarea.
        /// </summary>
        public void SaveReport(ReportBuilder builder, string category, string report, bool custom)
        {
            this.builder = builder;
     
            this.SaveReport(category, report, custom);
        }

        /// <summary>
        /// Stores the sheet area, but the writer reads only builder, so a file is written only when
        /// an earlier call on this instance set builder.
        /// </summary>
        public void SaveReport(MagicSheetArea sheetarea, string category, string report, bool custom)
        {
            this.sheetarea = sheetarea;

            this.SaveReport(category, report, custom);
        }

        /// <summary>
        /// Writes the builder's filter, row, measure and column trees in the element layout
        /// ReadReport reads, creating folders as needed and asking before overwriting.
        /// </summary>
        private void SaveReport(string category, string report, bool custom)
        {
            if (builder == null)
            {
                return;
            }
            string file;
            if (custom)
            {
                // Folders are created on demand, Reports before Custom, so the first save works
                // even when neither folder exists yet.
                if (!Directory.Exists(settings.location + @"\Reports"))
                {
                    Directory.CreateDirectory(settings.location + @"\Reports");
                }
                if (!Directory.Exists(settings.location + @"\Reports\Custom"))
                {
                    Directory.CreateDirectory(settings.location + @"\Reports\Custom");
                }
                file = settings.location + @"\Reports\Custom\" + report + ".xml";
            }
            else
            {
                if (!Directory.Exists(settings.location + @"\Reports"))
                {
                    Directory.CreateDirectory(settings.location + @"\Reports");
                }
                file = settings.location + @"\Reports\" + report + ".xml";
            }
            // The prompt appears only when the file exists, since && stops at File.Exists; any
            // answer but Yes leaves the old file untouched.
            if (File.Exists(file) && MessageBox.Show("'" + report + ThisAddIn.str("' bestaat reeds !  Overschrijven ?"), 
                ThisAddIn.str("Melding"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            XmlDocument xml_doc = new XmlDocument();
            XPathNavigator nav = xml_doc.CreateNavigator();
            // The writer appends nodes into xml_doc rather than a file; the file itself is written
            // only by the Save at the end.
            XmlWriter writer = nav.AppendChild();
            string attr = "version='1.0' encoding='ISO-8859-1'";
            writer.WriteProcessingInstruction("xml", attr);
            writer.WriteStartElement("report");
            writer.WriteAttributeString("naam", report);
            // The cube comes from the cube combo's selected item; ReadReport reads this element
            // back as the cube name for the sheet area.
            writer.WriteElementString("cube", ((ComboItemCube)builder.comboCubes.SelectedItem).cube.Name);

            // Written empty so the file carries every element the reader looks for.
            writer.WriteElementString("defaultmeasure", "");
            writer.WriteElementString("measuresgroup", "");

            // saving filter details
            writer.WriteStartElement("page");
            // Each top node's first child carries the Hierarchy in its Tag, and only children with
            // image index 3 or 4 are written as fields.
            foreach (TreeNode tn in builder.treeFilters.Nodes)
            {
                TreeNode cn = tn.FirstNode;
                if (cn.ImageIndex == 4 || cn.ImageIndex == 3)
                {
                    writer.WriteStartElement("field");
                    Hierarchy hier = (Hierarchy)cn.Tag;
                    writer.WriteElementString("caption", hier.Caption);
                    writer.WriteElementString("cubefield", hier.UniqueName);
                    // Flags and defaults are written only when the builder holds a FilterProperty
                    // under this hierarchy's unique name; otherwise the field has just caption and
                    // cubefield.
                    int index = builder.FilterProperties.IndexOfKey(hier.UniqueName);
                    if (index != -1)
                    {
                        FilterProperty fp = (FilterProperty)builder.FilterProperties.GetByIndex(index);
                        if (fp.singleselect)
                        {
                            // Flags are empty elements because the reader only checks that they
                            // are present.
                            writer.WriteElementString("singleselect", "");
                        }
                        if (fp.read_only)
                        {
                            writer.WriteElementString("readonly", "");
                        }
                        if (fp.mustfill)
                        {
                            writer.WriteElementString("mustfill", "");
                        }
                        if (fp.isdefault)
                        {
                            writer.WriteStartElement("filter");
                            // The reader selects MagicMember children of filter and rebuilds each
                            // with ReadXml, so these entries round-trip through WriteXml and
                            // ReadXml.
                            foreach (MagicMember mm in fp.filtercombo.results)
                            {
                                mm.WriteXml(writer, null);
                            }
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // saving rows details
            writer.WriteStartElement("row");
            foreach (TreeNode tn in builder.treeRows.Nodes)
            {
                TreeNode cn = tn.FirstNode;
                if (cn.ImageIndex == 4 || cn.ImageIndex == 3)
                {
                    writer.WriteStartElement("field");
                    Hierarchy hier = (Hierarchy)cn.Tag;
                    writer.WriteElementString("caption", hier.Caption);
                    writer.WriteElementString("cubefield", hier.UniqueName);
                    // Each level with a RowProperty marked nextto is written in brackets, so level
                    // Month becomes "[Month]", the form ReadReport passes to SearchNode.
                    foreach (Level lv in hier.Levels)
                    {
                        int index = builder.RowProperties.IndexOfKey(lv.UniqueName);
                        if (index != -1)
                        {
                            RowProperty rv = (RowProperty)builder.RowProperties.GetByIndex(index);
                            if (rv.nextto)
                            {
                                writer.WriteElementString("nexttorow", "[" + lv.Name + "]");
                            }
                        }
                    }
                    // With a RowHierarchyProperty the chosen drilldown goes into drilldown/level;
                    // otherwise an empty drilldown is written, which ReadReport treats as none and
                    // replaces with the deepest level.
                    int hierindex = builder.RowHierarchyProperties.IndexOfKey(hier.UniqueName);
                    if (hierindex != -1)
                    {
                        RowHierarchyProperty rhp = (RowHierarchyProperty)builder.RowHierarchyProperties.GetByIndex(hierindex);
                        writer.WriteStartElement("drilldown");
                        writer.WriteElementString("level", rhp.drilldown);
                        writer.WriteEndElement();
                    }
                    else
                    {
                        writer.WriteElementString("drilldown", "");
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // saving data details
            writer.WriteStartElement("data");
            writer.WriteAttributeString("torow", "no");
            foreach (TreeNode tn in builder.treeMeasures.Nodes)
            {
                // Measures sit directly on the tree's top nodes; only those with image index 2 are
                // written.
                if (tn.ImageIndex == 2)
                {
                    writer.WriteStartElement("field");
                    Measure mes = (Measure)tn.Tag;
                    int index = builder.MeasureProperties.IndexOfKey(mes.UniqueName);
                    // A caption stored in MeasureProperties, such as the one ReadReport keeps from
                    // the file, wins over the measure's own caption.
                    if( index != -1 ) {
                        MeasureProperty mp = (MeasureProperty)builder.MeasureProperties.GetByIndex(index);
                        writer.WriteElementString("caption", mp.caption);
                    }
                    else
                    {
                        writer.WriteElementString("caption", mes.Caption);
                    }
                    writer.WriteElementString("cubefield", mes.UniqueName);

                    writer.WriteElementString("format", "");
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

            // saving column details
            writer.WriteStartElement("column");
            // Columns are written like rows, with nexttocol in place of nexttorow, and the
            // drilldown is looked up in RowHierarchyProperties as well.
            foreach (TreeNode tn in builder.treeCols.Nodes)
            {
                TreeNode cn = tn.FirstNode;
                if (cn.ImageIndex == 4 || cn.ImageIndex == 3)
                {
                    writer.WriteStartElement("field");
                    Hierarchy hier = (Hierarchy)cn.Tag;
                    writer.WriteElementString("caption", hier.Caption);
                    writer.WriteElementString("cubefield", hier.UniqueName);
                    // Column levels are looked up in RowProperties, where the reader puts the
                    // nexttocol levels.
                    foreach (Level lv in hier.Levels)
                    {
                        int index = builder.RowProperties.IndexOfKey(lv.UniqueName);
                        if (index != -1)
                        {
                            RowProperty rv = (RowProperty)builder.RowProperties.GetByIndex(index);
                            if (rv.nextto)
                            {
                                writer.WriteElementString("nexttocol", "[" + lv.Name + "]");
                            }
                        }
                    }
                    int hierindex = builder.RowHierarchyProperties.IndexOfKey(hier.UniqueName);
                    if (hierindex != -1)
                    {
                        RowHierarchyProperty rhp = (RowHierarchyProperty)builder.RowHierarchyProperties.GetByIndex(hierindex);
                        writer.WriteStartElement("drilldown");
                        writer.WriteElementString("level", rhp.drilldown);
                        writer.WriteEndElement();
                    }
                    else
                    {
                        writer.WriteElementString("drilldown", "");
                    }
                    writer.WriteEndElement();

                }
            }
            writer.WriteEndElement();
            // Closes report; the column element was closed on the line before.
            writer.WriteEndElement();
            writer.Flush();
            // Closing the writer commits the appended nodes to xml_doc, so it must come before
            // Save.
            writer.Close();

            // Replaces any existing file at this path; when one existed the user already confirmed
            // above.
            xml_doc.Save(file);
        }

        /// <summary>
        /// Supplies location, the base folder under which both Reports and Reports\Custom live.
        /// </summary>
        private Properties.Settings settings = new Properties.Settings();
    }
}
