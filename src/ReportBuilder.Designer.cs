using System.Drawing;
using UIComponents;

namespace MagicCells
{
    partial class ReportBuilder
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportBuilder));
            this.xpPanelGroup1 = new UIComponents.XPPanelGroup();
            this.panelMeasures = new UIComponents.XPPanel(178);
            this.treeMeasures = new System.Windows.Forms.TreeView();
            this.contextMenuStripMeasures = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemMeasureProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelRow = new UIComponents.XPPanel(150);
            this.treeRows = new System.Windows.Forms.TreeView();
            this.contextMenuStripRows = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemRowProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.panelCol = new UIComponents.XPPanel(92);
            this.treeCols = new System.Windows.Forms.TreeView();
            this.panelFilters = new UIComponents.XPPanel(138);
            this.treeFilters = new System.Windows.Forms.TreeView();
            this.contextMenuStripFilters = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.omhoogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.omlaagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemFilterProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.sluitenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xpPanelGroup2 = new UIComponents.XPPanelGroup();
            this.panelProperties = new UIComponents.XPPanel(567);
            this.panelCube = new UIComponents.XPPanel(567);
            this.treeCube = new System.Windows.Forms.TreeView();
            this.comboCubes = new System.Windows.Forms.ComboBox();
            this.xpPanelGroup3 = new UIComponents.XPPanelGroup();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.checkProperties = new System.Windows.Forms.CheckBox();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.comboTemplate = new System.Windows.Forms.ComboBox();
            this.xpPanelGroup4 = new UIComponents.XPPanelGroup();
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup1)).BeginInit();
            this.xpPanelGroup1.SuspendLayout();
            this.panelMeasures.SuspendLayout();
            this.contextMenuStripMeasures.SuspendLayout();
            this.panelRow.SuspendLayout();
            this.contextMenuStripRows.SuspendLayout();
            this.panelCol.SuspendLayout();
            this.panelFilters.SuspendLayout();
            this.contextMenuStripFilters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup2)).BeginInit();
            this.xpPanelGroup2.SuspendLayout();
            this.panelCube.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup3)).BeginInit();
            this.xpPanelGroup3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup4)).BeginInit();
            this.xpPanelGroup4.SuspendLayout();
            this.SuspendLayout();
            // 
            // xpPanelGroup1
            // 
            this.xpPanelGroup1.AutoScroll = true;
            this.xpPanelGroup1.BackColor = System.Drawing.Color.Transparent;
            this.xpPanelGroup1.Controls.Add(this.panelMeasures);
            this.xpPanelGroup1.Controls.Add(this.panelRow);
            this.xpPanelGroup1.Controls.Add(this.panelCol);
            this.xpPanelGroup1.Controls.Add(this.panelFilters);
            this.xpPanelGroup1.Location = new System.Drawing.Point(0, 36);
            this.xpPanelGroup1.Name = "xpPanelGroup1";
            this.xpPanelGroup1.PanelGradient = ((UIComponents.GradientColor)(resources.GetObject("xpPanelGroup1.PanelGradient")));
            this.xpPanelGroup1.Size = new System.Drawing.Size(326, 539);
            this.xpPanelGroup1.TabIndex = 0;
            // 
            // panelMeasures
            // 
            this.panelMeasures.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMeasures.BackColor = System.Drawing.Color.Transparent;
            this.panelMeasures.Caption = ThisAddIn.str("Kengetallen");
            this.panelMeasures.CaptionCornerType = UIComponents.CornerType.Top;
            this.panelMeasures.CaptionGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelMeasures.CaptionGradient.Start = System.Drawing.Color.White;
            this.panelMeasures.CaptionGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelMeasures.CaptionUnderline = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelMeasures.Controls.Add(this.treeMeasures);
            this.panelMeasures.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.panelMeasures.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panelMeasures.HorzAlignment = System.Drawing.StringAlignment.Near;
            this.panelMeasures.ImageItems.ImageSet = null;
            this.panelMeasures.Location = new System.Drawing.Point(8, 353);
            this.panelMeasures.Name = "panelMeasures";
            this.panelMeasures.PanelGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelMeasures.PanelGradient.Start = System.Drawing.SystemColors.ButtonFace;
            this.panelMeasures.PanelGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelMeasures.Size = new System.Drawing.Size(310, 178);
            this.panelMeasures.TabIndex = 3;
            this.panelMeasures.TextColors.Foreground = System.Drawing.SystemColors.WindowText;
            this.panelMeasures.TextHighlightColors.Foreground = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.panelMeasures.VertAlignment = System.Drawing.StringAlignment.Center;
            // 
            // treeMeasures
            // 
            this.treeMeasures.AllowDrop = true;
            this.treeMeasures.ContextMenuStrip = this.contextMenuStripMeasures;
            this.treeMeasures.HideSelection = false;
            this.treeMeasures.ImageIndex = 0;
            this.treeMeasures.ImageList = this.imageList;
            this.treeMeasures.Location = new System.Drawing.Point(5, 39);
            this.treeMeasures.Name = "treeMeasures";
            this.treeMeasures.SelectedImageIndex = 0;
            this.treeMeasures.Size = new System.Drawing.Size(284, 133);
            this.treeMeasures.TabIndex = 0;
            this.treeMeasures.Enter += new System.EventHandler(this.treeMeasures_Enter);
            this.treeMeasures.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeMeasures_DragDrop);
            this.treeMeasures.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeMeasures_AfterSelect);
            this.treeMeasures.Leave += new System.EventHandler(this.treeMeasures_Leave);
            this.treeMeasures.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeMeasures_DragEnter);
            this.treeMeasures.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeMeasures_ItemDrag);
            // 
            // contextMenuStripMeasures
            // 
            this.contextMenuStripMeasures.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.toolStripMenuItemMeasureProperties,
            this.toolStripMenuItem8});
            this.contextMenuStripMeasures.Name = "contextMenuStrip1";
            this.contextMenuStripMeasures.Size = new System.Drawing.Size(158, 92);
            this.contextMenuStripMeasures.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripMeasures_Opening);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(157, 22);
            this.toolStripMenuItem5.Text = ThisAddIn.str("Omhoog");
            this.toolStripMenuItem5.Click += new System.EventHandler(this.MeasuresOmhoog_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(157, 22);
            this.toolStripMenuItem6.Text = ThisAddIn.str("Omlaag");
            this.toolStripMenuItem6.Click += new System.EventHandler(this.MeasuresOmlaag_Click);
            // 
            // toolStripMenuItemMeasureProperties
            // 
            this.toolStripMenuItemMeasureProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItemMeasureProperties.Name = "toolStripMenuItemMeasureProperties";
            this.toolStripMenuItemMeasureProperties.Size = new System.Drawing.Size(157, 22);
            this.toolStripMenuItemMeasureProperties.Text = ThisAddIn.str("Eigenschappen");
            this.toolStripMenuItemMeasureProperties.Click += new System.EventHandler(this.MeasuresProperties_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(157, 22);
            this.toolStripMenuItem8.Text = ThisAddIn.str("Sluiten");
            this.toolStripMenuItem8.Click += new System.EventHandler(this.MeasuresClose_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "cube.jpg");
            this.imageList.Images.SetKeyName(1, "dimension.jpg");
            this.imageList.Images.SetKeyName(2, "measure.jpg");
            this.imageList.Images.SetKeyName(3, "attributehierarchy.jpg");
            this.imageList.Images.SetKeyName(4, "hierarchy.jpg");
            this.imageList.Images.SetKeyName(5, "level.jpg");
            // 
            // panelRow
            // 
            this.panelRow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRow.BackColor = System.Drawing.Color.Transparent;
            this.panelRow.Caption = ThisAddIn.str("Rij niveaus");
            this.panelRow.CaptionCornerType = UIComponents.CornerType.Top;
            this.panelRow.CaptionGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelRow.CaptionGradient.Start = System.Drawing.Color.White;
            this.panelRow.CaptionGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelRow.CaptionUnderline = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelRow.Controls.Add(this.treeRows);
            this.panelRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.panelRow.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panelRow.HorzAlignment = System.Drawing.StringAlignment.Near;
            this.panelRow.ImageItems.ImageSet = null;
            this.panelRow.Location = new System.Drawing.Point(8, 195);
            this.panelRow.Name = "panelRow";
            this.panelRow.PanelGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelRow.PanelGradient.Start = System.Drawing.SystemColors.ButtonFace;
            this.panelRow.PanelGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelRow.Size = new System.Drawing.Size(310, 150);
            this.panelRow.TabIndex = 1;
            this.panelRow.TextColors.Foreground = System.Drawing.SystemColors.WindowText;
            this.panelRow.TextHighlightColors.Foreground = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.panelRow.VertAlignment = System.Drawing.StringAlignment.Center;
            // 
            // treeRows
            // 
            this.treeRows.AllowDrop = true;
            this.treeRows.ContextMenuStrip = this.contextMenuStripRows;
            this.treeRows.HideSelection = false;
            this.treeRows.ImageIndex = 0;
            this.treeRows.ImageList = this.imageList;
            this.treeRows.Location = new System.Drawing.Point(6, 39);
            this.treeRows.Name = "treeRows";
            this.treeRows.SelectedImageIndex = 0;
            this.treeRows.Size = new System.Drawing.Size(283, 105);
            this.treeRows.TabIndex = 0;
            this.treeRows.Enter += new System.EventHandler(this.treeRows_Enter);
            this.treeRows.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeRows_DragDrop);
            this.treeRows.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeRows_AfterSelect);
            this.treeRows.Leave += new System.EventHandler(this.treeRows_Leave);
            this.treeRows.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeRows_DragEnter);
            this.treeRows.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeRows_ItemDrag);
            // 
            // contextMenuStripRows
            // 
            this.contextMenuStripRows.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemRowProperties,
            this.toolStripMenuItem4});
            this.contextMenuStripRows.Name = "contextMenuStrip1";
            this.contextMenuStripRows.Size = new System.Drawing.Size(158, 48);
            // 
            // toolStripMenuItemRowProperties
            // 
            this.toolStripMenuItemRowProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItemRowProperties.Name = "toolStripMenuItemRowProperties";
            this.toolStripMenuItemRowProperties.Size = new System.Drawing.Size(157, 22);
            this.toolStripMenuItemRowProperties.Text = ThisAddIn.str("Eigenschappen");
            this.toolStripMenuItemRowProperties.Click += new System.EventHandler(this.RowsProperties_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(157, 22);
            this.toolStripMenuItem4.Text = ThisAddIn.str("Sluiten");
            this.toolStripMenuItem4.Click += new System.EventHandler(this.RowsClose_Click);
            // 
            // panelCol
            // 
            this.panelCol.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCol.BackColor = System.Drawing.Color.Transparent;
            this.panelCol.Caption = ThisAddIn.str("Kolom niveau (niet aanbevolen)");
            this.panelCol.CaptionCornerType = UIComponents.CornerType.Top;
            this.panelCol.CaptionGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelCol.CaptionGradient.Start = System.Drawing.Color.White;
            this.panelCol.CaptionGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelCol.CaptionUnderline = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelCol.Controls.Add(this.treeCols);
            this.panelCol.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.panelCol.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panelCol.HorzAlignment = System.Drawing.StringAlignment.Near;
            this.panelCol.ImageItems.ImageSet = null;
            this.panelCol.Location = new System.Drawing.Point(8, 154);
            this.panelCol.Name = "panelCol";
            this.panelCol.PanelGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelCol.PanelGradient.Start = System.Drawing.SystemColors.ButtonFace;
            this.panelCol.PanelGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelCol.PanelState = UIComponents.XPPanelState.Collapsed;
            this.panelCol.Size = new System.Drawing.Size(310, 33);
            this.panelCol.TabIndex = 2;
            this.panelCol.TextColors.Foreground = System.Drawing.SystemColors.WindowText;
            this.panelCol.TextHighlightColors.Foreground = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.panelCol.VertAlignment = System.Drawing.StringAlignment.Center;
            // 
            // treeCols
            // 
            this.treeCols.AllowDrop = true;
            this.treeCols.ContextMenuStrip = this.contextMenuStripRows;
            this.treeCols.HideSelection = false;
            this.treeCols.ImageIndex = 0;
            this.treeCols.ImageList = this.imageList;
            this.treeCols.Location = new System.Drawing.Point(6, 39);
            this.treeCols.Name = "treeCols";
            this.treeCols.SelectedImageIndex = 0;
            this.treeCols.Size = new System.Drawing.Size(283, 46);
            this.treeCols.TabIndex = 0;
            this.treeCols.Enter += new System.EventHandler(this.treeCols_Enter);
            this.treeCols.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeCols_DragDrop);
            this.treeCols.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeCols_AfterSelect);
            this.treeCols.Leave += new System.EventHandler(this.treeCols_Leave);
            this.treeCols.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeCols_DragEnter);
            this.treeCols.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeCols_ItemDrag);
            // 
            // panelFilters
            // 
            this.panelFilters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelFilters.BackColor = System.Drawing.Color.Transparent;
            this.panelFilters.Caption = "Filters";
            this.panelFilters.CaptionCornerType = UIComponents.CornerType.Top;
            this.panelFilters.CaptionGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelFilters.CaptionGradient.Start = System.Drawing.Color.White;
            this.panelFilters.CaptionGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelFilters.CaptionUnderline = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelFilters.Controls.Add(this.treeFilters);
            this.panelFilters.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.panelFilters.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panelFilters.HorzAlignment = System.Drawing.StringAlignment.Near;
            this.panelFilters.ImageItems.ImageSet = null;
            this.panelFilters.Location = new System.Drawing.Point(8, 8);
            this.panelFilters.Name = "panelFilters";
            this.panelFilters.PanelGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelFilters.PanelGradient.Start = System.Drawing.SystemColors.ButtonFace;
            this.panelFilters.PanelGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelFilters.Size = new System.Drawing.Size(310, 138);
            this.panelFilters.TabIndex = 0;
            this.panelFilters.TextColors.Foreground = System.Drawing.SystemColors.WindowText;
            this.panelFilters.TextHighlightColors.Foreground = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.panelFilters.VertAlignment = System.Drawing.StringAlignment.Center;
            // 
            // treeFilters
            // 
            this.treeFilters.AllowDrop = true;
            this.treeFilters.ContextMenuStrip = this.contextMenuStripFilters;
            this.treeFilters.HideSelection = false;
            this.treeFilters.ImageIndex = 0;
            this.treeFilters.ImageList = this.imageList;
            this.treeFilters.Location = new System.Drawing.Point(6, 39);
            this.treeFilters.Name = "treeFilters";
            this.treeFilters.SelectedImageIndex = 0;
            this.treeFilters.Size = new System.Drawing.Size(283, 93);
            this.treeFilters.TabIndex = 0;
            this.treeFilters.Enter += new System.EventHandler(this.treeFilters_Enter);
            this.treeFilters.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeFilters_DragDrop);
            this.treeFilters.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeFilters_AfterSelect);
            this.treeFilters.Leave += new System.EventHandler(this.treeFilters_Leave);
            this.treeFilters.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeFilters_DragEnter);
            this.treeFilters.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeFilters_NodeMouseClick);
            this.treeFilters.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeFilters_ItemDrag);
            // 
            // contextMenuStripFilters
            // 
            this.contextMenuStripFilters.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.omhoogToolStripMenuItem,
            this.omlaagToolStripMenuItem,
            this.ToolStripMenuItemFilterProperties,
            this.sluitenToolStripMenuItem});
            this.contextMenuStripFilters.Name = "contextMenuStrip1";
            this.contextMenuStripFilters.Size = new System.Drawing.Size(158, 92);
            // 
            // omhoogToolStripMenuItem
            // 
            this.omhoogToolStripMenuItem.Name = "omhoogToolStripMenuItem";
            this.omhoogToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.omhoogToolStripMenuItem.Text = ThisAddIn.str("Omhoog");
            this.omhoogToolStripMenuItem.Click += new System.EventHandler(this.FiltersOmhoog_Click);
            // 
            // omlaagToolStripMenuItem
            // 
            this.omlaagToolStripMenuItem.Name = "omlaagToolStripMenuItem";
            this.omlaagToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.omlaagToolStripMenuItem.Text = ThisAddIn.str("Omlaag");
            this.omlaagToolStripMenuItem.Click += new System.EventHandler(this.FiltersOmlaag_Click);
            // 
            // ToolStripMenuItemFilterProperties
            // 
            this.ToolStripMenuItemFilterProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ToolStripMenuItemFilterProperties.Name = "ToolStripMenuItemFilterProperties";
            this.ToolStripMenuItemFilterProperties.Size = new System.Drawing.Size(157, 22);
            this.ToolStripMenuItemFilterProperties.Text = ThisAddIn.str("Eigenschappen");
            this.ToolStripMenuItemFilterProperties.Click += new System.EventHandler(this.FiltersProperties_Click);
            // 
            // sluitenToolStripMenuItem
            // 
            this.sluitenToolStripMenuItem.Name = "sluitenToolStripMenuItem";
            this.sluitenToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.sluitenToolStripMenuItem.Text = ThisAddIn.str("Sluiten");
            this.sluitenToolStripMenuItem.Click += new System.EventHandler(this.FiltersClose_Click);
            // 
            // xpPanelGroup2
            // 
            this.xpPanelGroup2.AutoScroll = true;
            this.xpPanelGroup2.BackColor = System.Drawing.Color.Transparent;
            this.xpPanelGroup2.Controls.Add(this.panelProperties);
            this.xpPanelGroup2.Controls.Add(this.panelCube);
            this.xpPanelGroup2.Location = new System.Drawing.Point(332, 0);
            this.xpPanelGroup2.Name = "xpPanelGroup2";
            this.xpPanelGroup2.PanelGradient = ((UIComponents.GradientColor)(resources.GetObject("xpPanelGroup2.PanelGradient")));
            this.xpPanelGroup2.Size = new System.Drawing.Size(348, 575);
            this.xpPanelGroup2.TabIndex = 1;
            // 
            // panelProperties
            // 
            this.panelProperties.AllowDrop = true;
            this.panelProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelProperties.BackColor = System.Drawing.Color.Transparent;
            this.panelProperties.Caption = ThisAddIn.str("Eigenschappen");
            this.panelProperties.CaptionCornerType = UIComponents.CornerType.Top;
            this.panelProperties.CaptionGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelProperties.CaptionGradient.Start = System.Drawing.Color.White;
            this.panelProperties.CaptionGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelProperties.CaptionUnderline = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.panelProperties.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panelProperties.HorzAlignment = System.Drawing.StringAlignment.Near;
            this.panelProperties.ImageItems.ImageSet = null;
            this.panelProperties.Location = new System.Drawing.Point(8, 583);
            this.panelProperties.Name = "panelProperties";
            this.panelProperties.PanelGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelProperties.PanelGradient.Start = System.Drawing.SystemColors.ButtonFace;
            this.panelProperties.PanelGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelProperties.Size = new System.Drawing.Size(316, 567);
            this.panelProperties.TabIndex = 2;
            this.panelProperties.TextColors.Foreground = System.Drawing.SystemColors.WindowText;
            this.panelProperties.TextHighlightColors.Foreground = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.panelProperties.VertAlignment = System.Drawing.StringAlignment.Center;
            this.panelProperties.Visible = false;
            this.panelProperties.DragEnter += new System.Windows.Forms.DragEventHandler(this.panelProperties_DragEnter);
            // 
            // panelCube
            // 
            this.panelCube.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCube.BackColor = System.Drawing.Color.Transparent;
            this.panelCube.Caption = ThisAddIn.str("Kubusgegevens");
            this.panelCube.CaptionCornerType = UIComponents.CornerType.Top;
            this.panelCube.CaptionGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelCube.CaptionGradient.Start = System.Drawing.Color.White;
            this.panelCube.CaptionGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelCube.CaptionUnderline = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelCube.Controls.Add(this.treeCube);
            this.panelCube.Controls.Add(this.comboCubes);
            this.panelCube.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.panelCube.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panelCube.HorzAlignment = System.Drawing.StringAlignment.Near;
            this.panelCube.ImageItems.ImageSet = null;
            this.panelCube.Location = new System.Drawing.Point(8, 8);
            this.panelCube.Name = "panelCube";
            this.panelCube.PanelGradient.End = System.Drawing.SystemColors.ButtonFace;
            this.panelCube.PanelGradient.Start = System.Drawing.SystemColors.ButtonFace;
            this.panelCube.PanelGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.panelCube.Size = new System.Drawing.Size(316, 567);
            this.panelCube.TabIndex = 0;
            this.panelCube.TextColors.Foreground = System.Drawing.SystemColors.WindowText;
            this.panelCube.TextHighlightColors.Foreground = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(142)))), ((int)(((byte)(255)))));
            this.panelCube.VertAlignment = System.Drawing.StringAlignment.Center;
            // 
            // treeCube
            // 
            this.treeCube.AllowDrop = true;
            this.treeCube.ImageIndex = 0;
            this.treeCube.ImageList = this.imageList;
            this.treeCube.Location = new System.Drawing.Point(0, 66);
            this.treeCube.Name = "treeCube";
            this.treeCube.SelectedImageIndex = 0;
            this.treeCube.Size = new System.Drawing.Size(316, 495);
            this.treeCube.TabIndex = 1;
            this.treeCube.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeCube_MouseClick);
            this.treeCube.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeCube_DragDrop);
            this.treeCube.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeCube_DragEnter);
            this.treeCube.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeCube_ItemDrag);
            // 
            // comboCubes
            // 
            this.comboCubes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCubes.FormattingEnabled = true;
            this.comboCubes.Location = new System.Drawing.Point(0, 39);
            this.comboCubes.Name = "comboCubes";
            this.comboCubes.Size = new System.Drawing.Size(316, 21);
            this.comboCubes.TabIndex = 0;
            this.comboCubes.SelectedIndexChanged += new System.EventHandler(this.comboCubes_SelectedIndexChanged);
            // 
            // xpPanelGroup3
            // 
            this.xpPanelGroup3.AutoScroll = true;
            this.xpPanelGroup3.BackColor = System.Drawing.Color.Transparent;
            this.xpPanelGroup3.Controls.Add(this.buttonOpen);
            this.xpPanelGroup3.Controls.Add(this.checkProperties);
            this.xpPanelGroup3.Controls.Add(this.buttonSaveAs);
            this.xpPanelGroup3.Controls.Add(this.buttonClose);
            this.xpPanelGroup3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.xpPanelGroup3.Location = new System.Drawing.Point(0, 581);
            this.xpPanelGroup3.Name = "xpPanelGroup3";
            this.xpPanelGroup3.PanelGradient = ((UIComponents.GradientColor)(resources.GetObject("xpPanelGroup3.PanelGradient")));
            this.xpPanelGroup3.Size = new System.Drawing.Size(664, 41);
            this.xpPanelGroup3.TabIndex = 4;
            // 
            // buttonOpen
            // 
            this.buttonOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonOpen.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonOpen.Location = new System.Drawing.Point(399, 8);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(75, 23);
            this.buttonOpen.TabIndex = 3;
            this.buttonOpen.Text = ThisAddIn.str("Openen");
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // checkProperties
            // 
            this.checkProperties.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkProperties.AutoSize = true;
            this.checkProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkProperties.ForeColor = System.Drawing.SystemColors.WindowText;
            this.checkProperties.Location = new System.Drawing.Point(8, 8);
            this.checkProperties.Name = "checkProperties";
            this.checkProperties.Size = new System.Drawing.Size(106, 23);
            this.checkProperties.TabIndex = 2;
            this.checkProperties.Text = ThisAddIn.str("Eigenschappen >>");
            this.checkProperties.UseVisualStyleBackColor = true;
            this.checkProperties.CheckedChanged += new System.EventHandler(this.checkProperties_CheckedChanged);
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonSaveAs.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonSaveAs.Location = new System.Drawing.Point(480, 8);
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Size = new System.Drawing.Size(95, 23);
            this.buttonSaveAs.TabIndex = 1;
            this.buttonSaveAs.Text = ThisAddIn.str("Opslaan als");
            this.buttonSaveAs.UseVisualStyleBackColor = true;
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonClose.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonClose.Location = new System.Drawing.Point(581, 8);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = ThisAddIn.str("Sluiten");
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // comboTemplate
            // 
            this.comboTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTemplate.FormattingEnabled = true;
            this.comboTemplate.Location = new System.Drawing.Point(8, 9);
            this.comboTemplate.Name = "comboTemplate";
            this.comboTemplate.Size = new System.Drawing.Size(310, 21);
            this.comboTemplate.TabIndex = 3;
            this.comboTemplate.SelectedIndexChanged += new System.EventHandler(this.comboTemplate_SelectedIndexChanged);
            // 
            // xpPanelGroup4
            // 
            this.xpPanelGroup4.AutoScroll = true;
            this.xpPanelGroup4.BackColor = System.Drawing.Color.Transparent;
            this.xpPanelGroup4.Controls.Add(this.comboTemplate);
            this.xpPanelGroup4.Location = new System.Drawing.Point(0, 0);
            this.xpPanelGroup4.Name = "xpPanelGroup4";
            this.xpPanelGroup4.PanelGradient = ((UIComponents.GradientColor)(resources.GetObject("xpPanelGroup4.PanelGradient")));
            this.xpPanelGroup4.Size = new System.Drawing.Size(326, 38);
            this.xpPanelGroup4.TabIndex = 5;
            // 
            // ReportBuilder
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(664, 622);
            this.Controls.Add(this.xpPanelGroup4);
            this.Controls.Add(this.xpPanelGroup3);
            this.Controls.Add(this.xpPanelGroup2);
            this.Controls.Add(this.xpPanelGroup1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportBuilder";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = ThisAddIn.str("Rapport Architect");
            this.Load += new System.EventHandler(this.ReportBuilder_Load);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ReportBuilder_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup1)).EndInit();
            this.xpPanelGroup1.ResumeLayout(false);
            this.panelMeasures.ResumeLayout(false);
            this.contextMenuStripMeasures.ResumeLayout(false);
            this.panelRow.ResumeLayout(false);
            this.contextMenuStripRows.ResumeLayout(false);
            this.panelCol.ResumeLayout(false);
            this.panelFilters.ResumeLayout(false);
            this.contextMenuStripFilters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup2)).EndInit();
            this.xpPanelGroup2.ResumeLayout(false);
            this.panelCube.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup3)).EndInit();
            this.xpPanelGroup3.ResumeLayout(false);
            this.xpPanelGroup3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup4)).EndInit();
            this.xpPanelGroup4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private UIComponents.XPPanelGroup xpPanelGroup1;
        private UIComponents.XPPanel panelMeasures;
        private UIComponents.XPPanel panelRow;
        private UIComponents.XPPanel panelFilters;
        private UIComponents.XPPanelGroup xpPanelGroup2;
        private UIComponents.XPPanel panelCube;
        private System.Windows.Forms.TreeView treeCube;
        public System.Windows.Forms.ComboBox comboCubes;
        private System.Windows.Forms.ImageList imageList;
        public System.Windows.Forms.TreeView treeFilters;
        public System.Windows.Forms.TreeView treeMeasures;
        public System.Windows.Forms.TreeView treeRows;
        private UIComponents.XPPanelGroup xpPanelGroup3;
        private System.Windows.Forms.Button buttonSaveAs;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.CheckBox checkProperties;
        public UIComponents.XPPanel panelProperties;
        private System.Windows.Forms.ComboBox comboTemplate;
        private UIComponents.XPPanelGroup xpPanelGroup4;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripFilters;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemFilterProperties;
        private System.Windows.Forms.ToolStripMenuItem sluitenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem omhoogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem omlaagToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripMeasures;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripRows;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRowProperties;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        internal System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMeasureProperties;
        private UIComponents.XPPanel panelCol;
        public System.Windows.Forms.TreeView treeCols;

        private System.Windows.Forms.ComboBox comboFilterSingleSelect;
        private System.Windows.Forms.ComboBox comboFilterReadonly;
        private System.Windows.Forms.ComboBox comboFilterMustFill;
        private System.Windows.Forms.ComboBox comboFilterDefault;
        private System.Windows.Forms.ComboBox comboRowNextto;
        public System.Windows.Forms.ComboBox comboRowDrilldown;
        private System.Windows.Forms.TextBox textCaption;
        private System.Windows.Forms.Label labelText;
        public int yfilter;
    }
}
