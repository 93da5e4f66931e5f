// Replaces ADOMD.NET (Microsoft.AnalysisServices.AdomdClient) for this machine, where the real client
// cannot start and no Analysis Services server runs: tokenizer, parser and evaluator of the MDX the
// add-in sends. Statements: SELECT (axes ON COLUMNS/ROWS/PAGES or 0,1,2, NON EMPTY, DIMENSION PROPERTIES
// and CELL PROPERTIES accepted, FROM cube or a subselect, WHERE tuple of sets), CREATE SESSION SET,
// DROP SET, and CREATE SESSION MEMBER / DROP MEMBER (accepted, without effect). Sets: {..}, named session
// sets, members, levels (their members), .MEMBERS, .CHILDREN, AddCalculatedMembers, Filter, TopCount,
// BottomCount, TopSum, Descendants(member, level). Keywords and names are case-insensitive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>Evaluation scope: fact rows left by subselects and slicer, members kept per hierarchy by subselects.</summary>
    internal sealed class Ctx
    {
        public CubeDef Cube;
        public List<Fact> Facts;
        public List<List<Node>> Exists = new List<List<Node>>();
        public Measure Measure;
    }

    internal sealed class Mdx
    {
        enum K { Word, Ident, Num, Str, Sym, End }
        struct Tok { public K Kind; public string Text; public int Pos; }
        struct Part { public string Text; public bool Key; }
        delegate object Expr(Ctx c);
        delegate double? NumExpr(Ctx c, Node member);
        sealed class Ax { public Expr Set; public bool NonEmpty; public int Num; }
        sealed class Select { public List<Ax> Axes = new List<Ax>(); public string Cube; public Select Sub; public List<Expr> Where; }
        sealed class Result { public Ctx Ctx; public List<Node>[] Axes; public object[] Values; }

        static readonly string[] Ops = { ">", "<", ">=", "<=", "=", "<>" };
        static readonly string[] Functions = { "ADDCALCULATEDMEMBERS", "FILTER", "TOPCOUNT", "BOTTOMCOUNT", "TOPSUM", "DESCENDANTS" };
        readonly AdomdConnection conn;
        readonly Action check;
        List<Tok> toks;
        int p;

        public Mdx(AdomdConnection conn, Action check)
        {
            this.conn = conn;
            this.check = check;
        }

        static AdomdErrorResponseException Err(string message) { return new AdomdErrorResponseException(message); }
        static bool Eq(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        // ---- tokenizer ----
        void Lex(string s)
        {
            toks = new List<Tok>();
            p = 0;
            int i = 0;
            while (true)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                if (i >= s.Length) break;
                int start = i;
                char ch = s[i];
                K kind = K.Sym;
                string text;
                if (ch == '[' || ch == '\'')
                {
                    char close = ch == '[' ? ']' : '\'';
                    var sb = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= s.Length) throw Err("Parser: " + ch + " at position " + (start + 1) + " is not closed.");
                        if (s[i] == close)
                        {
                            if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i++; continue; }
                            i++;
                            break;
                        }
                        sb.Append(s[i]);
                    }
                    kind = ch == '[' ? K.Ident : K.Str;
                    text = sb.ToString();
                }
                else if (char.IsLetter(ch) || ch == '_')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    kind = K.Word;
                    text = s.Substring(start, i - start);
                }
                else if (char.IsDigit(ch))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
                    {
                        i++;
                        if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                    kind = K.Num;
                    text = s.Substring(start, i - start);
                }
                else if ((ch == '<' || ch == '>') && i + 1 < s.Length && (s[i + 1] == '=' || s.Substring(i, 2) == "<>"))
                {
                    text = s.Substring(i, 2);
                    i += 2;
                }
                else if ("{}(),.&-+;<>=".IndexOf(ch) >= 0)
                {
                    text = ch.ToString();
                    i++;
                }
                else throw Err("Parser: The character '" + ch + "' at position " + (start + 1) + " is not valid.");
                toks.Add(new Tok { Kind = kind, Text = text, Pos = start });
            }
            toks.Add(new Tok { Kind = K.End, Text = "", Pos = s.Length });
        }

        // ---- parser helpers ----
        Tok Cur { get { return toks[p]; } }
        Tok Next { get { return toks[Math.Min(p + 1, toks.Count - 1)]; } }
        bool Is(string w) { return Cur.Kind == K.Word ? Eq(Cur.Text, w) : Cur.Kind == K.Sym && Cur.Text == w; }
        bool Accept(string w) { if (!Is(w)) return false; p++; return true; }
        void Expect(string w) { if (!Accept(w)) throw Syntax(); }
        void End() { Accept(";"); if (Cur.Kind != K.End) throw Syntax(); }
        Exception Syntax()
        {
            if (Cur.Kind == K.End) return Err("Parser: The end of the input was reached unexpectedly.");
            return Err("Parser: The syntax for '" + Cur.Text + "' at position " + (Cur.Pos + 1) + " is incorrect.");
        }

        // ---- statements ----
        public CellSet Execute(string text)
        {
            Lex(text);
            if (Cur.Kind == K.End) throw Err("The statement is empty.");
            check();
            // A query that opens with WITH (query-scoped sets or members) is not taken as SELECT.
            // It reaches Expect("DROP") below and fails as a syntax error, whereas Analysis
            // Services runs it.
            if (Is("SELECT"))
            {
                Select q = ParseSelect();
                End();
                return ToCellSet(Eval(q));
            }
            bool create = Accept("CREATE");
            if (!create) Expect("DROP");
            if (create) Accept("SESSION");
            bool set = Accept("SET");
            if (!set) Expect("MEMBER");
            List<Part> name = Path();
            CubeDef cube = name.Count > 1 ? conn.Cubes.Find(name[0].Text) : null;
            if (cube == null) throw Err("The cube of '" + Text(name) + "' does not exist.");
            string setName = name[name.Count - 1].Text;
            if (!create)
            {
                End();
                if (set && !conn.SessionSets.Remove(setName)) throw Err("The set '" + setName + "' does not exist.");
                return null;
            }
            Expect("AS");
            if (!set) return null;   // a calculated member: accepted, nothing here uses one
            Expr e;
            if (Cur.Kind == K.Str)
            {
                var body = new Mdx(conn, check);
                body.Lex(Cur.Text);
                e = body.ParseExpr();
                body.End();
                p++;
            }
            else e = ParseExpr();
            End();
            // The set is stored under the last part of its name only, in one table per connection.
            // So [Sales].[Top] and [Stock].[Top] replace each other, and a one-part name finds the
            // set from any cube. Analysis Services keeps session sets per cube.
            conn.SessionSets[setName] = AsSet(e(new Ctx { Cube = cube, Facts = cube.Facts }));
            return null;
        }

        Select ParseSelect()
        {
            Expect("SELECT");
            var q = new Select();
            if (!Is("FROM"))
                do
                {
                    var a = new Ax();
                    if (Accept("NON")) { Expect("EMPTY"); a.NonEmpty = true; }
                    a.Set = ParseExpr();
                    if (Accept("DIMENSION")) { Expect("PROPERTIES"); PropertyList(); }
                    Expect("ON");
                    // Only COLUMNS, ROWS, PAGES and a bare number name an axis. The AXIS(n) form,
                    // CHAPTERS and SECTIONS, which Analysis Services also takes, give a syntax
                    // error.
                    if (Accept("COLUMNS")) a.Num = 0;
                    else if (Accept("ROWS")) a.Num = 1;
                    else if (Accept("PAGES")) a.Num = 2;
                    else if (Cur.Kind == K.Num && int.TryParse(Cur.Text, out a.Num)) p++;
                    else throw Syntax();
                    q.Axes.Add(a);
                } while (Accept(","));
            Expect("FROM");
            if (Accept("(")) { q.Sub = ParseSelect(); Expect(")"); }
            else if (Cur.Kind == K.Ident || Cur.Kind == K.Word) { q.Cube = Cur.Text; p++; }
            else throw Syntax();
            if (Accept("WHERE"))
            {
                q.Where = new List<Expr>();
                if (Accept("("))
                {
                    do q.Where.Add(ParseExpr()); while (Accept(","));
                    Expect(")");
                }
                else q.Where.Add(ParseExpr());
            }
            // CELL PROPERTIES, like DIMENSION PROPERTIES above, are parsed and dropped. Every cell
            // still carries both Value and FormattedValue, whereas Analysis Services returns only
            // the cell properties named.
            if (Accept("CELL")) { Expect("PROPERTIES"); PropertyList(); }
            return q;
        }

        void PropertyList()
        {
            do
            {
                if (Cur.Kind == K.Word) p++;
                else Path();
            } while (Accept(","));
        }

        // [a].[b].&[k]: stops before .MEMBERS / .CHILDREN
        List<Part> Path()
        {
            var parts = new List<Part>();
            while (true)
            {
                bool key = Accept("&");
                if (Cur.Kind != K.Ident) throw Syntax();
                parts.Add(new Part { Text = Cur.Text, Key = key });
                p++;
                if (!(Is(".") && (Next.Kind == K.Ident || (Next.Kind == K.Sym && Next.Text == "&")))) return parts;
                p++;
            }
        }

        static string Text(List<Part> parts)
        {
            return string.Join(".", parts.Select(x => (x.Key ? "&" : "") + Database.Q(x.Text)));
        }

        /// <summary>
        /// A parenthesised tuple is a syntax error, and CrossJoin or any function outside the
        /// Functions list is "not supported", although Analysis Services evaluates both. So every
        /// axis position holds exactly one member.
        /// </summary>
        Expr ParseExpr()
        {
            Expr e;
            if (Accept("{"))
            {
                var items = new List<Expr>();
                if (!Accept("}"))
                {
                    do items.Add(ParseExpr()); while (Accept(","));
                    Expect("}");
                }
                e = c => Union(items, c);
            }
            else if (Cur.Kind == K.Word && Next.Kind == K.Sym && Next.Text == "(") e = ParseFunction();
            else if (Cur.Kind == K.Ident || Is("&"))
            {
                List<Part> path = Path();
                e = c => Resolve(path, c);
            }
            else throw Syntax();
            while (Is(".") && Next.Kind == K.Word)
            {
                p++;
                Expr inner = e;
                // .MEMBERS works here only on a level; on a hierarchy or a dimension, Members
                // throws. Analysis Services accepts .MEMBERS on those too.
                if (Accept("MEMBERS")) e = c => Members(inner(c));
                else if (Accept("CHILDREN")) e = c => new List<Node>(AsMember(inner(c)).Children);
                else throw Err("Parser: The function '" + Cur.Text + "' at position " + (Cur.Pos + 1) + " is not supported.");
            }
            return e;
        }

        Expr ParseFunction()
        {
            string name = Cur.Text.ToUpperInvariant();
            if (!Functions.Contains(name))
                throw Err("Parser: The function '" + Cur.Text + "' at position " + (Cur.Pos + 1) + " is not supported.");
            p += 2;
            Expr r;
            Expr set = ParseExpr();
            switch (name)
            {
                case "ADDCALCULATEDMEMBERS":   // no calculated members exist: the set itself
                    r = c => AsSet(set(c));
                    break;
                case "FILTER":
                    {
                        Expect(",");
                        NumExpr a = ParseNum();
                        string op = Cur.Kind == K.Sym && Ops.Contains(Cur.Text) ? Cur.Text : throw Syntax();
                        p++;
                        NumExpr b = ParseNum();
                        r = c => AsSet(set(c)).Where(m => Compare(a(c, m) ?? 0, op, b(c, m) ?? 0)).ToList();
                        break;
                    }
                case "TOPCOUNT":
                case "BOTTOMCOUNT":
                case "TOPSUM":
                    {
                        Expect(",");
                        NumExpr n = ParseNum();
                        NumExpr by = null;
                        if (Accept(",")) by = ParseNum();
                        r = c => Top(name, AsSet(set(c)), n(c, null) ?? 0, by, c);
                        break;
                    }
                default:   // DESCENDANTS(member, level)
                    {
                        Expect(",");
                        Expr level = ParseExpr();
                        r = c => Descendants(AsMember(set(c)), AsLevel(level(c)));
                        break;
                    }
            }
            Expect(")");
            return r;
        }

        // A number, or a measure evaluated for the member (empty = null).
        NumExpr ParseNum()
        {
            double sign = Accept("-") ? -1 : 1;
            if (sign > 0) Accept("+");
            if (Cur.Kind == K.Num)
            {
                double d;
                if (!double.TryParse(Cur.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw Syntax();
                p++;
                return (c, m) => sign * d;
            }
            List<Part> path = Path();
            return (c, m) =>
            {
                var mn = Resolve(path, c) as Node;
                if (mn == null || mn.Measure == null) throw Err("'" + Text(path) + "' is not a measure.");
                object v = Value(c, m == null ? new[] { mn } : new[] { m, mn });
                return v == null ? (double?)null : sign * (double)v;
            };
        }

        // ---- set functions ----
        static bool Compare(double a, string op, double b)
        {
            switch (op)
            {
                case ">": return a > b;
                case "<": return a < b;
                case ">=": return a >= b;
                case "<=": return a <= b;
                case "=": return a == b;
                default: return a != b;
            }
        }

        // Empty values count as 0; ties keep set order.
        static List<Node> Top(string fn, List<Node> set, double n, NumExpr by, Ctx c)
        {
            Func<Node, double> val = m => by == null ? 0 : by(c, m) ?? 0;
            if (fn == "BOTTOMCOUNT") return set.OrderBy(val).Take((int)n).ToList();
            var sorted = set.OrderByDescending(val).ToList();
            if (fn == "TOPCOUNT") return sorted.Take((int)n).ToList();
            var r = new List<Node>();
            double sum = 0;
            foreach (Node m in sorted)
            {
                if (sum >= n) break;
                r.Add(m);
                sum += val(m);
            }
            return r;
        }

        static List<Node> Descendants(Node m, Level l)
        {
            if (l.ParentHierarchy != m.Hier) throw Err("Descendants: the level " + l.UniqueName + " is not of the hierarchy of " + m.UniqueName + ".");
            return l.Members.Where(m.IsAncestorOrSelfOf).ToList();
        }

        static List<Node> Union(List<Expr> items, Ctx c)
        {
            var r = new List<Node>();
            foreach (Expr item in items)
                foreach (Node n in AsSet(item(c)))
                {
                    if (r.Count > 0 && r[0].Hier != n.Hier)
                        throw Err("Members belong to different hierarchies in the set: " + r[0].UniqueName + " and " + n.UniqueName + ".");
                    r.Add(n);
                }
            return r;
        }

        static string Name(object o)
        {
            if (o is Node) return ((Node)o).UniqueName;
            if (o is Level) return ((Level)o).UniqueName;
            if (o is Hierarchy) return ((Hierarchy)o).UniqueName;
            if (o is Dimension) return ((Dimension)o).UniqueName;
            return "a set";
        }

        static List<Node> AsSet(object o)
        {
            if (o is List<Node>) return (List<Node>)o;
            if (o is Node) return new List<Node> { (Node)o };
            if (o is Level) return new List<Node>(((Level)o).Members);
            if (o is Hierarchy) return new List<Node> { ((Hierarchy)o).All };
            throw Err(Name(o) + " is not a set.");
        }

        static List<Node> Members(object o)
        {
            if (o is Level) return new List<Node>(((Level)o).Members);
            throw Err(".MEMBERS is not supported on " + Name(o) + ".");
        }

        static Node AsMember(object o)
        {
            var set = o as List<Node>;
            if (set != null && set.Count == 1) return set[0];
            if (o is Node) return (Node)o;
            throw Err(Name(o) + " is not a member.");
        }

        static Level AsLevel(object o)
        {
            if (o is Level) return (Level)o;
            throw Err(Name(o) + " is not a level.");
        }

        // A named session set, measure, dimension, hierarchy, level or member.
        object Resolve(List<Part> path, Ctx c)
        {
            List<Node> set;
            if (path.Count == 1 && !path[0].Key && conn.SessionSets.TryGetValue(path[0].Text, out set)) return set;
            object cur = null;
            if (!path[0].Key && Eq(path[0].Text, "Measures"))
            {
                Measure m = path.Count == 2 && !path[1].Key ? c.Cube.Measures.Find(path[1].Text) : null;
                if (m != null) return m.Node;
            }
            else if (!path[0].Key) cur = c.Cube.Dimensions.Find(path[0].Text);
            for (int i = 1; i < path.Count && cur != null; i++) cur = Step(cur, path[i]);
            if (cur == null) throw Err("The member, level or set '" + Text(path) + "' was not found in the cube '" + c.Cube.Name + "'.");
            return cur;
        }

        static object Step(object cur, Part part)
        {
            Node n;
            var d = cur as Dimension;
            if (d != null) return part.Key ? null : d.Hierarchies.Find(part.Text);
            var h = cur as Hierarchy;
            if (h != null)
            {
                if (part.Key)
                {
                    foreach (Level l in h.Levels) if (l.ByKey.TryGetValue(part.Text, out n)) return n;
                    return null;
                }
                Level lv = h.Levels.Find(part.Text);
                if (lv != null) return lv;
                return Eq(part.Text, h.All.Name) ? h.All : h.All.Children.Find(x => Eq(x.Name, part.Text));
            }
            var lev = cur as Level;
            if (lev != null)
            {
                if (part.Key) return lev.ByKey.TryGetValue(part.Text, out n) ? n : null;
                return lev.Members.Find(x => Eq(x.Name, part.Text));
            }
            n = cur as Node;
            return n == null || part.Key ? null : n.Children.Find(x => Eq(x.Name, part.Text));
        }

        // ---- evaluation ----
        Result Eval(Select q)
        {
            Ctx c;
            if (q.Sub != null)
            {
                // Subselect: the subcube holds the facts under the members it selects, and on their
                // hierarchies only those members, their ancestors and descendants.
                Result r = Eval(q.Sub);
                c = new Ctx { Cube = r.Ctx.Cube, Facts = r.Ctx.Facts, Exists = new List<List<Node>>(r.Ctx.Exists) };
                foreach (List<Node> axis in r.Axes)
                    foreach (var g in axis.Where(n => n.Hier != null).GroupBy(n => n.Hier))
                    {
                        List<Node> sel = g.ToList();
                        c.Exists.Add(sel);
                        c.Facts = c.Facts.Where(f => sel.Any(n => n.Covers(f))).ToList();
                    }
            }
            else
            {
                CubeDef cube = conn.Cubes.Find(q.Cube);
                if (cube == null) throw Err("The cube '" + q.Cube + "' does not exist.");
                c = new Ctx { Cube = cube, Facts = cube.Facts };
            }
            c.Measure = c.Cube.Measures.Count > 0 ? c.Cube.Measures[0] : null;
            // Slicer: each set keeps the facts under any of its members; a measure sets the default measure.
            if (q.Where != null)
                foreach (Expr e in q.Where)
                {
                    List<Node> s = AsSet(e(c));
                    if (s.Count > 0 && s[0].Measure != null) c.Measure = s[0].Measure;
                    else c.Facts = c.Facts.Where(f => s.Any(n => n.Covers(f))).ToList();
                }
            List<Ax> axes = q.Axes.OrderBy(a => a.Num).ToList();
            for (int k = 0; k < axes.Count; k++)
                if (axes[k].Num != k) throw Err("The axes must be numbered 0, 1, 2 ... without gaps or repeats.");
            var lists = axes.Select(a => AsSet(a.Set(c)).Where(n => InSubcube(n, c)).ToList()).ToArray();
            object[] values = Cells(c, lists);
            if (axes.Any(a => a.NonEmpty))
            {
                // NON EMPTY: drop the positions whose cells with every position of the other axes are all empty.
                var used = lists.Select(l => new bool[l.Count]).ToArray();
                for (int o = 0; o < values.Length; o++)
                    if (values[o] != null)
                        for (int k = 0, rest = o; k < lists.Length; rest /= lists[k].Count, k++) used[k][rest % lists[k].Count] = true;
                int[][] keep = lists.Select((l, k) => Enumerable.Range(0, l.Count).Where(i => used[k][i] || !axes[k].NonEmpty).ToArray()).ToArray();
                var kept = new object[keep.Aggregate(1, (n, ix) => n * ix.Length)];
                for (int o = 0; o < kept.Length; o++)
                {
                    int old = 0;
                    for (int k = 0, rest = o, stride = 1; k < lists.Length; stride *= lists[k].Count, rest /= keep[k].Length, k++)
                        old += keep[k][rest % keep[k].Length] * stride;
                    kept[o] = values[old];
                }
                for (int k = 0; k < lists.Length; k++) lists[k] = keep[k].Select(i => lists[k][i]).ToList();
                values = kept;
            }
            return new Result { Ctx = c, Axes = lists, Values = values };
        }

        static bool InSubcube(Node n, Ctx c)
        {
            return n.Hier == null || c.Exists.All(g => g[0].Hier != n.Hier || g.Any(s => s.IsAncestorOrSelfOf(n) || n.IsAncestorOrSelfOf(s)));
        }

        // Cell ordinals with axis 0 running fastest.
        object[] Cells(Ctx c, List<Node>[] axes)
        {
            int total = 1;
            foreach (List<Node> a in axes) total *= a.Count;
            var values = new object[total];
            var tuple = new Node[axes.Length];
            for (int o = 0; o < total; o++)
            {
                for (int k = 0, rest = o; k < axes.Length; rest /= axes[k].Count, k++) tuple[k] = axes[k][rest % axes[k].Count];
                values[o] = Value(c, tuple);
            }
            return values;
        }

        static Measure MeasureOf(Ctx c, IList<Node> tuple)
        {
            Measure m = c.Measure;
            foreach (Node n in tuple) if (n.Measure != null) m = n.Measure;
            return m;
        }

        // The measure aggregated over the facts in scope under every member of the tuple; null when none.
        object Value(Ctx c, IList<Node> tuple)
        {
            check();
            Measure m = MeasureOf(c, tuple);
            if (m == null) return null;
            Node[] dims = tuple.Where(n => n.Measure == null && n.Depth > 0).ToArray();
            double acc = 0;
            int count = 0;
            foreach (Fact f in c.Facts)
            {
                double v = f.Values[m.Index];
                int i = 0;
                while (i < dims.Length && dims[i].Covers(f)) i++;
                if (i < dims.Length || double.IsNaN(v)) continue;
                if (m.Aggregator == "min") acc = count == 0 ? v : Math.Min(acc, v);
                else if (m.Aggregator == "max") acc = count == 0 ? v : Math.Max(acc, v);
                else if (m.Aggregator == "count") acc = count + 1;
                else acc += v;
                count++;
            }
            return count == 0 ? null : (object)acc;
        }

        static CellSet ToCellSet(Result r)
        {
            var cs = new CellSet();
            for (int k = 0; k < r.Axes.Length; k++) cs.Axes.Add(new Axis("Axis" + k, r.Axes[k]));
            var tuple = new Node[r.Axes.Length];
            for (int o = 0; o < r.Values.Length; o++)
            {
                for (int k = 0, rest = o; k < r.Axes.Length; rest /= r.Axes[k].Count, k++) tuple[k] = r.Axes[k][rest % r.Axes[k].Count];
                Measure m = MeasureOf(r.Ctx, tuple);
                cs.Cells.Add(new Cell(r.Values[o], m == null ? null : (string)m.Properties["DEFAULT_FORMAT_STRING"].Value));
            }
            return cs;
        }
    }
}
