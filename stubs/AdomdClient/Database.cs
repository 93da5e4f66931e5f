// Replaces ADOMD.NET (Microsoft.AnalysisServices.AdomdClient) for this machine, where the real client
// cannot start and no Analysis Services server runs: the reader of the database file the engine serves.
//
// Database file format (one file per database, <catalog>.xml in the server folder):
//   <database>
//     <cube name="Sales">
//       <dimension name="Date" [caption=".."]>
//         <hierarchy name="Calendar" levels="Year,Quarter,Month" fact="d" [caption=".."] [origin="attribute"]>
//           <m n="2023" [k="2023"]> <m n="Q1 2023" k="2023-Q1"> <m n="Jan 2023" k="2023-01"/> ... </m> </m>
//         </hierarchy>
//       </dimension>
//       <measure name="Sales Amount" fact="a" [format="Currency"] [agg="sum|count|min|max"] [caption=".."]/>
//       <f d="2023-01" p="111" c="AMS" a="1234.5" q="3"/>     (one fact row)
//     </cube>
//   </database>
// Members nest by level below the implicit (All) level; n is the name and caption, k the key (default n),
// unique within its level. A fact row names, in the attribute given by each hierarchy's `fact`, the key
// of a childless member, and in each measure's `fact` attribute its value (absent = empty); numbers in
// invariant culture. Unique names: [D].[H].[All], [D].[H].[(All)], [D].[H].[Level], [D].[H].[Level].&[key],
// [Measures].[Name] (']' written as ']]').
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>A member of a hierarchy, or the member standing for a measure (Measure set, Hier null).</summary>
    internal sealed class Node
    {
        public string Name, Key, UniqueName;
        public Node Parent;
        public List<Node> Children = new List<Node>();
        public Level Level;
        public Hierarchy Hier;
        public Measure Measure;
        public int Lo, Hi;   // the fact leaves under this member: [Lo, Hi)

        public int Depth { get { return Level == null ? 0 : Level.LevelNumber; } }
        public bool Covers(Fact f) { int l = f.Leaf[Hier.Index]; return l >= Lo && l < Hi; }
        public bool IsAncestorOrSelfOf(Node n)
        {
            for (; n != null; n = n.Parent) if (n == this) return true;
            return false;
        }
    }

    internal sealed class Fact
    {
        public int[] Leaf;       // per hierarchy of the cube (Hierarchy.Index)
        public double[] Values;  // per measure (Measure.Index), NaN = empty
    }

    internal static class Database
    {
        internal static string Q(string name) { return "[" + name.Replace("]", "]]") + "]"; }

        public static CubeCollection Load(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            var cubes = new CubeCollection();
            foreach (XmlElement c in doc.DocumentElement.SelectNodes("cube")) cubes.Add(LoadCube(c));
            return cubes;
        }

        static string Attr(XmlElement e, string name, string dflt)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) : dflt;
        }

        static CubeDef LoadCube(XmlElement ce)
        {
            var cube = new CubeDef { Name = ce.GetAttribute("name") };
            var hiers = new List<Hierarchy>();
            var leafKeys = new List<Dictionary<string, int>>();
            foreach (XmlElement de in ce.SelectNodes("dimension"))
            {
                var d = new Dimension { Name = de.GetAttribute("name") };
                d.Caption = Attr(de, "caption", d.Name);
                d.UniqueName = Q(d.Name);
                foreach (XmlElement he in de.SelectNodes("hierarchy"))
                {
                    var h = new Hierarchy { Name = he.GetAttribute("name"), Index = hiers.Count, FactAttr = he.GetAttribute("fact") };
                    h.Caption = Attr(he, "caption", h.Name);
                    h.UniqueName = d.UniqueName + "." + Q(h.Name);
                    h.HierarchyOrigin = Attr(he, "origin", "user") == "attribute" ? HierarchyOrigin.AttributeHierarchy : HierarchyOrigin.UserHierarchy;
                    var names = new List<string> { "(All)" };
                    names.AddRange(he.GetAttribute("levels").Split(','));
                    for (int i = 0; i < names.Count; i++)
                    {
                        string n = names[i].Trim();
                        h.Levels.Add(new Level { Name = n, Caption = n, UniqueName = h.UniqueName + "." + Q(n), LevelNumber = i, ParentHierarchy = h });
                    }
                    h.All = new Node { Name = "All", Key = "All", UniqueName = h.UniqueName + ".[All]", Level = h.Levels[0], Hier = h };
                    h.Levels[0].Members.Add(h.All);
                    var leaves = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    int leaf = 0;
                    AddMembers(h.All, he, leaves, ref leaf);
                    d.Hierarchies.Add(h);
                    hiers.Add(h);
                    leafKeys.Add(leaves);
                }
                cube.Dimensions.Add(d);
            }
            foreach (XmlElement me in ce.SelectNodes("measure"))
            {
                var m = new Measure { Name = me.GetAttribute("name"), Index = cube.Measures.Count, FactAttr = me.GetAttribute("fact") };
                m.Caption = Attr(me, "caption", m.Name);
                m.UniqueName = "[Measures]." + Q(m.Name);
                m.Aggregator = Attr(me, "agg", "sum").ToLowerInvariant();
                m.Properties.Add(new Property { Name = "DEFAULT_FORMAT_STRING", Value = me.HasAttribute("format") ? me.GetAttribute("format") : null });
                m.Node = new Node { Name = m.Caption, Key = m.Name, UniqueName = m.UniqueName, Measure = m };
                cube.Measures.Add(m);
            }
            foreach (XmlElement fe in ce.SelectNodes("f"))
            {
                var f = new Fact { Leaf = new int[hiers.Count], Values = new double[cube.Measures.Count] };
                for (int i = 0; i < hiers.Count; i++)
                    if (!leafKeys[i].TryGetValue(fe.GetAttribute(hiers[i].FactAttr), out f.Leaf[i]))
                        throw new FormatException("Fact row " + fe.OuterXml + ": no leaf of " + hiers[i].UniqueName);
                foreach (Measure m in cube.Measures)
                    f.Values[m.Index] = fe.HasAttribute(m.FactAttr) ? double.Parse(fe.GetAttribute(m.FactAttr), CultureInfo.InvariantCulture) : double.NaN;
                cube.Facts.Add(f);
            }
            cube.Hiers = hiers;
            return cube;
        }

        // Adds the <m> children of e below parent, level by level in document order, numbering the leaves.
        static void AddMembers(Node parent, XmlElement e, Dictionary<string, int> leaves, ref int leaf)
        {
            parent.Lo = leaf;
            Hierarchy h = parent.Hier;
            foreach (XmlElement me in e.SelectNodes("m"))
            {
                if (parent.Depth + 1 >= h.Levels.Count) throw new FormatException(h.UniqueName + ": members nested deeper than its levels");
                Level l = h.Levels[parent.Depth + 1];
                var n = new Node { Name = me.GetAttribute("n"), Parent = parent, Level = l, Hier = h };
                n.Key = Attr(me, "k", n.Name);
                n.UniqueName = l.UniqueName + ".&" + Q(n.Key);
                if (l.ByKey.ContainsKey(n.Key)) throw new FormatException(l.UniqueName + ": duplicate key " + n.Key);
                l.ByKey.Add(n.Key, n);
                parent.Children.Add(n);
                if (me.SelectSingleNode("m") == null) { leaves.Add(n.Key, leaf); n.Lo = leaf; n.Hi = ++leaf; }
                else AddMembers(n, me, leaves, ref leaf);
            }
            parent.Hi = leaf;
            // Level order: members grouped by parent, groups in the order of their parents.
            if (parent.Parent == null)
                for (int i = 1; i < h.Levels.Count; i++)
                    foreach (Node p in h.Levels[i - 1].Members) h.Levels[i].Members.AddRange(p.Children);
        }
    }
}
