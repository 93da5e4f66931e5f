// Replaces UIComponents.XPPanelGroup of the third-party XP panel library: a scrolling container
// that stacks its XPPanels one under the other (8 px apart, as wide as the group) and re-stacks
// them when one collapses, expands, shows or hides. Other child controls keep their own places.
// The panels are stacked in their designed order (top to bottom at EndInit); panels added later go
// below. PanelGradient paints the background.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace UIComponents
{
    public class XPPanelGroup : Panel, ISupportInitialize
    {
        private const int Gap = 8;
        private List<XPPanel> panels = new List<XPPanel>();
        private bool initializing;
        private Stacker stacker;

        public XPPanelGroup()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw
                     | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            PanelGradient = new GradientColor();
        }

        public GradientColor PanelGradient { get; set; }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            panels = panels.OrderBy(p => p.Top).ToList();
            PerformLayout();
        }

        public override LayoutEngine LayoutEngine
        {
            get { return stacker ?? (stacker = new Stacker(base.LayoutEngine)); }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            XPPanel p = e.Control as XPPanel;
            if (p != null)
            {
                panels.Add(p);
                p.Dock = DockStyle.None;    // the group places its panels itself (and scrolls over them)
            }
            base.OnControlAdded(e);
            PerformLayout();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            XPPanel p = e.Control as XPPanel;
            if (p != null)
                panels.Remove(p);
            base.OnControlRemoved(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            AdjustFormScrollbars(AutoScroll);   // the scroll range after the panels moved
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            PerformLayout();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            XPPanel.Fill(e.Graphics, ClientRectangle, PanelGradient, LinearGradientMode.Vertical);
        }

        private void Stack()
        {
            if (initializing)
                return;
            int x = Gap + AutoScrollPosition.X, y = Gap + AutoScrollPosition.Y;
            int width = ClientSize.Width - 2 * Gap;
            if (VerticalScroll.Visible && ClientSize.Width == Width)    // Mono's client area includes the scroll bar
                width -= SystemInformation.VerticalScrollBarWidth;
            foreach (XPPanel p in panels)
            {
                // Before the group is shown every child reads as invisible, so all are placed.
                if (Visible && !p.Visible)
                    continue;
                p.SetBounds(x, y, width, p.Height);
                y += p.Height + Gap;
            }
        }

        // The default layout (anchors, docking) for all children, then the panels are stacked.
        private class Stacker : LayoutEngine
        {
            private readonly LayoutEngine inner;

            public Stacker(LayoutEngine inner)
            {
                this.inner = inner;
            }

            public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
            {
                bool result = inner.Layout(container, layoutEventArgs);
                ((XPPanelGroup)container).Stack();
                return result;
            }
        }
    }
}
