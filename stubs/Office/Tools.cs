// Stand-in for the VSTO runtime (Microsoft.Office.Tools and friends) for running the add-in on this
// machine, not VSTO: the add-in base the host starts and stops, custom task panes (a pane holds a
// UserControl; the host docks the visible ones and listens to Changed / VisibleChanged), and the
// few other VSTO types the add-in's code names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    /// <summary>The add-in base: the host does `addIn.Start(app)` at load and `addIn.Stop()` at exit.</summary>
    public abstract class AddIn
    {
        public Microsoft.Office.Interop.Excel.Application Application { get; private set; }
        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();
        public event EventHandler Startup, Shutdown;

        protected virtual void Initialize() { }

        /// <summary>Sets Application, calls Initialize, raises Startup.</summary>
        public void Start(Microsoft.Office.Interop.Excel.Application application)
        {
            Application = application;
            Initialize();
            Startup?.Invoke(this, EventArgs.Empty);
        }

        public void Stop() { Shutdown?.Invoke(this, EventArgs.Empty); }
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>
    {
        readonly List<CustomTaskPane> list = new List<CustomTaskPane>();
        internal CustomTaskPaneCollection() { }

        /// <summary>Raised when a pane is added or removed.</summary>
        public event EventHandler Changed;
        public int Count => list.Count;
        public CustomTaskPane this[int Index] => list[Index];
        public IEnumerator<CustomTaskPane> GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>A new pane, hidden until Visible is set (as in VSTO).</summary>
        public CustomTaskPane Add(UserControl control, string title)
        {
            var pane = new CustomTaskPane(control, title);
            list.Add(pane);
            Changed?.Invoke(this, EventArgs.Empty);
            return pane;
        }

        public void Remove(CustomTaskPane customTaskPane)
        {
            if (list.Remove(customTaskPane)) Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class CustomTaskPane
    {
        bool visible;
        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
            Width = control.Width;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public int Width { get; set; }
        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>Host controls placed on a sheet; kept in the collection.</summary>
    public class ControlCollection
    {
        readonly List<Control> list = new List<Control>();

        public Label AddLabel(double left, double top, double width, double height, string name)
        {
            var label = new Label { Left = (int)left, Top = (int)top, Width = (int)width, Height = (int)height, Name = name };
            list.Add(label);
            return label;
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>Base of the generated ribbon collection; the add-in has no ribbons.</summary>
    public abstract class RibbonReadOnlyCollection
    {
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    // The add-in imports this namespace and uses nothing of it; this type only makes it exist.
    internal static class RuntimeNamespace
    {
    }
}
