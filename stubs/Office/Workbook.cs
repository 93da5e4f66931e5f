// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel) for running the add-in on this
// machine, not Excel: workbooks and their sheets. A workbook is saved as a plain XML file of this
// stand-in's own: per sheet its name, cell values and row outline (levels, hidden rows), and the
// workbook's custom XML parts; formats are not kept. Open reads such a file back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks : IEnumerable
    {
        readonly Application app;
        internal readonly List<Workbook> list = new List<Workbook>();
        internal Workbook active;
        int made;

        internal Workbooks(Application app) { this.app = app; }

        public int Count => list.Count;
        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        /// <summary>A new workbook BookN with one sheet, made active.</summary>
        public Workbook Add(object Template = null)
        {
            var wb = new Workbook(app, "Book" + ++made);
            wb.Sheets.Add();
            list.Add(active = wb);
            return wb;
        }

        /// <summary>Reads a file written by Workbook.Save/SaveAs, makes it active and raises WorkbookOpen.</summary>
        public Workbook Open(string Filename)
        {
            string path = System.IO.Path.GetFullPath(Filename);
            var doc = new XmlDocument();
            doc.Load(path);
            var wb = new Workbook(app, System.IO.Path.GetFileName(path)) { path = path };
            foreach (XmlElement s in doc.DocumentElement.SelectNodes("Sheet"))
            {
                var sheet = new Worksheet(wb, s.GetAttribute("Name"));
                wb.Sheets.list.Add(sheet);
                foreach (XmlElement c in s.SelectNodes("C"))
                {
                    string t = c.GetAttribute("T");
                    object v = t == "n" ? double.Parse(c.InnerText, CultureInfo.InvariantCulture) : t == "b" ? (object)(c.InnerText == "1") : c.InnerText;
                    sheet.SetValue(int.Parse(c.GetAttribute("R")), int.Parse(c.GetAttribute("C")), v);
                }
                foreach (XmlElement r in s.SelectNodes("Row"))
                {
                    int n = int.Parse(r.GetAttribute("R")), level = int.Parse(r.GetAttribute("Level"));
                    if (level > 0) sheet.levels[n] = level;
                    sheet.SetHidden(n, r.GetAttribute("Hidden") == "1");
                }
            }
            foreach (XmlElement p in doc.DocumentElement.SelectNodes("Part")) wb.CustomXMLParts.Add(p.InnerText);
            if (wb.Sheets.Count == 0) throw Range.Fail("'" + Filename + "' holds no sheets");
            wb.activeSheet = wb.Sheets.list[0];
            list.Add(active = wb);
            app.Opened(wb);
            return wb;
        }
    }

    public class Workbook
    {
        internal Worksheet activeSheet;
        internal string path;
        string name;

        internal Workbook(Application app, string name)
        {
            Application = app;
            this.name = name;
            Sheets = new Sheets(this);
        }

        public Application Application { get; }
        public string Name => name;
        /// <summary>The file's full path once saved or opened, else the Name.</summary>
        public string FullName => path ?? name;
        public string Path => path == null ? "" : System.IO.Path.GetDirectoryName(path);
        public Sheets Sheets { get; }
        public IconSets IconSets { get; } = new IconSets();
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();

        /// <summary>Raises WorkbookBeforeSave (SaveAsUI false), then writes the file: to FullName, or Name.xml in the documents folder when never saved.</summary>
        public void Save()
        {
            if (Application.BeforeSave(this, false)) return;
            Write(path ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), name + ".xml"));
        }

        /// <summary>Raises WorkbookBeforeSave (SaveAsUI true), then writes the file and takes its name.</summary>
        public void SaveAs(string Filename)
        {
            if (Application.BeforeSave(this, true)) return;
            Write(System.IO.Path.GetFullPath(Filename));
        }

        void Write(string file)
        {
            var settings = new XmlWriterSettings { Indent = true };
            using (var w = XmlWriter.Create(file, settings))
            {
                w.WriteStartElement("Workbook");
                foreach (Worksheet s in Sheets.list)
                {
                    w.WriteStartElement("Sheet");
                    w.WriteAttributeString("Name", s.Name);
                    foreach (var kv in s.cells.Where(kv => kv.Value.V != null).OrderBy(kv => kv.Key))
                    {
                        object v = kv.Value.V;
                        w.WriteStartElement("C");
                        w.WriteAttributeString("R", Worksheet.RowOf(kv.Key).ToString());
                        w.WriteAttributeString("C", Worksheet.ColOf(kv.Key).ToString());
                        w.WriteAttributeString("T", v is double ? "n" : v is bool ? "b" : "s");
                        w.WriteString(v is double ? ((double)v).ToString("R", CultureInfo.InvariantCulture) : v is bool ? ((bool)v ? "1" : "0") : v.ToString());
                        w.WriteEndElement();
                    }
                    foreach (int r in s.levels.Keys.Union(s.hidden.Keys).OrderBy(r => r))
                    {
                        w.WriteStartElement("Row");
                        w.WriteAttributeString("R", r.ToString());
                        w.WriteAttributeString("Level", s.Level(r).ToString());
                        w.WriteAttributeString("Hidden", s.hidden.ContainsKey(r) ? "1" : "0");
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                foreach (CustomXMLPart p in CustomXMLParts) w.WriteElementString("Part", p.XML ?? "");
                w.WriteEndElement();
            }
            path = file;
            name = System.IO.Path.GetFileName(file);
        }

        /// <summary>Raises WorkbookBeforeClose; unless cancelled the workbook leaves Workbooks (unsaved changes are dropped).</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (Application.BeforeClose(this)) return;
            Workbooks books = Application.Workbooks;
            books.list.Remove(this);
            if (books.active == this) books.active = books.list.LastOrDefault();
        }
    }

    public class Sheets : IEnumerable
    {
        readonly Workbook book;
        internal readonly List<Worksheet> list = new List<Worksheet>();
        int made;

        internal Sheets(Workbook book) { this.book = book; }

        public int Count => list.Count;
        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        /// <summary>
        /// A new sheet SheetN, before Before, after After, else before the active sheet (as Excel).
        /// It becomes the active sheet; in the active workbook that raises SheetActivate.
        /// </summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            string name;
            do name = "Sheet" + ++made; while (list.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)));
            var sheet = new Worksheet(book, name);
            int at = Before is Worksheet ? list.IndexOf((Worksheet)Before) : After is Worksheet ? list.IndexOf((Worksheet)After) + 1
                : book.activeSheet == null ? list.Count : list.IndexOf(book.activeSheet);
            list.Insert(at, sheet);
            if (book.Application.ActiveWorkbook == book) book.Application.ActivateSheet(sheet);
            else book.activeSheet = sheet;
            return sheet;
        }
    }
}
