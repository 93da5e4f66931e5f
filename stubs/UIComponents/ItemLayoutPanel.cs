// Replaces UIComponents.ItemLayoutPanel of the third-party XP panel library: a panel that lays
// its child controls (the report links of a category) out one under the other, in the order they
// were added, and asks for the height they take (its AutoSize XPPanel grows to it).
using System.Drawing;
using System.Windows.Forms;

namespace UIComponents
{
    public class ItemLayoutPanel : Panel
    {
        private const int Gap = 4;
        private int arrangedHeight;

        // Places the visible children (all of them while the panel itself is not shown yet) and
        // returns the height they need.
        private int Arrange(bool place)
        {
            int y = Gap;
            foreach (Control c in Controls)
            {
                if (Visible && !c.Visible)
                    continue;
                if (place)
                    c.Location = new Point(2 * Gap, y);
                y += c.Height + Gap;
            }
            return y;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(Width, Arrange(false));
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int h = Arrange(true);
            if (AutoSize && Dock == DockStyle.None)
                Height = h;
            if (h != arrangedHeight && Parent != null)
            {
                arrangedHeight = h;
                Parent.PerformLayout(this, "Bounds");
            }
            arrangedHeight = h;
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            PerformLayout();
        }
    }
}
