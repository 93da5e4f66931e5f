/*
 * Renders an Analysis Services cellset into an Excel report and keeps a TreeNode tree that mirrors
 * its rows. ShowCellSet does this in four passes. It walks the row axis to build the tree and
 * attach each node's cells. It builds the header array and measure formats. It inserts sheet rows
 * and sets column formats. It then calls DisplayMagicTreeNodes to fill the value grid, which it
 * writes in one block before grouping rows into outlines. With a drill node, the same passes build
 * only the children of that node. The new rows are inserted under the drilled row, and the header,
 * the treenodes grid and prev_range are widened or merged to match. Shared fields such as range,
 * prev_range, infoValues, treenodes, maxLevel, iTotals and canceled carry state between passes and
 * between calls. InDrillPath and InAnyDrillPath test whether a node lies under a node added by a
 * drill.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using Microsoft.Office;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Excel;
using XPPanel;

using Microsoft.AnalysisServices.AdomdClient;
using Ascentium.Research.Windows.Forms.Components;
using System.Globalization;



namespace MagicCells
{
    public partial class MagicCells
    {
        /// <summary>
        /// A null drillNode rebuilds the whole report at range. Otherwise only the drilled node's
        /// next level is fetched and placed below its row. drill_r_index is added plus one to the
        /// first data row to get the insert point, and drilllevelnr decides whether a caption
        /// column must be added. Every failure ends in the catch below, which shows a message box.
        /// Note that the two no-result returns skip the cleanup label.
        /// </summary>
        void ShowCellSet(TreeNode drillNode, int drilllevelnr, int drill_r_index, int drill_c_index)
        {
            try
            {
                maxnextto = 0;
                int level = -1;
                MagicRow drillrow = null;
                drillrange = null;
                // For a drill, the next-deeper level of the drilled row's hierarchy (LevelNumber +
                // 1) becomes the generated row. level starts at the node's virtualLevel, so the
                // child captions land in the columns after the drilled one.
                if (drillNode != null)
                {
                    InitStandardValues();
                    MagicNodeData drillnodedata = (MagicNodeData)drillNode.Tag;
                    drillnodedata.drilled = true;
                    MagicRow mr = magicRows[drillnodedata.magicRowNr];
                    String drilldim = mr.dimension.Name;
                    String drillhier = mr.hierarchy.Name;
                    String drilllevel = mr.hierarchy.Levels[mr.level.LevelNumber + 1].Name;
                    drillrow = GenRow(drilldim, drillhier, drilllevel).SetOutline();
                    level = drillnodedata.virtualLevel;
                }
                // r and c stay fixed as the report's top-left cell. sr and sc keep the same values
                // for writing the title rows at the end.
                int r = range.Row;
                int c = range.Column;
                int sr = range.Row;
                int sc = range.Column;

                int prev_caption_levelnr = -1;
                // On a full build a fresh node becomes rootNode. On a drill the drilled node is
                // the parent, so the new members hang under it. startNode remembers where
                // DisplayMagicTreeNodes must begin.
                TreeNode tvParent = new TreeNode();
                TreeNode startNode = new TreeNode();
                if (drillNode != null)
                {
                    tvParent = drillNode;
                }
                TreeNode lastGeneratedNode = null;
                if (drillNode == null) rootNode = tvParent;
                startNode = tvParent;
                int pos;
                int pos_row_base;
                int measurenr = 0;
                int magicrownr = -1;
                int measurecol = -1;
                int rw = 0;
                iTotals = 0;
                // maxLevel is reset only on a full build, so a drill keeps the deepest caption
                // column reached so far.
                if (drillNode == null) maxLevel = 0;
                TreeNode treenext;
                MagicRow magicrow = null;

                // The caption column count before this call is kept so that header entries and
                // sheet columns can be shifted if a drill adds a caption column.
                int savevisibleMagicRowCount = visibleMagicRowCount;
                if (drillrow == null)
                {
                    visibleMagicRowCount = GetVisibleMagicRowCount();
                }
                else
                {
                    // Drilling into caption column drilllevelnr needs drilllevelnr + 1 caption
                    // columns. For example, with 2 visible and drilllevelnr 2, the count becomes
                    // 3.
                    if (drilllevelnr + 1 > visibleMagicRowCount)
                        visibleMagicRowCount = drilllevelnr + 1;
                }

                Microsoft.AnalysisServices.AdomdClient.Axis axcol = null, axrow = null, axms = null;

                // With column members the query has three axes: Axis0 for columns, Axis1 for rows
                // and Axis2 for measures. Without them, measures sit on Axis1 and rows on Axis0,
                // and axcol stays null. Later code uses that null to choose its layout.
                if (magicCols.Count > 0)
                {

                    axcol = cellset.Axes["Axis0"];
                    axrow = cellset.Axes["Axis1"];
                    axms = cellset.Axes["Axis2"];

                    // maxCols is only raised here, so blocks added by earlier drills keep enough
                    // measure columns.
                    if (axcol.Positions.Count > maxCols)
                        maxCols = axcol.Positions.Count;

                    // infoValues is the two-row header. Its width is the caption columns plus
                    // measures times column positions. For example, 2 caption columns, 3 measures
                    // and 4 column positions give 2 + 12 = 14 columns.
                    if (drillNode == null)
                        infoValues = new object[2, visibleMagicRowCount + axms.Positions.Count * maxCols];
                    else if (visibleMagicRowCount + axms.Positions.Count * maxCols > infoValues.GetLength(1))
                    {
                        // When a drill needs a wider header, the old entries are copied into a
                        // larger array. If the caption column count is unchanged they keep their
                        // index. Otherwise the caption entries stay in place and the measure
                        // entries move right by the number of added caption columns; old column 2
                        // becomes column 3 when the count goes from 2 to 3.
                        object[,] saveinfoValues = infoValues;
                        infoValues = new object[2, visibleMagicRowCount + axms.Positions.Count * maxCols];
                        if (savevisibleMagicRowCount == visibleMagicRowCount)
                        {
                            for (int ri = 0; ri < saveinfoValues.GetLength(0); ri++)
                            {
                                for (int ci = 0; ci < saveinfoValues.GetLength(1); ci++)
                                {
                                    infoValues[ri, ci] = saveinfoValues[ri, ci];
                                }
                            }
                        }
                        else
                        {
                            for (int ri = 0; ri < saveinfoValues.GetLength(0); ri++)
                            {
                                for (int ci = 0; ci < savevisibleMagicRowCount; ci++)
                                {
                                    infoValues[ri, ci] = saveinfoValues[ri, ci];
                                }
                            }
                            for (int ri = 0; ri < saveinfoValues.GetLength(0); ri++)
                            {
                                int ci2 = savevisibleMagicRowCount;
                                int ci = visibleMagicRowCount;
                                while (ci2 < saveinfoValues.GetLength(1))
                                {
                                    infoValues[ri, ci] = saveinfoValues[ri, ci2];
                                    ci2++;
                                    ci++;
                                }
                            }
                        }
                    }

                    // The top-left header cell shows the caption of the first column hierarchy.
                    infoValues[0, 0] = magicCols[0].hierarchy.Caption;
                }
                else
                {

                    axms = cellset.Axes["Axis1"];
                    axrow = cellset.Axes["Axis0"];

                    // The header here is a single row. Because the array has one row, Length
                    // equals its width, so comparing against Length is comparing widths.
                    if (drillNode == null)
                        infoValues = new object[1, visibleMagicRowCount + axms.Positions.Count];
                    else if (visibleMagicRowCount + axms.Positions.Count > infoValues.Length)
                    {
                        object[,] saveinfoValues = infoValues;
                        infoValues = new object[1, visibleMagicRowCount + axms.Positions.Count];
                        for (int ci = 0; ci < saveinfoValues.Length; ci++)
                            infoValues[0, ci] = saveinfoValues[0, ci];
                    }
                }

                info.Text = "";
                // An empty cellset stops before any sheet change. The no-result message is
                // suppressed during a refresh.
                if (cellset.Cells.Count == 0)
                {
                    if (!refreshing)
                    {
                        info.Text = ThisAddIn.str("Geen resultaat !");
                        info.ForeColor = Color.Red;
                    }
                    return;
                }

                CreateProgressBar();
                progressBar.Value = 0;
                progressBar.Step = 1;

                // Each row position counts twice in the maximum, and each measure column counts
                // once. The status text later halves Value and Maximum to show a row count.
                if (axcol != null)
                {
                    progressBar.Maximum = 2 * axrow.Positions.Count + axms.Positions.Count * maxCols;
                }
                else
                {
                    progressBar.Maximum = 2 * axrow.Positions.Count + axms.Positions.Count;
                }


                //--------------------------------------------------------------------
                foreach (Position pos_row in axrow.Positions)
                {
                    progressBar.PerformStep();
                    System.Windows.Forms.Application.DoEvents();

                    info.Text = GetDurationString();
                    info.Update();
                    if (canceled > 0)
                    {
                        goto cleanup;
                    }
                    // Each member becomes one tree node. rw counts these nodes and serves as the
                    // row ordinal when indexing cellset cells.
                    foreach (Member mem_row in pos_row.Members)
                    {
                        // A change in level depth starts the next report row type. On a full build
                        // it is taken in order from magicRowsUsed. On a drill it is generated for
                        // the member's own level, and its nr is shifted by the depth difference:
                        // mr.nr 1, mr level 2 and member depth 3 give nr 2.
                        if (prev_caption_levelnr != mem_row.LevelDepth)
                        {
                            ++magicrownr;
                            if (drillrow == null)
                            {
                                magicrow = magicRowsUsed[magicrownr];
                            }
                            else
                            {
                                MagicNodeData drillnodedata = (MagicNodeData)drillNode.Tag;
                                MagicRow mr = magicRows[drillnodedata.magicRowNr];
                                String drilldim = mr.dimension.Name;
                                String drillhier = mr.hierarchy.Name;
                                String drilllevel = mr.hierarchy.Levels[mem_row.LevelDepth].Name;
                                magicrow = GenRow(drilldim, drillhier, drilllevel).SetOutline();
                                magicrow.nr = mr.nr + mem_row.LevelDepth - mr.level.LevelNumber;
                            }
                            // A hidden row type takes no caption column, so level is not advanced
                            // for it and no header caption is written.
                            if (!magicrow.hide)
                            {
                                ++level;
                                if (axcol != null)
                                    infoValues[1, level] = magicrow.level.Caption;
                                else
                                    infoValues[0, level] = magicrow.level.Caption;
                            }
                            if (level > maxLevel) maxLevel = level;
                            // Each deeper level hangs under the first node of the level above.
                            // lastGeneratedNode is cleared so that the first member of the new
                            // depth is added under tvParent.
                            if (tvParent.FirstNode != null)
                            {
                                tvParent = tvParent.FirstNode;
                            }
                            lastGeneratedNode = null;
                        }
                        // A member with the same parent as the previous one becomes its sibling.
                        // Otherwise NextGlobalSibling finds the next node at the parent's level to
                        // hold it. If none is found, lastGeneratedNode keeps pointing at the
                        // previous node.
                        if (mem_row.ParentSameAsPrevious)
                        {
                            lastGeneratedNode = lastGeneratedNode.Parent.Nodes.Add(mem_row.Caption);
                        }
                        else
                        {
                            if (lastGeneratedNode == null)
                            {
                                lastGeneratedNode = tvParent.Nodes.Add(mem_row.Caption);
                            }
                            else
                            {
                                treenext = NextGlobalSibling(lastGeneratedNode.Parent, lastGeneratedNode.Parent.Level, true);
                                if (treenext != null)
                                {
                                    lastGeneratedNode = treenext.Nodes.Add(mem_row.Caption);
                                }
                            }
                        }
                        // Nodes created by a drill are recorded so that InAnyDrillPath can later
                        // recognise anything beneath them.
                        if (drillrow != null && lastGeneratedNode != null)
                        {
                            drillNodes.Add(lastGeneratedNode);
                        }
                        MagicNodeData nodedata = new MagicNodeData(mem_row, magicrow);
                        nodedata.nextto = magicrow.nextto;
                        nodedata.total = magicrow.total;
                        nodedata.virtualLevel = level;
                        // Only nodes that are neither nextto nor hidden count toward iTotals,
                        // which is the number of sheet rows the report will take.
                        if (!nodedata.nextto)
                        {
                            if (!magicrow.hide) ++iTotals;
                        }
                        // Cellset cells are ordered with Axis0 varying fastest, then Axis1, then
                        // Axis2. The ordinal is therefore column + row × columns + measure ×
                        // columns × rows. With 3 columns and 4 rows, rw 2, ac 1 and ms 1 give 2×3
                        // + 1 + 12 = 19. Cells are stored per column position, and within that per
                        // measure.
                        if (axcol != null)
                        {
                            pos_row_base = rw * axcol.Positions.Count;
                            for (int ac = 0; ac < axcol.Positions.Count; ac++)
                            {
                                pos = pos_row_base + ac;
                                for (int ms = 0; ms < axms.Positions.Count; ms++)
                                {
                                    Cell cell = cellset.Cells[pos];
                                    nodedata.cells.Add(new MagicCell(cell));
                                    pos += axrow.Positions.Count * axcol.Positions.Count;

                                }
                            }
                        }
                        else
                        {
                            // With two axes the ordinal is row + measure × rows. With 5 rows, rw 2
                            // and measure 1 give 7.
                            pos = rw;
                            for (int item_ms = 0; item_ms < axms.Positions.Count; item_ms++)
                            {
                                Cell cell = cellset.Cells[pos];
                                nodedata.cells.Add(new MagicCell(cell));
                                pos += axrow.Positions.Count;
                            }
                        }
                        lastGeneratedNode.Tag = nodedata;
                        ++rw;
                        prev_caption_levelnr = mem_row.LevelDepth;
                    }
                }
                //-----------------------------------------------------------     
                if (iTotals == 0)
                {
                    DropProgressBar();
                    info.Text = ThisAddIn.str("Geen resultaat !");
                    info.ForeColor = Color.Red;
                    return;
                }
                // Formats are read only on a full build; drills reuse them. One entry is added per
                // measure member in axis order, which keeps measureFormats[measurenr] aligned with
                // the measure loop below.
                if (drillNode == null)
                {
                    measureFormats = new StringCollection();
                    foreach (Position pos_ms in axms.Positions)
                    {
                        foreach (Member mem_ms in pos_ms.Members)
                        {
                            Measure measure = null;
                            // Looks up the cube measure by unique name to read its format. A
                            // measure not found, such as a calculated one, gets an empty format so
                            // later formats keep their index.
                            foreach (Measure me in cube.Measures)
                            {
                                if (me.UniqueName == mem_ms.UniqueName)
                                {
                                    measure = me;
                                    break;
                                }
                            }
                            if (measure != null)
                            {
                                Property property = measure.Properties["DEFAULT_FORMAT_STRING"];
                                if (property != null)
                                {
                                    if (property.Value != null)
                                        measureFormats.Add(property.Value.ToString());
                                    else
                                        measureFormats.Add("");
                                }
                                else
                                {
                                    measureFormats.Add("");
                                }
                            }
                            else
                            {
                                measureFormats.Add("");
                            }
                        }
                    }
                }

                sheet.Application.ScreenUpdating = true;
                // The block spans the title rows (2 with a column axis, 1 without) and then
                // iTotals data rows. With r 5, a column axis and 10 rows, data runs from row 7 to
                // row 16.
                int row1, col1, row2, col2;
                if (axcol != null)
                {
                    row1 = r + 2;
                }
                else
                {
                    row1 = r + 1;
                }
                col1 = c;
                if (axcol != null)
                {
                    col2 = col1 + visibleMagicRowCount - 1 + axms.Positions.Count * maxCols;
                }
                else
                {
                    col2 = col1 + visibleMagicRowCount - 1 + axms.Positions.Count;
                }
                row2 = row1 + iTotals - 1;
                // For a drill, the existing report is first widened if a caption column is added:
                // cells from the first data row to the report's last row are shifted right at the
                // first measure column. Then iTotals whole rows are inserted just below the
                // drilled row, and prev_range and range grow by iTotals rows. With row1 7 and
                // drill_r_index 3, insertion starts at row 11.
                if (drillNode != null)
                {
                    int prev_lastrow = 0;
                    int startcol = c + savevisibleMagicRowCount;
                    if (prev_range != null)
                    {
                        // prev_lastrow is the last worksheet row of the report before this drill. The
                        // drilled block extends it by iTotals rows.
                        prev_lastrow = ((Range)prev_range.Cells[prev_range.Count, Type.Missing]).Row;
                    }
                    if (drilllevelnr + 1 > savevisibleMagicRowCount)
                    {
                        range = SetRange(row1, startcol, prev_lastrow, startcol + (drilllevelnr - savevisibleMagicRowCount));
                        range.Insert(XlInsertShiftDirection.xlShiftToRight, Type.Missing);
                    }
                    range = SetRange(row1 + drill_r_index + 1, col1, row2 + drill_r_index + 1, col2);
                    range.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                    drillrange = SetRange(row1 + drill_r_index + 1, col1, row2 + drill_r_index + 1, col2);
                    prev_range = SetRange(r, col1, prev_lastrow + iTotals, col2);
                    range = SetRange(r, col1, prev_lastrow + iTotals, col2);
                }
                else
                {
                    // A full build deletes the rows of the previous report, then inserts whole
                    // rows at r so that content below the report is pushed down instead of
                    // overwritten.
                    if (prev_range != null)
                    {
                        prev_range.EntireRow.Delete(XlDirection.xlUp);
                    }
                    range = SetRange(r, col1, row2, col2);
                    range.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                    prev_range = SetRange(r, col1, row2, col2);
                    range = SetRange(r, col1, row2, col2);
                }
                rr = SetRange(r, col1, row2, col1 + visibleMagicRowCount - 1);
                rr.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                // Each measure under each column position gets its own sheet column, starting
                // right after the caption columns. The first column is c + 1 + maxLevel because
                // measurecol starts at -1. measurenr restarts per column position, so formats
                // repeat for every column member.
                if (axcol != null)
                {
                    int pos_infovalues = 0;
                    foreach (Position pos_col in axcol.Positions)
                    {
                        foreach (Member mem_col in pos_col.Members)
                        {
                            measurenr = 0;
                            foreach (Position pos_ms in axms.Positions)
                            {
                                progressBar.PerformStep();
                                System.Windows.Forms.Application.DoEvents();
                                if (canceled > 0) goto cleanup;
                                foreach (Member mem_ms in pos_ms.Members)
                                {
                                    measurecol++;
                                    if (!serverformatting)
                                    {
                                        // The range covers the header rows as well as the data
                                        // rows, so the title row's number format is cleared again
                                        // after the header is written. Analysis Services named
                                        // formats are mapped to Excel formats; any other format
                                        // string is passed through unchanged.
                                        String format = measureFormats[measurenr];
                                        row1 = r;
                                        col1 = c + 1 + maxLevel + measurecol;
                                        row2 = r + 2 + iTotals - 1;
                                        col2 = col1;
                                        if (drillNode != null)
                                        {
                                            row1 = row1 + drill_r_index + 1;
                                            row2 = row2 + drill_r_index + 1;
                                        }
                                        rr = SetRange(row1, col1, row2, col2);
                                        rr.HorizontalAlignment = XlHAlign.xlHAlignRight;
                                        if (format == "Currency")
                                        {
                                            // Uses the current culture's currency symbol and shows
                                            // negative amounts in red.
                                            fmt = NumberFormatInfo.CurrentInfo.CurrencySymbol + " #,##0.00;[Red]" + NumberFormatInfo.CurrentInfo.CurrencySymbol + " -#,##0.00";
                                            rr.NumberFormat = fmt;
                                        }
                                        else if (format == "Percent")
                                        {
                                            rr.NumberFormat = "#.00%;[Red]-#.00%";
                                        }
                                        else if (format == "Short Date")
                                        {
                                            rr.NumberFormat = "dd-mm-yyyy";
                                        }
                                        else if (format == "#,#")
                                        {
                                            rr.NumberFormat = "#,#;[Red]-#,#";
                                        }
                                        else
                                        {
                                            rr.NumberFormat = format;
                                        }
                                    }
                                    if (axms.Positions.Count > 1)
                                    {
                                        infoValues[1, visibleMagicRowCount + measurecol] = magicMeasuresUsed[measurenr].alias;
                                    }
                                    measurenr++;
                                }
                            }
                            // With several measures, row 0 holds the column member caption over
                            // its first measure and row 1 holds the measure aliases. With one
                            // measure, the caption goes into row 1. For example, 2 caption
                            // columns, 3 measures and column position 1 put the caption in column
                            // 5.
                            if (axms.Positions.Count > 1)
                            {
                                infoValues[0, visibleMagicRowCount + pos_infovalues * axms.Positions.Count] = mem_col.Caption;
                            }
                            else
                            {
                                infoValues[1, visibleMagicRowCount + pos_infovalues * axms.Positions.Count] = mem_col.Caption;
                            }
                        }
                        pos_infovalues++;
                    }
                }
                else
                {
                    // Same as above without a column axis: one column per measure, a one-row
                    // header, and the range running from the title row through the last data row.
                    foreach (Position pos_ms in axms.Positions)
                    {
                        progressBar.PerformStep();
                        System.Windows.Forms.Application.DoEvents();
                        if (canceled > 0) goto cleanup;
                        foreach (Member mem_ms in pos_ms.Members)
                        {
                            measurecol++;
                            if (!serverformatting)
                            {
                                String format = measureFormats[measurenr];
                                row1 = r;
                                col1 = c + 1 + maxLevel + measurecol;
                                row2 = r + 1 + iTotals - 1;
                                col2 = col1;
                                if (drillNode != null)
                                {
                                    row1 = row1 + drill_r_index + 1;
                                    row2 = row2 + drill_r_index + 1;
                                }
                                rr = SetRange(row1, col1, row2, col2);
                                if (format == "Currency")
                                {
                                    fmt = NumberFormatInfo.CurrentInfo.CurrencySymbol + " #,##0.00;[Red]" + NumberFormatInfo.CurrentInfo.CurrencySymbol + " -#,##0.00";
                                    rr.NumberFormat = fmt;
                                }
                                else if (format == "Percent")
                                {
                                    rr.NumberFormat = "#.00%;[Red]-#.00%";
                                }
                                else if (format == "Short Date")
                                {
                                    rr.NumberFormat = "dd-mm-yyyy";
                                }
                                else if (format == "#,#")
                                {
                                    rr.NumberFormat = "#,#;[Red]-#,#";
                                }
                                else
                                {
                                    rr.NumberFormat = format;
                                }
                                rr.HorizontalAlignment = XlHAlign.xlHAlignRight;
                            }
                            infoValues[0, visibleMagicRowCount + measurecol] = magicMeasuresUsed[measurenr].alias;
                            measurenr++;
                        }
                    }
                }

                #region values
                // rUp, cLeft and cRight mark the first data row and the horizontal span that the
                // style spans and outlines are measured against. row and col are the write cursors
                // used by DisplayMagicTreeNodes.
                range_rowformats = null;
                range_rowdetails = null;
                rowoutlines.Clear();
                if (axcol != null)
                {
                    rUp = r + 2;
                }else
                {
                    rUp = r + 1;
                }
                cLeft = c;
                if (axcol != null)
                {
                    cRight = c + visibleMagicRowCount - 1 + axms.Positions.Count * maxCols;
                }
                else
                {
                    cRight = c + visibleMagicRowCount - 1 + axms.Positions.Count;
                }
                row = 0;
                col = 0;
                if (drillNode != null)
                {
                    col = drill_c_index + 1;
                }

                // values holds the whole data block so it can be written to the sheet in a single
                // assignment, instead of once per cell.
                if (axcol != null)
                {
                    values = new object[iTotals, visibleMagicRowCount + maxCols * axms.Positions.Count];
                }
                else
                {
                    values = new object[iTotals, visibleMagicRowCount + axms.Positions.Count];
                }

                // The treenodes grid from before a drill is copied so that its rows can be merged
                // with the drilled rows afterwards.
                var backup = drillNode != null && treenodes != null ? (TreeNode[,])treenodes.Clone() : null;

                prevcol = -1;
                prevrow = -1;
                if (drillNode != null)
                {
                    prevcol = col;
                    prevrow = row;
                }
                if (drillNode == null)
                {
                    levelranges = new LevelRangeInfo[magicRows.Count];
                }
                // In a drill the data block starts just below the drilled row. The data style is
                // applied to the whole block before the walk, and its edges are applied at the
                // end.
                int row1_nodes, col1_nodes;
                if (axcol != null)
                {
                    row1_nodes = r + 2;
                }
                else
                {
                    row1_nodes = r + 1;
                }
                col1_nodes = c;
                if (drillNode != null)
                {
                    row1_nodes = row1_nodes + drill_r_index + 1;
                }
                Range detailrange;
                if (axcol != null)
                {
                    detailrange = SetRange(row1_nodes, col1_nodes,
                    row1_nodes + iTotals - 1,
                    col1_nodes + visibleMagicRowCount - 1 + axms.Positions.Count * maxCols);
                }
                else
                {
                    detailrange = SetRange(row1_nodes, col1_nodes,
                    row1_nodes + iTotals - 1,
                    col1_nodes + visibleMagicRowCount - 1 + axms.Positions.Count);
                }
                if (styleData != null) styleData.ApplyTo(detailrange);

                apply.Text = ThisAddIn.str("Onderbreken") + ThisAddIn.str(" formatteren");

                // Style spans are collected between InitApply and FlushApply. The ApplyTo calls
                // made during the walk and just below must fall between the two.
                if (styleTotal != null) styleTotal.InitApply(sheet);
                if (styleDetail != null) styleDetail.InitApply(sheet);

                done_format_interrupted = false;
                // DisplayMagicTreeNodes fills values, treenodes, rowoutlines and the style spans
                // while walking the tree; these are sized from iTotals, so they must be created
                // after the member loop.
                treenodes = new TreeNode[iTotals, visibleMagicRowCount];
                nexttovalues = new object[visibleMagicRowCount];
                DisplayMagicTreeNodes(startNode, 0, visibleMagicRowCount);
                // After the walk, any total or detail span still open is closed at the last
                // written row (row - 1). A drill adds one outline covering its whole new block.
                if (va != -1)
                {
                    rf.tm = row - 1;
                    if (styleTotal != null) styleTotal.ApplyTo(rUp + rf.va, cLeft, rUp + rf.tm, cRight);
                    va = -1;
                }
                if (rdsame)
                {
                    rdsame = false;
                    rd.tm = row - 1;
                    if (styleDetail != null) styleDetail.ApplyTo(rUp + rd.va, cLeft, rUp + rd.tm, cRight);
                }
                if (drillNode != null)
                {
                    ro.va = 0; ro.tm = row - 1;
                    rowoutlines.Add(ro);
                }
                if (styleTotal != null) styleTotal.FlushApply();
                if (styleDetail != null) styleDetail.FlushApply();
                info.Text = GetDurationString() + "  " + (progressBar.Value / 2) + "/" + (progressBar.Maximum / 2) + ThisAddIn.str(" rijen ...");
                info.Update();

                // The merged grid takes the drilled rows from the new grid for indices
                // drill_r_index + 1 through drill_r_index + iTotals, and takes the old rows, in
                // order, everywhere else. With drill_r_index 3 and iTotals 2, rows 4 and 5 come
                // from the new grid and rows 6 onward from old row 4 onward. The bounds checks
                // skip indices missing from either source.
                if (backup != null)
                {
                    var lastcell = (Microsoft.Office.Interop.Excel.Range)range.Cells[range.Count, Type.Missing];
                    int nieuw_bottom = lastcell.Row - r;
                    var copy = (TreeNode[,])treenodes.Clone();
                    treenodes = new TreeNode[nieuw_bottom, visibleMagicRowCount];
                    int countbackup = 0, countcopy = 0;
                    for (int r_t = 0; r_t < treenodes.GetLength(0); r_t++)
                    {
                        for (int c_t = 0; c_t < treenodes.GetLength(1); c_t++)
                        {
                            if (r_t > drill_r_index && r_t <= drill_r_index + iTotals)
                            {
                                if (countcopy < copy.GetLength(0) && c_t < copy.GetLength(1))
                                {
                                    treenodes[r_t, c_t] = copy[countcopy, c_t];
                                }
                            }
                            else
                            {
                                if (countbackup < backup.GetLength(0) && c_t < backup.GetLength(1))
                                {
                                    treenodes[r_t, c_t] = backup[countbackup, c_t];
                                }
                            }
                        }
                        if (r_t > drill_r_index && r_t <= drill_r_index + iTotals)
                        {
                            countcopy++;
                        }
                        else
                        {
                            countbackup++;
                        }
                    }
                }
#endregion

                sheet.Application.ScreenUpdating = false;
                // The header array goes into the title rows in one assignment: two rows with a
                // column axis, one without.
                if (axcol != null)
                {
                    rr = SetRange(sr, sc, sr + 1, sc - 1 + visibleMagicRowCount + maxCols * axms.Positions.Count);
                }
                else
                {
                    rr = SetRange(sr, sc, sr, sc - 1 + visibleMagicRowCount + axms.Positions.Count);
                }
                rr.Value2 = infoValues;
                if (styleTitle != null) styleTitle.ApplyTo(rr);
                // SplitRow is the number of rows kept above the frozen split, so the report's
                // title rows stay visible while scrolling.
                if (freezeTitle)
                {
                    if (axcol != null)
                    {
                        rr.Application.ActiveWindow.SplitRow = sr + 1;
                    }
                    else
                    {
                        rr.Application.ActiveWindow.SplitRow = sr;
                    }
                    rr.Application.ActiveWindow.FreezePanes = true;
                }
                else
                {
                    if (axcol != null)
                    {
                        rr.Application.ActiveWindow.SplitRow = 0;
                    }
                    else
                    {
                        rr.Application.ActiveWindow.SplitRow = 0;
                    }
                    rr.Application.ActiveWindow.FreezePanes = false;
                }
                // Clears the measure formats that the column ranges above also put on the header
                // cells.
                rr.NumberFormat = "";

                detailrange.Value2 = values;
                // row is reset to the absolute first data row because each rowoutlines entry holds
                // offsets va and tm relative to it.
                if (axcol != null)
                {
                    row = r + 2;
                }
                else
                {
                    row = r + 1;
                }
                col = c;
                if (drillNode != null)
                {
                    row = row + drill_r_index + 1;
                }

                // canceled is 2 or more when outlining is also to be skipped. Any lower value is
                // reset, so an interrupted formatting pass still outlines. A failed Group on one
                // range is ignored, and outlining continues with the rest.
                if (canceled < 2 && outline)
                {
                    canceled = 0;
                    CreateProgressBar();
                    progressBar.Value = 0;
                    progressBar.Step = 1;
                    progressBar.Maximum = rowoutlines.Count;
                    if (progressBar.Maximum > MAXSCREEN)
                    {
                        sheet.Application.ScreenUpdating = true;
                    }
                    apply.Text = ThisAddIn.str("Onderbreken") + ThisAddIn.str(" uitlijnen");
                    info.Text = ThisAddIn.str("Outlining...");
                    info.Update();
                    foreach (rowformat rof in rowoutlines)
                    {
                        if (canceled > 0) goto cleanup;
                        progressBar.PerformStep();
                        System.Windows.Forms.Application.DoEvents();
                        if (axcol != null)
                        {
                            rr = SetRange(row + rof.va, c, row + rof.tm, c + visibleMagicRowCount - 1 + axms.Positions.Count * maxCols);
                        }
                        else
                        {
                            rr = SetRange(row + rof.va, c, row + rof.tm, c + visibleMagicRowCount - 1 + axms.Positions.Count);
                        }
                        try
                        {
                            rr.EntireRow.Group(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        }
                        catch (Exception)
                        {
                        }
                        if (styleOutline != null) styleOutline.ApplyTo(rr);
                    }
                }
                SetConditionalFormats(true);
                // Calls ShowLevels from the deepest outline level down to outlinelevel, so the
                // last call decides what stays expanded. outlineLevels 4 and outlinelevel 2 call
                // 4, 3 and then 2.
                if (outlineLevels > 0 && outlinelevel != -1)
                {
                    for (int lv = outlineLevels; lv >= outlinelevel; lv--)
                    {
                        sheet.Outline.ShowLevels(lv, Type.Missing);
                    }
                }
                if (styleData != null) styleData.ApplyToEdges(detailrange);
            // Reached both by normal flow and by the cancel jumps, so column fitting, the optional
            // sort and the UI reset happen after a partial run too. The sort runs only when a
            // non-empty qualifyType is set and subtotals are not qualified.
            cleanup:
                ColumnFitting();
                if (qualify && qualifyType != null && qualifyType != "" && !qualifySubtotals) Sort();
                DropProgressBar();
                sheet.Application.ScreenUpdating = true;
                if (progressBar != null) progressBar.Refresh();
                apply.Text = ThisAddIn.str("Genereren");
                info.Text = GetDurationString();
                info.Update();
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                // On any error the wait dialog is hidden and the progress bar and screen updating
                // are restored before the message and stack trace are shown.
                Globals.ThisAddIn.waitDlg.Hide();

                DropProgressBar();
                sheet.Application.ScreenUpdating = true;
                if (progressBar != null) progressBar.Refresh();
                info.Text = GetDurationString();
                info.Update();
                String mess = ex.Message + "\n" + ex.StackTrace;
                MessageBox.Show(mess, "MagicCells: Errormessage", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Autofits a fixed count of columns starting at column 2, one progress step each, and then
        /// restores the previous status text. The count adds c, the caption levels and the measure
        /// columns: c 2, maxLevel 1 and 3 measures without columns give 7, so columns 2 to 8 are
        /// fitted.
        /// </summary>
        public void ColumnFitting()
        {
            int r = range.Row;
            int c = range.Column;
            int total;
            if (magicCols.Count > 0)
            {
                total = c + 1 + maxLevel + magicMeasuresUsed.Count * maxCols;
            }
            else
            {
                total = c + 1 + maxLevel + magicMeasuresUsed.Count;
            }
            CreateProgressBar();
            progressBar.Value = 0;
            progressBar.Step = 1;
            progressBar.Maximum = total;
            if (progressBar.Maximum > MAXSCREEN)
            {
                sheet.Application.ScreenUpdating = true;
            }
            String savetext = info.Text;
            info.Text = ThisAddIn.str("Column fitting...");
            info.Update();
            for (int ac = 0; ac < total; ac++)
            {
                progressBar.PerformStep();
                System.Windows.Forms.Application.DoEvents();
                Range autofit = (Range)sheet.Cells[1, 2 + ac];
                autofit.EntireColumn.AutoFit();
            }
            info.Text = savetext;
            info.Update();
            DropProgressBar();
        }
        /// <summary>
        /// Walks up the parent chain from node, one recursive call per level, and returns true if
        /// drillNode is node itself or one of its ancestors. A null at either end returns false.
        /// </summary>
        private bool InDrillPath(TreeNode drillNode, TreeNode node)
        {
            if (node == null || drillNode == null)
            {
                return false;
            }
            else if (node.Equals(drillNode))
            {
                return true;
            }
            else
            {
                return InDrillPath(drillNode, node.Parent);
            }
        }
        /// <summary>
        /// Returns true if any node recorded by a drill is the node or one of its ancestors. An
        /// empty list returns false without walking.
        /// </summary>
        private bool InAnyDrillPath(TreeNode node)
        {
            if (drillNodes.Count == 0)
            {
                return false;
            }
            else
            {
                foreach (TreeNode drillNode in drillNodes)
                {
                    if (InDrillPath(drillNode, node))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
