/*
 * Copies one MagicCells block to a new spot on the active sheet and writes a block's whole state
 * out as XML. Clone takes its size from the source range and its position from the clone's own
 * range, inserts blank rows there, copies formats and contents, and then copies every field into
 * the clone. Lists are refilled entry by entry, arrays are copied, and tree nodes and their tags
 * are cloned. CloneTreeNode walks the node tree recursively and uses the cl_row, cl_col and
 * cl_treenodes fields, which Clone sets just before, to place each copy in the clone's grid.
 * WriteXml emits one MagicCells element in a fixed order and shows progress while it runs; the
 * range helpers store a range either as sheet name plus A1 address or as R1/C1/R2/C2 corners, and
 * read those back.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.Office.Interop.Excel;

namespace MagicCells
{
	public partial class MagicCells
	{
		/// <summary>
		/// The caller must already have set clone.range, whose top-left cell marks where the copy
		/// goes, and created the clone's lists. The same object is filled in and returned. Its
		/// sheet is the active sheet, whatever sheet the source range is on.
		/// </summary>
		public MagicCells Clone(MagicCells clone)
		{
			clone.sheet = ((Worksheet)Globals.ThisAddIn.Application.ActiveSheet);

			//handle the range
			int firstrow, firstcol, lastrow, lastcol, width, height;

			// Indexing with range.Count gives the last cell, which is the bottom-right corner of a
			// single rectangular area. For B2:D5, Count is 12 and the cell is D5.
			Range lastrange = (Range)range[range.Count, Type.Missing]; //The actual last cell in the MagicCells range.
			//which can be different from  range.Row + rowsFormat+rowsTotal!

			//Save dimensions of the range
			firstrow = range.Row;
			firstcol = range.Column;
			lastrow = lastrange.Row;
			lastcol = lastrange.Column;
			// These are offsets, not counts. For B2:D5, width is 4-2=2 and height is 5-2=3, so a
			// clone starting at B10 ends at D13.
			width = lastcol - firstcol;
			height = lastrow - firstrow;

			//add the stuff underneath in the clone,
			firstrow = clone.range.Row;
			firstcol = clone.range.Column;
			lastrow = firstrow + height;
			lastcol = firstcol + width;

			//Make a new range downwards from where the area should start,
			clone.range = clone.SetRange(firstrow, firstcol, lastrow, lastcol);
			//and add rows until you have the right number of rows.
			clone.range.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);

			// Insert pushes the existing cells down, together with the range that referred to
			// them. The range is therefore rebuilt from the saved coordinates so that it names the
			// newly inserted blank rows.
			clone.prev_range = clone.SetRange(firstrow, firstcol, lastrow, lastcol);
			clone.range = clone.SetRange(firstrow, firstcol, lastrow, lastcol);

			clone.range.EntireRow.ClearFormats();
			// Row formats travel by the clipboard. A failed PasteSpecial is ignored, which leaves
			// the clone rows unformatted but lets cloning go on.
			range.EntireRow.Copy(Type.Missing);
			try
			{ clone.range.EntireRow.PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone, Type.Missing, Type.Missing); }
			catch { } //No clipboard error

			// Copying to a destination moves values and formulas straight into the clone range.
			range.Copy(clone.range);

			Range rng = (Range)clone.range[1, Type.Missing];
			rng.Select();

			// Plain assignment, so the clone and the source refer to the same connection, cube and
			// other reference-type fields.
			clone.connection = connection;
			clone.cubeName = cubeName;
			clone.cube = cube;
			clone.row = row;
			clone.col = col;
			clone.rr = rr;
			clone.fmt = fmt;

			clone.styleTitle = styleTitle;
			clone.styleDetail = styleDetail;
			clone.styleTotal = styleTotal;
			clone.styleData = styleData;
			clone.styleOutline = styleOutline;

			// Entries are added as they are rather than cloned, so both blocks' lists hold the
			// same items.
			foreach (MagicFormat mf in magicFormats)
				clone.magicFormats.Add(mf);

			foreach (SessionQuery sq in sessionQueries)
				clone.sessionQueries.Add(sq);

			foreach (SessionQuery sq in sessionMemberQueries)
				clone.sessionMemberQueries.Add(sq);

			clone.lastRowSession = lastRowSession;
			clone.lastColSession = lastColSession;
			clone.clearScreen = clearScreen;
			clone.outline = outline;
			clone.outlinevalue = outlinevalue;
			clone.freezeTitle = freezeTitle;
			clone.busy = busy;
			clone.qualifyType = qualifyType;
			clone.qualifyMeasure = qualifyMeasure;
			clone.qualifyLevel = qualifyLevel;
			clone.qualifyValue = qualifyValue;
			clone.qualifyOperator = qualifyOperator;
			clone.qualifySubtotals = qualifySubtotals;

			clone.qualify = qualify;
			clone.outlineLevels = outlineLevels;

			foreach (MagicRow mr in magicCols)
				clone.magicCols.Add(mr);

			foreach (MagicRow mr in magicRows)
				clone.magicRows.Add(mr);

			foreach (MagicRow mr in magicRowsUsed)
				clone.magicRowsUsed.Add(mr);

			clone.outlinelevel = outlinelevel;

			foreach (MagicMeasure mm in magicMeasures)
				clone.magicMeasures.Add(mm);

			foreach (MagicMeasure mm in magicMeasuresUsed)
				clone.magicMeasuresUsed.Add(mm);


			clone.rowsExpanded = rowsExpanded;
			clone.cLeft = cLeft;
			clone.cRight = cRight;
			clone.rUp = rUp;
			clone.maxLevel = maxLevel;
			// Array Clone copies only the array, so the elements it holds are shared.
			if (values != null)
				clone.values = (object[,])values.Clone();
			
			if (nexttovalues != null)
				clone.nexttovalues = (object[])nexttovalues.Clone();

			//clone the treenode array
			clone.treenodes = (TreeNode[,])treenodes.Clone();
			// The clone's root is a separate copy, but the grid cells are filled later by one of
			// the two branches below.
			clone.rootNode = (TreeNode)rootNode.Clone();

			// cl_row starts at -1 because CloneTreeNode increments it before writing, so the first
			// node lands in row 0. cl_treenodes points at the clone's grid, so the recursion
			// writes there and never into this block's grid.
			cl_row = -1;
			cl_col = 0;
			cl_treenodes = clone.treenodes;

			// make the clone of all treenodes, and make the clone point to this new set
			//I need to go down the hierarchy of treenodes, otherwise I get a new rootNode.
			if (clone.qualify)
			{
				//make a deep copy of the treenodes array
				TreeNode tn;
				MagicNodeData md;
				// Each non-empty grid cell is cloned on its own and given a cloned tag. The grid
				// cells are therefore not the nodes under clone.rootNode.
				for (int i = 0; i < clone.treenodes.GetLength(0); i++)
					for (int j = 0; j < clone.treenodes.GetLength(1); j++)
						if ((tn = clone.treenodes[i, j]) != null)
						{
							tn = (TreeNode)tn.Clone();
							clone.treenodes[i, j] = tn;
							if (tn.Tag != null)
							{
								md = (MagicNodeData)tn.Tag;
								tn.Tag = md.Clone();
							}
						}
			}
			else
			{
				// Only the root's first child is rebuilt. The recursion rewrites the grid in
				// depth-first order, with the row as the visit order and the column as the depth.
				// Example: A with children B (which has child D) and C fills [0,0]=A, [1,1]=B,
				// [2,2]=D, [3,1]=C.
				clone.rootNode.Nodes[0] = CloneTreeNode(rootNode.FirstNode);
			}

			// Null entries stay null. Each other entry is rebuilt against both the source range
			// and the clone range.
			clone.levelranges = new LevelRangeInfo[levelranges.Length];
			LevelRangeInfo lr;
			for (int i = 0; i < levelranges.Length; i++)
				if ((lr = levelranges[i]) != null)
					clone.levelranges[i] = lr.Clone(sheet, range, clone.range);
			clone.levelrange = levelrange;
			// A new grid of the same size is made, and each non-null item is cloned separately.
			clone.standardvalues = new StandardItem[standardvalues.GetLength(0), standardvalues.GetLength(1)];
			for (int i = 0; i < standardvalues.GetLength(0); i++)
				for (int j = 0; j < standardvalues.GetLength(1); j++)
					if (standardvalues[i, j] != null)
						clone.standardvalues[i, j] = (StandardItem)standardvalues[i, j].Clone();

			clone.visibleMagicRowCount = visibleMagicRowCount;
			clone.iTotals = iTotals;
			clone.infoValues = (object[,])infoValues.Clone();
			clone.maxCols = maxCols;
			// The clone's list is replaced only when the source has one.
			if (measureFormats != null)
			{
				clone.measureFormats = new StringCollection();
				foreach (string st in measureFormats)
					clone.measureFormats.Add(st);
			}
			clone.drillrange = drillrange;
			foreach (rowformat rof in rowoutlines)
				clone.rowoutlines.Add(rof);

			clone.range_rowformats = range_rowformats;
			clone.range_rowdetails = range_rowdetails;
			clone.rf = rf;
			clone.ro = ro;
			clone.rd = rd;
			clone.va = va;
			clone.rdsame = rdsame;
			clone.maxnextto = maxnextto;
			clone.prevcol = prevcol;
			clone.prevrow = prevrow;
			foreach (TreeNode tn in drillNodes)
				clone.drillNodes.Add(tn);

			foreach (DrillQuery dq in drillQueries)
				clone.drillQueries.Add(dq);

			// Runs after all fields are set, so column widths are fitted on the copied contents.
			clone.ColumnFitting();
			return clone;
		}


		/// <summary>
		/// Clones a node and its MagicNodeData tag, records the copy at (cl_row, cl_col) in
		/// cl_treenodes, then replaces each child with a recursive clone of it. The grid must be
		/// large enough for every visited node and every depth.
		/// </summary>
		TreeNode CloneTreeNode(TreeNode node)
		{
			MagicNodeData md = null;
			node = (TreeNode)node.Clone();
			if (node.Tag != null)
			{
				md = (MagicNodeData)node.Tag;
				md = md.Clone();
				node.Tag = md;
			}

			// The row advances once per visited node, so rows follow preorder.
			cl_row++;
			cl_treenodes[cl_row, cl_col] = node;
			if (node.Nodes.Count > 0)
			{
				// The column tracks depth and is set back after the children, so siblings share a
				// column.
				cl_col++;
				for (int i = 0; i < node.Nodes.Count; i++)
					node.Nodes[i] = CloneTreeNode(node.Nodes[i]);
				cl_col--;
			}


			return node;
		}

		/// <summary>
		/// Element order and names are fixed, and a reader has to follow them exactly, including
		/// the lower-case qualifySubtotals. The apply control is disabled while writing. Any
		/// exception is shown in a message box after the UI is restored, which can leave the
		/// MagicCells element only partly written.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			try
			{
				CreateProgressBar();
				apply.Enabled = false;
				info.Text = ThisAddIn.str("Writing ...");

				writer.WriteStartElement("MagicCells");
				WriteRangeXml(writer, range);
				writer.WriteStartElement("Connection");
				// The connection string is stored exactly as it is held.
				writer.WriteElementString("ConnectionString", connection.ConnectionString);
				writer.WriteEndElement();
				writer.WriteElementString("CubeName", cubeName);
				writer.WriteElementString("Row", row.ToString());
				writer.WriteElementString("Col", col.ToString());

				//write styles
				writer.WriteStartElement("MagicStyles");
				// Each style element is left out when its style is null, so a reader must treat
				// all five as optional.
				if (styleTitle != null)
					styleTitle.WriteXml(writer, "Title");
				if (styleDetail != null)
					styleDetail.WriteXml(writer, "Detail");
				if (styleTotal != null)
					styleTotal.WriteXml(writer, "Total");
				if (styleData != null)
					styleData.WriteXml(writer, "Data");
				if (styleOutline != null)
					styleOutline.WriteXml(writer, "Outline");
				writer.WriteEndElement(); //MagicStyles

				//write magic formats to xml
				writer.WriteStartElement("MagicFormats");
				foreach (MagicFormat mf in magicFormats)
					mf.WriteXml(writer);
				writer.WriteEndElement(); //MagicFormats

				//write session queries
				writer.WriteStartElement("SessionQueries");
				foreach (SessionQuery q in sessionQueries)
					q.WriteXml(writer, null);
				writer.WriteEndElement(); //SessionQueries

				writer.WriteStartElement("SessionMemberQueries");
				foreach (SessionQuery q in sessionMemberQueries)
					q.WriteXml(writer, null);
				writer.WriteEndElement(); // SessionMemberQueries

				if (lastRowSession != null)
					lastRowSession.WriteXml(writer, "LastRowSession");

				if (lastColSession != null)
					lastColSession.WriteXml(writer, "LastColSession");
				
				// Flags and numbers are stored in their ToString form.
				writer.WriteElementString("ClearScreen", clearScreen.ToString());
				writer.WriteElementString("Outline", outline.ToString());
				writer.WriteElementString("OutlineValue", outlinevalue.ToString());
				writer.WriteElementString("FreezeTitle", freezeTitle.ToString());
				
				writer.WriteElementString("Busy", busy.ToString());
				if (qualifyType != null)
					writer.WriteElementString("QualifyType", qualifyType);
				if (qualifyMeasure != null)
					qualifyMeasure.WriteXml(writer, "QualifyMeasure");
				if (qualifyLevel != null)
					qualifyLevel.WriteXml(writer, "QualifyLevel");
				if (qualifyValue != null)
					writer.WriteElementString("QualifyValue", qualifyValue);
				if (qualifyOperator != null)
					writer.WriteElementString("QualifyOperator", qualifyOperator);
				writer.WriteElementString("qualifySubtotals", qualifySubtotals.ToString());
				writer.WriteElementString("Qualify", qualify.ToString());
				writer.WriteElementString("OutlineLevels", outlineLevels.ToString());

				//Write only properties, not the subclasses:
				writer.WriteStartElement("MagicCols");
				foreach (MagicRow mr in magicCols)
					mr.WriteXml(writer, null);
				writer.WriteEndElement(); // MagicCols

				writer.WriteStartElement("MagicRows");
				foreach (MagicRow mr in magicRows)
					mr.WriteXml(writer, null);
				writer.WriteEndElement(); // MagicRows

				writer.WriteStartElement("MagicRowsUsed");
				foreach (MagicRow mr in magicRowsUsed)
					mr.WriteXml(writer, null);
				writer.WriteEndElement(); // MagicRowsUsed

				writer.WriteElementString("Outlinelevel", outlinelevel.ToString());

				writer.WriteStartElement("MagicMeasures");
				foreach (MagicMeasure mm in magicMeasures)
					mm.WriteXml(writer, null);
				writer.WriteEndElement(); // MagicMeasures

				writer.WriteStartElement("MagicMeasuresUsed");
				foreach (MagicMeasure mm in magicMeasuresUsed)
					mm.WriteXml(writer, null);
				writer.WriteEndElement(); // MagicMeasuresUsed


				writer.WriteElementString("RowsExpanded", rowsExpanded.ToString());
				writer.WriteElementString("cLeft", cLeft.ToString());
				writer.WriteElementString("cRight", cRight.ToString());
				writer.WriteElementString("rUp", rUp.ToString());
				writer.WriteElementString("MaxLevel", maxLevel.ToString());

				// RowCount and ColCount come first so a reader can size the grid. Every cell
				// writes a Col element, empty when null, so positions survive. The progress
				// maximum is rows × cols, with one step per cell, and DoEvents keeps the Excel UI
				// repainting.
				if (treenodes != null)
				{
					info.Text = ThisAddIn.str("Writing Treenodes");
					progressBar.Value = 0;
					progressBar.Step = 1;
					progressBar.Maximum = treenodes.GetLength(0) * treenodes.GetLength(1);

					writer.WriteStartElement("Treenodes");
					// Counts are written with ToString and no culture, and the data values are
					// handled the same way.
					writer.WriteElementString("RowCount", treenodes.GetLength(0).ToString());
					writer.WriteElementString("ColCount", treenodes.GetLength(1).ToString());

					for (int i = 0; i < treenodes.GetLength(0); i++)
					{
						writer.WriteStartElement("Row");
						for (int j = 0; j < treenodes.GetLength(1); j++)
						{
							writer.WriteStartElement("Col");
							TreeNode tn = treenodes[i, j];
							if (tn != null)
							{
								writer.WriteStartElement("Node");
								writer.WriteElementString("Text", tn.Text);
								MagicNodeData md = (MagicNodeData)tn.Tag;
								if (md != null)
									md.WriteXmlTreenode(writer);

								writer.WriteEndElement();
							}
							writer.WriteEndElement(); //ColCount
							progressBar.PerformStep();
							System.Windows.Forms.Application.DoEvents();
						}
						writer.WriteEndElement();//RowCount
					}
					writer.WriteEndElement(); //Treenodes
					info.Text = "Writing ...";
					System.Windows.Forms.Application.DoEvents();
				}

				// The progress bar is reset to count one step per entry, and each entry, null or
				// not, gets one Col element.
				if (levelranges != null)
				{
					info.Text = ThisAddIn.str("Writing Levelranges");
					progressBar.Value = 0;
					progressBar.Step = 1;
					progressBar.Maximum = levelranges.GetLength(0);

					writer.WriteStartElement("LevelRanges");
					writer.WriteElementString("Count", levelranges.Length.ToString());
					foreach (LevelRangeInfo lri in levelranges)
					{
						writer.WriteStartElement("Col");
						if (lri != null)
							lri.WriteXml(writer);

						writer.WriteEndElement();

						progressBar.PerformStep();
						System.Windows.Forms.Application.DoEvents();
					}
					writer.WriteEndElement(); //LevelRanges
					info.Text = ThisAddIn.str("Writing ...");
					System.Windows.Forms.Application.DoEvents();
				}

				// Written even when no LevelRanges element was emitted.
				writer.WriteElementString("Levelrange", levelrange.ToString());

				// Same layout as the tree grid: sizes first, then one Col per cell, left empty
				// when the item is null.
				if (standardvalues != null)
				{
					info.Text = ThisAddIn.str("Writing Standardvalues");
					progressBar.Value = 0;
					progressBar.Step = 1;
					progressBar.Maximum = standardvalues.GetLength(0) * standardvalues.GetLength(1);

					writer.WriteStartElement("Standardvalues");
					writer.WriteElementString("RowCount", standardvalues.GetLength(0).ToString());
					writer.WriteElementString("ColCount", standardvalues.GetLength(1).ToString());
					for (int i = 0; i < standardvalues.GetLength(0); i++)
					{
						writer.WriteStartElement("Row");
						for (int j = 0; j < standardvalues.GetLength(1); j++)
						{
							writer.WriteStartElement("Col");
							StandardItem si = standardvalues[i, j];
							if (si != null)
								si.WriteXml(writer);
							writer.WriteEndElement();
							progressBar.PerformStep();
							System.Windows.Forms.Application.DoEvents();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement(); //Standardvalues
					info.Text = ThisAddIn.str("Writing ...");
					System.Windows.Forms.Application.DoEvents();
				}

				writer.WriteElementString("VisibleMagicRowCount", visibleMagicRowCount.ToString());
				writer.WriteElementString("iTotals", iTotals.ToString());

				// Values become strings through ToString, so their original type is not recorded.
				// Null cells give an empty Col.
				if (infoValues != null)
				{
					writer.WriteStartElement("InfoValues");
					writer.WriteElementString("RowCount", infoValues.GetLength(0).ToString());
					writer.WriteElementString("ColCount", infoValues.GetLength(1).ToString());
					for (int i = 0; i < infoValues.GetLength(0); i++)
					{
						writer.WriteStartElement("Row");
						for (int j = 0; j < infoValues.GetLength(1); j++)
						{
							writer.WriteStartElement("Col");
							object o = infoValues[i, j];
							if (o != null)
								writer.WriteElementString("infoValue", o.ToString());
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement(); // InfoValues
				}
				// Always written, and empty when measureFormats is null.
				writer.WriteStartElement("MeasureFormats");
				if (measureFormats != null)
				foreach (string s in measureFormats)
				{
					writer.WriteElementString("Fmt", s);
				}
				writer.WriteEndElement(); //MeasureFormats

				writer.WriteStartElement("DrillQueries");
				foreach (DrillQuery q in drillQueries)
					q.WriteXml(writer);

				writer.WriteEndElement(); //DrillQueries

				// End Magic Element
				writer.WriteEndElement(); // MagicCells

				// Same cleanup as the error path below: re-enable apply, clear the status and
				// remove the progress bar.
				apply.Enabled = true;
				info.Text = "";
				DropProgressBar();
				System.Windows.Forms.Application.DoEvents();
			}
			catch (Exception e)
			{
				apply.Enabled = true;
				info.Text = "";
				DropProgressBar();
				System.Windows.Forms.Application.DoEvents();
				MessageBox.Show(e.Message, "MagicCells.XmlWrite");
			}

		}

		/// <summary>
		/// Reads the four corner elements WriteSingleRangeXml produces, all of them required. R1=2,
		/// C1=2, R2=5, C2=4 gives B2:D5 on the given sheet.
		/// </summary>
		static Range ReadSingleRangeXml(XPathNavigator nav, Worksheet sh)
		{
			int r1, c1, r2, c2;

			r1 = int.Parse(nav.SelectSingleNode("R1").Value);
			c1 = int.Parse(nav.SelectSingleNode("C1").Value);
			r2 = int.Parse(nav.SelectSingleNode("R2").Value);
			c2 = int.Parse(nav.SelectSingleNode("C2").Value);

			Range f1 = (Range)sh.Cells[r1, c1], f2 = (Range)sh.Cells[r2, c2];
			return sh.get_Range(f1, f2);
		}

		/// <summary>
		/// Returns null when the Worksheet element is missing, when no sheet of that name is found,
		/// or when there is no Address. A multi-area address is written with commas, so each comma
		/// is replaced by the current culture's list separator; where that separator is ';',
		/// A1:B2,D4 becomes A1:B2;D4.
		/// </summary>
		static Range ReadRangeXml(XPathNavigator nav)
		{
			string worksheetname = "";
			XPathNavigator node = nav.SelectSingleNode("Worksheet");
			if (node == null)
				return null;
			worksheetname = node.Value;

			Worksheet wh = Globals.ThisAddIn.FindSheet(worksheetname);

			// range not found!!!
			if (wh == null)
				return null;

			node = nav.SelectSingleNode("Address");
			if (node != null)
				return wh.get_Range(node.Value.Replace(",", CultureInfo.CurrentCulture.TextInfo.ListSeparator), Type.Missing);

			return null;
		}

		/// <summary>
		/// The Area element is always written, and it is empty for a null range. The corners come
		/// from the first cell and the last cell, so they describe the bottom-right only for one
		/// rectangular area.
		/// </summary>
		static void WriteSingleRangeXml(XmlWriter writer, Range range)
		{
			writer.WriteStartElement("Area");
			if (range != null)
			{

				int r1, r2, c1, c2;
				Range last = (Range)range[range.Count, Type.Missing];
				r1 = range.Row;
				c1 = range.Column;
				r2 = last.Row;
				c2 = last.Column;
				writer.WriteElementString("R1", r1.ToString());
				writer.WriteElementString("C1", c1.ToString());
				writer.WriteElementString("R2", r2.ToString());
				writer.WriteElementString("C2", c2.ToString());
			}
			writer.WriteEndElement(); // Area
		}

		/// <summary>
		/// The address is relative A1 text with no $ signs. If reading it fails, a message is shown
		/// and the Range element still closes with only Worksheet inside, which ReadRangeXml turns
		/// into null.
		/// </summary>
		static void WriteRangeXml(XmlWriter writer, Range range)
		{
			writer.WriteStartElement("Range");
			writer.WriteElementString("Worksheet", range.Worksheet.Name);
			try
			{
				string s = range.get_Address(false, false, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
				writer.WriteElementString("Address", s);
			}
			catch (System.Exception e) { MessageBox.Show(e.Message, "MagicCells.WriteRangeXml: Error"); }
			writer.WriteEndElement(); //Range
		}
	}
}
