/*
 * Pairs a dropdown-list ComboBox with a popup tree of cube members, or with a qualify dialog, and
 * keeps the chosen members in results. Create or CreateQualify (also reached through ReadXml and
 * Clone) stores the position and connection, hooks the DropDown event, seeds results from defaults
 * or from one "all" member, and draws the caption with SetComboText. The tree is built on the
 * first drop-down with a single root. Expanding a node whose only child is an untagged placeholder
 * runs an MDX query for its children. Hiding the tree rebuilds results from checkbox state (multi)
 * or the selected node (single) and redraws the caption. WriteXml and ReadXml persist this state,
 * and Clone copies it for a second axis.
 */
using Microsoft.AnalysisServices.AdomdClient;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System;
using Ascentium.Research.Windows.Forms.Components;
using Ascentium.Research.Windows.Forms.Components.Enumerations;

namespace MagicCells
{
    public class FilterCombo
    {
        // selection mode of the dropdown; default = multi
        public FilterComboSelection selectionMode = FilterComboSelection.Multi;

        // a label will be shown at the right hand side that contains the values of the all selected items
        private Label label;

        // for Excel only
        private CubeDef cube;
        public Dimension dimension;
        public Hierarchy hierarchy;

        // filter = MagicMember.UniqueName, possibly with a TUPLE when selectionmode = single
        public Collection<MagicMember> results = new Collection<MagicMember>();

        // treeview with selected treenode = values selected in the combobox.
        private MagicTreeFilter magicTree;
        /// <summary>
        /// Same object as magicTree.treeFilter once CreateTreeView has run; while it is null,
        /// comboDropDown builds the tree instead of re-showing it.
        /// </summary>
        private System.Windows.Forms.TreeView tv;

        /// <summary>
        /// Form coordinates of the combo, also used to place the popup tree, the qualify dialog and
        /// the side label; CreateControl fixes the combo height at 15, so h only reaches the label
        /// and the saved XML.
        /// </summary>
        private int x, y, w, h;	// position

        /// <summary>
        /// Create and CreateQualify set this to null; when it is non-null, popups are placed from
        /// the combo's own screen point, and SetComboText lists multiple selections in a side
        /// label.
        /// </summary>
        private Microsoft.Office.Tools.Excel.ControlCollection excelcontrols;	// null when window is not an Excel sheet
        private Control.ControlCollection formcontrols;	// formcontrols

        // text of the combobox
        public string text;

        // AdomdConnection is fixed at run-time (could be dependent to the dialog)
        private AdomdConnection connection;

        // the combobox
        public ComboBox combo;

        // cube name necessary for GetDimData
        private string cubeName;

        // source to fill the dropdownbox of the combobox
        public string cube_field;

        /// <summary>
        /// Caption given to the single "all" member that GetDimAll builds from cube_field.
        /// </summary>
        public string caption;

        // when filled, this filtercombo uses these defaults, else GetDimAll(cube_field, caption)
        private Collection<MagicMember> defaults = new Collection<MagicMember>();

        // qualify combobox: shows the qualify dialog instead of a tree
        private bool qualify;
        /// <summary>
        /// Built by CreateControlQualify; whenever its visibility changes, its title is copied into
        /// text and shown in the combo.
        /// </summary>
        public QualifyDlg qualifyDlg = null;

        // readonly comboboxes
        public bool Readonly = false;

        // nessecary when XAxis and YAxis refer to the same dimensions
        private bool cloning = false;

        // MustFill has effect on Excel planning
        private bool mustfill = false;
        /// <summary>
        /// Holds the last successful result of Execute.
        /// </summary>
        private CellSet cellset;

        /// <summary>
        /// Used by Clone, which then copies formcontrols, connection and the other fields in by
        /// hand.
        /// </summary>
        public FilterCombo() { }

        // constructors
        public FilterCombo(Control.ControlCollection formcontrols, AdomdConnection connection)
        {
            excelcontrols = null;
            this.formcontrols = formcontrols;
            this.connection = connection;
        }

