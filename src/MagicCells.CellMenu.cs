using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

namespace MagicCells
{
	public partial class MagicCells
	{
		/// <summary>
		/// Adds the report's items for the clicked cell to Excel's cell menu: for a row-header cell
		/// that cbb_Click can drill, one item per deeper level of its row hierarchy (Tag = the level's
		/// unique name); for a measure cell with a value, the conditional format item. Returns whether
		/// it added any.
		/// </summary>
		public bool OnBeforeRightClick(Range range)
		{
			if (treenodes == null)
				return false;
			// Cells map to grid indexes as in DrillDown and cbb_Click.
			int r_index = range.Row - this.range.Row - 1 - magicCols.Count;
			int c_index = range.Column - this.range.Column;
			Range last = (Range)this.range[this.range.Count, Type.Missing];
			if (r_index < 0 || r_index >= treenodes.GetLength(0) || c_index < 0 || range.Column > last.Column)
				return false;

			CommandBarControls controls = Globals.ThisAddIn.Application.CommandBars["Cell"].Controls;
			CommandBarButton button;
			if (c_index >= visibleMagicRowCount)
			{
				if (range.Value2 == null)
					return false;
				button = (CommandBarButton)controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
				button.Caption = ThisAddIn.str("Conditioneel formatteren...");
				button.BeginGroup = true;
				button.Click += delegate { ConditionalFormat(range); };
				return true;
			}

			// The same conditions under which cbb_Click drills.
			if (qualify && qualifyType != null && qualifyType != "" && !qualifySubtotals)
				return false;
			TreeNode node = treenodes[r_index, c_index];
			if (node == null || node.Nodes.Count > 0)
				return false;
			MagicNodeData tag = (MagicNodeData)node.Tag;
			MagicRow rowstag = magicRows[tag.magicRowNr];
			if (tag.memberDimension.LevelDepth >= rowstag.hierarchy.Levels.Count - 1)
				return false;

			bool added = false;
			foreach (MagicLevel level in rowstag.hierarchy.Levels)
			{
				if (level.LevelNumber <= rowstag.level.LevelNumber)
					continue;
				button = (CommandBarButton)controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
				button.Caption = level.Caption;
				button.Tag = level.UniqueName;
				button.BeginGroup = !added;
				button.Click += cbb_Click;
				added = true;
			}
			return added;
		}
	}
}
