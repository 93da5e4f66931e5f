/*
 * Implements the add-in's side pane. It shows one collapsible panel per report category read from
 * Reports.xml in the configured report folder, with one link per report, plus a settings panel
 * whose server, database, folder, format, language and lock values live in the Settings object.
 * Clicking a report link builds an Analysis Services connection from the stored server and
 * database and loads that report at the active cell; right-clicking offers the report builder,
 * delete and rename through a context menu that is rebuilt each time it opens. Every catalogue
 * change first reloads Reports.xml into reportClusters with ReadReports and then rewrites the
 * whole file, while ReReadSettings rebuilds the category panels from it. Settings edits use
 * temporary text boxes or combo boxes laid over the label they change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Microsoft.AnalysisServices.AdomdClient;
using MagicCells.Properties;
using Microsoft.Office.Tools;
using System.Collections.ObjectModel;
using System.Globalization;

namespace MagicCells
{
    public partial class ReportPane : UserControl
    {
        /// <summary>
        /// Persisted user settings. The server, olapdb, location, password, format, language and
        /// expanded values are read and written through this one instance, and Save is called after
        /// each change to persist it.
        /// </summary>
        Settings settings = new Settings();

        /// <summary>
        /// Used only by the constructor to test the stored connection. ll_LinkClicked builds its
        /// own connection from the same string.
        /// </summary>
        AdomdConnection msas = new AdomdConnection();

        /// <summary>
        /// Category panels that ReadSettings added to xpPanelGroup. ReReadSettings removes exactly
        /// these before rebuilding, so xpPanel1 stays in place.
        /// </summary>
        Collection<UIComponents.XPPanel> panels = new Collection<UIComponents.XPPanel>();

        /// <summary>
        /// In-memory copy of Reports.xml filled by ReadReports. WriteReport, DeleteReport and
        /// RenameReport rewrite the file from it.
        /// </summary>
        private Collection<ReportCluster> reportClusters = new Collection<ReportCluster>();

        /// <summary>
        /// One context menu shared by every report link. popup_Opening refills its items on each
        /// open, and SourceControl tells the handlers which link was right-clicked.
        /// </summary>
        private ContextMenuStrip popup = new ContextMenuStrip();

        private ThisAddIn workbook;
        /// <summary>
        /// Reader options set by ReadSettings. Whitespace and comments are skipped so
        /// IsStartElement sees elements directly, and CloseInput makes the reader close the stream
        /// with it.
        /// </summary>
        private XmlReaderSettings readerSettings;

        /// <summary>
        /// InitializeComponent must run first because every step below writes to designer controls.
        /// The workbook argument is only stored.
        /// </summary>
        public ReportPane(ThisAddIn workbook)
        {
            InitializeComponent();

            this.workbook = workbook;

            try
            {
                String server = settings.server;
                String olapdb = settings.olapdb;

                String protlvl = "Pkt Privacy";
                if (server.ToUpper().Contains("HTTP"))
                    protlvl = "Connect";

                // Connection string for the MSOLAP provider, with catalog and data source taken
                // from settings. The same text is built again in ll_LinkClicked, so a change here
                // must be repeated there.
                String conn =
                "Provider=MSOLAP.3;" +
                "Cache Authentication=False;" +
                "Persist Security Info=True;" +
                "User ID='';" +
                "Initial Catalog=" + olapdb + ";" +
                "Data Source=" + server + ";" +
                "Impersonation Level=Impersonate;" +
                "Location=;" +
                "Mode=ReadWrite;" +
                "Protection Level=" + protlvl + ";" +
                "Auto Synch Period=20000;" +
                "Default Isolation Mode=0;" +
                "Default MDX Visual Mode=0;" +
                "MDX Compatibility=0;" +
                "MDX Unique Name Style=0;" +
                "Non Empty Threshold=0;" +
                "SQLQueryMode=Calculated;" +
                "Safety Options=2;" +
                "Secured Cell Value=0;" +
                "SQL Compatibility=0;" +
                "Compression Level=0;" +
                "Real Time Olap=False;" +
                "Packet Size=4096";


                msas.ConnectionString = conn;
                // Open failures are only traced, so the pane still loads without a reachable
                // server. Nothing else uses this connection, so it is closed again.
                msas.Open();
                msas.Close();
            }
            catch (Exception exc)
            {
                // Only the message is traced; no dialog is shown while the pane is being
                // constructed.
                System.Diagnostics.Trace.TraceInformation(exc.Message);
            }
            // The labels show the stored values. labelLocation may be empty at this point; the
            // fallback below handles that case.
            labelServer.Text = settings.server;
            labelOlap.Text = settings.olapdb;
            labelLocation.Text = settings.location;

            // A non-empty stored password means the pane is locked. The checkbox is then checked,
            // and the server, database, folder and language editors and the connection button are
            // disabled. The format link is not in this list and stays usable.
            if (settings.password.Length > 0)
            {
                checkBoxLock.Checked = true;
                linkLabelServer.Enabled = false;
                linkLabelOlap.Enabled = false;
                linkLabelLocation.Enabled = false;
                linkLabelLang.Enabled = false;
                labelServer.Enabled = false;
                labelOlap.Enabled = false;
                labelLocation.Enabled = false;
                labelLang.Enabled = false;
                buttonSelect.Enabled = false;
            }
            else
            {
                checkBoxLock.Checked = false;
                linkLabelServer.Enabled = true;
                linkLabelOlap.Enabled = true;
                linkLabelLocation.Enabled = true;
                linkLabelLang.Enabled = true;
                labelServer.Enabled = true;
                labelOlap.Enabled = true;
                labelLocation.Enabled = true;
                labelLang.Enabled = true;
                buttonSelect.Enabled = true;
            }
            // labelFormat doubles as the current format that GetSelectedFormat returns.
            labelFormat.Text = settings.format;

            // settings.language holds a culture name, and the label shows its native name, so
            // en-US appears as English (United States). GetCultureInfo throws for a name it does
            // not know, and nothing here catches that.
            labelLang.Text = CultureInfo.GetCultureInfo(settings.language).NativeName;
            
            // A stored folder is created again if it no longer exists, so ReadSettings can find
            // it.
            if(labelLocation.Text.Length != 0)
            {
                 labelLocation.Text = settings.location;
                 if (!Directory.Exists(labelLocation.Text))
                      Directory.CreateDirectory(labelLocation.Text);
            }

            // With no stored folder, the default is MagicCells under the user's Personal folder,
            // for example ...\Documents\MagicCells. It is created, saved and reloaded before the
            // panels are built from it.
            if(labelLocation.Text.Length == 0)
            {
                labelLocation.Text = System.Environment.GetFolderPath(
                             System.Environment.SpecialFolder.Personal)
                             + @"\MagicCells";
                if (!Directory.Exists(labelLocation.Text))
                    Directory.CreateDirectory(labelLocation.Text);
                settings.location = labelLocation.Text;
                settings.Save();
                settings.Reload();
                // The new folder has no Reports.xml yet. File.Open in ReadSettings therefore
                // throws FileNotFoundException, and InitXmlReports writes an empty catalogue
                // there.
                ReReadSettings();
            }

            // Builds the category panels from reports.xml in the report folder, in place of any
            // the fallback above built.
            ReReadSettings();
		
            
        }

        /// <summary>
        /// Removes the category panels built by the last ReadSettings from xpPanelGroup and builds
        /// them again from Reports.xml. The settings editors call it after a commit so the pane
        /// follows the current folder and file.
        /// </summary>
        public void ReReadSettings()
        {
            foreach (UIComponents.XPPanel panel in panels)
               this.xpPanelGroup.Controls.Remove(panel);
            ReadSettings();
        }


        /// <summary>
        /// Parses Reports.xml and adds one collapsed category panel per reportcluster that yields
        /// at least one link. Returns false when the folder is missing, or after showing the
        /// message on a parse or IO error. Otherwise returns true, including after a missing file
        /// has been replaced by an empty one.
        /// </summary>
        private bool ReadSettings()
        {
            FileStream stream = null;
            try
            {
                readerSettings = new XmlReaderSettings();
                readerSettings.IgnoreWhitespace = true;
                readerSettings.IgnoreComments = true;
                readerSettings.CloseInput = true;

                // Only the list is cleared here, not xpPanelGroup. Every caller goes through
                // ReReadSettings, which removes the old panels first.
                panels.Clear();

                // A missing folder leaves the pane with no category panels and creates nothing.
                if (!Directory.Exists(settings.location))
                    return false;

                // FileShare.ReadWrite lets others keep the file open for writing while it is read.
                // A missing file raises FileNotFoundException, which is caught below to create an
                // empty catalogue.
                stream = File.Open(settings.location + @"\Reports.xml", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                XmlReader reader = XmlReader.Create(stream, readerSettings);

                // Expected shape: a content root holding reportcluster elements with a name
                // attribute. Each cluster holds report elements with an optional custom marker
                // followed by name and then cube. Any other order throws XmlException and ends in
                // the general catch.
                reader.ReadStartElement("content");
                while (reader.IsStartElement("reportcluster"))
                {
                    // A cluster written as an empty element has no reports. Reading it only moves
                    // past it, and no panel is made.
                    if (reader.IsEmptyElement)
                    {
                        reader.ReadStartElement("reportcluster");
                    }
                    else
                    {
                        String caption = reader.GetAttribute("name");

                        // Collapsed by default. Glyph indices 0 to 3 into purpleGlyphsImageSet are
                        // the same ones xpPanel1 uses, so category panels look like the settings
                        // panel.
                        UIComponents.XPPanel categoryPanel = new UIComponents.XPPanel();
                        categoryPanel.Caption = caption;
                        categoryPanel.PanelState = UIComponents.XPPanelState.Collapsed;
                        categoryPanel.AutoSize = true;

                        UIComponents.ItemLayoutPanel itemLayoutPanel = new UIComponents.ItemLayoutPanel();
                        itemLayoutPanel.Dock = DockStyle.Fill;
                        itemLayoutPanel.AutoSize = true;
                        categoryPanel.Controls.Add(itemLayoutPanel);
                        categoryPanel.Dock = DockStyle.Fill;

                        categoryPanel.CollapsedGlyphs.ImageSet = this.purpleGlyphsImageSet;
                        categoryPanel.CollapsedGlyphs.Highlight = 1;
                        categoryPanel.CollapsedGlyphs.Normal = 0;
                        categoryPanel.CollapsedGlyphs.Pressed = 1;
                        categoryPanel.ExpandedGlyphs.ImageSet = this.purpleGlyphsImageSet;
                        categoryPanel.ExpandedGlyphs.Highlight = 3;
                        categoryPanel.ExpandedGlyphs.Normal = 2;
                        categoryPanel.ExpandedGlyphs.Pressed = 3;
                        categoryPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);

                        reader.ReadStartElement("reportcluster");
                        while (reader.IsStartElement("report"))
                        {
                            reader.ReadStartElement("report");
                            bool custom = false;
                            // The presence of a custom element marks the report as custom;
                            // ReadStartElement consumes it before name is read.
                            if (reader.IsStartElement("custom"))
                            {
                                reader.ReadStartElement();
                                custom = true;
                            }
                            String name = reader.ReadElementString("name");
                            String cube = reader.ReadElementString("cube");

                            // Reports with an empty name are still consumed but get no link.
                            if (name.Length > 0)
                            {
                                LinkLabel ll = new System.Windows.Forms.LinkLabel();
                                ll.Text = name;
                                ll.AutoSize = true;
                                ll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);

                                // The link name carries a custom\ prefix for custom reports, so a
                                // custom report named Sales gets the link name custom\Sales.
                                if (custom)
                                    ll.Links[0].Name = @"custom\" + name;
                                else
                                    ll.Links[0].Name = name;
                                // The link's Tag points back to the LinkLabel, so ll_LinkClicked
                                // can reach the MagicPanelProperty through e.Link.Tag.
                                ll.Links[0].Tag = ll;
                                ll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(ll_LinkClicked);
                                // Holds everything the context menu handlers need about this link.
                                // They reach it later through the control's Tag.
                                MagicPanelProperty mpp = new MagicPanelProperty();
                                mpp.panel = categoryPanel;
                                mpp.itemLayoutPanel = itemLayoutPanel;
                                mpp.linkLabel = ll;
                                mpp.category = caption;
                                mpp.custom = custom;
                                mpp.report = name;
                                ll.Tag = mpp;

                                ll.ContextMenuStrip = popup;

                                itemLayoutPanel.Controls.Add(ll);
                            }
                            // Closes the report element. A report with more children after cube
                            // throws here.
                            reader.ReadEndElement();
                        }
                        reader.ReadEndElement();
                        // A category whose reports all had empty names produces no panel and is
                        // not added to panels.
                        if(itemLayoutPanel.Controls.Count > 0)
                        {
                            this.xpPanelGroup.Controls.Add(categoryPanel);
                            panels.Add(categoryPanel);
                        }
                       
                    }
                }
                // For an empty content element, ReadStartElement has already moved past it and the
                // reader is at EOF. The end tag is therefore read only when it is present.
                if (!reader.EOF)
                    reader.ReadEndElement();
                
                reader.Close();
                reader = null;

                stream.Close();
                stream = null;

            }
            catch (DirectoryNotFoundException ex)
            {
                // A missing folder or file makes InitXmlReports write an empty catalogue. The pane
                // then has no category panels and the method returns true.
                InitXmlReports();
            }
            catch (FileNotFoundException ex)
            {
                InitXmlReports();
            }
            catch (Exception exc)
            {
                // CloseInput closes the stream only through reader.Close. If an exception comes
                // before that, the stream is still open and is closed here.
                if (stream != null)
                    stream.Close();
                MessageBox.Show(exc.Message, "MagicCells: Errormessage");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts the clicked report at the active cell. Right clicks return early because the
        /// context menu handles them.
        /// </summary>
        private void ll_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                return;
            try
            {
                // A non-null result is an existing report area at the active cell. The user must
                // agree to delete it before the new report is placed; declining returns without
                // connecting.
                MagicSheetArea area = Globals.ThisAddIn.ManageVisibility(
                    Globals.ThisAddIn.Application.ActiveCell, false);
                if (area != null)
                {
                    if (MessageBox.Show(ThisAddIn.str("Rapport \"") + area.name + ThisAddIn.str("\" bevindt zich reeds in dit (rij)gebied.\nDit rapport zal verwijderd worden.\n\"") + area.name + ThisAddIn.str("\" verwijderen ?"), ThisAddIn.str("Opgelet"), 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return;
                    Globals.ThisAddIn.DelSheetArea(area);
                }
				
				// This local connection hides the msas field. It reads settings on each click, so
				// the current server and database are used.
				AdomdConnection msas = new AdomdConnection();

                String server = settings.server;
                String olapdb = settings.olapdb;

                String protlvl = "Pkt Privacy";
                if(server.ToUpper().Contains("HTTP"))
                    protlvl = "Connect";

                String conn =
                "Provider=MSOLAP.3;" +
                "Cache Authentication=False;" +
                "Persist Security Info=True;" +
                "User ID='';" +
                "Initial Catalog=" + olapdb + ";" +
                "Data Source=" + server + ";" +
                "Impersonation Level=Impersonate;" +
                "Location=;" +
                "Mode=ReadWrite;" +
                "Protection Level=" + protlvl + ";" +
                "Auto Synch Period=20000;" +
                "Default Isolation Mode=0;" +
                "Default MDX Visual Mode=0;" +
                "MDX Compatibility=0;" +
                "MDX Unique Name Style=0;" +
                "Non Empty Threshold=0;" +
                "SQLQueryMode=Calculated;" +
                "Safety Options=2;" +
                "Secured Cell Value=0;" +
                "SQL Compatibility=0;" +
                "Compression Level=0;" +
                "Real Time Olap=False;" +
                "Packet Size=4096";


                msas.ConnectionString = conn;
                // Unlike in the constructor, a failure here is reported to the user, and no report
                // is read.
                msas.Open();

                MagicSheetArea msa = new MagicSheetArea(this);
                MagicReport report = new MagicReport();
                // e.Link.Tag is the LinkLabel set in ReadSettings, and that label's Tag is the
                // MagicPanelProperty with the report name and custom flag.
                LinkLabel ll = (LinkLabel)e.Link.Tag;
                MagicPanelProperty mpp = (MagicPanelProperty) ll.Tag;
                // ReadReport receives the new sheet area, the open connection, and the report name
                // and custom flag from the link.
                report.ReadReport(msa, msas, mpp.report, mpp.custom);
            }catch(AdomdConnectionException ex)
            {
                // Connection failures show as a warning. Any other failure shows its message under
                // a generic title.
                MessageBox.Show(ex.Message, ThisAddIn.str("Waarschuwing"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception exc)
            {
                 MessageBox.Show(exc.Message, "MagicCells: Errormessage", 
               MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Returns the format chosen in the settings panel, read from the label that the format
        /// editor updates.
        /// </summary>
        public string GetSelectedFormat()
        {
                return labelFormat.Text;
        }

        /// <summary>
        /// Adds reportname under category, rereading Reports.xml first and then rewriting it whole.
        /// Names compare case-insensitively, and a same-named report in another category is left
        /// out, so the report moves. Example with A{x} and B{y}: WriteReport(c, "b", "x", false)
        /// writes A as an empty element and B as {y, x}. If the report already exists in that
        /// category, it is written back with its stored cube and custom flag, not the new ones.
        /// </summary>
        public void WriteReport(String cube, String category, String reportname, bool custom)
        {
            ReadReports();

            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.IndentChars = " ";
            writerSettings.CloseOutput = true;

            bool bExists = false;
            bool cExists = false;

            // FileMode.Create truncates the file before anything is written. The content therefore
            // comes only from the reportClusters loaded just above.
            FileStream stream = File.Open(settings.location + @"\Reports.xml", FileMode.Create, FileAccess.Write, FileShare.Write);
            XmlWriter writer = XmlWriter.Create(stream, writerSettings);

            String versionEncoding = "version=\'1.0\' encoding='ISO-8859-1'";
            writer.WriteProcessingInstruction("xml", versionEncoding);

            writer.WriteStartElement("content");

            foreach(ReportCluster rc in reportClusters)
            {
                // cExists records whether the category already exists. If it does not, a new
                // cluster is appended after the loop.
                if (rc.name.ToUpper() == category.ToUpper())
                    cExists = true;
                writer.WriteStartElement("reportcluster");
                writer.WriteAttributeString("name", rc.name);

                foreach(Report r in rc.reports)
                {
                    if (rc.name.ToUpper() == category.ToUpper() && r.name.ToUpper() == reportname.ToUpper())
                        bExists = true;
                    // A report is kept if it is in the target category or if its name differs from
                    // reportname. A same-named report in any other category is dropped.
                    if (rc.name.ToUpper() == category.ToUpper() || r.name.ToUpper() != reportname.ToUpper())
                    {
                        writer.WriteStartElement("report");
                        if (r.custom)
                            writer.WriteElementString("custom", "");
                        writer.WriteElementString("name", r.name);
                        writer.WriteElementString("cube", r.cube);
                        writer.WriteEndElement();
                    }
                }

                // Appends the new report at the end of the target category, but only when no match
                // was found there.
                if (rc.name.ToUpper() == category.ToUpper() && !bExists)
                {
                    writer.WriteStartElement("report");
                    if (custom)
                        writer.WriteElementString("custom", "");
                    writer.WriteElementString("name", reportname);
                    writer.WriteElementString("cube", cube);
                    writer.WriteEndElement();
                }

                 writer.WriteEndElement();

            }
            // A new category is written last and holds only the new report.
            if(!cExists)
            {
                writer.WriteStartElement("reportcluster");
                writer.WriteAttributeString("name", category);

                writer.WriteStartElement("report");
                if (custom)
                    writer.WriteElementString("custom", "");
                writer.WriteElementString("name", reportname);
                writer.WriteElementString("cube", cube);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.Flush();
            writer.Close();
            writer = null;

            stream.Close();
            stream = null;
			
			
			
        }

        /// <summary>
        /// Rewrites Reports.xml without the reports that match category and reportname, compared
        /// case-insensitively. A cluster element is opened only when its first kept report is
        /// written, so a category emptied by the deletion, or one that was already empty,
        /// disappears from the file.
        /// </summary>
        public void DeleteReport(String category, String reportname, bool custom)
        {
            ReadReports();

            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.IndentChars = " ";
            writerSettings.CloseOutput = true;

            FileStream stream = File.Open(settings.location + @"\Reports.xml", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            XmlWriter writer = XmlWriter.Create(stream, writerSettings);

            String versionEncoding = "version=\'1.0\' encoding='ISO-8859-1'";
            writer.WriteProcessingInstruction("xml", versionEncoding);

            writer.WriteStartElement("content");

            foreach (ReportCluster rc in reportClusters)
            {
                bool b = false;
                foreach (Report r in rc.reports)
                {
                    if (rc.name.ToUpper() != category.ToUpper() || r.name.ToUpper() != reportname.ToUpper())
                    {
                        if (!b)
                        {
                            b = true;
                            writer.WriteStartElement("reportcluster");
                            writer.WriteAttributeString("name", rc.name);
                        }
                        writer.WriteStartElement("report");
                        if (r.custom)
                            writer.WriteElementString("custom", "");
                        writer.WriteElementString("name", r.name);
                        writer.WriteElementString("cube", r.cube);
                        writer.WriteEndElement();
                    }
                }
                if (b)
                    writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.Flush();
            writer.Close();
            writer = null;

            stream.Close();
            stream = null;
        }

        /// <summary>
        /// Rewrites Reports.xml with every report in category named oldname, compared
        /// case-insensitively, written as newname. Cube, custom flag and position are kept.
        /// Clusters are opened on their first report, so clusters without reports are dropped. Only
        /// the catalogue changes here; the caller moves the report file.
        /// </summary>
        public void RenameReport(String category, String oldname, String newname, bool custom)
        {
            ReadReports();

            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.IndentChars = " ";
            writerSettings.CloseOutput = true;

            FileStream stream = File.Open(settings.location + @"\Reports.xml", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            XmlWriter writer = XmlWriter.Create(stream, writerSettings);

            String versionEncoding = "version=\'1.0\' encoding='ISO-8859-1'";
            writer.WriteProcessingInstruction("xml", versionEncoding);

            writer.WriteStartElement("content");

            foreach (ReportCluster rc in reportClusters)
            {
                bool b = false;
                foreach (Report r in rc.reports)
                {
                    if (rc.name.ToUpper() == category.ToUpper() && r.name.ToUpper() == oldname.ToUpper())
                    {
                        if (!b)
                        {
                            b = true;
                            writer.WriteStartElement("reportcluster");
                            writer.WriteAttributeString("name", rc.name);
                        }
                        writer.WriteStartElement("report");
                        if (r.custom)
                            writer.WriteElementString("custom", "");
                        writer.WriteElementString("name", newname);
                        writer.WriteElementString("cube", r.cube);
                        writer.WriteEndElement();
                    }
                    else
                    {
                        if (!b)
                        {
                            b = true;
                            writer.WriteStartElement("reportcluster");
                            writer.WriteAttributeString("name", rc.name);
                        }
                        writer.WriteStartElement("report");
                        if (r.custom)
                            writer.WriteElementString("custom", "");
                        writer.WriteElementString("name", r.name);
                        writer.WriteElementString("cube", r.cube);
                        writer.WriteEndElement();
                    }
                }
                if (b)
                    writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.Flush();
            writer.Close();
            writer = null;

            stream.Close();
            stream = null;
        }



        /// <summary>
        /// Loads Reports.xml into reportClusters, replacing its contents. It follows the same
        /// element rules as ReadSettings but keeps reports with empty names and builds no controls.
        /// Errors are not caught here and pass to the caller.
        /// </summary>
        public void ReadReports()
        {
            reportClusters.Clear();

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.IgnoreWhitespace = true;
            readerSettings.IgnoreComments = true;
            readerSettings.CloseInput = true;
            // FileShare.Read lets other readers open the file but refuses anyone who wants to
            // write while it is being read.
            FileStream stream = File.Open(settings.location + @"\Reports.xml", FileMode.Open, FileAccess.Read, FileShare.Read);
            XmlReader reader = XmlReader.Create(stream, readerSettings);

            reader.ReadStartElement("content");
            while (reader.IsStartElement("reportcluster"))
            {
                if (reader.IsEmptyElement)
                {
                    reader.ReadStartElement("reportcluster");
                }
                else
                {
                    ReportCluster rc = new ReportCluster();

                    String caption = reader.GetAttribute("name");
                    reader.ReadStartElement("reportcluster");
                    while (reader.IsStartElement("report"))
                    {
                        reader.ReadStartElement("report");
                        bool custom = false;
                        if (reader.IsStartElement("custom"))
                        {
                            reader.ReadStartElement();
                            custom = true;
                        }
                        String name = reader.ReadElementString("name");
                        String cube = reader.ReadElementString("cube");
                        Report r = new Report();
                        r.custom = custom;
                        r.cube = cube;
                        r.name = name;
                        rc.reports.Add(r);

                        reader.ReadEndElement();
                    }
                    reader.ReadEndElement();
                    rc.name = caption;
                    reportClusters.Add(rc);
                }
            }
            if (!reader.EOF)
                reader.ReadEndElement();

            reader.Close();
            reader = null;

            stream.Close();
            stream = null;

        }

        /// <summary>
        /// Opens the report builder as a modal dialog. Exceptions from creating or showing it
        /// appear as a message.
        /// </summary>
        private void buttonReportBuilder_Click(object sender, EventArgs e)
        {
            try
            {
                ReportBuilder rb = new ReportBuilder(this);

                rb.ShowDialog();
            }catch(Exception exc)
            {
                 MessageBox.Show(exc.Message, "MagicCells: Errormessage");              
            }                
        }

        /// <summary>
        /// Stored in each report link's Tag by ReadSettings. Ties the link to its category panel
        /// and layout panel, category name, report name and custom flag, and is updated in place
        /// when the report is renamed.
        /// </summary>
        class MagicPanelProperty
        {
            public UIComponents.XPPanel panel;
            public UIComponents.ItemLayoutPanel itemLayoutPanel;
            public LinkLabel linkLabel;
            public bool custom;
            public String category;
            public String report;
        }

        /// <summary>
        /// One report entry of Reports.xml as read by ReadReports.
        /// </summary>
        class Report
        {
            public bool custom;
            public String name;
            public String cube;
        }

        /// <summary>
        /// One reportcluster: its name attribute and its reports in file order.
        /// </summary>
        class ReportCluster
        {
            public String name;
            public Collection<Report> reports;
            public ReportCluster()
            {
                reports = new Collection<Report>();
            }
        }

        /// <summary>
        /// Runs on each open of the menu. SourceControl is the right-clicked link, whose Tag is its
        /// MagicPanelProperty. Items are cleared and recreated with fresh handlers, so handlers
        /// never pile up on reused items. Delete and rename appear for every custom report, and for
        /// other reports only while the pane is unlocked.
        /// </summary>
        private void popup_Opening(object sender, CancelEventArgs e)
        {
            MagicPanelProperty mpp = (MagicPanelProperty)popup.SourceControl.Tag;

            popup.AutoClose = true;

            bool cust = mpp.custom;

            popup.Items.Clear();
            ToolStripItem item = popup.Items.Add(ThisAddIn.str("Rapport Architect"));
            ToolStripItem itemDel;
            ToolStripItem itemRen;
            if (cust || !checkBoxLock.Checked)
            {
                itemDel = popup.Items.Add(ThisAddIn.str("Verwijderen"));
                itemDel.Click += new System.EventHandler(itemDel_Click);
                itemRen = popup.Items.Add(ThisAddIn.str("Hernoemen"));
                itemRen.Click += new System.EventHandler(itemRen_Click);
            }
            ToolStripItem itemClose = popup.Items.Add(ThisAddIn.str("Sluiten"));
            item.Click += new System.EventHandler(itemMut_Click);
            itemClose.Click += new System.EventHandler(itemClose_Click);
            e.Cancel = false;
        }

        /// <summary>
        /// Does nothing; with AutoClose on, clicking this item simply closes the menu.
        /// </summary>
        private void itemClose_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// State shared by the inline editors. mpp and tbRename belong to the rename in progress;
        /// the others belong to the settings editors and the password prompt. Each editor puts a
        /// new control in its field when it opens. Local variables named mpp in other handlers hide
        /// this field.
        /// </summary>
        MagicPanelProperty mpp;
        TextBox tbRename;
        TextBox tbServer;
        TextBox tbOlap;
        Label labelPw;
        TextBox tbPw;
        ComboBox cbFormat;
        ComboBox cbLang;

        /// <summary>
        /// Starts an inline rename. The link is hidden, and a text box holding the current name is
        /// added to the same layout panel at the link's position. The field mpp keeps the report
        /// for the key and focus handlers.
        /// </summary>
        private void itemRen_Click(object sender, EventArgs e)
        {
            mpp = (MagicPanelProperty)popup.SourceControl.Tag;
            popup.SourceControl.Hide();
            tbRename = new TextBox();
            tbRename.Left = popup.SourceControl.Left;
            tbRename.Top = popup.SourceControl.Top;
            mpp.itemLayoutPanel.Controls.Add(tbRename);
            tbRename.KeyDown += new System.Windows.Forms.KeyEventHandler(tbRename_KeyDown);
            tbRename.LostFocus += new System.EventHandler(tbRename_LostFocus);
            tbRename.Text = mpp.report;
            tbRename.SelectAll();
            tbRename.Focus();
        }

        /// <summary>
        /// Losing focus cancels: the text box is removed and the link returns unchanged.
        /// </summary>
        void tbRename_LostFocus(object sender, EventArgs e)
        {
            mpp.itemLayoutPanel.Controls.Remove(tbRename);
            mpp.linkLabel.Show();
        }

        /// <summary>
        /// Escape cancels the same way. Return rewrites the catalogue, renames the report file in
        /// Reports or Reports\Custom under the folder, and updates the link text, link name and
        /// mpp.report so later clicks, menus and renames use the new name. Example: renaming Sales
        /// to Revenue moves Reports\Sales.xml to Reports\Revenue.xml.
        /// </summary>
        void tbRename_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                mpp.itemLayoutPanel.Controls.Remove(tbRename);
                mpp.linkLabel.Show();
            }
            if (e.KeyCode == Keys.Return)
            {
                mpp.itemLayoutPanel.Controls.Remove(tbRename);
                mpp.linkLabel.Show();

                // The catalogue is rewritten before the file is moved. Both steps use mpp.report,
                // which still holds the name from before the edit.
                RenameReport(mpp.category, mpp.report, tbRename.Text, mpp.custom);
                if (mpp.custom)
                    File.Move(settings.location + @"\Reports\Custom\" + mpp.report + ".xml", settings.location + @"\Reports\Custom\" + tbRename.Text + ".xml");
                else
                    File.Move(settings.location + @"\Reports\" + mpp.report + ".xml", settings.location + @"\Reports\" + tbRename.Text + ".xml");

                mpp.linkLabel.Text = tbRename.Text;
                mpp.report = tbRename.Text;
                if (mpp.custom)
                    mpp.linkLabel.Links[0].Name = @"custom\" + mpp.report;
                else
                    mpp.linkLabel.Links[0].Name = mpp.report;
                mpp.linkLabel.Tag = mpp;
            }
        }

        /// <summary>
        /// Opens the report builder on the right-clicked report, passing its link text as the
        /// report name together with its custom flag.
        /// </summary>
        private void itemMut_Click(object sender, EventArgs e)
        {

            MagicPanelProperty mpp = (MagicPanelProperty) popup.SourceControl.Tag;
            ReportBuilder rb = new ReportBuilder(this, popup.SourceControl.Text, mpp.custom);
            rb.ShowDialog();
        }
        /// <summary>
        /// After confirmation, removes the report from the catalogue and deletes its file, taking
        /// the name from the link text. If the link is the only control in its layout panel, the
        /// whole category panel is removed from xpPanelGroup; otherwise only the link is removed.
        /// </summary>
        private void itemDel_Click(object sender, EventArgs e)
        {
            MagicPanelProperty mpp = (MagicPanelProperty) popup.SourceControl.Tag;
            
            if (MessageBox.Show(popup.SourceControl.Text + ThisAddIn.str(" verwijderen ?"), ThisAddIn.str("Melding"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                String category = mpp.category;
                // The link text equals mpp.report even after a rename, because the rename handler
                // updates both together.
                DeleteReport(category, popup.SourceControl.Text, mpp.custom);
                if (mpp.custom)
                    File.Delete(settings.location + @"\Reports\Custom\" + popup.SourceControl.Text + ".xml");
                else
                    File.Delete(settings.location + @"\Reports\" + popup.SourceControl.Text + ".xml");
                if (popup.SourceControl.Parent.Controls.Count == 1)
                    this.xpPanelGroup.Controls.Remove(mpp.panel);
                else
                    mpp.itemLayoutPanel.Controls.Remove(popup.SourceControl);

            } 
        }

        /// <summary>
        /// Runs after the constructor. Restores the settings panel's expanded state, replaces the
        /// designer captions with ThisAddIn.str results and repeats the default-folder fallback.
        /// popup.Opening is only hooked here, so the context menu gets its items from this point
        /// on.
        /// </summary>
        private void ReportPane_Load_1(object sender, EventArgs e)
        {
            xpPanel1.PanelStateChange += new System.EventHandler(xpPanel1_PanelStateChange);
            xpPanel1.PanelState = settings.expanded ? UIComponents.XPPanelState.Expanded : UIComponents.XPPanelState.Collapsed;
            // On disposal, the current expanded state is saved for the next Load.
            xpPanel1.Disposed += new System.EventHandler(xpPanel1_Disposed);
            xpPanel1.Caption = ThisAddIn.str("Instellingen");
            linkLabelFormat.Text = ThisAddIn.str("Format");
            checkBoxLock.Text = ThisAddIn.str("Vergrendelen");
            linkLabelOlap.Text = ThisAddIn.str("Analysis Project");
            linkLabelLocation.Text = ThisAddIn.str("Report folder");
            linkLabelServer.Text = ThisAddIn.str("Analysis Server");
            buttonReportBuilder.Text = ThisAddIn.str("Rapport Architect");
            linkLabelLang.Text = ThisAddIn.str("Language");

            if (labelLocation.Text.Length == 0)
            {
                labelLocation.Text = System.Environment.GetFolderPath(
                             System.Environment.SpecialFolder.Personal)
                             + @"\MagicCells";
                if (!Directory.Exists(labelLocation.Text))
                    Directory.CreateDirectory(labelLocation.Text);
                settings.location = labelLocation.Text;
                settings.Save();
                settings.Reload();
                ReReadSettings();
            }

            popup.Opening += new System.ComponentModel.CancelEventHandler(popup_Opening);

        }

        void xpPanel1_Disposed(object sender, EventArgs e)
        {
            settings.expanded = xpPanel1.PanelState == UIComponents.XPPanelState.Expanded;
            settings.Save();
        }

        void xpPanel1_PanelStateChange(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Creates the report folder with its Reports and Reports\Custom subfolders and writes a
        /// Reports.xml holding only an empty content element. ReadSettings and ReadReports read
        /// that as a catalogue with no clusters. Directory.CreateDirectory does nothing for folders
        /// that already exist, and any failure is shown as a message.
        /// </summary>
        private void InitXmlReports()
        {
            try
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                writerSettings.IndentChars = " ";
                writerSettings.CloseOutput = true;

                Directory.CreateDirectory(settings.location);
                Directory.CreateDirectory(settings.location + @"\Reports");
                Directory.CreateDirectory(settings.location + @"\Reports\Custom");

                FileStream stream = File.Open(settings.location + @"\Reports.xml", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                XmlWriter writer = XmlWriter.Create(stream, writerSettings);

                String versionEncoding = "version=\'1.0\' encoding='ISO-8859-1'";
                writer.WriteProcessingInstruction("xml", versionEncoding);

                writer.WriteStartElement("content");

                writer.WriteEndElement();

                writer.Flush();
                writer.Close();

                stream.Close();
            }
            
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "MagicCells: Errormessage");
               
            }
        }

        /// <summary>
        /// Inline editor for the server. The link is disabled so it cannot open a second box, the
        /// label is hidden, and a text box with the current value is laid over it. Its width is the
        /// panel width minus 40, so at the designer width of 171 the box is 131 wide.
        /// </summary>
        private void labelServer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkLabelServer.Enabled = false;
            labelServer.Hide();
            tbServer = new TextBox();
            xpPanel1.Controls.Add(tbServer);
            tbServer.Text = labelServer.Text;
            tbServer.Left = labelServer.Left;
            tbServer.Top = labelServer.Top;
            tbServer.Width = xpPanel1.Width - 40;
            tbServer.KeyDown += new System.Windows.Forms.KeyEventHandler(tbServer_KeyDown);
            tbServer.LostFocus += new System.EventHandler(tbServer_LostFocus);
            
            tbServer.Focus();
            tbServer.SelectAll();
        }

        void tbServer_LostFocus(object sender, EventArgs e)
        {
            xpPanel1.Controls.Remove(tbServer);
            labelServer.Show();
            linkLabelServer.Enabled = true;
        }

        /// <summary>
        /// Escape discards the edit. Return stores the text as typed in settings.server, saves,
        /// shows the label again and rebuilds the category panels.
        /// </summary>
        void tbServer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                xpPanel1.Controls.Remove(tbServer);
                labelServer.Show();
                linkLabelServer.Enabled = true;
                
            }
            if(e.KeyCode == Keys.Return)
            {
                labelServer.Text = tbServer.Text;
                settings.server = tbServer.Text;
                settings.Save();
                xpPanel1.Controls.Remove(tbServer);
                labelServer.Show();
                linkLabelServer.Enabled = true;
                ReReadSettings();
            }
        }

        /// <summary>
        /// The same inline editing as for the server, applied to settings.olapdb, which the
        /// connection string uses as its Initial Catalog.
        /// </summary>
        private void labelOlap_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkLabelOlap.Enabled = false;
            labelOlap.Hide();
            tbOlap = new TextBox();
            xpPanel1.Controls.Add(tbOlap);
            tbOlap.Text = labelOlap.Text;
            tbOlap.Left = labelOlap.Left;
            tbOlap.Top = labelOlap.Top;
            tbOlap.Width = xpPanel1.Width - 40;
            tbOlap.KeyDown += new System.Windows.Forms.KeyEventHandler(tbOlap_KeyDown);
            tbOlap.LostFocus += new System.EventHandler(tbOlap_LostFocus);

            tbOlap.Focus();
            tbOlap.SelectAll();
        }

         void tbOlap_LostFocus(object sender, EventArgs e)
        {
            xpPanel1.Controls.Remove(tbOlap);
            labelOlap.Show();
            linkLabelOlap.Enabled = true;
        }

         void tbOlap_KeyDown(object sender, KeyEventArgs e)
         {
             if (e.KeyCode == Keys.Escape)
             {
                 xpPanel1.Controls.Remove(tbOlap);
                 labelOlap.Show();
                 linkLabelOlap.Enabled = true;
             }
             if (e.KeyCode == Keys.Return)
             {
                 labelOlap.Text = tbOlap.Text;
                 settings.olapdb = tbOlap.Text;
                 settings.Save();
                 xpPanel1.Controls.Remove(tbOlap);
                 labelOlap.Show();
                 linkLabelOlap.Enabled = true;
                 ReReadSettings();
             }
         }
        /// <summary>
        /// Picks a new report folder, starting in the current one. On OK the folder is saved and
        /// the panels are rebuilt from its Reports.xml; ReadSettings creates an empty one if the
        /// folder has none.
        /// </summary>
        private void labelLocation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = labelLocation.Text;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                labelLocation.Text = dlg.SelectedPath;
                settings.location = dlg.SelectedPath;
                settings.Save();
                ReReadSettings();
            }
        }

        /// <summary>
        /// The checkbox has AutoCheck off, so a click never toggles it and this handler sets
        /// Checked itself. When unchecked with no password, a new password locks the pane. When
        /// checked, a password prompt replaces the checkbox, and tbPw_KeyDown decides whether to
        /// unlock.
        /// </summary>
        private void checkBoxLock_Click(object sender, EventArgs e)
        {
            if (!checkBoxLock.Checked)
            {
                if (settings.password.Length == 0)
                {
                    PasswordDlg pwd = new PasswordDlg();
                    // Cancelling the dialog leaves the pane unlocked with nothing saved.
                    if (pwd.ShowDialog() == DialogResult.OK)
                    {
                        settings.password = pwd.wachtwoord;
                        settings.Save();
                        MessageBox.Show(ThisAddIn.str("Rapporten zijn vergrendeld !\n"), ThisAddIn.str("Melding"), 
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        checkBoxLock.Checked = true;
                        linkLabelServer.Enabled = false;
                        linkLabelOlap.Enabled = false;
                        linkLabelLocation.Enabled = false;
                        linkLabelLang.Enabled = false;
                        labelServer.Enabled = false;
                        labelOlap.Enabled = false;
                        labelLocation.Enabled = false;
                        labelLang.Enabled = false;
                        buttonSelect.Enabled = false;
                        ReReadSettings();
                    }
                }
            }
            else
            {
                // The label and text box take the checkbox's place. The Location given to labelPw
                // is overwritten by the Left and Top assignments that follow, and the text box
                // sits 20 pixels below the label.
                checkBoxLock.Visible = false;
                labelPw = new Label();
                this.labelPw.AutoSize = true;
                this.labelPw.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F,
                    System.Drawing.FontStyle.Regular,
                   System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.labelPw.ForeColor = System.Drawing.Color.Blue;
                this.labelPw.Location = new System.Drawing.Point(12, 15);
                this.labelPw.Name = "labelPw";
                this.labelPw.Size = new System.Drawing.Size(69, 17);
                xpPanel1.Controls.Add(labelPw);
                labelPw.Left = checkBoxLock.Left;
                labelPw.Top = checkBoxLock.Top;
                labelPw.Text = ThisAddIn.str("Vul wachwoord in :");

                tbPw = new TextBox();
                xpPanel1.Controls.Add(tbPw);
                tbPw.UseSystemPasswordChar = true;
                tbPw.Left = checkBoxLock.Left;
                tbPw.Top = checkBoxLock.Top+20;
                tbPw.KeyDown += new System.Windows.Forms.KeyEventHandler(tbPw_KeyDown);
                tbPw.LostFocus += new System.EventHandler(tbPw_LostFocus);
                tbPw.Focus();
            }
        }

        /// <summary>
        /// Losing focus cancels the prompt and shows the checkbox again, still checked.
        /// </summary>
        void tbPw_LostFocus(object sender, EventArgs e)
        {
            xpPanel1.Controls.Remove(tbPw);
            xpPanel1.Controls.Remove(labelPw);
            checkBoxLock.Show();
        }

        /// <summary>
        /// Return compares the text with the stored password exactly. A match clears the password
        /// and enables the editors; a mismatch shows an error and leaves the pane locked. Either
        /// way the prompt is removed and the panels are rebuilt.
        /// </summary>
        void tbPw_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                xpPanel1.Controls.Remove(tbPw);
                xpPanel1.Controls.Remove(labelPw);
                checkBoxLock.Show();
            }
            if (e.KeyCode == Keys.Return)
            {
                if (settings.password == tbPw.Text)
                {
                    settings.password = "";
                    settings.Save();
                    checkBoxLock.Checked = false;
                    linkLabelServer.Enabled = true;
                    linkLabelOlap.Enabled = true;
                    linkLabelLocation.Enabled = true;
                    linkLabelLang.Enabled = true;
                    labelServer.Enabled = true;
                    labelOlap.Enabled = true;
                    labelLocation.Enabled = true;
                    labelLang.Enabled = true;
                    buttonSelect.Enabled = true;
                }
                else
                {
                    MessageBox.Show(ThisAddIn.str("Wachtwoord is onjuist !"), ThisAddIn.str("Fout"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                xpPanel1.Controls.Remove(tbPw);
                xpPanel1.Controls.Remove(labelPw);
                checkBoxLock.Show();
                ReReadSettings();
            }
        }

        /// <summary>
        /// Format editor: a drop-down list of the fixed format names, preselected from the label,
        /// so only listed names can be chosen. Choosing from the list commits at once through
        /// DropDownClosed.
        /// </summary>
        private void linkLabelFormat_Click(object sender, EventArgs e)
        {
            linkLabelFormat.Enabled = false;
            labelFormat.Hide();
            cbFormat = new ComboBox();
            xpPanel1.Controls.Add(cbFormat);
            cbFormat.Left = labelFormat.Left;
            cbFormat.Top = labelFormat.Top;
            cbFormat.Width = xpPanel1.Width - 40;
            cbFormat.DropDownClosed += new System.EventHandler(cbFormat_DropDownClosed);
            cbFormat.LostFocus += new System.EventHandler(cbFormat_LostFocus);
            cbFormat.KeyDown += new KeyEventHandler(cbFormat_KeyDown);
            cbFormat.Items.Add("None");
            cbFormat.Items.Add("Accounting");
            cbFormat.Items.Add("Classic");
            cbFormat.Items.Add("Simple");
            cbFormat.Items.Add("SimpleAndBlue");
            cbFormat.Items.Add("Office");
            cbFormat.Items.Add("OfficeLight");
            cbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            // If the label holds a name that is not in the list, no item is selected.
            cbFormat.SelectedItem = labelFormat.Text;
            cbFormat.Focus();
        }

        void cbFormat_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                xpPanel1.Controls.Remove(cbFormat);
                labelFormat.Show();
                linkLabelFormat.Enabled = true;
            }
            if (e.KeyCode == Keys.Return)
            {
                labelFormat.Text = cbFormat.SelectedItem.ToString();
                settings.format = cbFormat.SelectedItem.ToString();
                settings.Save();
                xpPanel1.Controls.Remove(cbFormat);
                labelFormat.Show();
                linkLabelFormat.Enabled = true;
                ReReadSettings();
            }
        }

        /// <summary>
        /// Losing focus discards the edit and restores the label.
        /// </summary>
        void cbFormat_LostFocus(object sender, EventArgs e)
        {
            xpPanel1.Controls.Remove(cbFormat);
            labelFormat.Show();
            linkLabelFormat.Enabled = true;

        }

        /// <summary>
        /// Commits whatever item is selected when the list closes, even when it closes without a
        /// new choice.
        /// </summary>
        void cbFormat_DropDownClosed(object sender, EventArgs e)
        {

            labelFormat.Text = cbFormat.SelectedItem.ToString();
            settings.format = cbFormat.SelectedItem.ToString();
            settings.Save();
            xpPanel1.Controls.Remove(cbFormat);
            labelFormat.Show();
            linkLabelFormat.Enabled = true;
            ReReadSettings();
        }

        /// <summary>
        /// Language editor. Lists the cultures from Globals.ThisAddIn.Cultures, shows each by
        /// NativeName, and preselects the one equal to the stored culture name.
        /// </summary>
        private void linkLabelLang_Click(object sender, EventArgs e)
        {
            linkLabelLang.Enabled = false;
            labelLang.Hide();
            cbLang = new ComboBox();
            xpPanel1.Controls.Add(cbLang);
            cbLang.Left = labelLang.Left;
            cbLang.Top = labelLang.Top;
            cbLang.Width = xpPanel1.Width - 40;
            cbLang.DropDownClosed += new System.EventHandler(cbLang_DropDownClosed);
            cbLang.LostFocus += new System.EventHandler(cbLang_LostFocus);
            cbLang.KeyDown += new KeyEventHandler(cbLang_KeyDown);
            cbLang.DisplayMember = "NativeName";
            foreach (CultureInfo ci in Globals.ThisAddIn.Cultures)
                cbLang.Items.Add(ci);
            cbLang.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLang.SelectedItem = CultureInfo.GetCultureInfo(settings.language);
            cbLang.Focus();
        }

        void cbLang_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                xpPanel1.Controls.Remove(cbLang);
                labelLang.Show();
                linkLabelLang.Enabled = true;
            }
            if (e.KeyCode == Keys.Return)
            {
                labelLang.Text = ((CultureInfo)cbLang.SelectedItem).NativeName;
                // The culture Name, such as en-US, is stored; the constructor turns it back into
                // the native name for the label.
                settings.language = ((CultureInfo)cbLang.SelectedItem).Name;
                settings.Save();
                xpPanel1.Controls.Remove(cbLang);
                labelLang.Show();
                linkLabelLang.Enabled = true;
                ReReadSettings();
            }
        }

        void cbLang_LostFocus(object sender, EventArgs e)
        {
            xpPanel1.Controls.Remove(cbLang);
            labelLang.Show();
            linkLabelLang.Enabled = true;
        }

        /// <summary>
        /// Commits the selected culture in the same way as Return and also shows a restart notice.
        /// </summary>
        void cbLang_DropDownClosed(object sender, EventArgs e)
        {
            labelLang.Text = ((CultureInfo)cbLang.SelectedItem).NativeName;
            settings.language= ((CultureInfo)cbLang.SelectedItem).Name;
            settings.Save();
            xpPanel1.Controls.Remove(cbLang);
            labelLang.Show();
            linkLabelLang.Enabled = true;
            ReReadSettings();

            MessageBox.Show(ThisAddIn.str("The changes will take effect after you exit and restart excel."),
                ThisAddIn.str("Melding"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows the connection dialog owned by Excel's main window. The NativeWindow wraps Excel's
        /// handle so ShowDialog can use it as owner, and ReleaseHandle detaches the wrapper
        /// afterwards without closing the window. On OK the server, database and current folder are
        /// saved; the panels are not rebuilt here.
        /// </summary>
        private void buttonSelect_Click(object sender, EventArgs e)
        {

            NativeWindow win = new NativeWindow();

            win.AssignHandle(new IntPtr(Globals.ThisAddIn.Application.Hwnd));

            ConnectDlg connDlg = new ConnectDlg();
            connDlg.server = labelServer.Text;
            connDlg.db = labelOlap.Text;
            if (connDlg.ShowDialog(win) == DialogResult.OK)
            {
                labelServer.Text = connDlg.server;
                labelOlap.Text = connDlg.db;
                settings.location = labelLocation.Text;
                settings.server = connDlg.server;
                settings.olapdb = connDlg.db;
                settings.Save();
            }

            win.ReleaseHandle();
        }

        /// <summary>
        /// Navigates a new WebBrowser to a mailto link, which hands the address and subject to the
        /// system's mail handler.
        /// </summary>
        private void contact_Click(object sender, EventArgs e)
        {
            WebBrowser wb = new WebBrowser();
            wb.Navigate("mailto:info@reports.example?subject=Info MagicCells");
        }
    }
}
