/*
 * Lets a user lay out an OLAP report by moving cube items between the source tree treeCube and the
 * filter, row, column and measure trees, and by editing settings for each item that are kept for
 * saving. Each tree node carries its kind in ImageIndex (1 dimension, 2 measure, 3 attribute
 * hierarchy, 4 user hierarchy, 5 level) and its ADOMD object in Tag. The drop methods insert a
 * clone into the target tree and remove the source node, so an item is moved rather than copied.
 * The constructor opens the connection before building the controls; Load then lists the cubes,
 * creates the property editors and fills the template list, and reads a report through MagicReport
 * if a name was passed. Selecting a node calls ShowProperties, which finds or creates the node's
 * entry in one of four SortedLists keyed by unique name and makes it the current object that the
 * editors' change handlers write back into.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;
using System.Data;
using System.Xml;
using Microsoft.Office.Interop;
using Microsoft.Office.Tools.Excel;
using Excel=Microsoft.Office.Interop.Excel;
using UIComponents;
namespace MagicCells
{
	
	public partial class ReportBuilder : System.Windows.Forms.Form
	{
		/// <summary>
		/// Opened in the constructor and shared with others: SetMagicSheet passes it to the sheet
		/// area, and the default-value FilterCombo is created with it.
		/// </summary>
		public AdomdConnection connection=new AdomdConnection();
		/// <summary>
		/// Supplies the server and olapdb values used to build the connection string.
		/// </summary>
		private global::MagicCells.Properties.Settings settings =new global::MagicCells.Properties.Settings();

		/// <summary>
		/// Filter settings keyed by hierarchy UniqueName. An entry appears the first time
		/// ShowProperties shows a hierarchy, and the filter handlers rely on that entry existing
		/// when they call IndexOfKey and SetByIndex.
		/// </summary>
		public SortedList FilterProperties=new SortedList();
		/// <summary>
		/// Row hierarchy settings keyed by hierarchy UniqueName, each holding the chosen drilldown
		/// level name.
		/// </summary>
		public SortedList RowHierarchyProperties=new SortedList();
		/// <summary>
		/// Row level settings keyed by level UniqueName, each holding the nextto flag.
		/// </summary>
		public SortedList RowProperties=new SortedList();
		/// <summary>
		/// Measure settings keyed by measure UniqueName, each holding the caption typed into
		/// textCaption.
		/// </summary>
		public SortedList MeasureProperties=new SortedList();
		/// <summary>
		/// Left edge, in pixels, of the property editors placed on panelProperties.
		/// </summary>
		private int x=20;

		/// <summary>
		/// Name of the report to read on Load; an empty string means none. It also pre-fills the
		/// report name in the SaveReport dialog.
		/// </summary>
		private string loadReport="";

		/// <summary>
		/// Entry currently shown in the filter editors. It starts as a fresh object that
		/// FilterProperties does not hold; ShowProperties replaces it before any filter editor
		/// becomes visible.
		/// </summary>
		private FilterProperty currentFilterProperty=new FilterProperty();
		/// <summary>
		/// Left edge of the FilterCombo that comboFilterDefault creates; its top is the yfilter
		/// value left by LoadFilterProperties.
		/// </summary>
		public int xfilter=20;
		/// <summary>
		/// Its drilldown name decides, in SetRowColors, which levels are grayed;
		/// comboRowDrilldown_SelectedIndexChanged updates it.
		/// </summary>
		public RowHierarchyProperty currentRowHierarchyProperty=new RowHierarchyProperty();
		private RowProperty currentRowProperty=new RowProperty();
		private MeasureProperty currentMeasureProperty=new MeasureProperty();

		/// <summary>
		/// Owning pane, used for the save and open dialogs, the lock check box and writing the
		/// saved report back.
		/// </summary>
		private ReportPane pane;
		/// <summary>
		/// True when the report in loadReport is custom. It is passed to ReadReport on Load and
		/// makes a saved report custom.
		/// </summary>
		private bool loadCustom;
		/// <summary>
		/// Set through SetMagicSheet and handed on to the save and open dialogs.
		/// </summary>
		private MagicSheetArea magicSheet;
	
		/// <summary>
		/// Builds the connection string from settings, opens the connection, then builds the
		/// controls; an exception from Open propagates and the form is not constructed.
		/// </summary>
		public ReportBuilder(ReportPane pane)
		{

			this.pane=pane;
            string server = settings.server;
            string catalog = settings.olapdb;
            string protlvl = "Pkt Privacy";
            // A server text that contains HTTP, in any case, gets the other Protection Level value
            // in the connection string.
            if (server.ToUpper().Contains("HTTP"))
            {
                protlvl = "Connect";
            }
			// Catalog and server are concatenated into the string just as settings return them.
			this.connection.ConnectionString = "Provider=MSOLAP.3;Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog="+catalog+";Data Source="+server+";Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level="+protlvl+";Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
			// Opened before InitializeComponent, so the connection is ready when Load enumerates
			// its cubes.
			this.connection.Open();


			InitializeComponent();
		}
		/// <summary>
		/// Same setup as the other constructor, plus a report to read when the form loads.
		/// </summary>
		public ReportBuilder(ReportPane pane,string report,bool custom)
		{
			// some setup

			this.pane=pane;
            string server = settings.server;
            string catalog = settings.olapdb;
            string protlvl = "Pkt Privacy";
            if (server.ToUpper().Contains("HTTP"))
            {
                protlvl = "Connect";
            }
			this.connection.ConnectionString = "Provider=MSOLAP.3;Cache Authentication=False;Persist Security Info=True;User ID='';Initial Catalog="+catalog+";Data Source="+server+";Impersonation Level=Impersonate;Location=;Mode=ReadWrite;Protection Level="+protlvl+";Auto Synch Period=20000;Default Isolation Mode=0;Default MDX Visual Mode=0;MDX Compatibility=0;MDX Unique Name Style=0;Non Empty Threshold=0;SQLQueryMode=Calculated;Safety Options=2;Secured Cell Value=0;SQL Compatibility=0;Compression Level=0;Real Time Olap=False;Packet Size=4096";
			this.connection.Open();


			InitializeComponent();
			// Stored after InitializeComponent; Load reads both fields when the form is shown.
			this.loadReport=report;
			this.loadCustom=custom;
		}


		/// <summary>
		/// Runs when the form is shown. Its steps are ordered so that the controls each step needs
		/// exist before anything uses them.
		/// </summary>
		private void ReportBuilder_Load(object sender, System.EventArgs e)
		{
			ArrayList cubelist=new ArrayList();
			// Only entries whose Type is CubeType.Cube are listed, each wrapped in a ComboItemCube
			// that supplies the combo text through DisplayMember.
			foreach(CubeDef cube in this.connection.Cubes)
			{
				if (cube.Type==CubeType.Cube)
				{
					cubelist.Add(new ComboItemCube(cube));
				}
			}
			comboCubes.DisplayMember="DisplayMember";
			// Binding the list selects its first cube, and comboCubes_SelectedIndexChanged then
			// fills treeCube from that cube.
			comboCubes.DataSource=cubelist;	

			// The property controls must exist before the templates combo, ReadReport and any
			// selection reach ShowProperties, which uses them without null checks.
			LoadCommonProperties();
			LoadFilterProperties();
			LoadRowHierarchyProperties();
			LoadRowProperties();
			LoadMeasureProperties();
			// load the templates combo
			LoadTemplates();
			// The report is read after treeCube and the property editors exist.
			if (loadReport.Length>0)
			{
				ReadReport(loadReport,loadCustom);
			}
			// The column panel stays open only if a loaded report put something into treeCols.
			if (treeCols.Nodes.Count>0)
			{
				this.panelCol.PanelState=XPPanelState.Expanded;
			}
			else
			{
				// Setting Expanded first gives TogglePanelState a known starting state, so the
				// panel ends up collapsed.
				this.panelCol.PanelState=XPPanelState.Expanded;
				this.panelCol.TogglePanelState();
			}
		}

        /// <summary>
        /// Checking the box runs checkProperties_CheckedChanged, which swaps the cube panel for the
        /// properties panel.
        /// </summary>
        private void itemProperties_Click(object sender, EventArgs e)
        {
            checkProperties.Checked = true;
        }

		/// <summary>
		/// Fills comboTemplate with a prompt item followed by the sorted names of the non-custom
		/// reports in Reports.xml under settings.location. Index 0 is kept for the prompt because
		/// comboTemplate_SelectedIndexChanged treats index 0 as "clear the layout".
		/// </summary>
		private void LoadTemplates()
		{
			XmlReader reader=null;
			try
			{
				comboTemplate.Items.Clear();
				comboTemplate.Items.Add(ThisAddIn.str("Selecteer een sjabloon"));
				// Report names are used as keys only. The SortedList gives alphabetical order, and
				// a duplicate name makes Add throw, which ends in the message box with only the
				// prompt item in the combo.
				SortedList reports=new SortedList();
                global::MagicCells.Properties.Settings settings = new global::MagicCells.Properties.Settings();	
				XmlReaderSettings readersettings=new XmlReaderSettings();
				readersettings.IgnoreWhitespace=true;
				readersettings.IgnoreComments=true;
				readersettings.CloseInput=true;
				// Built before the directory check. If the directory is missing, the method
				// returns with just the prompt item and no selection set.
				string filename=settings.location+"\\Reports.xml";
				if (!System.IO.Directory.Exists(settings.location))
				{
					return;
				}
				reader = XmlReader.Create(filename,readersettings);
				// we read the reportclusters
				if (reader.ReadToFollowing("reportcluster"))
				{
					// Reads the report children of each reportcluster in turn; the outer loop then
					// moves on to the next cluster.
					do
					{
						// inside reportcluster: name=
						string cluster=reader.GetAttribute("name");
						
						// we will not go deeper than this level because levels can become large
						reader.ReadToFollowing("report");
							
						// now there are only reports to read
						do
						{
							// go to next element within reportcluster
							reader.Read();
							// A report whose content starts with a custom element is read the same
							// way but left out of the list.
							bool custom=false;
							if (reader.IsStartElement("custom"))
							{
								reader.ReadStartElement("custom");
								custom=true;
							}								
							string report=reader.ReadElementString("name");
							if (!custom)
							{
								// The value is null because only the keys are used below.
								reports.Add(report,null);
							}
							// Reading the cube element moves the reader past the report's last
							// field before ReadToNextSibling looks for the next report.
							string cube=reader.ReadElementString("cube");
						}
						while (reader.ReadToNextSibling("report"));
					
					}
					while(reader.ReadToNextSibling("reportcluster"));
                                    
                                    }
				// Setting the reader to null after Close keeps the catch block from closing it a
				// second time.
				reader.Close();
				reader = null;

				for (int i=0;i< reports.Count;i++)
				{
					
					string report=(string) reports.GetKey(i);
					// Empty names are not offered as templates.
					if (report.Length>0)
					{
						comboTemplate.Items.Add(report);
					}

				}
				// Moving from no selection to the prompt raises
				// comboTemplate_SelectedIndexChanged, which clears the trees through
				// ShowProperties. That is why Load creates the property editors before it calls
				// this method.
				comboTemplate.SelectedIndex=0;
			}
			catch(Exception exp)
			{
				// On any failure the reader is closed if still open and the exception message is
				// shown; the combo keeps whatever items were added before the error.
				if (reader!=null)
				{
					reader.Close();
				}
				System.Windows.Forms.MessageBox.Show(exp.Message,"MagicCells: LoadTemplates");
			}
		}

		/// <summary>
		/// Must be called before Save or Open is used, since their dialogs receive this area; the
		/// area also gets the form's open connection.
		/// </summary>
		public void SetMagicSheet(MagicSheetArea magicSheet)
		{
			this.magicSheet=magicSheet;
			this.magicSheet.SetConnection(connection);
		}

		/// <summary>
		/// Rebuilds treeCube for the selected cube: dimension nodes with hierarchy children and
		/// level grandchildren, then each measure as a top-level node sorted by caption. Dimensions
		/// therefore come before measures at the top level, and DropToTreeCube relies on that order
		/// when it inserts a returned dimension.
		/// </summary>
		private void comboCubes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComboItemCube item=(ComboItemCube)comboCubes.SelectedItem;
			treeCube.Nodes.Clear();
			foreach (Dimension dimension in item.cube.Dimensions)
			{
				TreeNode nodedimension=treeCube.Nodes.Add(dimension.Caption);			
				nodedimension.Tag=dimension;
				nodedimension.ImageIndex=1;
				nodedimension.SelectedImageIndex=1;
				foreach (Hierarchy hierarchy in dimension.Hierarchies)
				{
					TreeNode nodehierarchy;
					nodehierarchy=nodedimension.Nodes.Add(hierarchy.Caption);				
					nodehierarchy.Tag=hierarchy;
					// User hierarchies get image 4 and all others image 3; the drop and property
					// code treat both as hierarchies.
					if (hierarchy.HierarchyOrigin==HierarchyOrigin.UserHierarchy) // user-hierarchy
					{
						nodehierarchy.SelectedImageIndex=4;
						nodehierarchy.ImageIndex=4;				
					}
					else // attribuut hierarchie
					{
						nodehierarchy.SelectedImageIndex=3;
						nodehierarchy.ImageIndex=3;				
					}
					
						
						foreach (Level level in hierarchy.Levels)
						{
							TreeNode nodelevel=nodehierarchy.Nodes.Add(level.Caption);
							nodelevel.Tag=level;
							nodelevel.ImageIndex=5;
							nodelevel.SelectedImageIndex=5;
						}
	
				}
			}
			// Sorts captions ascending without regard to case, e.g. "cost", "Profit", "sales".
			IComparer myComparer = new myReverserClass();
			Measure[] measureArray = new Measure[item.cube.Measures.Count];
				item.cube.Measures.CopyTo(measureArray, 0);
				Array.Sort(measureArray, myComparer);
			for (int i=0;i<measureArray.Length;i++)
			{
				Measure measure=measureArray[i];
				TreeNode node=treeCube.Nodes.Add(measure.Caption);
				node.Tag=measure;
				node.ImageIndex=2;
				node.SelectedImageIndex=2;
			}
		}

		private void treeCube_MouseClick(object sender, MouseEventArgs e)
		{

		}

		/// <summary>
		/// Drags the node itself; the target's DragEnter and DragDrop read it back in the
		/// "System.Windows.Forms.TreeNode" format.
		/// </summary>
		private void treeCube_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DoDragDrop(e.Item, 
				DragDropEffects.Copy | DragDropEffects.Move);
		}

		private void treeFilters_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DoDragDrop(e.Item, 
				DragDropEffects.Copy | DragDropEffects.Move);		
}

		private void treeFilters_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// GetData returns null when the drag carries no TreeNode, and the check below then
			// rejects the drag.
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");		
			// Measures and drags inside treeFilters are refused by leaving Effect at None, so no
			// drop follows.
			if (newNode==null || newNode.ImageIndex==2 || newNode.TreeView.Equals(treeFilters))
			{
				return;
			}
			e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
		}

		private void treeCube_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");
			// The cube tree takes any node kind, but not a drag of its own nodes.
			if (newNode==null || newNode.TreeView.Equals(treeCube))
			{
				return;
			}
			e.Effect = DragDropEffects.Copy | DragDropEffects.Move;

		}

		/// <summary>
		/// Moves a node back from a layout tree into treeCube. A dimension, hierarchy or level goes
		/// under the top-level dimension node with the same text if the loop reaches it first;
		/// otherwise its dimension is inserted before the first measure. Measures return in caption
		/// order. The source node is removed afterwards, along with its dimension once that
		/// dimension is empty.
		/// </summary>
		public void DropToTreeCube(TreeNode NewNode)
		{

			if (NewNode.ImageIndex==1)  // dimensie
			{
				foreach (TreeNode node in treeCube.Nodes)
				{

					
					// On a match only the dropped dimension's first hierarchy is added, which is
					// the one removed from the source below.
					if (node.Text==NewNode.Text)
					{
						TreeNode newNodeCopy;
						newNodeCopy= (TreeNode)NewNode.FirstNode.Clone();
						node.Nodes.Add(newNodeCopy);
						break;
					}

					// Dimensions come before measures, so the first non-dimension node marks the
					// end of the dimension block.
					if (node.ImageIndex!=1)
				{
					TreeNode newNodeCopy;
					newNodeCopy= (TreeNode)NewNode.Clone();
					treeCube.Nodes.Insert(node.Index,newNodeCopy);
					break;
				}
				
				
				}
				// The source hierarchy is removed only after its copy is placed; the source
				// dimension goes once its last hierarchy has left.
				NewNode.FirstNode.Remove();
				if (NewNode.Nodes.Count==0)
				{
					NewNode.Remove();
				}

			
			}
			// A hierarchy returns under its own dimension, which is found by comparing against the
			// parent node's text.
			if (NewNode.ImageIndex==4 || NewNode.ImageIndex==3) // hierarchie
			{
					foreach (TreeNode node in treeCube.Nodes)
					{
						
						if (node.Text==NewNode.Parent.Text)
						{
							TreeNode newNodeCopy;
							newNodeCopy= (TreeNode)NewNode.Clone();
							node.Nodes.Add(newNodeCopy);
							break;
						}

						if (node.ImageIndex!=1)
						{
							TreeNode newNodeCopy;
							newNodeCopy=(TreeNode)NewNode.Parent.Clone();
							treeCube.Nodes.Insert(node.Index,newNodeCopy);
							break;
						}
                        
	

					}
					TreeNode oldparent=NewNode.Parent;
					NewNode.Remove();
					if (oldparent.Nodes.Count==0)
					{
						oldparent.Remove();
					}

			}
			// A level never moves alone: its whole hierarchy goes back and leaves the source tree.
			if (NewNode.ImageIndex==5) //level
			{
					foreach (TreeNode node in treeCube.Nodes)
					{
						
						if (node.Text==NewNode.Parent.Parent.Text)
						{
							TreeNode newNodeCopy;
							newNodeCopy= (TreeNode)NewNode.Parent.Clone();
							node.Nodes.Add(newNodeCopy);
							break;
						}
						
						if (node.ImageIndex!=1)
						{
							TreeNode newNodeCopy;
							newNodeCopy=(TreeNode)NewNode.Parent.Parent.Clone();
							treeCube.Nodes.Insert(node.Index,newNodeCopy);
							break;
						}
					}

				TreeNode oldparent=NewNode.Parent.Parent;
				NewNode.Parent.Remove();
				if (oldparent.Nodes.Count==0)
				{
					oldparent.Remove();
				}
			}
			// The measure is inserted before the first measure whose text sorts after it, e.g.
			// "Profit" between "Cost" and "Sales"; if none sorts after it, it goes last.
			if (NewNode.ImageIndex==2) //measure
			{
				bool insert=false;
				foreach (TreeNode node in treeCube.Nodes)
				{
					if (node.Text.CompareTo(NewNode.Text)>0 && node.ImageIndex==2)
					{
						TreeNode newNodeCopy;
						newNodeCopy= (TreeNode)NewNode.Clone();
						treeCube.Nodes.Insert(node.Index,newNodeCopy);
						insert=true;
						break;
					}
				}
				if (!insert)
				{
					TreeNode newNodeCopy;
					newNodeCopy= (TreeNode)NewNode.Clone();
					treeCube.Nodes.Add(newNodeCopy);					
				}
				NewNode.Remove();
			}

		}

		/// <summary>
		/// GetDataPresent with autoConvert false accepts only data stored in the TreeNode format
		/// itself.
		/// </summary>
		private void treeCube_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{			
			// Check whether the node drop true is TreeNode data type.
			// If not, return. 
			if(!e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
				return;

			// Set the value of the dragged node to the newNode so that you can use it.
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

			DropToTreeCube(newNode);
		}
		/// <summary>
		/// Adds the dropped item to treeFilters as a new top-level dimension node holding a single
		/// hierarchy; each drop adds its own top-level node. Measures are ignored.
		/// </summary>
		public void DropToFilters(TreeNode NewNode)
		{
			if (NewNode.ImageIndex==2)
			{
				return;
			}
			if (NewNode.ImageIndex==1)  // dimensie
			{                   

				TreeNode newNodeCopy;
				// Clone copies the whole subtree and the Tag references. The copy is then cut back
				// to its first hierarchy, which is the one removed from the source below.
				newNodeCopy= (TreeNode)NewNode.Clone();
				TreeNode child=newNodeCopy.FirstNode;
				newNodeCopy.Nodes.Clear();
				newNodeCopy.Nodes.Add(child);
				newNodeCopy.Expand();
				// point to first hierarchy?
				treeFilters.Nodes.Add(newNodeCopy);
				NewNode.FirstNode.Remove();
				if (NewNode.Nodes.Count==0)
				{
					NewNode.Remove();
				}

			
			}
			// A hierarchy is wrapped in a copy of its dimension from which the other hierarchies
			// have been cleared.
			if (NewNode.ImageIndex==4 || NewNode.ImageIndex==3) // hierarchie
			{
					TreeNode newNodeCopy;
					newNodeCopy= (TreeNode)NewNode.Clone();
					TreeNode parentNodeCopy;
					parentNodeCopy=(TreeNode)NewNode.Parent.Clone();
					parentNodeCopy.Nodes.Clear();
			        parentNodeCopy.Nodes.Add(newNodeCopy);
					// point to first level?
					parentNodeCopy.Expand();
					treeFilters.Nodes.Add(parentNodeCopy);
					TreeNode oldparent=NewNode.Parent;
					NewNode.Remove();
					if (oldparent.Nodes.Count==0)
					{
						oldparent.Remove();
					}

			}
			// For a level, its whole hierarchy moves, wrapped in a cleared copy of its dimension.
			if (NewNode.ImageIndex==5) //level
			{
					TreeNode parentNodeCopy;
					parentNodeCopy=(TreeNode)NewNode.Parent.Clone();
					TreeNode parentparentNodeCopy;
					parentparentNodeCopy=(TreeNode)NewNode.Parent.Parent.Clone();
					parentparentNodeCopy.Nodes.Clear();
					parentparentNodeCopy.Nodes.Add(parentNodeCopy);
					parentparentNodeCopy.Expand();
					treeFilters.Nodes.Add(parentparentNodeCopy);
					TreeNode oldparent=NewNode.Parent.Parent;
					NewNode.Parent.Remove();
					if (oldparent.Nodes.Count==0)
					{
						oldparent.Remove();
					}

			}

		
		}

		private void treeFilters_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			
			// Check whether the node drop true is TreeNode data type.
			// If not, return. 
			if(!e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
				return;

			// Set the value of the dragged node to the newNode so that you can use it.
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

			DropToFilters(newNode);
		
		}

		/// <summary>
		/// The form itself reports Copy or Move for any drag over its own surface.
		/// </summary>
		private void ReportBuilder_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect=DragDropEffects.Copy | DragDropEffects.Move;
		}

		private void treeRows_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DoDragDrop(e.Item, 
				DragDropEffects.Copy | DragDropEffects.Move);		
	
		}

		private void treeRows_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");		
			// Rows accept dimensions, hierarchies and levels from other trees, but not measures.
			if (newNode==null || newNode.ImageIndex==2 || newNode.TreeView.Equals(treeRows))
			{
				return;
			}
			e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
	
		}

		/// <summary>
		/// Works like DropToFilters but for treeRows, which holds at most one hierarchy: a second
		/// drop is refused with a message. The placed hierarchy is expanded so that its levels show
		/// at once.
		/// </summary>
		public void DropToRows(TreeNode NewNode)
		{  // men mag alleen maar 1 niveau toevoegen aan rij niveaus
			if (NewNode.ImageIndex==2)
			{
				return;
			}
			if (treeRows.Nodes.Count>0)
			{
				// melding
				MessageBox.Show(ThisAddIn.str("Enkel 1 hierarchy toegestaan !  Verwijder eventueel huidig hierarchy en voeg daarna een nieuwe toe."),ThisAddIn.str("Rij niveaus melding"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				return;
			}
			if (NewNode.ImageIndex==1)  // dimensie
			{                   

				TreeNode newNodeCopy;
				newNodeCopy= (TreeNode)NewNode.Clone();
				TreeNode child=newNodeCopy.FirstNode;
				// Expanded before it is placed under the cleared dimension copy, so that its
				// levels show.
				child.Expand();
				newNodeCopy.Nodes.Clear();
				newNodeCopy.Nodes.Add(child);
				// point to first hierarchy?
				newNodeCopy.Expand();
				treeRows.Nodes.Add(newNodeCopy);
				NewNode.FirstNode.Remove();
				if (NewNode.Nodes.Count==0)
				{
					NewNode.Remove();
				}

			
			}
			if (NewNode.ImageIndex==4 || NewNode.ImageIndex==3 ) // hierarchie
			{
				TreeNode newNodeCopy;
				newNodeCopy= (TreeNode)NewNode.Clone();
				newNodeCopy.Expand();
				TreeNode parentNodeCopy;
				parentNodeCopy=(TreeNode)NewNode.Parent.Clone();
				parentNodeCopy.Nodes.Clear();
				parentNodeCopy.Nodes.Add(newNodeCopy);
				// point to first level?
				parentNodeCopy.Expand();
				treeRows.Nodes.Add(parentNodeCopy);
				TreeNode oldparent=NewNode.Parent;
				NewNode.Remove();
				if (oldparent.Nodes.Count==0)
				{
					oldparent.Remove();
				}

			}
			// A level brings its whole hierarchy into treeRows, expanded.
			if (NewNode.ImageIndex==5) //level
			{
				TreeNode parentNodeCopy;
				parentNodeCopy=(TreeNode)NewNode.Parent.Clone();
				parentNodeCopy.Expand();
				TreeNode parentparentNodeCopy;
				parentparentNodeCopy=(TreeNode)NewNode.Parent.Parent.Clone();
				parentparentNodeCopy.Nodes.Clear();
				parentparentNodeCopy.Nodes.Add(parentNodeCopy);
				parentparentNodeCopy.Expand();
				treeRows.Nodes.Add(parentparentNodeCopy);
				TreeNode oldparent=NewNode.Parent.Parent;
				NewNode.Parent.Remove();
				if (oldparent.Nodes.Count==0)
				{
					oldparent.Remove();
				}
			}
		
		}

		/// <summary>
		/// Works like DropToRows but for treeCols, with the same one-item limit; it places
		/// dimension and hierarchy nodes.
		/// </summary>
		public void DropToCols(TreeNode NewNode)
		{  // men mag alleen maar 1 niveau toevoegen aan kolom niveau
			if (NewNode.ImageIndex==2)
			{
				return;
			}
			if (treeCols.Nodes.Count>0)
			{
				// melding
				MessageBox.Show(ThisAddIn.str("Enkel 1 niveau toegestaan !  Verwijder eventueel huidig kolom-niveau en voeg daarna een nieuwe toe."),ThisAddIn.str("Kolom niveau melding"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				return;
			}
			if (NewNode.ImageIndex==1)  // dimensie
			{                   

				TreeNode newNodeCopy;
				newNodeCopy= (TreeNode)NewNode.Clone();
				TreeNode child=newNodeCopy.FirstNode;
				child.Expand();
				newNodeCopy.Nodes.Clear();
				newNodeCopy.Nodes.Add(child);
				// point to first hierarchy?
				newNodeCopy.Expand();

				treeCols.Nodes.Add(newNodeCopy);
				NewNode.FirstNode.Remove();
				if (NewNode.Nodes.Count==0)
				{
					NewNode.Remove();
				}

			
			}
			if (NewNode.ImageIndex==4 || NewNode.ImageIndex==3 ) // hierarchie
			{
				TreeNode newNodeCopy;
				newNodeCopy= (TreeNode)NewNode.Clone();
				newNodeCopy.Expand();
				TreeNode parentNodeCopy;
				parentNodeCopy=(TreeNode)NewNode.Parent.Clone();
				parentNodeCopy.Nodes.Clear();
				parentNodeCopy.Nodes.Add(newNodeCopy);
				// point to first level?
				parentNodeCopy.Expand();
				treeCols.Nodes.Add(parentNodeCopy);
				TreeNode oldparent=NewNode.Parent;
				NewNode.Remove();
				if (oldparent.Nodes.Count==0)
				{
					oldparent.Remove();
				}

			}
		
		}


		private void treeRows_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			
			// Check whether the node drop true is TreeNode data type.
			// If not, return. 
			if(!e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
				return;

			// Set the value of the dragged node to the newNode so that you can use it.
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

			DropToRows(newNode);
		
		}

		private void treeMeasures_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DoDragDrop(e.Item, 
				DragDropEffects.Copy | DragDropEffects.Move);					
		}

		private void treeMeasures_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");		
			// Only measures from another tree may be dropped on treeMeasures.
			if (newNode==null || newNode.ImageIndex!=2 || newNode.TreeView.Equals(treeMeasures))
			{
				return;
			}
			e.Effect = DragDropEffects.Copy | DragDropEffects.Move;	
		}
		/// <summary>
		/// Appends the measure at the end, so the drop order is the list order until the menu items
		/// move entries; any other node kind is ignored.
		/// </summary>
		public void DropToMeasures(TreeNode NewNode)
		{
			if (NewNode.ImageIndex!=2)
			{
				return;
			}
						TreeNode newNodeCopy;
						newNodeCopy= (TreeNode)NewNode.Clone();
						treeMeasures.Nodes.Add(newNodeCopy);					
				// The source node is removed only after its clone is in treeMeasures.
				NewNode.Remove();
		}
		private void treeMeasures_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			
			// Check whether the node drop true is TreeNode data type.
			// If not, return. 
			if(!e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
				return;

			// Set the value of the dragged node to the newNode so that you can use it.
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

			DropToMeasures(newNode);

		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Requires at least one measure and one row node before it opens the SaveReport dialog,
		/// which is pre-filled with the loaded report's name.
		/// </summary>
		private void buttonSaveAs_Click(object sender, System.EventArgs e)
		{
			if (treeMeasures.Nodes.Count==0)
			{
				MessageBox.Show(ThisAddIn.str("Geen kengetallen aanwezig.  Selecteer minstens 1 kengetal"),ThisAddIn.str("Opslaan als melding"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				return;
			}
			if (treeRows.Nodes.Count==0)
			{
				MessageBox.Show(ThisAddIn.str("Geen rij aanwezig.  Selecteer een rij"),ThisAddIn.str("Opslaan als melding"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				return;
			}
			SaveReport save=new SaveReport(pane);
			save.SetMagicSheet(magicSheet);
			save.report=this.loadReport;		

			if (save.ShowDialog()==DialogResult.Cancel)
			{
				// Cancel leaves nothing saved.
				return;
			}

            // The report is saved as custom if the pane's lock box is checked, if the loaded
            // report was custom, or if the chosen category equals ThisAddIn.str("Eigen
            // Rapporten").
            bool custom = pane.checkBoxLock.Checked || loadCustom || save.category == ThisAddIn.str("Eigen Rapporten");
            Save(save.category, save.report,custom);

		}

		/// <summary>
		/// Passes the form itself to MagicReport.SaveReport, then gives the pane the report with
		/// the selected cube's name and has it re-read its settings.
		/// </summary>
		private void Save(string category, string report, bool custom)
		{
			MagicReport magicReport=new MagicReport();
            
			magicReport.SaveReport(this, category, report, custom);
            
			//and also in worksheet
			pane.WriteReport(((ComboItemCube)comboCubes.SelectedItem).cube.Name,category,report,custom);
			pane.ReReadSettings();
		}

		/// <summary>
		/// Creates the caption label used by the properties views at (20, 50), width 200. The null
		/// check keeps repeated calls from adding a second label.
		/// </summary>
		private void LoadCommonProperties()
		{

			int y=50;

			if (this.labelText==null)
			{
			this.labelText=new System.Windows.Forms.Label();
			this.labelText.Visible=false;
			this.labelText.Left=x;
			this.labelText.Top=y;
			this.labelText.Width=200;
			// Uses a copy of the label's own font and style.
			this.labelText.Font=new System.Drawing.Font(this.labelText.Font,this.labelText.Font.Style);
			this.panelProperties.Controls.Add(this.labelText);
			}

		}

		/// <summary>
		/// Places the four filter editors in a column 20 pixels apart. yfilter goes 50, then 90
		/// (single select), 110 (read-only), 130 (must fill) and 150 (default), and ends at 170,
		/// where the default-value FilterCombo is placed later.
		/// </summary>
		private void LoadFilterProperties()
		{
			yfilter=50;
			yfilter+=40;

					if (this.comboFilterSingleSelect==null)
					{					
					this.comboFilterSingleSelect=new System.Windows.Forms.ComboBox();
					this.comboFilterSingleSelect.Visible=false;
					this.comboFilterSingleSelect.DropDownStyle=ComboBoxStyle.DropDownList;
					this.comboFilterSingleSelect.Left=x;
					this.comboFilterSingleSelect.Top=yfilter;
					comboFilterSingleSelect.Width=200;
					comboFilterSingleSelect.Height=200;
					this.comboFilterSingleSelect.Items.Add(ThisAddIn.str("Meerdere selecties"));
					this.comboFilterSingleSelect.Items.Add(ThisAddIn.str("Enkelvoudige selectie"));
					this.comboFilterSingleSelect.SelectedIndex=0;//first it must be out of scope of properties
					// Attached after the initial SelectedIndex is set, so setup does not run the
					// handler, whose IndexOfKey lookup would find no entry in the still empty
					// FilterProperties.
					this.comboFilterSingleSelect.SelectedIndexChanged+=new System.EventHandler(this.comboFilterSingleSelect_SelectedIndexChanged);
					this.panelProperties.Controls.Add(this.comboFilterSingleSelect);				
					}

			yfilter+=20;

				if (this.comboFilterReadonly==null)
				{					
				this.comboFilterReadonly=new System.Windows.Forms.ComboBox();
				this.comboFilterReadonly.Visible=false;
				this.comboFilterReadonly.DropDownStyle=ComboBoxStyle.DropDownList;
				this.comboFilterReadonly.Left=x;						
				this.comboFilterReadonly.Top=yfilter;
				this.comboFilterReadonly.Width=200;
				comboFilterReadonly.Height=200;
				this.comboFilterReadonly.Items.Add(ThisAddIn.str("Wijzigbaar"));
				this.comboFilterReadonly.Items.Add(ThisAddIn.str("Enkel leesbaar"));
				this.comboFilterReadonly.SelectedIndex=0;//first it must be out of scope of properties
				this.comboFilterReadonly.SelectedIndexChanged+=new System.EventHandler(this.comboFilterReadonly_SelectedIndexChanged);
				this.panelProperties.Controls.Add(this.comboFilterReadonly);			
				}

			yfilter+=20;

				if (this.comboFilterMustFill==null)
				{					
				this.comboFilterMustFill=new System.Windows.Forms.ComboBox();
				this.comboFilterMustFill.Visible=false;
				this.comboFilterMustFill.DropDownStyle=ComboBoxStyle.DropDownList;
				this.comboFilterMustFill.Left=x;						
				this.comboFilterMustFill.Top=yfilter;
				this.comboFilterMustFill.Width=200;
				comboFilterMustFill.Height=200;
				this.comboFilterMustFill.Items.Add(ThisAddIn.str("Normale ingave"));
				this.comboFilterMustFill.Items.Add(ThisAddIn.str("Verplichte ingave"));
				this.comboFilterMustFill.SelectedIndex=0;//first it must be out of scope of properties
				this.comboFilterMustFill.SelectedIndexChanged+=new System.EventHandler(this.comboFilterMustFill_SelectedIndexChanged);
				this.panelProperties.Controls.Add(this.comboFilterMustFill);				
				}
			yfilter+=20;
			
				if (this.comboFilterDefault==null)
				{					
				this.comboFilterDefault=new System.Windows.Forms.ComboBox();
				this.comboFilterDefault.Visible=false;
				this.comboFilterDefault.DropDownStyle=ComboBoxStyle.DropDownList;
				this.comboFilterDefault.Left=x;						
				this.comboFilterDefault.Top=yfilter;
				this.comboFilterDefault.Width=200;
				this.comboFilterDefault.Height=200;
				this.comboFilterDefault.Items.Add(ThisAddIn.str("Geen standaardwaarde"));
				this.comboFilterDefault.Items.Add(ThisAddIn.str("Standaardwaarde"));
				this.comboFilterDefault.SelectedIndex=0;//first it must be out of scope of properties
				this.comboFilterDefault.SelectedIndexChanged+=new System.EventHandler(this.comboFilterDefault_SelectedIndexChanged);
				this.panelProperties.Controls.Add(this.comboFilterDefault);				
				}

			yfilter+=20;
		}


		/// <summary>
		/// Index 1 means a default value is wanted. Turning it on creates, once per filter entry, a
		/// FilterCombo at (xfilter, yfilter) on panelProperties for the current hierarchy; turning
		/// it off removes that combo from the panel and drops the reference. The entry is then
		/// written back under its cube_field key.
		/// </summary>
		private void comboFilterDefault_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			currentFilterProperty.isdefault=(this.comboFilterDefault.SelectedIndex>0);

			if (currentFilterProperty.isdefault)
			{
				if (this.currentFilterProperty.filtercombo==null)
				{			
					FilterCombo combo=new FilterCombo();
					
					combo.Create(this.panelProperties.Controls,
						this.connection,
						this.currentFilterProperty.name,
						xfilter,
						yfilter,
						200,
						200,			
						((ComboItemCube)comboCubes.SelectedItem).cube.Name,
						this.currentFilterProperty.cube_field,
						this.currentFilterProperty.name);
					currentFilterProperty.filtercombo=combo;
				}
			}
			else
			{
				if (this.currentFilterProperty.filtercombo!=null)
				{
					this.panelProperties.Controls.Remove(this.currentFilterProperty.filtercombo.combo);
					this.currentFilterProperty.filtercombo=null;
				}
			}
			// The entry must already be in FilterProperties: at index -1, SetByIndex throws. For
			// that reason ShowProperties adds a new entry before it sets the combos.
			int index=this.FilterProperties.IndexOfKey(this.currentFilterProperty.cube_field);
			this.FilterProperties.SetByIndex(index,this.currentFilterProperty);
		}

		private void comboFilterMustFill_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 1 means mandatory input.
			this.currentFilterProperty.mustfill=(this.comboFilterMustFill.SelectedIndex>0);			
			int index=this.FilterProperties.IndexOfKey(this.currentFilterProperty.cube_field);
			this.FilterProperties.SetByIndex(index,this.currentFilterProperty);
		}


		private void comboFilterReadonly_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 1 means read-only.
			this.currentFilterProperty.read_only=(this.comboFilterReadonly.SelectedIndex>0);			
			int index=this.FilterProperties.IndexOfKey(this.currentFilterProperty.cube_field);
			this.FilterProperties.SetByIndex(index,this.currentFilterProperty);
		}

		private void comboFilterSingleSelect_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 1 means single selection.
			this.currentFilterProperty.singleselect=(this.comboFilterSingleSelect.SelectedIndex>0);			
			int index=this.FilterProperties.IndexOfKey(this.currentFilterProperty.cube_field);
			this.FilterProperties.SetByIndex(index,this.currentFilterProperty);
		}

		/// <summary>
		/// Creates the drilldown combo at (20, 90) with no items; ShowProperties fills it from the
		/// levels of each hierarchy it shows.
		/// </summary>
		private void LoadRowHierarchyProperties()
		{
			int y=50;
			y+=40;

			if (this.comboRowDrilldown==null)
			{					
				this.comboRowDrilldown=new System.Windows.Forms.ComboBox();
				this.comboRowDrilldown.Visible=false;
				this.comboRowDrilldown.DropDownStyle=ComboBoxStyle.DropDownList;
				this.comboRowDrilldown.Left=x;						
				this.comboRowDrilldown.Top=y;
				this.comboRowDrilldown.Width=200;
				this.comboRowDrilldown.Height=200;
				this.comboRowDrilldown.SelectedIndexChanged+=new System.EventHandler(this.comboRowDrilldown_SelectedIndexChanged);
				this.panelProperties.Controls.Add(this.comboRowDrilldown);				
			}

		}

        /// <summary>
        /// Colors the level nodes from node onwards: levels up to and including the current
        /// hierarchy's drilldown level are black, and the ones after it are light gray. With Year,
        /// Quarter, Month and drilldown Quarter this gives black, black, gray. The drilldown
        /// level's nextto flag is forced off and shown in comboRowNextto.
        /// </summary>
        public void SetRowColors(TreeNode node)
        {
            if (node==null)
            {
                return;
            }
  
            bool colornormal = true;
		    while (node!=null) 
		    {
				
				// Each node in the walk must be a level node, since Tag is cast to Level; the
				// caller passes the first child of a hierarchy node.
				Level currentLevel=(Level) node.Tag;
                if (colornormal)
                {
                    node.ForeColor = Color.Black;
                }
                else
                {
                    node.ForeColor = Color.LightGray;
                }
                    // Names are compared case-insensitively; once the drilldown level matches,
                    // each later sibling turns gray.
                    if (currentLevel.Name.ToUpper()==this.currentRowHierarchyProperty.drilldown.ToUpper())
                    {
                        colornormal = false;
                        RowProperty currentProperty;
                        if (RowProperties.ContainsKey(currentLevel.UniqueName))
                        {
                            int index=RowProperties.IndexOfKey(currentLevel.UniqueName);    

                            currentProperty=(RowProperty)RowProperties.GetByIndex(index);  
                            currentProperty.nextto=false;
                            // The current row property is switched before SelectedIndex is set, so
                            // comboRowNextto_SelectedIndexChanged writes into the drilldown
                            // level's entry rather than the one shown before.
                            this.currentRowProperty=currentProperty;
                            this.comboRowNextto.SelectedIndex=(currentProperty.nextto?1:0);
                        }
                        else // not defined but first time shown
                        {
                            currentProperty=new RowProperty();
                            currentProperty.level=currentLevel;
                            currentProperty.nextto=false; // use of property
                            // Added before SelectedIndex is set, so the handler's IndexOfKey finds
                            // the entry.
                            this.RowProperties.Add(currentLevel.UniqueName,currentProperty);                        
                            this.currentRowProperty=currentProperty;
                            this.comboRowNextto.SelectedIndex=(currentProperty.nextto?1:0);
                        }
                    }
		        node=node.NextNode;

            }
	    }

		/// <summary>
		/// Stores the chosen level name as the drilldown and recolors the levels under the
		/// hierarchy node that ShowProperties recorded in currentRowHierarchyProperty.node.
		/// </summary>
		private void comboRowDrilldown_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.currentRowHierarchyProperty.drilldown=(string)this.comboRowDrilldown.SelectedItem;
			int index=this.RowHierarchyProperties.IndexOfKey(this.currentRowHierarchyProperty.hierarchy.UniqueName);
			this.RowHierarchyProperties.SetByIndex(index,this.currentRowHierarchyProperty);
            
            TreeNode start=currentRowHierarchyProperty.node.FirstNode;
            SetRowColors(start);
                

		}

		/// <summary>
		/// Creates the nextto combo at (20, 90), the same spot as the drilldown combo and the
		/// caption box; ShowProperties shows at most one of the three at a time.
		/// </summary>
		private void LoadRowProperties()
		{int y=50;
			y+=40;

			if (this.comboRowNextto==null)
			{					
				this.comboRowNextto=new System.Windows.Forms.ComboBox();
				this.comboRowNextto.Visible=false;
				this.comboRowNextto.DropDownStyle=ComboBoxStyle.DropDownList;
				this.comboRowNextto.Left=x;						
				this.comboRowNextto.Top=y;
				this.comboRowNextto.Width=200;
				this.comboRowNextto.Height=200;
				this.comboRowNextto.Items.Add(ThisAddIn.str("Onder elkaar"));
				this.comboRowNextto.Items.Add(ThisAddIn.str("Langs elkaar"));
				this.comboRowNextto.SelectedIndex=0;//first it must be out of scope of properties
				this.comboRowNextto.SelectedIndexChanged+=new System.EventHandler(this.comboRowNextto_SelectedIndexChanged);
				this.panelProperties.Controls.Add(this.comboRowNextto);				
			}

		}

		/// <summary>
		/// Index 1 means side by side; the value is stored under the level's UniqueName.
		/// </summary>
		private void comboRowNextto_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.currentRowProperty.nextto=(this.comboRowNextto.SelectedIndex>0);
			int index=this.RowProperties.IndexOfKey(this.currentRowProperty.level.UniqueName);
			this.RowProperties.SetByIndex(index,this.currentRowProperty);
		}

		/// <summary>
		/// Creates the caption box at (20, 90); its value is committed on Leave, not on each
		/// keystroke.
		/// </summary>
		private void LoadMeasureProperties()
		{int y=50;
			y+=40;

			if (this.textCaption==null)
			{					
				this.textCaption=new System.Windows.Forms.TextBox();	
				this.textCaption.Visible=false;
				this.textCaption.Left=x;						
				this.textCaption.Top=y;
				this.textCaption.Width=200;
				this.textCaption.Leave+=new System.EventHandler(this.textCaption_Leave);
				this.panelProperties.Controls.Add(this.textCaption);				
			}
		}

		/// <summary>
		/// Writes the typed caption into the current measure entry, which ShowProperties has
		/// already added to MeasureProperties.
		/// </summary>
		private void textCaption_Leave(object sender, System.EventArgs e)
		{
			this.currentMeasureProperty.caption=this.textCaption.Text;
			int index=this.MeasureProperties.IndexOfKey(this.currentMeasureProperty.measure.UniqueName);
			this.MeasureProperties.SetByIndex(index,this.currentMeasureProperty);
		}
		/// <summary>
		/// Selects which editors ShowProperties shows; None shows none.
		/// </summary>
		private enum PropertiesPane
		{
			None,
			Filters,
			Rows,
			Measures,
            Cols
		}

		/// <summary>
		/// Hides all editors, then shows the ones for the given pane and node kind. It finds or
		/// creates the node's entry in the matching property list, makes that entry current and
		/// loads its values into the editors. The editors share the area under labelText, so hiding
		/// them all first keeps them from overlapping. With None the node is never read, so
		/// ClearSelections can pass null.
		/// </summary>
		private void ShowProperties(PropertiesPane pane, TreeNode node)
		{

			labelText.Hide();
			comboFilterMustFill.Hide();
			comboFilterReadonly.Hide();
			comboFilterSingleSelect.Hide();
			comboFilterDefault.Hide();
			// The default-value combo exists only while isdefault is set.
			if (this.currentFilterProperty.isdefault)
			{
				currentFilterProperty.filtercombo.combo.Hide();
			}
			comboRowDrilldown.Hide();
			comboRowNextto.Hide();
			textCaption.Hide();


            if (pane==PropertiesPane.Filters)
			{
				
				
				
				panelProperties.Caption=ThisAddIn.str("Filter eigenschappen");

				labelText.Show();
				comboFilterMustFill.Show();
				comboFilterReadonly.Show();
				comboFilterSingleSelect.Show();
				comboFilterDefault.Show();
				
				Hierarchy h=null;
	
				// A dimension stands for its first hierarchy. With no hierarchy under it, the
				// method returns with the filter editors shown and the current entry unchanged.
				if (node.ImageIndex==1) // dimension but dimension only for standard attribute hierarchies
				{
				if (node.FirstNode==null)
				{
						return;
				}
					h=(Hierarchy)node.FirstNode.Tag;
				}
				if (node.ImageIndex==3 || node.ImageIndex==4) // hierarchy	
				{
					h=(Hierarchy)node.Tag;
				}
				if (node.ImageIndex==5) // level
				{
				if (node.Parent==null)
				{
						return;
				}
				
					h=(Hierarchy)node.Parent.Tag;//level itself has no unique name with properties
				}

					
				if (h!=null)
				{
					labelText.Text=h.Caption;                    
				}
				FilterProperty currentProperty;
				// For an existing entry the combos are set from its values; each SelectedIndex
				// change runs its handler, which writes the same value back.
				if (this.FilterProperties.ContainsKey(h.UniqueName))
				{
					int index=this.FilterProperties.IndexOfKey(h.UniqueName);    

					currentProperty=(FilterProperty)this.FilterProperties.GetByIndex(index);    
					this.currentFilterProperty=currentProperty; // to make a remark with current values
					this.comboFilterMustFill.SelectedIndex=(currentProperty.mustfill?1:0);
					this.comboFilterReadonly.SelectedIndex=(currentProperty.read_only?1:0);
					this.comboFilterSingleSelect.SelectedIndex=(currentProperty.singleselect?1:0);
					this.comboFilterDefault.SelectedIndex=(currentProperty.isdefault?1:0);
					// Shows the FilterCombo created when the default was first turned on.
					if (currentProperty.isdefault)
					{
						currentProperty.filtercombo.combo.Show();
					}
				
				}
				else // not defined but first time shown
				{
					// A new entry is filled from the hierarchy and stored before the combos are
					// set, since their handlers look it up by cube_field.
					currentProperty=new FilterProperty();
					currentProperty.cube_field=h.UniqueName; // use of property
					currentProperty.caption=h.Caption; // use of property
					currentProperty.name=h.Name;
					currentProperty.mustfill=false;
					currentProperty.read_only=false;
					currentProperty.singleselect=false;
					currentProperty.isdefault=false;

					this.currentFilterProperty=currentProperty; // to make a remark with current values
					this.FilterProperties.Add(h.UniqueName,currentProperty);	
					this.comboFilterMustFill.SelectedIndex=(currentProperty.mustfill?1:0);
					this.comboFilterReadonly.SelectedIndex=(currentProperty.read_only?1:0);
					this.comboFilterSingleSelect.SelectedIndex=(currentProperty.singleselect?1:0);
					this.comboFilterDefault.SelectedIndex=(currentProperty.isdefault?1:0);
				}

			}

			if (pane==PropertiesPane.Rows)	 // rows are hierarchys, levels, and names of sets (indexed)
            {
                if (node.ImageIndex==5) // level
                {

                    Level currentItem=(Level)node.Tag;
                    labelText.Show();

                    panelProperties.Caption=ThisAddIn.str("Rij eigenschappen");
                    comboRowNextto.Show();
                    Hierarchy h=currentItem.ParentHierarchy;

                    // Levels at or below the drilldown level can't be set side by side. With
                    // Year(0), Quarter(1), Month(2) and drilldown Quarter, only Year keeps the
                    // combo enabled. A hierarchy not shown yet has the deepest level as drilldown.
                    RowHierarchyProperty hierarchyProperty=(RowHierarchyProperty)this.RowHierarchyProperties[h.UniqueName];
                    // The SortedList indexer returns null for a hierarchy that has no entry yet.
                    string drilldown=(hierarchyProperty!=null?hierarchyProperty.drilldown:h.Levels[h.Levels.Count-1].Name);
                    if (currentItem.LevelNumber>=h.Levels[drilldown].LevelNumber)
                    {
                        this.comboRowNextto.Enabled=false;
                    }
                    else
                    {
                        this.comboRowNextto.Enabled=true;
                    }
                    labelText.Text=currentItem.Caption;
                    RowProperty currentProperty;
                    if (this.RowProperties.ContainsKey(currentItem.UniqueName))
                    {
                        int index=this.RowProperties.IndexOfKey(currentItem.UniqueName);    

                        currentProperty=(RowProperty)this.RowProperties.GetByIndex(index);  
                        this.currentRowProperty=currentProperty; // to make a remark with current values
                        this.currentRowProperty.node = node;
                        // Set after currentRowProperty, so the handler writes to this level's
                        // entry.
                        this.comboRowNextto.SelectedIndex=(currentProperty.nextto?1:0);
                    }
                    else // not defined but first time shown
                    {
                        currentProperty=new RowProperty();
                        currentProperty.level=currentItem;
                        currentProperty.nextto=false; // use of property

                        this.currentRowProperty=currentProperty; // to make a remark with current values
                        this.currentRowProperty.node = node;
                        this.RowProperties.Add(currentItem.UniqueName,currentProperty);                        
                        this.comboRowNextto.SelectedIndex=(currentProperty.nextto?1:0);

                    }

                }
                if (node.ImageIndex == 4 || node.ImageIndex == 3) // hierarchy
                {
                    Hierarchy currentItem = (Hierarchy)node.Tag;
                    labelText.Show();
                    panelProperties.Caption = ThisAddIn.str("Rij eigenschappen");
                    comboRowDrilldown.Show();
                    labelText.Text = currentItem.Caption;
                    RowHierarchyProperty currentProperty;
                    // Items are rebuilt for every hierarchy shown, since another one may have
                    // filled the list since.
                    this.comboRowDrilldown.Items.Clear();
                    foreach (Level l in currentItem.Levels)
                    {
                        this.comboRowDrilldown.Items.Add(l.Name);
                    }
                    if (this.RowHierarchyProperties.ContainsKey(currentItem.UniqueName))
                    {
                        int index = this.RowHierarchyProperties.IndexOfKey(currentItem.UniqueName);

                        currentRowHierarchyProperty = (RowHierarchyProperty)this.RowHierarchyProperties.GetByIndex(index);
                        // The node is recorded before SelectedItem is set, because the drilldown
                        // handler recolors the levels under it.
                        this.currentRowHierarchyProperty.node = node;
                        this.comboRowDrilldown.SelectedItem = currentRowHierarchyProperty.drilldown;


                    }
                    else // not defined but first time shown
                    {
                        currentProperty = new RowHierarchyProperty();
                        currentProperty.hierarchy = currentItem;
                        // Items were just filled from Levels, so Count - 1 is the deepest level;
                        // with Year, Quarter, Month this picks Month.
                        currentProperty.drilldown = currentItem.Levels[this.comboRowDrilldown.Items.Count - 1].Name;

                        this.currentRowHierarchyProperty = currentProperty; // to make a remark with current values
                        this.currentRowHierarchyProperty.node = node;
                        // Stored before SelectedItem is set, since the handler finds the entry by
                        // IndexOfKey.
                        this.RowHierarchyProperties.Add(currentItem.UniqueName, currentProperty);
                        this.comboRowDrilldown.SelectedItem = currentProperty.drilldown;

                    }

                }
            }
			if (pane==PropertiesPane.Measures)
			{
				labelText.Show();
				panelProperties.Caption=ThisAddIn.str("Kengetal eigenschappen");
				textCaption.Show();
				// Tag is cast to Measure, and DropToMeasures adds only measure nodes to
				// treeMeasures.
				Measure currentItem=(Measure)node.Tag;
				labelText.Text=currentItem.Caption;
				MeasureProperty currentProperty;
				if (this.MeasureProperties.ContainsKey(currentItem.UniqueName))
				{
					int index=this.MeasureProperties.IndexOfKey(currentItem.UniqueName);    

					currentProperty=(MeasureProperty)this.MeasureProperties.GetByIndex(index);  
					this.currentMeasureProperty=currentProperty; // to make a remark with current values
					this.textCaption.Text=currentProperty.caption;


				}
				else // not defined but first time shown
				{
					currentProperty=new MeasureProperty();
					currentProperty.measure=currentItem;
					// A new measure starts with an empty caption.
					currentProperty.caption=""; // use of property

					this.currentMeasureProperty=currentProperty; // to make a remark with current values
					this.MeasureProperties.Add(currentItem.UniqueName,currentProperty);                        
					this.textCaption.Text=currentProperty.caption;
                        
				}

			}

            // Columns have no editors; only the panel caption changes.
            if (pane == PropertiesPane.Cols)
            {
                panelProperties.Caption = ThisAddIn.str("Kolom eigenschappen");

            }

		}

		/// <summary>
		/// Swaps the cube panel for the properties panel and flips the arrows in the button text.
		/// </summary>
		private void checkProperties_CheckedChanged(object sender, System.EventArgs e)
		{
			if (checkProperties.Checked)
			{
				panelCube.Visible=false;
                panelProperties.Visible = true;

				checkProperties.Text=ThisAddIn.str("Eigenschappen <<");
			}
			else
			{
				panelCube.Visible=true;
                panelProperties.Visible = false;

				checkProperties.Text=ThisAddIn.str("Eigenschappen >>");
			}
		}

		/// <summary>
		/// AfterSelect and Enter both refresh the editors, so returning to a tree whose selection
		/// has not changed still shows that node's settings.
		/// </summary>
		private void treeFilters_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ShowProperties(PropertiesPane.Filters,e.Node);
		}

		/// <summary>
		/// With nothing selected yet, there is nothing to show.
		/// </summary>
		private void treeFilters_Enter(object sender, System.EventArgs e)
		{
			TreeNode node=this.treeFilters.SelectedNode;
			if (node==null)
			{
				return;
			}
			ShowProperties(PropertiesPane.Filters,node);
		}

		private void treeFilters_Leave(object sender, System.EventArgs e)
		{
		}

		private void treeRows_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ShowProperties(PropertiesPane.Rows,e.Node);
		}

		private void treeRows_Enter(object sender, System.EventArgs e)
		{
			TreeNode node=this.treeRows.SelectedNode;
			if (node==null)
			{
				return;
			}
			ShowProperties(PropertiesPane.Rows,node);
		}

		private void treeRows_Leave(object sender, System.EventArgs e)
		{
		}

		private void treeMeasures_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ShowProperties(PropertiesPane.Measures,e.Node);
		}

		private void treeMeasures_Enter(object sender, System.EventArgs e)
		{
			TreeNode node=this.treeMeasures.SelectedNode;
			if (node==null)
			{
				return;
			}
			ShowProperties(PropertiesPane.Measures,node);
		}

		private void treeMeasures_Leave(object sender, System.EventArgs e)
		{
		}

		private void panelProperties_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			
		}
		/// <summary>
		/// Each DropToTreeCube call must take the passed node, or the hierarchy under it, out of
		/// its source tree. The while loops end only because every call lowers Nodes.Count. The
		/// property controls are hidden first, as the entries they show are cleared after this.
		/// </summary>
		public void ClearSelections()
		{
			ShowProperties(PropertiesPane.None,null);
			while (this.treeFilters.Nodes.Count>0)
			{
				this.DropToTreeCube(this.treeFilters.Nodes[0]);
			}
			while (this.treeCols.Nodes.Count>0)
			{
				this.DropToTreeCube(this.treeCols.Nodes[0]);
			}
			while (this.treeRows.Nodes.Count>0)
			{
				this.DropToTreeCube(this.treeRows.Nodes[0]);
			}
			while (this.treeMeasures.Nodes.Count>0)
			{
				this.DropToTreeCube(this.treeMeasures.Nodes[0]);
			}
		}
		/// <summary>
		/// Returns the ADOMD unique name of the node's Tag, with the cast chosen by node kind; any
		/// other kind gives an empty string.
		/// </summary>
		private string GetUName(TreeNode node)
		{
			
			if (node.ImageIndex==3)
			{
				Hierarchy a=(Hierarchy)node.Tag;
				return a.UniqueName;
			}
			if (node.ImageIndex==4)
			{
				Hierarchy a=(Hierarchy)node.Tag;
				return a.UniqueName;
			}
			if (node.ImageIndex==1)
			{
				Dimension a=(Dimension)node.Tag;
				return a.UniqueName;
			}
			if (node.ImageIndex==5)
			{
				Level a=(Level)node.Tag;
				return a.UniqueName;
			}
			if (node.ImageIndex==2)
			{
				Measure a=(Measure)node.Tag;
				return a.UniqueName;
			}
			return "";

		}
		/// <summary>
		/// Finds the treeCube node whose unique name equals cube_field, ignoring case. Only
		/// top-level measures and the nodes one level down, which are the hierarchies under each
		/// dimension, are compared; levels are not. An empty cube_field or no match gives null.
		/// </summary>
		public TreeNode SearchNode(string cube_field)
		{

			if (cube_field.Length==0)
			{
				return null;
			}
			string[] uname_list=cube_field.Split('.');
			string level_name="";
			if (uname_list.Length>0)
			{
				level_name=uname_list[0];
			}
			string real_cube_name;
			if (uname_list.Length>1)
			{
				real_cube_name=uname_list[1];
			}
			else
			{
				level_name="";
			}


			foreach (TreeNode node in treeCube.Nodes)
			{
				// SelectedImageIndex 2 marks a measure, as set in comboCubes_SelectedIndexChanged.
				if (node.SelectedImageIndex==2)
				{
					string compare_uname=GetUName(node);
					if (compare_uname.ToUpper()==cube_field.ToUpper())
					{
						return node;
					}
				}
				foreach(TreeNode node2 in node.Nodes)
				{
					string compare_uname=GetUName(node2);
					if (compare_uname.ToUpper()==cube_field.ToUpper())
					{
						return node2;
					}
				}
			}
			
			return null;
		}
		/// <summary>
		/// Runs the same search, but when a hierarchy matches it returns the child level whose Name
		/// equals levelname, ignoring case. It returns the hierarchy node itself if no level
		/// matches or levelname is empty.
		/// </summary>
		public TreeNode SearchNode(string cube_field,string levelname)
		{

			if (cube_field.Length==0)
			{
				return null;
			}
			string[] uname_list=cube_field.Split('.');
			string level_name="";
			if (uname_list.Length>0)
			{
				level_name=uname_list[0];
			}
			string real_cube_name;
			if (uname_list.Length>1)
			{
				real_cube_name= uname_list[1];
			}
			else
			{
				level_name="";
			}
			// Brackets are stripped, so "[Month]" is compared as "Month".
			levelname=levelname.Replace("[","");
			levelname=levelname.Replace("]","");
			foreach (TreeNode node in treeCube.Nodes)
			{
				if (node.SelectedImageIndex==2)
				{
					string compare_uname=GetUName(node);
					if (compare_uname.ToUpper()==cube_field.ToUpper())
					{
						return node;
					}
				}				
				foreach(TreeNode node2 in node.Nodes)
				{
					string compare_uname=GetUName(node2);
					if (compare_uname.ToUpper()==cube_field.ToUpper())
					{
						foreach (TreeNode node3 in node2.Nodes)
						{
							Level level=(Level) node3.Tag;
							if (levelname.Length>0 && level.Name.ToUpper()==levelname.ToUpper())
							{
                                return node3;
							}
						}
                        return node2;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Delegates to MagicReport with the form itself and the custom flag.
		/// </summary>
		private void ReadReport(string report,bool custom)
		{
			MagicReport magicReport=new MagicReport();
			magicReport.ReadReport(this,report,custom);
		}

		/// <summary>
		/// Choosing a template reads that report as non-custom. The prompt at index 0 moves each
		/// item back to treeCube and empties all four property lists.
		/// </summary>
		private void comboTemplate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (comboTemplate.SelectedIndex>0)
			{
				ReadReport(comboTemplate.Text,false);
			}
			else
			{
				this.ClearSelections();
				// Cleared after ClearSelections, whose ShowProperties(None) call hides the editors
				// first.
				this.FilterProperties.Clear();
				this.RowHierarchyProperties.Clear();
				this.RowProperties.Clear();
				this.MeasureProperties.Clear();
			}
		}

		/// <summary>
		/// Lets the user pick a saved report; on Cancel the layout stays as it is.
		/// </summary>
		private void buttonOpen_Click(object sender, System.EventArgs e)
		{
			OpenReport open=new OpenReport(pane);				
			open.SetMagicSheet(magicSheet);
			if (open.ShowDialog()==DialogResult.Cancel)
			{
				return;
			}	
			// with datatable results
			comboTemplate.SelectedIndex=0;
			// The index reset above clears the trees only if the index actually changes; ReadReport
			// clears them and the property lists itself, so the prompt already selected keeps none.
			ReadReport(open.report,true);
		}

		private void treeFilters_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
		}

		private void eigenschappenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			checkProperties.Checked=true;
		}

		private void sluitenToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		private void omlaagToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		private void omhoogToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		private void contextMenuStripMeasures_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}
		/// <summary>
		/// Moves the selected filter's top-level dimension node up one place by inserting a clone
		/// before the previous sibling and then removing the original. With A, B, C and C chosen,
		/// this gives A, C, B, C and then A, C, B. The clone keeps the Tags, so the property
		/// entries keyed by unique name still match.
		/// </summary>
		private void FiltersOmhoog_Click(object sender, EventArgs e)
		{
			TreeNode node=treeFilters.SelectedNode;
			if (node==null)
			{
				return;
			}
			// A child node may be selected; the move applies to its top-level dimension node.
			while (node.Parent!=null)
			{
				node=node.Parent;
			}
			if (node.PrevNode==null)
			{
				return;
			}
            TreeNode newNode = (TreeNode)node.Clone();
            newNode.Expand();
			treeFilters.Nodes.Insert(node.PrevNode.Index,newNode);
			node.Remove();
            // Selecting the clone raises AfterSelect, which shows its properties again.
            treeFilters.SelectedNode = newNode;
		}

		/// <summary>
		/// Moves the selected top-level filter node down one place by inserting a clone after the
		/// next sibling and then removing the original.
		/// </summary>
		private void FiltersOmlaag_Click(object sender, EventArgs e)
		{
			TreeNode node=treeFilters.SelectedNode;
			if (node==null)
			{
				return;
			}
			while (node.Parent!=null)
			{
				node=node.Parent;
			}
			if (node.NextNode==null)
			{
				return;
			}
            TreeNode newNode = (TreeNode)node.Clone();
            newNode.Expand();

			// The clone goes before the node after next, or at the end when the next node is the
			// last one. With A, B, C, D, moving B inserts at D's index 3 and gives A, C, B, D
			// after the removal; moving C inserts at 4 and gives A, B, D, C.
			treeFilters.Nodes.Insert(node.NextNode.NextNode==null?node.NextNode.Index+1:node.NextNode.NextNode.Index,newNode);
			node.Remove();
            treeFilters.SelectedNode = newNode;

		}

		/// <summary>
		/// Toggles the properties panel through checkProperties and mirrors its state as this menu
		/// item's check mark.
		/// </summary>
		private void FiltersProperties_Click(object sender, EventArgs e)
		{
			this.checkProperties.Checked=!this.checkProperties.Checked;
			ToolStripMenuItemFilterProperties.Checked=this.checkProperties.Checked;
		}

		private void FiltersClose_Click(object sender, EventArgs e)
		{
		}

		private void RowsOmhoog_Click(object sender, EventArgs e)
		{
		}

		private void RowsOmlaag_Click(object sender, EventArgs e)
		{
		}

		private void RowsProperties_Click(object sender, EventArgs e)
		{
			this.checkProperties.Checked=!this.checkProperties.Checked;
			toolStripMenuItemRowProperties.Checked=this.checkProperties.Checked;
        
		}

		private void RowsClose_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Same move as FiltersOmhoog_Click, but on the flat measure list, so there is no climb to
		/// a parent.
		/// </summary>
		private void MeasuresOmhoog_Click(object sender, EventArgs e)
		{
			TreeNode node=treeMeasures.SelectedNode;
			if (node==null)
			{
				return;
			}
			if (node.PrevNode==null)
			{
				return;
			}
			TreeNode newNode=(TreeNode)node.Clone();
			treeMeasures.Nodes.Insert(node.PrevNode.Index,newNode);
			node.Remove();
            treeMeasures.SelectedNode = newNode;

		}

		/// <summary>
		/// Uses the same index rule as FiltersOmlaag_Click, on the flat measure list.
		/// </summary>
		private void MeasuresOmlaag_Click(object sender, EventArgs e)
		{
			TreeNode node=treeMeasures.SelectedNode;
			if (node==null)
			{
				return;
			}
			if (node.NextNode==null)
			{
				return;
			}
			TreeNode newNode=(TreeNode)node.Clone();
			treeMeasures.Nodes.Insert(node.NextNode.NextNode==null?node.NextNode.Index+1:node.NextNode.NextNode.Index,newNode);
			node.Remove();
            treeMeasures.SelectedNode = newNode;
		}

		private void MeasuresProperties_Click(object sender, EventArgs e)
		{
			this.checkProperties.Checked=!this.checkProperties.Checked;
			toolStripMenuItemMeasureProperties.Checked=this.checkProperties.Checked;
		}

		private void MeasuresClose_Click(object sender, EventArgs e)
		{
		}

		private void treeCols_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DoDragDrop(e.Item, 
				DragDropEffects.Copy | DragDropEffects.Move);		
		}

		private void treeCols_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ShowProperties(PropertiesPane.Cols,e.Node);
		}

		private void treeCols_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Check whether the node drop true is TreeNode data type.
			// If not, return. 
			if(!e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
				return;

			// Set the value of the dragged node to the newNode so that you can use it.
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

			DropToCols(newNode);
		}

		private void treeCols_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TreeNode newNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");		
			// The column tree accepts the same node kinds as rows, from other trees.
			if (newNode==null || newNode.ImageIndex==2 || newNode.TreeView.Equals(treeCols))
			{
				return;
			}
			e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
		}

		/// <summary>
		/// Refreshes the column properties view when focus returns to treeCols with a node
		/// selected.
		/// </summary>
		private void treeCols_Enter(object sender, System.EventArgs e)
		{
			TreeNode node=treeCols.SelectedNode;
			if (node==null)
			{
				return;
			}
			ShowProperties(PropertiesPane.Cols,node);	
		}

		private void treeCols_Leave(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// IComparer used by Array.Sort in comboCubes_SelectedIndexChanged. It orders measures by
		/// caption, ascending and without regard to case; both arguments must be Measure objects.
		/// </summary>
		public class myReverserClass: IComparer {

			// Compares measures by caption, case-insensitive.
			int IComparer.Compare( Object x, Object y ) 
			{
				Measure a=(Measure)x;
				Measure b=(Measure)y;
				return( (new CaseInsensitiveComparer()).Compare( a.Caption, b.Caption));
			}
		}
	}
}
