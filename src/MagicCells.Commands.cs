/*
 * Builds the report grid from a tree of members, drills a leaf member down by writing and running
 * an MDX query, and replays those drills on refresh. It also sorts, filters, selects and removes
 * the sheet output, and sets per-level icon conditional formats. DisplayMagicTreeNodes fills the
 * treenodes grid, which maps sheet cell offsets to tree nodes. DrillDown, cbb_Click, SearchNode
 * and ConditionalFormat read that grid back to find the member under a cell. Drills are stored in
 * drillNodes and drillQueries. The row/level × measure standardvalues grid drives
 * SetConditionalFormats, which needs levelranges, built lazily by ActivateLevelRange. The long
 * loops call DoEvents and poll the shared canceled flag, so a click on the apply button can stop
 * them.
 */
using System;
using System.Resources;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Res = MagicCells.Properties.Resources;
using Microsoft.AnalysisServices.AdomdClient;

namespace MagicCells
{
    public partial class MagicCells
    {
        /// <summary>
        /// Recursively writes one node and its subtree into the values and treenodes buffers. The
        /// shared fields row and col act as a cursor: row counts output rows and col the caption
        /// column. The same pass tracks open runs of detail rows (rd, rdsame) and total rows (rf,
        /// va) so that each run is styled as soon as it closes, and it collects outline groups.
        /// vanafrow is the cursor row at the moment the parent called this node, or -1.
        /// </summary>
        void DisplayMagicTreeNodes(TreeNode node, int vanafrow, int beginCol)
        {
            MagicNodeData tag = (MagicNodeData)node.Tag;

            // Null-tag and already drilled nodes write nothing, take no row, column or progress
            // step, and only pass their children through.
            if (tag == null || tag.drilled == true)
            {
                foreach (TreeNode cnode in node.Nodes)
                {
                    DisplayMagicTreeNodes(cnode, row, beginCol);
                }
                return;
            }

            // Nodes of a hidden magic row take no row, but their children are still walked below,
            // in the same column.
            if (!magicRows[tag.magicRowNr].hide)
            {
                values[row, col] = tag.memberDimension.Caption;
                treenodes[row, col] = node;

                // handle 'nextto' related nodes
                if (maxnextto > 0)
                {
                    // Walks up one ancestor per column to the left and stops at the first ancestor
                    // that is not a nextto node. Only an unbroken chain of nextto ancestors gets
                    // its remembered captions repeated on this row.
                    TreeNode nn = node;
                    for (int i = col - 1; i >= 0; i--)
                    {
                        nn = nn.Parent;
                        MagicNodeData parentTag = (MagicNodeData)nn.Tag;
                        if (parentTag.nextto == false)
                        {
                            break;
                        }
                        if (nexttovalues[i] != null)
                        {
                            values[row, i] = nexttovalues[i];
                        }
                    }
                }

                // A nextto node's caption is remembered for the rows under it. The node does not
                // advance row (see below), so its child lands on the same row, one column to the
                // right.
                if (tag.nextto)
                {
                    nexttovalues[col] = tag.memberDimension.Caption;
                    maxnextto = col;
                }

                // A leaf opens a run of detail rows if none is open. The first non-leaf after a
                // run closes it at the previous row and styles rows rUp+rd.va through rUp+rd.tm.
                if (node.Nodes.Count == 0)
                {
                    if (!rdsame)
                    {
                        rdsame = true;
                        rd.va = row;
                    }

                }
                else
                    if (rdsame)
                    {
                        rdsame = false;
                        rd.tm = row - 1;

                        // Styling is skipped once canceled is non-zero, but the values still fill
                        // in.
                        if (styleDetail != null)
                            if (canceled == 0)
                                // detail cells
                                styleDetail.ApplyTo(rUp + rd.va, cLeft, rUp + rd.tm, cRight);
                    }
                // values totaal rij

                if ((node.Nodes.Count == 0) || (tag.nextto) || InAnyDrillPath(node))
                {
                    // A leaf, a nextto node or a node on a drill path ends an open run of total
                    // rows at the row before it, which then gets styleTotal. va = -1 marks that no
                    // run is open.
                    if (va != -1)
                    {
                        rf.tm = row - 1;

                        if (styleTotal != null)
                            if (canceled == 0)
                                // total cells
                                styleTotal.ApplyTo(rUp + rf.va, cLeft, rUp + rf.tm, cRight);
                        va = -1;
                    }
                }

                if (!tag.nextto)
                {
                    // A parent node off any drill path opens a new total run at its own row.
                    if (node.Nodes.Count > 0 && va == -1 && !InAnyDrillPath(node))
                    {
                        rf.va = row;
                        va = row;
                    }

                    // Cell values go into the columns from beginCol on, one per cell in order.
                    // Unless the server formatting is used, infinite or NaN doubles are written as
                    // null, so they never reach the sheet as numbers.
                    if (tag.total)
                    {
                        int cellnr = 0;
                        foreach (MagicCell cell in tag.cells)
                        {
                            if (serverformatting)
                                values[row, beginCol + cellnr] = cell.FormattedValue;
                            else
                            {
                                if (cell.Value == null)
                                {
                                    values[row, beginCol + cellnr] = cell.Value;
                                }
                                else
                                    if (cell.Value.GetType() == typeof(System.Double))
                                {
                                    if (cell.Value == null || double.IsInfinity((double)cell.Value) || double.IsNaN((double)cell.Value))
                                        values[row, beginCol + cellnr] = null;
                                    else
                                        values[row, beginCol + cellnr] = cell.Value;
                                }
                                else
                                {
                                    values[row, beginCol + cellnr] = cell.Value;
                                }
                            }
                            cellnr++;
                        }
                    }
                }
                // Only non-nextto nodes advance the row cursor.
                if (!tag.nextto)
                    row++;
            }

            progressBar.PerformStep();
            // The count shown is Value/2. The text refreshes whenever that half is a multiple of
            // 100, so Value 200 and 201 both give 100 and update it twice.
            if ((progressBar.Value / 2) % 100 == 0)
            {
                info.Text = GetDurationString() + "  " + (progressBar.Value / 2).ToString() + "/" + (progressBar.Maximum / 2).ToString() + ThisAddIn.str(" rijen ...");
                info.Update();
            }
            // DoEvents lets the apply button's click reach canceled during the walk. Above 1 the
            // subtree is abandoned. At 1 the walk goes on unstyled, and the button text is
            // switched once.
            System.Windows.Forms.Application.DoEvents();
            if (canceled > 1)
                return;
            if (canceled == 1 && done_format_interrupted == false)
            {
                done_format_interrupted = true;
                apply.Text = ThisAddIn.str("Onderbreken");
            }

            if (node.Nodes.Count > 0)
            {
                // Children of a visible node go one column to the right, and col is restored after
                // them. Each child receives the current row as its vanafrow, which is that child's
                // own row.
                if (!magicRows[tag.magicRowNr].hide)
                    col++;

                foreach (TreeNode cnode in node.Nodes)
                {
                    DisplayMagicTreeNodes(cnode, row, beginCol);
                }

                if (!magicRows[tag.magicRowNr].hide)
                {
                    col--;
                    // Outline group for a visible, non-nextto parent covers only its descendant
                    // rows. For example, a parent on row 5 with three leaf children leaves row at
                    // 9, giving ro.va = 6 and ro.tm = 8. outlinevalue = -1 groups every depth;
                    // otherwise only levels up to that depth are grouped.
                    if (vanafrow != -1 &&
                        !tag.nextto &&
                        magicRows[tag.magicRowNr].outline)
                    {
                        if (outlinevalue == -1 || (tag.memberDimension.LevelDepth <= outlinevalue))
                        {
                            ro.va = vanafrow + 1;
                            ro.tm = row - 1;
                            rowoutlines.Add(ro);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grows range by the block r1,c1 to r2,c2. A null range starts as that block; otherwise
        /// Excel's Union joins them, and Type.Missing fills its 28 optional arguments.
        /// </summary>
        void AddRange(ref Range range, int r1, int c1, int r2, int c2)
        {
            Range range2 = SetRange(r1, c1, r2, c2);
            if (range == null)
                range = range2;
            else
                range = Globals.ThisAddIn.Application.Union(range, range2, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Builds the MDX that fetches the descendants of rowMember from level levelnr+1 through
        /// drilldownlevel. It includes the current column levels, visible measures, session filters
        /// and qualify setting. It returns "" and shows a message when there is no row session.
        /// </summary>
        string CreateDrillDownQuery(MagicMember rowMember, MagicHierarchy hierarchy, int levelnr, int drilldownlevel)
        {
            string query = "";
            string DIM = "{\n";
            bool comm = true;
            foreach (MagicRow mcol in magicCols)
            {
                if (comm) comm = false; else DIM += ",\n";
                DIM += mcol.level.UniqueName;
            }
            DIM += "\n}\n";

            comm = true;
            string ROW = "{\n";
            // One descendants set per level, e.g. levelnr 1 and drilldownlevel 3 give sets at
            // Levels[2] and Levels[3]. If drilldownlevel is not above levelnr, the set stays
            // empty.
            for (int i = levelnr + 1; i <= drilldownlevel; i++)
            {
                if (comm) comm = false; else ROW += ",\n";
                ROW += "AddCalculatedMembers(\n\tdescendants(\n\t\t" + rowMember.UniqueName + ", \n\t\t" + hierarchy.Levels[i].UniqueName + "\n\t)\n)\n";
            }
            ROW += "}\n";

            string MEAS = "";
            int c = 0;
            // Hidden measures are left out of the query.
            foreach (MagicMeasure m in magicMeasuresUsed)
            {
                if (m.hide == false)
                {
                    if (c++ > 0)
                        MEAS += ",\n\t";
                    MEAS += m.UniqueName;
                }
            }

            string PAGES = "";
            c = 0;
            foreach (SessionQuery pageit in sessionMemberQueries)
            {
                if (c++ > 0)
                    PAGES += ",\n\t";
                PAGES += pageit.fmtFilter;
            }
            // Session filters become one WHERE tuple. The field fmt is overwritten here as a side
            // effect.
            if (PAGES.Length > 0)
            {
                PAGES += ") ";
                fmt = "WHERE (" + PAGES;
                PAGES = fmt;
            }

            string FROM = "[" + cubeName + "]";
            if (qualify)
            {
                // GetQualifyData runs first so that qualifyType and its level, measure, operator
                // and value are current. With a qualify type, FROM becomes a subselect over the
                // level's members, and the WHERE clause appears both inside it and after it.
                GetQualifyData();
                if (qualifyType != null && qualifyType != "")
                {
                    // Filter takes "measure operator value" as its condition. Any other type is
                    // called as function(level members, value, measure).
                    if (qualifyType == "Filter")
                    {
                        FROM =
                          "(\n select \nAddCalculatedMembers(" +
                          qualifyType + "(" + qualifyLevel.level.UniqueName +
                          ".MEMBERS, " + qualifyMeasure.UniqueName +
                          " " + qualifyOperator + " " + qualifyValue +
                          ")) on 0\nfrom\n[" + cubeName + "]\n" + PAGES +
                          "\n)\n" + PAGES + "\n";
                    }
                    else
                    {
                        FROM =
                          "(\n select \nAddCalculatedMembers(" +
                          qualifyType + "(" + qualifyLevel.level.UniqueName +
                          ".MEMBERS, " + qualifyValue + ", " + qualifyMeasure.UniqueName +
                          ")) on 0\nfrom\n[" + cubeName + "]\n" + PAGES +
                          "\n)\n" + PAGES + "\n";
                    }
                }
                else
                  FROM = FROM + "\n" + PAGES + "\n";
            }
            else
              FROM = FROM + "\n" + PAGES + "\n";


            if (lastRowSession == null)
            {
                MessageBox.Show(ThisAddIn.str("Lege rij-en zijn nog niet ge-implementeerd !"));
            }
            else
            {
                // With a column session, column levels go on COLUMNS, the drilled rows on ROWS and
                // the measures on PAGES. Without one, the drilled rows go on COLUMNS and the
                // measures on ROWS.
                if (lastRowSession != null && lastColSession != null)
                {
                    query = "SELECT \nNON EMPTY " + DIM + " ON COLUMNS, \nNON EMPTY " +
                        ROW + " ON ROWS, \n{\n\t" + MEAS + "\n} ON PAGES\nFROM " + FROM +
                        "CELL PROPERTIES VALUE, FORMATTED_VALUE, FORE_COLOR, BACK_COLOR";
                }
                else
                {
                    query = "SELECT \nNON EMPTY \n" + ROW +
                      "DIMENSION PROPERTIES MEMBER_NAME, PARENT_UNIQUE_NAME ON COLUMNS, \n{\n\t" + MEAS +
                      "\n} \nON ROWS \nFROM " + FROM + "CELL PROPERTIES VALUE, FORMATTED_VALUE, FORE_COLOR, BACK_COLOR";
                }
                return query;
            }

            return "";
        }

        /// <summary>
        /// Drills the leaf member under a sheet cell one level below its magic row's level. It
        /// returns true once a drill was attempted, even if Execute fails, and false for cells that
        /// cannot be drilled or on error.
        /// </summary>
        public bool DrillDown(Range range)
        {
            try
            {
                // Cell to grid index: rows below the area's first row, minus one more row and one
                // row per column level. For example, area at row 3, two column levels and a click
                // on row 10 give r_index 4.
                int r_index = (range.Row - this.range.Row) - 1 - magicCols.Count;
                int c_index = range.Column - this.range.Column;

                // A qualified report without subtotals is not drillable.
                if (qualify)
                    if (qualifyType != null && qualifyType != "")
                        if (!qualifySubtotals)
                            return false;

                if (c_index >= this.visibleMagicRowCount || c_index < 0)
                    return false;
                // The upper row bound is the sheet row of the area's last cell, not a grid size.
                Range cnt_range = (Range)this.range[this.range.Count, Type.Missing];
                if (r_index >= cnt_range.Row || r_index < 0)
                    return false;

                TreeNode node = treenodes[r_index, c_index];

                if (node == null)
                    return false;

                MagicNodeData tag = (MagicNodeData)node.Tag;

                MagicRow rowstag = magicRows[tag.magicRowNr];
                // Only a leaf that is not yet on the hierarchy's deepest level can be drilled.
                if (node.Nodes.Count == 0)
                    if (tag.memberDimension.LevelDepth < rowstag.hierarchy.Levels.Count - 1)
                    {
                        Globals.ThisAddIn.waitDlg.Show(Globals.ThisAddIn.Application.Hwnd, ThisAddIn.str("Drilling report.\nPlease wait ..."));

                        // The target is one below the magic row's configured level, not below the
                        // node's own depth.
                        int drilldownlevel = rowstag.level.LevelNumber + 1;

                        string query = CreateDrillDownQuery(tag.memberDimension, rowstag.hierarchy, rowstag.level.LevelNumber, drilldownlevel);

                        busy = true;
                        // busy is raised while the query runs. The node and its query, with the
                        // drillrange left after ShowCellSet, are kept so that Refresh can replay
                        // the drill.
                        if (Execute(query))
                        {
                            ShowCellSet(node, drilldownlevel, r_index, c_index);

                            // Remember this query for refresh action
                            drillNodes.Add(node);
                            drillQueries.Add(new DrillQuery(query, tag, drilldownlevel, r_index, c_index, drillrange));
                        }
                        busy = false;
                        Globals.ThisAddIn.waitDlg.Hide();
                        return true;
                    }
            }
            catch (Exception exception)
            {
                busy = false;
                Globals.ThisAddIn.waitDlg.Hide();
                MessageBox.Show(exception.Message, "MagicCells: Errormessage", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }


        /// <summary>
        /// Command bar handler that drills the active cell's leaf member down to the level whose
        /// unique name is in the button's Tag. It uses the same cell-to-grid mapping and checks as
        /// DrillDown. Every level between the row's level and the chosen one is included.
        /// </summary>
        void cbb_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Range range = Globals.ThisAddIn.Application.ActiveCell;

            try
            {
                // treenodes is null until a report has been drawn, so the click is ignored then.
                if (treenodes == null)
                    return;
                int r_index = range.Row - this.range.Row - 1 - magicCols.Count;
                int c_index = range.Column - this.range.Column;

                if (qualify)
                    if (qualifyType != null && qualifyType != "")
                        if (!qualifySubtotals)
                            return;

                Range cnt_range = (Range)this.range[this.range.Count, Type.Missing];

                if (c_index >= this.visibleMagicRowCount || c_index < 0)
                    return;

                if (r_index >= cnt_range.Row || r_index < 0)
                    return;

                TreeNode node = treenodes[r_index, c_index];
                if (node == null)
                    return;

                MagicNodeData tag = (MagicNodeData)node.Tag;

                MagicRow rowstag = magicRows[tag.magicRowNr];
                if (node.Nodes.Count == 0)
                    if (tag.memberDimension.LevelDepth < rowstag.hierarchy.Levels.Count - 1)
                    {
                        bool level_done = false;
                        foreach (MagicLevel level in rowstag.hierarchy.Levels)
                        {
                            // Only the first level matching the Tag is drilled.
                            if (level_done) break;

                            if (level.UniqueName == Ctrl.Tag)
                            {
                                level_done = true;
                                Globals.ThisAddIn.waitDlg.Show(Globals.ThisAddIn.Application.Hwnd, ThisAddIn.str("Drilling report.\nPlease wait ..."));

                                string query = CreateDrillDownQuery(tag.memberDimension,
                                  rowstag.hierarchy, rowstag.level.LevelNumber, level.LevelNumber);

                                busy = true;
                                if (Execute(query))
                                {
                                    ShowCellSet(node, level.LevelNumber, r_index, c_index);

                                    // Remember this query for refresh action
                                    drillNodes.Add(node);

                                    drillQueries.Add(new DrillQuery(query, tag, level.LevelNumber, r_index, c_index, drillrange));
                                }
                                busy = false;
                                Globals.ThisAddIn.waitDlg.Hide();
                            }
                        }
                    }
            }
            catch (Exception exception)
            {
                busy = false;
                Globals.ThisAddIn.waitDlg.Hide();
                MessageBox.Show(exception.Message, "MagicCells: Errormessage", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deletes the whole sheet rows of the last output, shifting the rows below up. It does so
        /// only while alive and after output exists.
        /// </summary>
        public void Remove()
        {
            if (alive)
                if (prev_range != null)
                {
                    prev_range.EntireRow.Delete(Microsoft.Office.Interop.Excel.XlDirection.xlUp);
                }
        }

        /// <summary>
        /// Finds where a drilled member now sits in the grid by scanning treenodes row by row, then
        /// column by column. It returns a copy of dq with the first match's position and node, or
        /// null when the grid is empty or the member is gone.
        /// </summary>
        DrillQuery SearchNode(DrillQuery dq)
        {

            if (treenodes == null)
                return null;
            MagicNodeData tag;
            TreeNode cnode;

            for (int r_index = 0; r_index < this.treenodes.GetLength(0); r_index++)
                for (int c_index = 0; c_index < this.treenodes.GetLength(1); c_index++)
                {
                    cnode = this.treenodes[r_index, c_index];
                    if (cnode != null)
                    {
                        tag = (MagicNodeData)cnode.Tag;
                        if (tag != null)
                            if (tag.memberDimension.UniqueName == dq.data.memberDimension.UniqueName)
                            {
                                DrillQuery newdq = new DrillQuery(dq);
                                newdq.r_index = r_index;
                                newdq.c_index = c_index;
                                newdq.node = cnode;
                                return newdq;
                            }
                    }
                }

            return null;
        }

        /// <summary>
        /// Redraws the report, then replays every stored drill at its member's new position.
        /// </summary>
        public void Refresh()
        {
            Globals.ThisAddIn.waitDlg.Show(Globals.ThisAddIn.Application.Hwnd, ThisAddIn.str("Verversen rapport.\nEven geduld ..."));

            try
            {
                refreshing = true;
                // apply_Click runs before the replay, with refreshing set. SearchNode then looks
                // up drilled members in whatever treenodes holds after it.
                apply_Click(null, null);

                busy = true;
                foreach (DrillQuery dq in drillQueries)
                {
                    DrillQuery newdq = SearchNode(dq);
                    // Drills whose member is no longer found are skipped but stay in drillQueries.
                    if (newdq != null)
                    {
                        // The drill is built again under the area's current filters and qualify.
                        MagicNodeData tag = (MagicNodeData)newdq.node.Tag;
                        MagicRow rowstag = magicRows[tag.magicRowNr];
                        // The query is rebuilt rather than reused, and written back to the stored
                        // drill as well.
                        newdq.query = dq.query = CreateDrillDownQuery(tag.memberDimension, rowstag.hierarchy, rowstag.level.LevelNumber, newdq.levelnr);
                        if (Execute(newdq.query))
                        {
                            ShowCellSet(newdq.node, newdq.levelnr,
                                newdq.r_index, newdq.c_index);
                            // The stored drill takes the new drillrange left by ShowCellSet.
                            dq.range = drillrange;
                        }
                    }
                }
                busy = false;
                refreshing = false;
            }
            catch (Exception e)
            {
                busy = false;
                refreshing = false;
                MessageBox.Show(e.Message, "MagicCells: Errormessage", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The wait dialog is hidden on both the normal and the error path.
            Globals.ThisAddIn.waitDlg.Hide();
        }

        /// <summary>
        /// Sorts the last output descending by the qualify measure's column, then styles that
        /// column and adds data bars. It does nothing without output or when the measure is not
        /// among the measures used.
        /// </summary>
        public void Sort()
        {
            if (prev_range == null)
                return;

            bool found = false;
            int offset = 0;
            // offset is the measure's position in magicMeasuresUsed, counting hidden measures too.
            foreach (MagicMeasure meas in magicMeasuresUsed)
            {
                if (meas.UniqueName == qualifyMeasure.UniqueName)
                {
                    found = true;
                    break;
                }
                offset++;
            }

            if (!found)
                return;

            Range endcell = (Range)prev_range[prev_range.Count, Type.Missing];

            int r1 = rUp;
            // Measure columns start right after the visible row-caption columns. For example,
            // cLeft 2, three visible rows and offset 1 give column 6.
            int c1 = cLeft + visibleMagicRowCount + offset;
            int r2 = endcell.Row;
            int c2 = c1;
            // The key is that single column. The sorted block runs from rUp to the last output
            // cell, across all columns.
            Range keyrange = SetRange(r1, c1, r2, c2), sortrange = SetRange(rUp, cLeft, endcell.Row, endcell.Column);

            // Old sort fields are cleared first so that only this key applies.
            sheet.Sort.SortFields.Clear();
            sheet.Sort.SortFields.Add(keyrange, Microsoft.Office.Interop.Excel.XlSortOn.xlSortOnValues, Microsoft.Office.Interop.Excel.XlSortOrder.xlDescending, Type.Missing, Microsoft.Office.Interop.Excel.XlSortDataOption.xlSortNormal);
            sheet.Sort.SetRange(sortrange);
            sheet.Sort.Header = Microsoft.Office.Interop.Excel.XlYesNoGuess.xlGuess;
            sheet.Sort.MatchCase = false;
            sheet.Sort.Orientation = Microsoft.Office.Interop.Excel.XlSortOrientation.xlSortColumns;
            sheet.Sort.SortMethod = Microsoft.Office.Interop.Excel.XlSortMethod.xlPinYin;
            sheet.Sort.Apply();

            MagicStyle style = new MagicStyle();
            style.SetFont("Arial", "Bold", 10, 8388608, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.AliceBlue));
            style.ApplyTo(keyrange);
            keyrange.FormatConditions.AddDatabar();
        }

        public void Select()
        {
            if (prev_range != null)
                prev_range.Select();
        }

        /// <summary>
        /// Selects the last output and turns AutoFilter on for its first column.
        /// </summary>
        public void Filter()
        {
            Select();

            sheet.AutoFilterMode = true;
            if (prev_range != null)
                prev_range.AutoFilter(1, Type.Missing, Microsoft.Office.Interop.Excel.XlAutoFilterOperator.xlFilterValues, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Applies a 3-arrow icon set to every dirty standard value. The icon set covers that
        /// measure's column within each row range of its level. The threshold is the item's
        /// standard, and an empty standard only clears the old conditions. init drops the stored
        /// condition list before it is rebuilt.
        /// </summary>
        void SetConditionalFormats(bool init)
        {
            // The button text is saved so that it can be restored on every exit, including cancel
            // and error.
            string apply_text = apply.Text;
            try
            {
                CreateProgressBar();
                apply.Text = ThisAddIn.str("Onderbreken") + ThisAddIn.str(" formatteren");
                busy = true;
                // canceled is reset here, and the button is shown as an interrupt action for this
                // run.
                canceled = 0;

                info.Text = ThisAddIn.str("Conditioneel formatteren...");
                info.Update();

                for (int std_row = 0; std_row < this.standardvalues.GetLength(0); std_row++)
                    for (int std_col = 0; std_col < this.standardvalues.GetLength(1); std_col++)
                    {
                        StandardItem standardvalue = standardvalues[std_row, std_col];
                        if (standardvalue != null)
                            if (standardvalue.dirty == true)
                            {
                                // dirty is cleared before work, so a cancelled or failed item is
                                // not retried until it is marked again.
                                standardvalue.dirty = false;
                                if (init)
                                    standardvalue.isc = null;

                                // Level ranges are built on first use. They stay valid until
                                // InitStandardValues or ClearConditionalFormat resets levelrange.
                                if (levelrange == false)
                                    ActivateLevelRange();

                                LevelRangeInfo lri = levelranges[std_row];
                                if (lri != null)
                                {
                                    Range set_range = null;
                                    progressBar.Value = 0;
                                    progressBar.Step = 1;
                                    progressBar.Maximum = lri.ranges.Count;
                                    foreach (Range r in lri.ranges)
                                    {
                                        try
                                        {
                                            progressBar.PerformStep();
                                            System.Windows.Forms.Application.DoEvents();
                                            // A cancel jumps straight to the common cleanup at
                                            // finish_state.
                                            if (canceled > 0)
                                                goto finish_state;
                                            // The anchor cell is taken once per item from its
                                            // level's first range. That range starts at the first
                                            // measure column, so adding std_col points at the
                                            // measure's own column.
                                            if (set_range == null)
                                            {
                                                set_range = SetRange(range.Row, r.Column + std_col, range.Row, r.Column + std_col);
                                            }

                                            // The level's row range crossed with the measure's
                                            // whole column gives that measure's cells in those
                                            // rows. Intersect returns null when they do not
                                            // overlap.
                                            Range intersectRange = Globals.ThisAddIn.Application.Intersect(
                                                r, set_range.EntireColumn,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                                            if (intersectRange != null)
                                            {
                                                // Existing conditions are removed before adding, so
                                                // re-applying never stacks icon sets.
                                                intersectRange.FormatConditions.Delete();
                                                if (standardvalue.standard.Length == 0)
                                                    continue;
                                                IconSetCondition iconSetCondition = (IconSetCondition)intersectRange.FormatConditions.AddIconSetCondition();
                                                if (standardvalue.isc == null)
                                                    standardvalue.isc = new Collection<IconSetCondition>();
                                                standardvalue.isc.Add(iconSetCondition);

                                                iconSetCondition.ShowIconOnly = false;
                                                iconSetCondition.IconSet = Globals.ThisAddIn.Application.ActiveWorkbook.IconSets[Microsoft.Office.Interop.Excel.XlIconSet.xl3Arrows];
                                                // Criteria 2 and 3 both use the item's standard as a
                                                // plain number.
                                                iconSetCondition.IconCriteria[2].Type = Microsoft.Office.Interop.Excel.XlConditionValueTypes.xlConditionValueNumber;
                                                iconSetCondition.IconCriteria[2].Operator = 7;
                                                iconSetCondition.IconCriteria[2].Value = this.standardvalues[std_row, std_col].standard;
                                                iconSetCondition.IconCriteria[3].Type = Microsoft.Office.Interop.Excel.XlConditionValueTypes.xlConditionValueNumber;
                                                iconSetCondition.IconCriteria[3].Operator = 5;
                                                iconSetCondition.IconCriteria[3].Value = this.standardvalues[std_row, std_col].standard;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                    }
                
            // Reached both at the end of the loops and by the goto on cancel.
            finish_state:
                busy = false;
                apply.Text = apply_text;
                DropProgressBar();
                info.Text = GetDurationString();
                info.Update();

            }
            catch (Exception e)
            {
                Globals.ThisAddIn.waitDlg.Hide();
                busy = false;
                apply.Text = apply_text;
                MessageBox.Show(e.Message, "Error");
                DropProgressBar();
                info.Text = GetDurationString();
                info.Update();
            }
        }

        /// <summary>
        /// Builds levelranges, one LevelRangeInfo per magic row, by walking the tree from rootNode.
        /// The wait dialog and progress bar stay up while it runs. Each entry is flushed and turned
        /// into sheet ranges after the walk.
        /// </summary>
        void ActivateLevelRange()
        {
            Globals.ThisAddIn.waitDlg.Show(Globals.ThisAddIn.Application.Hwnd, ThisAddIn.str("Voorbereiding Conditioneel formatteren.\nEven geduld ..."));

            progressBar.Value = 0;
            progressBar.Step = 1;
            progressBar.Maximum = treenodes.GetLength(0);
            // arow and acol start at -1, so the first row is 0 and the root's children are at
            // depth 0.
            arow = -1;
            acol = -1;

            levelranges = new LevelRangeInfo[magicRows.Count];
            ActivateLevelRecursive(rootNode);

            for (int i = 0; i < magicRows.Count; i++)
                if (levelranges[i] != null)
                {
                    levelranges[i].FlushRange();
                    levelranges[i].BuildRanges(sheet);
                }

            // After a cancel, levelrange stays false, so the ranges are rebuilt next time.
            if (canceled == 0)
                levelrange = true;
            Globals.ThisAddIn.waitDlg.Hide();
        }

        /// <summary>
        /// acol is the depth of parentnode's children and arow the running row count, kept in step
        /// with DisplayMagicTreeNodes, where nextto nodes take no row. Consecutive rows at one
        /// depth form a run. The run closes at each child that has children, including that child's
        /// row, and then recursion continues under that child.
        /// </summary>
        void ActivateLevelRecursive(TreeNode parentnode)
        {
            acol++;

            int from = -1;
            int to = -1;
            foreach (TreeNode node in parentnode.Nodes)
            {
                MagicNodeData tag = (MagicNodeData)node.Tag;
                if (tag != null)
                {
                    if (canceled > 0)
                        break;
                    if (!tag.nextto)
                        arow++;

                    progressBar.PerformStep();
                    System.Windows.Forms.Application.DoEvents();

                    // For example, a leaf on row 0 and a parent on row 1 close the run 0..1 for
                    // this depth. The parent's children then start on row 2 at depth acol+1.
                    if (from == -1) from = arow;
                    if (node.Nodes.Count > 0)
                    {
                        to = arow;
                        if (levelranges[acol] == null)
                            levelranges[acol] = new LevelRangeInfo();

                        // Ranges cover only the measure columns, from just right of the row
                        // captions to cRight.
                        levelranges[acol].AddRange(rUp + from, cLeft + visibleMagicRowCount, rUp + to, cRight);
                        from = -1;
                        ActivateLevelRecursive(node);
                    }
                }
            }
            // Rows left open after the last child form a final run at this depth.
            if (from != -1)
                if (from <= arow)
                {
                    to = arow;
                    if (levelranges[acol] == null)
                        levelranges[acol] = new LevelRangeInfo();

                    levelranges[acol].AddRange(rUp + from, cLeft + visibleMagicRowCount, rUp + to, cRight);
                    from = -1;
                }
            acol--;
        }

        /// <summary>
        /// Opens the conditional format dialog for the measure cell under range, preset with the
        /// cell's value, its row level and the existing standard. Formats are re-applied when the
        /// dialog is not cancelled. It returns false only on cancel.
        /// </summary>
        public bool ConditionalFormat(Range range)
        {
            try
            {
                int r_index = (range.Row - this.range.Row) - 1 - magicCols.Count;
                int c_index = range.Column - this.range.Column;
                // m_index is the measure position, i.e. columns past the visible row captions.
                int m_index = c_index - this.visibleMagicRowCount;

                int first_col = -1;

                // A qualified report without subtotals shows only the qualify level, so that level
                // is used directly. Otherwise the leftmost filled grid column on this row gives
                // the row's level.
                if (qualifyType != null && qualifyType != "" && !qualifySubtotals)
                    first_col = qualifyLevel.nr;
                else
                {
                    int colCount = this.treenodes.GetLength(1);
                    for (int col = 0; col < colCount; col++)
                    {
                        if (this.treenodes[r_index, col] != null)
                        {
                            first_col = col;
                            break;
                        }
                    }
                }

                if (first_col != -1)
                {
                    ConditionalFormatForm form = new ConditionalFormatForm(this);

                    form.textBoxValue.Text = range.Value2.ToString();

                    // The presets are set only for indexes inside the standardvalues grid.
                    if (first_col >= 0 && first_col < this.standardvalues.GetLength(0))
                        form.comboBoxRow.SelectedIndex = first_col;

                    if (m_index >= 0 && m_index < this.standardvalues.GetLength(1) &&
                        first_col >= 0 && first_col < this.standardvalues.GetLength(0)
                        )
                    {
                        form.comboBoxMeasure.SelectedIndex = m_index;
                        if (this.standardvalues[first_col, m_index] != null)
                        {
                            form.CurrentValue.Text = standardvalues[first_col, m_index].standard;
                        }
                    }

                    if (form.ShowDialog(Globals.ThisAddIn.Application.Hwnd) == DialogResult.Cancel)
                        return false;

                    // The dialog is expected to mark changed items dirty. Only those are redone,
                    // and existing condition lists are kept.
                    SetConditionalFormats(false);
                }
            }
            catch (Exception e)
            {
                Globals.ThisAddIn.waitDlg.Hide();
                MessageBox.Show(e.Message, "MagicCells: Errormessage");
            }
            return true;
        }

        /// <summary>
        /// Clears all standards and their formats, then starts an empty grid of magic rows × all
        /// measures. It also forces the level ranges to be rebuilt.
        /// </summary>
        public void InitStandardValues()
        {
            ClearConditionalFormat(-1);

            standardvalues = new StandardItem[magicRows.Count, magicMeasures.Count];
            levelrange = false;
        }

        /// <summary>
        /// Drops every standard item except those on row except (-1 keeps none). If level ranges
        /// exist, it removes the conditional formats from all of them and marks them stale.
        /// </summary>
        public void ClearConditionalFormat(int except)
        {
            if (standardvalues == null)
                return;
            int row;
            int col;
            StandardItem standardvalue;
            for (row = 0; row < this.standardvalues.GetLength(0); row++)
            {
                if (row != except)
                    for (col = 0; col < this.standardvalues.GetLength(1); col++)
                    {
                        standardvalue = standardvalues[row, col];
                        if (standardvalue != null)
                        {
                            standardvalues[row, col] = null;
                        }
                    }
            }
            if (!levelrange)
                return;

            string saved = info.Text;
            // A progress bar that is already visible is reused and left up. One created here is
            // dropped again at the end.
            bool initialized = progressBar.Visible;
            try
            {
                if (!initialized)
                    CreateProgressBar();

                this.apply.Enabled = false;
                info.Text = ThisAddIn.str("Verwijder Conditieformattering");
                System.Windows.Forms.Application.DoEvents();
                progressBar.Minimum = 0;
                progressBar.Step = 1;
                // One step per level entry, including empty ones.
                progressBar.Maximum = levelranges.GetLength(0);

                foreach (LevelRangeInfo lri in levelranges)
                {
                    if (lri != null)
                        foreach (Range r in lri.ranges)
                        {
                            r.FormatConditions.Delete();
                        }
                    progressBar.PerformStep();
                    System.Windows.Forms.Application.DoEvents();
                }
                info.Text = saved;
                if (!initialized)
                    DropProgressBar();
                this.apply.Enabled = true;

                System.Windows.Forms.Application.DoEvents();
                // Both paths mark the level ranges stale.
                levelrange = false;
            }
            catch (Exception e)
            {
                info.Text = saved;
                if (!initialized)
                    DropProgressBar();
                this.apply.Enabled = true;

                System.Windows.Forms.Application.DoEvents();
                levelrange = false;
                MessageBox.Show(e.Message, "Error");
            }
        }

        /// <summary>
        /// Starts a new instance that shares this range reference and hands it to the Clone
        /// overload.
        /// </summary>
        public MagicCells Clone()
        {
            MagicCells mc2 = new MagicCells();
            mc2.range = range;

            return Clone(mc2);
        }
    }
}
