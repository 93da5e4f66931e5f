// Stand-in for Office's shared library (Microsoft.Office.Core, office.dll) for running the add-in
// on this machine, not Office: command bars (the host shows the "Cell" bar as the cell's context
// menu; a button's Execute fires its Click) and a workbook's custom XML parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton = 1 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars
    {
        readonly Dictionary<string, CommandBar> bars;
        internal CommandBars(params string[] names) { bars = names.ToDictionary(n => n, n => new CommandBar(), StringComparer.OrdinalIgnoreCase); }

        public CommandBar this[object Index]
        {
            get
            {
                CommandBar bar;
                if (!bars.TryGetValue(Index.ToString(), out bar)) throw new ArgumentException("No command bar '" + Index + "'");
                return bar;
            }
        }
    }

    public class CommandBar
    {
        internal CommandBar() { Controls = new CommandBarControls(); }
        public CommandBarControls Controls { get; }
    }

    public class CommandBarControls : IEnumerable
    {
        internal readonly List<CommandBarControl> list = new List<CommandBarControl>();

        public int Count => list.Count;
        /// <summary>By 1-based position or by caption.</summary>
        public CommandBarControl this[object Index] => Index is string ? list.First(c => c.Caption == (string)Index) : list[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        /// <summary>A new button, at the end or before the 1-based position Before.</summary>
        public CommandBarControl Add(MsoControlType Type = MsoControlType.msoControlButton, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            var c = new CommandBarButton(this);
            int at = Before is int && (int)Before >= 1 && (int)Before <= list.Count ? (int)Before - 1 : list.Count;
            list.Insert(at, c);
            return c;
        }
    }

    public class CommandBarControl
    {
        readonly CommandBarControls owner;
        internal CommandBarControl(CommandBarControls owner) { this.owner = owner; }
        public string Caption { get; set; } = "";
        public string Tag { get; set; } = "";
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; } = true;
        public void Delete(object Temporary = null) { owner.list.Remove(this); }
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton(CommandBarControls owner) : base(owner) { }
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>Does what clicking the button does: fires Click.</summary>
        public void Execute()
        {
            bool cancel = false;
            Click?.Invoke(this, ref cancel);
        }
    }

    public class CustomXMLParts : IEnumerable
    {
        readonly List<CustomXMLPart> list;
        readonly CustomXMLParts owner;

        internal CustomXMLParts() { list = new List<CustomXMLPart>(); owner = this; }
        CustomXMLParts(CustomXMLParts owner, IEnumerable<CustomXMLPart> parts) { this.owner = owner; list = parts.ToList(); }

        public int Count => list.Count;
        public CustomXMLPart this[object Index] => list[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        /// <summary>A new part holding XML (which must be well formed); null makes an empty part.</summary>
        public CustomXMLPart Add(string XML = null, object SchemaCollection = null)
        {
            string ns = "";
            if (!string.IsNullOrEmpty(XML))
            {
                var doc = new XmlDocument();
                doc.LoadXml(XML);
                ns = doc.DocumentElement.NamespaceURI;
            }
            var part = new CustomXMLPart(owner, XML, ns);
            owner.list.Add(part);
            return part;
        }

        /// <summary>The parts whose root element is in that namespace (deleting one removes it from the workbook).</summary>
        public CustomXMLParts SelectByNamespace(string NamespaceURI) => new CustomXMLParts(owner, owner.list.Where(p => p.NamespaceURI == NamespaceURI));

        internal void Remove(CustomXMLPart part) { owner.list.Remove(part); }
    }

    public class CustomXMLPart
    {
        readonly CustomXMLParts owner;
        internal CustomXMLPart(CustomXMLParts owner, string xml, string ns) { this.owner = owner; XML = xml; NamespaceURI = ns; }
        public string XML { get; }
        public string NamespaceURI { get; }
        public void Delete() { owner.Remove(this); }
    }
}
