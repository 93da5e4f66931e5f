// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel) for running the add-in on this
// machine, not Excel: a worksheet is a cell store (values, and the formats recorded per cell, per
// whole row and per whole column), row outline levels and hidden rows, conditional formats, sort,
// auto filter, and the window's split and freeze of the sheet. Ranges on it are live: inserting and
// deleting cells moves them, as in Excel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    internal struct Rect
    {
        public int R1, C1, R2, C2;
        public Rect(int r1, int c1, int r2, int c2)
        {
            R1 = Math.Min(r1, r2); R2 = Math.Max(r1, r2); C1 = Math.Min(c1, c2); C2 = Math.Max(c1, c2);
        }
        public bool AllCols => C1 == 1 && C2 == Worksheet.MaxCols;   // whole rows
        public bool AllRows => R1 == 1 && R2 == Worksheet.MaxRows;   // whole columns
        public long Count => (long)(R2 - R1 + 1) * (C2 - C1 + 1);
        public bool Has(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;
        public bool Meets(Rect b) => b.R1 <= R2 && b.R2 >= R1 && b.C1 <= C2 && b.C2 >= C1;
    }

    /// <summary>Formats of a cell, whole row or whole column, with Excel's defaults.</summary>
    internal class Fmt
    {
        public static readonly Fmt Default = new Fmt();
        public object NumberFormat = "General", HAlign = 1, Interior = 16777215;
        public object FontName = "Calibri", FontStyle = "Regular", FontColor = 0, FontSize = 11.0, Bold = false;
        public BorderFmt[] Borders = new BorderFmt[11];   // by XlBordersIndex 5..10
        public Fmt Clone()
        {
            Fmt f = (Fmt)MemberwiseClone();
            f.Borders = (BorderFmt[])Borders.Clone();
            return f;
        }
    }

    internal struct BorderFmt { public object LineStyle, Weight, Color; }

    internal class Cell { public object V; public Fmt F; }

    internal interface ICondition { Range AppliesTo { get; } }

    public class Worksheet
    {
        internal const int MaxRows = 1048576, MaxCols = 16384;
        internal readonly Workbook Book;
        internal Dictionary<long, Cell> cells = new Dictionary<long, Cell>();
        internal Dictionary<int, Fmt> rowFmt = new Dictionary<int, Fmt>(), colFmt = new Dictionary<int, Fmt>();
        internal Dictionary<int, int> levels = new Dictionary<int, int>();   // row outline depth, 0 = not grouped
        internal Dictionary<int, bool> hidden = new Dictionary<int, bool>();
        internal readonly List<ICondition> conditions = new List<ICondition>();
        readonly List<WeakReference<Range>> ranges = new List<WeakReference<Range>>();
        int prune = 1000;
        internal Range activeCell;
        internal int splitRow;
        internal bool freezePanes;
        string name;

        internal Worksheet(Workbook book, string name)
        {
            Book = book;
            this.name = name;
            Outline = new Outline(this);
            Sort = new Sort(this);
            activeCell = new Range(this, new Rect(1, 1, 1, 1));
        }

        public Application Application => Book.Application;
        public Outline Outline { get; }
        public Sort Sort { get; }
        public Range Cells => new Range(this, new Rect(1, 1, MaxRows, MaxCols));
        /// <summary>The auto filter set by Range.AutoFilter; AutoFilterMode = false removes it.</summary>
        public AutoFilter AutoFilter { get; internal set; }
        public bool AutoFilterMode { get { return AutoFilter != null; } set { if (!value) AutoFilter = null; } }

        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(@"\/?*[]:".ToCharArray()) >= 0
                    || Book.Sheets.Cast<Worksheet>().Any(s => s != this && string.Equals(s.name, value, StringComparison.OrdinalIgnoreCase)))
                    throw Range.Fail("You typed an invalid name for a sheet or the name is already taken.");
                name = value;
            }
        }

        /// <summary>The block from the first to the last cell holding a value (A1 when none).</summary>
        public Range UsedRange
        {
            get
            {
                // Only cells holding a value count here, so formatted but empty cells never widen
                // the block, unlike Excel, whose UsedRange also takes in cells that carry only
                // formatting.
                var used = cells.Where(kv => kv.Value.V != null).Select(kv => kv.Key).ToList();
                if (used.Count == 0) return new Range(this, new Rect(1, 1, 1, 1));
                return new Range(this, new Rect(used.Min(k => RowOf(k)), used.Min(k => ColOf(k)), used.Max(k => RowOf(k)), used.Max(k => ColOf(k))));
            }
        }

        /// <summary>An A1 address (areas split by ',' or the culture's list separator), or the block spanning two corners.</summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Rect[] a = Cell1 is Range ? ((Range)Cell1).Areas : Parse(Cell1.ToString());
            if (Range.Missing(Cell2)) return new Range(this, a);
            Rect x = a[0], y = Cell2 is Range ? ((Range)Cell2).Areas[0] : Parse(Cell2.ToString())[0];
            return new Range(this, new Rect(Math.Min(x.R1, y.R1), Math.Min(x.C1, y.C1), Math.Max(x.R2, y.R2), Math.Max(x.C2, y.C2)));
        }

        internal static Rect[] Parse(string address)
        {
            string[] parts = address.Split(new[] { ",", ";", CultureInfo.CurrentCulture.TextInfo.ListSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) throw Range.Fail("Bad address '" + address + "'");
            return parts.Select(p =>
            {
                string[] ends = p.Split(':');
                int r1, c1, r2, c2;
                Ref(ends[0], out r1, out c1);
                Ref(ends[ends.Length - 1], out r2, out c2);
                if (c1 == 0 && c2 == 0) { c1 = 1; c2 = MaxCols; }
                if (r1 == 0 && r2 == 0) { r1 = 1; r2 = MaxRows; }
                if (ends.Length > 2 || Math.Min(Math.Min(r1, r2), Math.Min(c1, c2)) < 1 || Math.Max(r1, r2) > MaxRows || Math.Max(c1, c2) > MaxCols)
                    throw Range.Fail("Bad address '" + address + "'");
                return new Rect(r1, c1, r2, c2);
            }).ToArray();
        }

        static void Ref(string s, out int r, out int c)
        {
            s = s.Replace("$", "").Trim().ToUpperInvariant();
            int i = 0;
            c = 0;
            while (i < s.Length && s[i] >= 'A' && s[i] <= 'Z' && c <= MaxCols) c = c * 26 + s[i++] - 'A' + 1;
            r = 0;
            if (i < s.Length && !int.TryParse(s.Substring(i), NumberStyles.None, CultureInfo.InvariantCulture, out r)) r = -1;
        }

        internal static string ColName(int c)
        {
            string s = "";
            for (; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s;
            return s;
        }

        #region cell store

        internal static long Key(int r, int c) => ((long)r << 16) | (uint)c;
        internal static int RowOf(long k) => (int)(k >> 16);
        internal static int ColOf(long k) => (int)(k & 0xFFFF);

        internal Cell Get(int r, int c)
        {
            Cell x;
            cells.TryGetValue(Key(r, c), out x);
            return x;
        }

        internal Cell Make(int r, int c)
        {
            Cell x;
            if (!cells.TryGetValue(Key(r, c), out x)) cells[Key(r, c)] = x = new Cell();
            return x;
        }

        internal object Value(int r, int c) => Get(r, c)?.V;

        internal void SetValue(int r, int c, object v)
        {
            if (v != null) Make(r, c).V = v;
            else if (Get(r, c) != null) { Get(r, c).V = null; Tidy(Key(r, c)); }
        }

        void Tidy(long k)
        {
            Cell x;
            if (cells.TryGetValue(k, out x) && x.V == null && x.F == null) cells.Remove(k);
        }

        /// <summary>The format that shows in a cell: its own, else its row's, else its column's.</summary>
        internal Fmt Eff(int r, int c)
        {
            Cell x = Get(r, c);
            Fmt f;
            return x != null && x.F != null ? x.F : rowFmt.TryGetValue(r, out f) || colFmt.TryGetValue(c, out f) ? f : Fmt.Default;
        }

        Fmt Own(int r, int c)
        {
            Cell x = Make(r, c);
            return x.F ?? (x.F = Eff(r, c).Clone());
        }

        internal int Level(int r)
        {
            int l;
            return levels.TryGetValue(r, out l) ? l : 0;
        }

        internal void SetHidden(int r, bool h)
        {
            if (h) hidden[r] = true; else hidden.Remove(r);
        }

        internal List<long> KeysIn(Rect a)
        {
            if (a.Count > cells.Count) return cells.Keys.Where(k => a.Has(RowOf(k), ColOf(k))).ToList();
            var l = new List<long>();
            for (int r = a.R1; r <= a.R2; r++)
                for (int c = a.C1; c <= a.C2; c++)
                    if (cells.ContainsKey(Key(r, c))) l.Add(Key(r, c));
            return l;
        }

        /// <summary>
        /// Sets a format on every cell of a; whole rows and columns keep it as a row/column format
        /// (set gets column 0 or row 0 then), and their crossings get it as cell formats.
        /// </summary>
        internal void SetFmt(Rect a, Action<Fmt, int, int> set)
        {
            if (!a.AllRows && !a.AllCols)
            {
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++) set(Own(r, c), r, c);
                return;
            }
            bool rows = !a.AllRows;   // a whole sheet counts as whole columns
            Dictionary<int, Fmt> own = rows ? rowFmt : colFmt, other = rows ? colFmt : rowFmt;
            int lo = rows ? a.R1 : a.C1, hi = rows ? a.R2 : a.C2;
            foreach (int o in other.Keys.ToList())
                for (int i = lo; i <= hi; i++) { if (rows) Own(i, o); else Own(o, i); }
            foreach (var kv in cells.ToList())
                if (kv.Value.F != null && a.Has(RowOf(kv.Key), ColOf(kv.Key))) set(kv.Value.F, RowOf(kv.Key), ColOf(kv.Key));
            for (int i = lo; i <= hi; i++)
            {
                Fmt f;
                if (!own.TryGetValue(i, out f)) own[i] = f = Fmt.Default.Clone();
                if (rows) set(f, i, 0); else set(f, 0, i);
            }
        }

        internal void ClearValues(Rect a)
        {
            foreach (long k in KeysIn(a)) { cells[k].V = null; Tidy(k); }
        }

        /// <summary>Drops the formats of a, and the conditional formats that touch it.</summary>
        internal void ClearFmt(Rect a)
        {
            foreach (long k in KeysIn(a)) { cells[k].F = null; Tidy(k); }
            if (a.AllCols) foreach (int r in rowFmt.Keys.Where(r => r >= a.R1 && r <= a.R2).ToList()) rowFmt.Remove(r);
            if (a.AllRows) foreach (int c in colFmt.Keys.Where(c => c >= a.C1 && c <= a.C2).ToList()) colFmt.Remove(c);
            conditions.RemoveAll(x => x.AppliesTo.Areas.Any(b => b.Meets(a)));
        }

        internal void Track(Range g)
        {
            ranges.Add(new WeakReference<Range>(g));
            if (ranges.Count > prune)
            {
                ranges.RemoveAll(w => { Range x; return !w.TryGetTarget(out x); });
                prune = 2 * ranges.Count + 1000;
            }
        }

        /// <summary>
        /// Moves the lines (rows when down, else columns) from line at on, of the cells whose other
        /// coordinate lies in lo..hi, by n; n &lt; 0 deletes -n lines from at. Whole lines carry
        /// their row/column formats and outline. Live ranges follow. Inserted lines take the
        /// formats (and the outline level) of the line before, as Excel's default CopyOrigin does.
        /// </summary>
        internal void Shift(bool down, int at, int n, int lo, int hi)
        {
            int max = down ? MaxRows : MaxCols, end = at - n - 1;
            Func<int, int> move = m => m < at ? m : n > 0 || m > end ? m + n : -1;
            var moved = new Dictionary<long, Cell>();
            foreach (var kv in cells)
            {
                int r = RowOf(kv.Key), c = ColOf(kv.Key), m = down ? r : c, o = down ? c : r;
                if (o >= lo && o <= hi) m = move(m);
                if (m >= 1 && m <= max) moved[down ? Key(m, o) : Key(o, m)] = kv.Value;
            }
            cells = moved;
            bool whole = lo == 1 && hi == (down ? MaxCols : MaxRows);
            if (whole && down)
            {
                rowFmt = ShiftKeys(rowFmt, move, max);
                levels = ShiftKeys(levels, move, max);
                hidden = ShiftKeys(hidden, move, max);
            }
            else if (whole) colFmt = ShiftKeys(colFmt, move, max);

            ranges.RemoveAll(w => { Range x; return !w.TryGetTarget(out x); });
            foreach (var w in ranges)
            {
                Range g;
                if (!w.TryGetTarget(out g)) continue;
                for (int i = 0; i < g.Areas.Length; i++)
                {
                    Rect a = g.Areas[i];
                    int o1 = down ? a.C1 : a.R1, o2 = down ? a.C2 : a.R2, m1 = down ? a.R1 : a.C1, m2 = down ? a.R2 : a.C2;
                    if (o1 < lo || o2 > hi || (m1 == 1 && m2 == max)) continue;
                    int x1 = move(m1), x2 = move(m2);
                    if (x1 < 0) x1 = at;        // its first lines were deleted
                    if (x2 < 0) x2 = at - 1;    // its last lines were deleted
                    x1 = Math.Min(x1, max);
                    x2 = Math.Min(Math.Max(x1, x2), max);   // wholly deleted: Excel would drop the Range
                    g.Areas[i] = down ? new Rect(x1, a.C1, x2, a.C2) : new Rect(a.R1, x1, a.R2, x2);
                }
            }

            if (n <= 0 || at == 1) return;
            foreach (var kv in cells.ToList())
            {
                int r = RowOf(kv.Key), c = ColOf(kv.Key), m = down ? r : c, o = down ? c : r;
                if (m == at - 1 && o >= lo && o <= hi && kv.Value.F != null)
                    for (int i = at; i < at + n && i <= max; i++) (down ? Make(i, o) : Make(o, i)).F = kv.Value.F.Clone();
            }
            if (!whole) return;
            Fmt f;
            int lv = Level(at - 1);
            for (int i = at; i < at + n && i <= max; i++)
            {
                if (down && rowFmt.TryGetValue(at - 1, out f)) rowFmt[i] = f.Clone();
                if (!down && colFmt.TryGetValue(at - 1, out f)) colFmt[i] = f.Clone();
                if (down && lv > 0) levels[i] = lv;
            }
        }

        static Dictionary<int, T> ShiftKeys<T>(Dictionary<int, T> d, Func<int, int> move, int max)
        {
            var x = new Dictionary<int, T>();
            foreach (var kv in d)
            {
                int m = move(kv.Key);
                if (m >= 1 && m <= max) x[m] = kv.Value;
            }
            return x;
        }

        #endregion
    }

    public class Outline
    {
        readonly Worksheet sheet;
        internal Outline(Worksheet sheet) { this.sheet = sheet; }

        public XlSummaryRow SummaryRow { get; set; } = XlSummaryRow.xlSummaryBelow;

        /// <summary>Shows the outline down to RowLevels: grouped rows deeper than that are hidden.</summary>
        public object ShowLevels(object RowLevels = null, object ColumnLevels = null)
        {
            // ColumnLevels is ignored and only row outline levels are applied, unlike Excel, which
            // also collapses or expands column groups to the given column level.
            if (Range.Missing(RowLevels)) return true;
            int n = Convert.ToInt32(RowLevels);
            foreach (var kv in sheet.levels.ToList()) sheet.SetHidden(kv.Key, kv.Value >= n);
            return true;
        }
    }

    public class AutoFilter
    {
        internal AutoFilter(Range range) { Range = range; }
        public Range Range { get; }
    }

    public class Sort
    {
        readonly Worksheet sheet;
        Range range;
        internal Sort(Worksheet sheet) { this.sheet = sheet; }

        public SortFields SortFields { get; } = new SortFields();
        public XlYesNoGuess Header { get; set; } = XlYesNoGuess.xlNo;
        public bool MatchCase { get; set; }
        public XlSortOrientation Orientation { get; set; } = XlSortOrientation.xlSortColumns;
        /// <summary>
        /// SortMethod is stored but Apply never reads it, unlike Excel, which uses it to choose the
        /// ordering of Chinese text.
        /// </summary>
        public XlSortMethod SortMethod { get; set; } = XlSortMethod.xlPinYin;
        public void SetRange(Range Rng) { range = Rng; }

        /// <summary>
        /// Sorts the rows of the range (top to bottom; left to right is not done) by the fields'
        /// key columns, stable, blanks last. xlGuess takes the first row as header when its key
        /// cell is text and the next one a number.
        /// </summary>
        public void Apply()
        {
            Rect a = range.Areas[0];
            var keys = SortFields.list.Where(f => f.Key.Column >= a.C1 && f.Key.Column <= a.C2).ToList();
            if (keys.Count == 0) return;
            int k0 = keys[0].Key.Column;
            if (Header == XlYesNoGuess.xlYes || Header == XlYesNoGuess.xlGuess && a.R2 > a.R1
                && sheet.Value(a.R1, k0) is string && sheet.Value(a.R1 + 1, k0) is double) a.R1++;
            int w = a.C2 - a.C1 + 1;
            var rows = Enumerable.Range(a.R1, a.R2 - a.R1 + 1).Select(r => Enumerable.Range(a.C1, w).Select(c => sheet.Get(r, c)).ToArray()).ToList();
            var cmp = Comparer<Cell[]>.Create((x, y) =>
            {
                foreach (SortField f in keys)
                {
                    int i = f.Key.Column - a.C1, d = Compare(x[i] == null ? null : x[i].V, y[i] == null ? null : y[i].V, f.Desc, MatchCase);
                    if (d != 0) return d;
                }
                return 0;
            });
            var sorted = rows.OrderBy(x => x, cmp).ToList();
            for (int i = 0; i < sorted.Count; i++)
                for (int j = 0; j < w; j++)
                {
                    long k = Worksheet.Key(a.R1 + i, a.C1 + j);
                    if (sorted[i][j] == null) sheet.cells.Remove(k); else sheet.cells[k] = sorted[i][j];
                }
        }

        static int Compare(object x, object y, bool desc, bool matchCase)
        {
            if (x == null || y == null) return (x == null ? 1 : 0) - (y == null ? 1 : 0);
            int rx = x is double ? 0 : x is string ? 1 : 2, ry = y is double ? 0 : y is string ? 1 : 2;
            int d = rx != ry ? rx.CompareTo(ry)
                : x is string ? string.Compare((string)x, (string)y, !matchCase, CultureInfo.CurrentCulture)
                : ((IComparable)x).CompareTo(y);
            return desc ? -d : d;
        }
    }

    public class SortFields
    {
        internal readonly List<SortField> list = new List<SortField>();
        public void Clear() { list.Clear(); }
        /// <summary>
        /// SortOn, CustomOrder and DataOption are ignored in this stub, so a field always sorts on
        /// cell values in plain ascending or descending order. Excel honours them, sorting by cell
        /// or font colour or icon, by a custom list, or with text treated as numbers.
        /// </summary>
        public SortField Add(Range Key, object SortOn = null, object Order = null, object CustomOrder = null, object DataOption = null)
        {
            var f = new SortField { Key = Key, Desc = !Range.Missing(Order) && Convert.ToInt32(Order) == (int)XlSortOrder.xlDescending };
            list.Add(f);
            return f;
        }
    }

    public class SortField
    {
        internal Range Key;
        internal bool Desc;
    }
}
