// Replaces ADOMD.NET (Microsoft.AnalysisServices.AdomdClient) for this machine, where the real client
// cannot start and no Analysis Services server runs: the result of a SELECT, filled by the engine (Mdx.cs)
// and fully materialised, so it stays readable on any thread.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class CellSet
    {
        internal CellSet() { }
        public AxisCollection Axes { get; } = new AxisCollection();
        public CellCollection Cells { get; } = new CellCollection();
    }

    public sealed class AxisCollection : NamedCollection<Axis> { internal AxisCollection() : base(a => a.Name) { } }
    public sealed class PositionCollection : AdomdList<Position> { internal PositionCollection() { } }
    public sealed class MemberCollection : AdomdList<Member> { internal MemberCollection() { } }
    public sealed class CellCollection : AdomdList<Cell> { internal CellCollection() { } }

    public sealed class Axis
    {
        internal Axis(string name, List<Node> nodes)
        {
            Name = name;
            for (int i = 0; i < nodes.Count; i++)
            {
                var p = new Position();
                // Parent same as previous: compared with the position before on this axis; never for the first.
                p.Members.Add(new Member(nodes[i], i > 0 && nodes[i - 1].Parent == nodes[i].Parent));
                Positions.Add(p);
            }
        }
        public string Name { get; private set; }
        public PositionCollection Positions { get; } = new PositionCollection();
    }

    public sealed class Position
    {
        internal Position() { }
        public MemberCollection Members { get; } = new MemberCollection();
    }

    public sealed class Member
    {
        readonly Node node;
        internal Member(Node node, bool parentSameAsPrevious) { this.node = node; ParentSameAsPrevious = parentSameAsPrevious; }
        public string Caption { get { return node.Name; } }
        public string UniqueName { get { return node.UniqueName; } }
        public int LevelDepth { get { return node.Depth; } }
        public long ChildCount { get { return node.Children.Count; } }
        public bool ParentSameAsPrevious { get; private set; }
        public Member Parent { get { return node.Parent == null ? null : new Member(node.Parent, false); } }
    }

    public sealed class Cell
    {
        internal Cell(object value, string format)
        {
            Value = value;
            FormattedValue = Format(value, format);
        }
        /// <summary>A double, or null when no fact row contributes.</summary>
        public object Value { get; private set; }
        public string FormattedValue { get; private set; }

        // The measure's format string: the named formats the add-in knows, else a .NET pattern; "" when empty.
        static string Format(object value, string format)
        {
            if (value == null) return "";
            double d = (double)value;
            switch ((format ?? "").ToLowerInvariant())
            {
                case "": return d.ToString(CultureInfo.CurrentCulture);
                case "currency": return d.ToString("C", CultureInfo.CurrentCulture);
                case "percent": return d.ToString("P2", CultureInfo.CurrentCulture);
                case "short date": return DateTime.FromOADate(d).ToString("d", CultureInfo.CurrentCulture);
                default: return d.ToString(format, CultureInfo.CurrentCulture);
            }
        }
    }
}