        // get the children of a member (by UNIQUENAME)
        public Collection<MagicMember> GetDimData(MagicMember member)
        {
            Collection<MagicMember> list;

            // Puts the member's children on columns and an empty set on rows, so only the member
            // list comes back; the cube name is bracketed with any ']' doubled, e.g. "Sales]X"
            // becomes "[Sales]]X]", and a null name gives "[]". The unique name is inserted as-is.
            string sql = "SELECT " + member.UniqueName + ".CHILDREN ON 0, {} ON 1 FROM [" + (cubeName ?? "").Replace("]", "]]") + "]";

            AdomdCommand command = new AdomdCommand(sql, connection);
            // This overload does not open the connection, so it must already be open.
            CellSet cellset = command.ExecuteCellSet();

            Axis axis = cellset.Axes[0];

            list = new Collection<MagicMember>();

            foreach (Position position in axis.Positions)
            {
                // Each position on axis 0 carries one member, the child taken from the single
                // hierarchy in the set.
                list.Add(new MagicMember(position.Members[0]));
            }

            return list;
        }

        /// <summary>
        /// Same query as the member overload, but it opens the connection first if needed;
        /// comboAfterExpand uses this one.
        /// </summary>
        public Collection<MagicMember> GetDimData(string cube_field)
        {
            Collection<MagicMember> list;

            string sql = "SELECT " + cube_field + ".CHILDREN ON 0, {} ON 1 FROM [" + (cubeName ?? "").Replace("]", "]]") + "]";

            try
            {
                // A failure to open is passed on, and comboAfterExpand shows it in a message box.
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }
            }
            catch(Exception)
            {
                throw;
            }
            AdomdCommand command = new AdomdCommand(sql, connection);
            CellSet cellset = command.ExecuteCellSet();

            Axis axis = cellset.Axes[0];

            list = new Collection<MagicMember>();

            foreach (Position position in axis.Positions)
            {
                list.Add(new MagicMember(position.Members[0]));
            }

            return list;
        }

        /// <summary>
        /// No query is made: the result always holds exactly one member built from the field and
        /// caption, which stands for the whole dimension.
        /// </summary>
        public Collection<MagicMember> GetDimAll(string cube_field, string caption)
        {
            MagicMember member = new MagicMember(cube_field,caption);
            Collection<MagicMember> list = new Collection<MagicMember>();
            list.Add(member);
            return list;
        }
        
        // the combobox needs its caption
        public void SetComboText()
        {
            // Cleared on every call, so the combo holds only the one display item added below.
            combo.Items.Clear();

            if (label != null)
            {
                label.Hide();
            }

            // In qualify mode the caption is text, which holds the dialog's title.
            if (qualify)
            {
                combo.Items.Add(text);
                combo.SelectedIndex = 0;
                combo.Refresh();
                return;
            }

            if(results.Count == 1)
            {	
                MagicMember member = results[0];

                // An "all" member on a must-fill filter counts as no choice: results are emptied,
                // so Validate then returns false.
                if(member.All && mustfill)
                {
                    combo.Items.Add(text + ThisAddIn.str(" (Ingave verplicht!)"));
                    results.Clear();
                }
                else if (member.All)
                {
                    combo.Items.Add(ThisAddIn.str("Alle ") + member.Caption);
                }
                else
                {
                    combo.Items.Add(member.Caption);
                }

                combo.SelectedIndex = 0;
                return;
            }
            
            // Two or more members show a fixed marker in the combo; only on Excel are the captions
            // themselves listed beside it.
            if ((results.Count > 1))
            {
                combo.Items.Add(text + ThisAddIn.str(" (Selecties)"));
                combo.SelectedIndex = 0;

                // only for Excel
                if (excelcontrols != null)
                {	
                    if (label == null)
                    {
                        // The label is created once, 10 px to the right of the combo, and reused
                        // on later calls.
                        label = excelcontrols.AddLabel(x + w + 10, y + 3, 1, h, "label_" + text);
                        label.AutoSize = true;
                        label.Show();
                    }else label.Show();

                    // Rebuilt from scratch each time; members A, B and C give "A, B, C".
                    label.Text = "";
                    // A separator goes before every caption but the first.
                    bool notfirst = false;
                    foreach (MagicMember member in results)
                    {
                        if (notfirst)
                        {
                            label.Text += ", ";
                        }
                        else
                        {
                            notfirst = true;
                        }
                        label.Text += member.Caption;
                    }
                }
            }
            else
            {
                // No results: must-fill filters show the required marker, others an empty marker.
                if (mustfill)
                {
                    combo.Items.Add(text + ThisAddIn.str(" (Ingave verplicht!)"));
                    combo.SelectedIndex = 0;
                }
                else
                {
                    combo.Items.Add(ThisAddIn.str("(Leeg)"));
                    combo.SelectedIndex = 0;
                }
                return;
            }
        }

