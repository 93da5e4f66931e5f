using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;

namespace MagicCells
{
    /// <summary>
    /// Report Architect properties of a page filter, kept in ReportBuilder.FilterProperties
    /// under the hierarchy's unique name (cube_field).
    /// </summary>
    public class FilterProperty
    {
        public string cube_field;
        public string name;
        public string caption;
        public bool mustfill;
        public bool read_only;
        public bool singleselect;
        /// <summary>
        /// True when the filter has default members; filtercombo then holds them.
        /// </summary>
        public bool isdefault;
        public FilterCombo filtercombo;
    }

    /// <summary>
    /// Report Architect properties of a row hierarchy, kept under the hierarchy's unique name.
    /// </summary>
    public class RowHierarchyProperty
    {
        public Hierarchy hierarchy;
        /// <summary>
        /// Name of the drill-down level.
        /// </summary>
        public string drilldown;
        public TreeNode node;
    }

    /// <summary>
    /// Report Architect properties of a row level, kept under the level's unique name.
    /// </summary>
    public class RowProperty
    {
        public Level level;
        /// <summary>
        /// Side by side with the next level instead of one under the other.
        /// </summary>
        public bool nextto;
        public TreeNode node;
    }

    /// <summary>
    /// Report Architect properties of a measure, kept under the measure's unique name.
    /// </summary>
    public class MeasureProperty
    {
        public Measure measure;
        public string caption;
    }

    /// <summary>
    /// Item of the builder's cube combo, which shows DisplayMember.
    /// </summary>
    public class ComboItemCube
    {
        public CubeDef cube;

        public ComboItemCube(CubeDef cube)
        {
            this.cube = cube;
        }

        public string DisplayMember
        {
            get { return cube.Name; }
        }
    }

    /// <summary>
    /// Selection mode of a FilterCombo; its name is written to the saved area.
    /// </summary>
    public enum FilterComboSelection
    {
        Multi,
        Single
    }
}