        /// <summary>
        /// Results must be rebuilt before the caption, since SetComboText reads them.
        /// </summary>
        private void SelectFromTree()
        {
            GetSelectedNodes();
            SetComboText();
        }

        /// <summary>
        /// Lazy loading: FillNodes gives a member with children a single untagged placeholder
        /// child, which is swapped here for the real children on first expansion; real children
        /// always carry a Tag, so later expansions do nothing.
        /// </summary>
        private void comboAfterExpand(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node.Nodes.Count == 1)
                {
                    if (e.Node.Nodes[0].Tag == null)
                    {
                        MagicMember member = (MagicMember)e.Node.Tag;
                        Collection<MagicMember> list = GetDimData(member.UniqueName);
                        e.Node.Nodes.Clear();
                        FillNodes(list, e.Node.Nodes, false);
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "MagicCells: comboAfterExpand");
            }
        }

        // get all selected ThreeStatTreeNodes recursive
        private void GetSelectedNodesRecursive(ThreeStateTreeNode parentnode)
        {
            // Multi mode: a checked node is taken whole and its subtree is not visited, an
            // indeterminate node is searched through its children, and an unchecked subtree is
            // skipped. A checked parent with checked children yields only the parent.
            if (selectionMode == FilterComboSelection.Multi)
            {
                if (parentnode.State == CheckBoxState.Checked)
                {
                    results.Add((MagicMember)parentnode.Tag);
                }

                if (parentnode.State == CheckBoxState.Indeterminate)
                {
                    foreach (ThreeStateTreeNode childnode in parentnode.Nodes)
                    {
                        GetSelectedNodesRecursive(childnode);
                    }
                }
            }
            else	// single
            {
                // Single mode: descends through unselected nodes and adds the selected one,
                // without looking below it.
                if (parentnode.IsSelected)
                {
                    results.Add((MagicMember)parentnode.Tag);
                }
                else
                {
                    foreach (ThreeStateTreeNode childnode in parentnode.Nodes)
                    {
                        GetSelectedNodesRecursive(childnode);
                    }
                }
            }
        }

        // get all selected ThreeStatTreeNodes
        private void GetSelectedNodes()
        {
            // Results are rebuilt from the tree alone, dropping whatever was there before.
            results.Clear();
            foreach (ThreeStateTreeNode node in tv.Nodes)
            {
                GetSelectedNodesRecursive(node);
            }
            // With nothing chosen, the first root (the "all" member) becomes the result; in single
            // mode it is also selected in the tree so the tree and the caption agree.
            if((results.Count == 0) && (tv.Nodes.Count > 0))
            {
                if (selectionMode != FilterComboSelection.Multi)
                {
                    tv.SelectedNode = tv.Nodes[0];
                }
                results.Add((MagicMember)tv.Nodes[0].Tag);
            }
        }

        // fills all selected nodes (w/o children)
        private void FillNodes(Collection<MagicMember> members, TreeNodeCollection parentnodes, bool setdefault)
        {
            // setdefault is true when loading roots and false when loading children on expansion.
            foreach (MagicMember member in members)
            {
                ThreeStateTreeNode dummynode = new ThreeStateTreeNode();
                int newindex = 0;
                if (member.All)
                {
                    // The "all" node is captioned from the combo text, not from the member's
                    // caption.
                    newindex = parentnodes.Add(new ThreeStateTreeNode(ThisAddIn.str("Alle ") + text));
                }
                else
                {
                    newindex = parentnodes.Add(new ThreeStateTreeNode(member.Caption));
                }
                ThreeStateTreeNode newnode;
                // Add returns the index, which is used to fetch the node back as a
                // ThreeStateTreeNode.
                newnode = parentnodes[newindex] as ThreeStateTreeNode;
                if (member.ChildCount > 0)
                {
                    newnode.Nodes.Add(dummynode);
                }
                newnode.Tag = member;

                // if set all parent nodes are selected, make the 'newnode' selected too
                if (!setdefault)
                {
                    // A newly loaded child under a checked parent is checked too, so lazy loading
                    // keeps the parent's full selection consistent.
                    if (newnode.Parent != null)
                    {
                        ThreeStateTreeNode parentnode = (ThreeStateTreeNode)(newnode.Parent);
                        if (parentnode.State == CheckBoxState.Checked)
                        {
                            newnode.State = CheckBoxState.Checked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the popup tree only once; show picks whether it appears now (first drop-down) or
        /// stays hidden (Clone, ReadXml).
        /// </summary>
        private void CreateTreeView(bool show)
        {
            if (magicTree != null)
            {	// prevent repeat
                return;
            }

            Collection<MagicMember> list;

            magicTree = new MagicTreeFilter();
            Point p = new Point();
            // The tree goes just right of the combo; when both control collections are set, the
            // form branch is assigned last and wins.
            if (excelcontrols != null)
            {
                p = combo.PointToScreen(combo.Location);
                p.X += combo.Width;
            }
            if (formcontrols != null)
            {
                p = combo.Parent.PointToScreen(new Point(x + w, y));
            }

            int totalscreenwidth = 0;
            // Working-area widths of all screens are summed; two screens with Left 0 and Right
            // 1920 give 1921 each, so 3842.
            foreach (Screen screen in Screen.AllScreens)
            {
                totalscreenwidth += screen.WorkingArea.Right - screen.WorkingArea.Left + 1;
            }
            // If the tree would pass that total, e.g. p.X 3700 plus width 300 = 4000 > 3842, it is
            // moved to end at the combo's left edge instead.
            if ((p.X + magicTree.Width) > totalscreenwidth)
            {
                p = combo.Parent.PointToScreen(new Point(x, y));
                p.X -= magicTree.Width;
            }
            magicTree.Left = p.X;
            magicTree.Top = p.Y;

            // dynamic lookup
            magicTree.VisibleChanged += new EventHandler(magicTree_VisibleChanged);

            magicTree.treeFilter.AfterExpand += new TreeViewEventHandler(comboAfterExpand);
            // Checkboxes appear only in multi mode; single mode uses node selection, matching
            // GetSelectedNodesRecursive.
            magicTree.treeFilter.CheckBoxes = (selectionMode == FilterComboSelection.Multi);

            tv = magicTree.treeFilter;
            {
                // The root is always the single "all" member, whatever defaults or results hold.
                list = GetDimAll(cube_field, caption);	// get combobox selection
                if (list.Count > 0)
                {
                    FillNodes(list, tv.Nodes, true);	// fill tree from restored control
                }
                if (tv.Nodes.Count > 0)
                {
                    // With no results yet, the root starts out selected.
                    if (results.Count == 0)
                    {
                        tv.SelectedNode = tv.Nodes[0];
                    }
                }
            }

            if (show)
            {	// first visible
                if (magicTree != null)
                {
                    magicTree.Show();
                }
            }
            else
            {	// restore
                if (magicTree != null)
                {
                    magicTree.Hide();
                }
            }
        }
        
        /// <summary>
        /// Hiding the tree commits the choice: every hide rebuilds results and the caption.
        /// </summary>
        private void magicTree_VisibleChanged(object sender, EventArgs e)
        {	// (mytreeview) dynamic lookup
            if (!magicTree.Visible)
            {
                SelectFromTree();
            }
        }

        /// <summary>
        /// The combo holds only one display item; its drop-down opens the qualify dialog or the
        /// tree instead.
        /// </summary>
        private void comboDropDown(object sender, EventArgs e)
        {
            if (qualify)
            {
                Point p = new Point();
                if (excelcontrols != null)
                {
                    p = combo.PointToScreen(combo.Location);
                    p.X += combo.Width;
                }
                if (formcontrols != null)
                {
                    p = combo.Parent.PointToScreen(new Point(x + w, y));
                }

                qualifyDlg.Left = p.X;
                qualifyDlg.Top = p.Y;
                qualifyDlg.Show();
                qualifyDlg.Focus();
                // Takes the title straight after showing the dialog; later changes arrive through
                // qualifyDlg_VisibleChanged.
                text = qualifyDlg.GetTitle();
                SetComboText();
            }
            else
            {
                // The first drop-down builds and shows the tree; later ones reposition and re-show
                // it with the same screen-width check as CreateTreeView.
                if (tv == null)
                {
                    CreateTreeView(true);
                    return;
                }

                if (!magicTree.Visible)
                {
                    Point p = new Point();
                    if (excelcontrols != null)
                    {
                        p = combo.PointToScreen(combo.Location);
                        p.X += combo.Width;
                    }
                    if (formcontrols != null)
                    {
                        p = combo.Parent.PointToScreen(new Point(x + w, y));
                    }

                    int totalscreenwidth = 0;
                    foreach (Screen screen in Screen.AllScreens)
                    {
                        totalscreenwidth += screen.WorkingArea.Right - screen.WorkingArea.Left + 1;
                    }
                    if ((p.X + magicTree.Width) > totalscreenwidth)
                    {
                        p = combo.Parent.PointToScreen(new Point(x, y));
                        p.X -= magicTree.Width;
                    }
                    magicTree.Left = p.X;
                    magicTree.Top = p.Y;
                    magicTree.Show();
                    magicTree.Focus();
                }
            }
        }

        /// <summary>
        /// GetTitle, DisplayMember and ValueMember all return text.
        /// </summary>
        public string GetTitle()
        {
            return text;
        }

        public string DisplayMember
        {
            get
            {
                return text;
            }
        }

        public string ValueMember
        {
            get
            {
                return text;
            }
        }

        /// <summary>
        /// When formcontrols is null, no combo is made here, so combo must already exist or the
        /// lines below fail.
        /// </summary>
        private void CreateControl(AdomdConnection connection, string text, int x, int y, int w, int h, string cube, string cube_field, string caption)
        {
            this.connection = connection;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.text = text;
            cubeName = cube;
            this.cube_field = cube_field;
            this.caption = caption;

            // only for controls on a windows form
            if(formcontrols != null)
            {
                combo = new ComboBox();
                combo.Left = x;
                combo.Top = y;
                combo.Width = w;
                combo.Height = 15;
                combo.Name = text;
                formcontrols.Add(combo);
            }

            // create expand-button
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            // DropDownList keeps the combo from being edited by typing.
            combo.DroppedDown = false;
            combo.DropDown += new EventHandler(comboDropDown);
            // A clone already has copied results, so it skips seeding here to avoid adding members
            // twice.
            if(!cloning)	// (YRow)
            {
                // Saved defaults win; without them the "all" member is used, unless the filter is
                // must-fill, which leaves results empty so the required marker shows.
                if (defaults.Count > 0)
                {
                    foreach (MagicMember member in defaults)
                    {
                        results.Add(member);
                    }
                }
                else if (!mustfill)
                {
                    Collection<MagicMember> list = GetDimAll(cube_field, caption);
                    if (list.Count > 0)
                    {
                        foreach (MagicMember member in list)
                        {
                            results.Add(member);
                        }
                    }
                }
            }

            SetComboText();
        }

        // create a normal combobox
        public void Create(Control.ControlCollection formcontrols, AdomdConnection connection, string text, int x, int y, int w, int h, string cube, string cube_field, string caption)
        {
            excelcontrols = null;
            this.formcontrols = formcontrols;

            CreateControl(connection, text, x, y, w, h, cube, cube_field, caption);
        }

        public bool IsQualify()
        {
            return qualify;
        }

        /// <summary>
        /// A qualify combo has no tree and no connection; its caption comes from the dialog's
        /// title.
        /// </summary>
        private void CreateControlQualify(int x, int y, int w, int h)
        {
            qualify = true;

            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.text = ThisAddIn.str("Geen Kwalificatie");

            qualifyDlg = new QualifyDlg(this);
            qualifyDlg.VisibleChanged += this.qualifyDlg_VisibleChanged;

            // only for controls on a windows form
            if (formcontrols != null)
            {
                combo = new ComboBox();
                combo.Left = x;
                combo.Top = y;
                combo.Width = w;
                combo.Height = 15;
                combo.Name = text;
                formcontrols.Add(combo);
            }

            // create expand-button
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.DroppedDown = false;
            combo.DropDown += new EventHandler(comboDropDown);

            SetComboText();
        }
        /// <summary>
        /// Runs on both show and hide, so the caption follows the dialog's current title.
        /// </summary>
        private void qualifyDlg_VisibleChanged(object sender, EventArgs e)
        {
            text = qualifyDlg.GetTitle();
            SetComboText();
        }


        // create a qualify combobox
        // the inherited qualify control shows information of other qualify-controls; it doesn't have a real Excel listobject
        public void CreateQualify(Control.ControlCollection formcontrols, int x, int y, int w, int h)
        {
            excelcontrols = null;
            this.formcontrols = formcontrols;

            CreateControlQualify(x, y, w, h);
        }
        
        // use a MagicMember 'member' from Excel instead of db-allmember
        public void AddDefault(MagicMember member)
        {
            defaults.Add(member);
        }

        // Read-Only
        public void ReadOnly()
        {
            // Needs combo to exist, so it is called after creation.
            combo.Enabled = false;
            Readonly = true;
        }

        // MustFill
        public void SetMustFill()
        {
            mustfill = true;
        }

        // validate results
        public bool Validate()
        {
            // at least one dimension must have a filter
            if (mustfill == true)
            {
                if (results.Count == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shows the message and returns false only for these two exception types; any other
        /// exception propagates.
        /// </summary>
        private bool Execute(string query)
        {
            AdomdCommand command = new AdomdCommand(query, connection);
            try
            {
                cellset = command.ExecuteCellSet();
                return true;
            }
            catch (InvalidOperationException err)
            {
                MessageBox.Show(err.Message);
            }
            catch (AdomdErrorResponseException err)
            {
                MessageBox.Show(err.Message);
            }
            return false;
        }

        // needed when XAxis and YAxis refer to the same dimension
        public FilterCombo Clone(Control.ControlCollection formcontrols)
        {
            // New collections receive the source's results and defaults; the clone gets its own
            // combo and tree.
            FilterCombo filtervalue = new FilterCombo();

            // copy
            filtervalue.cloning = true;
            // cloning stays true until the end, so CreateControl below does not add defaults on
            // top of the copied results.
            foreach (MagicMember member in this.results)
            {
                filtervalue.results.Add(member);
            }
            filtervalue.cube = this.cube;
            filtervalue.dimension = this.dimension;
            filtervalue.hierarchy = this.hierarchy;
            filtervalue.cube_field = this.cube_field;
            filtervalue.caption = this.caption;
            filtervalue.x = this.x;
            filtervalue.y = this.y;
            filtervalue.w = this.w;
            filtervalue.h = this.h;
            filtervalue.excelcontrols = this.excelcontrols;
            filtervalue.formcontrols = formcontrols;
            filtervalue.text = this.text;
            filtervalue.connection = this.connection;
            filtervalue.cubeName = this.cubeName;
            filtervalue.tv = null;
            filtervalue.selectionMode = this.selectionMode;
            foreach (MagicMember member in this.defaults)
            {
                filtervalue.defaults.Add(member);
            }
            filtervalue.Readonly = this.Readonly;
            filtervalue.mustfill = this.mustfill;

            filtervalue.qualify = this.qualify;

            if (qualify)
            {
                // CreateControlQualify resets text to the default title, so the source's text is
                // copied back and the caption redrawn.
                filtervalue.CreateControlQualify(x, y, w, h);
                filtervalue.text = text;
                filtervalue.SetComboText();
                if (qualifyDlg != null)
                {
                    filtervalue.qualifyDlg.Copy(qualifyDlg);
                }
            }
            else
            {
                filtervalue.CreateControl(this.connection, this.text, this.x, this.y, this.w, this.h, this.cubeName, this.cube_field, this.caption);
            }

            if (this.Readonly == true)
            {
                filtervalue.ReadOnly();
            }
            // A tree is copied only if the source has built one: the clone builds a hidden tree,
            // clears its root and copies the source's nodes in.
            if (magicTree != null)
            {
                filtervalue.magicTree = null;
                filtervalue.CreateTreeView(false);
                if (filtervalue.magicTree != null)
                {
                    filtervalue.magicTree.treeFilter.Nodes.Clear();
                    filtervalue.magicTree.CopyTree(magicTree.treeFilter.Nodes, filtervalue.magicTree.treeFilter.Nodes);
                }
            }

            filtervalue.cloning = false;

            return filtervalue;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Element names must match the XPath names ReadXml selects.
            writer.WriteStartElement("Filter");

            writer.WriteStartElement("Results");
            foreach (MagicMember member in results)
            {
                member.WriteXml(writer, null);
            }
            writer.WriteEndElement();
            
            writer.WriteElementString("X", x.ToString());
            writer.WriteElementString("Y", y.ToString());
            writer.WriteElementString("W", w.ToString());
            writer.WriteElementString("H", h.ToString());
            writer.WriteElementString("Text", text);
            writer.WriteElementString("CubeName", cubeName);
            writer.WriteElementString("Cubefield", cube_field);
            writer.WriteElementString("Caption", caption);
            // Written as the enum name; ReadXml treats anything but "Multi" as Single.
            writer.WriteElementString("SelectionMode", selectionMode.ToString());
            writer.WriteStartElement("Defaults");
            foreach (MagicMember member in defaults)
            {
                member.WriteXml(writer, null);
            }
            writer.WriteEndElement();
            // bool.ToString gives "True" or "False", which Boolean.Parse reads back.
            writer.WriteElementString("Readonly", Readonly.ToString());
            writer.WriteElementString("Mustfill", mustfill.ToString());
            writer.WriteElementString("Qualify", qualify.ToString());
            // The dialog and the tree are written only if they exist; ReadXml looks for them as
            // the optional QualifyDlg and MagicTree nodes.
            if (qualifyDlg != null)
            {
                qualifyDlg.WriteXml(writer);
            }
            if (magicTree != null)
            {
                magicTree.WriteXml(writer);
            }
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// formcontrols and connection must already be set, e.g. by the two-argument constructor. A
        /// missing required node makes SelectSingleNode return null, and reading its Value then
        /// throws.
        /// </summary>
        public void ReadXml(XPathNavigator nav)
        {
            int x;
            int y;
            int w;
            int h;
            bool qualify;
            bool mustfill;
            bool Readonly;
            FilterComboSelection selectionmode;
            string text;
            string cubename;
            string cube_field;
            string caption;
            XPathNavigator qualifydlgnav;

            qualify = Boolean.Parse(nav.SelectSingleNode("Qualify").Value);
            x = Int32.Parse(nav.SelectSingleNode("X").Value);
            y = Int32.Parse(nav.SelectSingleNode("Y").Value);
            w = Int32.Parse(nav.SelectSingleNode("W").Value);
            h = Int32.Parse(nav.SelectSingleNode("H").Value);
            mustfill = Boolean.Parse(nav.SelectSingleNode("Mustfill").Value);
            Readonly = Boolean.Parse(nav.SelectSingleNode("Readonly").Value);
            if (nav.SelectSingleNode("SelectionMode").Value == "Multi")
            {
                selectionmode = FilterComboSelection.Multi;
            }
            else
            {
                selectionmode = FilterComboSelection.Single;
            }
            text = nav.SelectSingleNode("Text").Value;
            cubename = nav.SelectSingleNode("CubeName").Value;
            cube_field = nav.SelectSingleNode("Cubefield").Value;
            caption = nav.SelectSingleNode("Caption").Value;

            // CreateQualify resets text to the default title, so the saved text is put back before
            // the caption is redrawn.
            if (qualify)
            {
                CreateQualify(formcontrols, x, y, w, h);
                qualifydlgnav = nav.SelectSingleNode("QualifyDlg");
                if (qualifydlgnav != null)
                {
                    qualifyDlg.ReadXml(qualifydlgnav);
                }
                if (Readonly)
                {
                    ReadOnly();
                }
                this.text = text;
                SetComboText();
                this.text = text;
                return;
            }

            // Must be set before Create, so CreateControl leaves results empty rather than seeding
            // the "all" member.
            if (mustfill)
            {
                SetMustFill();
            }

            // Saved results are turned into defaults, so Create seeds results with them; the saved
            // Defaults are used only when no results were saved. Two saved results mean the
            // Defaults section is ignored.
            bool shouldfill = false;
            foreach (XPathNavigator member_nav in nav.Select("Results/MagicMember"))
            {
                MagicMember member = new MagicMember();
                member.ReadXml(member_nav);
                AddDefault(member);
                shouldfill = true;
            }
            if (!shouldfill)
            {
                foreach (XPathNavigator member_nav in nav.Select("Defaults/MagicMember"))
                {
                    MagicMember member = new MagicMember();
                    member.ReadXml(member_nav);
                    AddDefault(member);
                }
            }

            Create(formcontrols, connection, text, x, y, w, h, cubename, cube_field, caption);
            if (Readonly)
            {
                ReadOnly();
            }

            // Must be set before CreateTreeView below, which reads it to turn checkboxes on or
            // off.
            selectionMode = selectionmode;

            // The tree is built hidden, then its root is replaced by the saved nodes.
            XPathNavigator magictreenav = nav.SelectSingleNode("MagicTree");
            if (magictreenav != null)
            {
                magicTree = null;
                CreateTreeView(false);
                if (magicTree != null)
                {
                    magicTree.treeFilter.Nodes.Clear();
                    magicTree.ReadXml(magictreenav);
                }
            }
        }
    }
}
