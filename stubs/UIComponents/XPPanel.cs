// Replaces UIComponents.XPPanel of the third-party XP panel library: a panel with a caption bar
// that collapses to the caption and expands again (click the caption, TogglePanelState or
// PanelState). Caption, font, gradients and text colours are painted plainly; the other look
// properties the designers set (corner type, curve radius, underline, image items) are kept.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UIComponents
{
    public enum XPPanelState
    {
        Expanded,
        Collapsed
    }

    public enum CornerType
    {
        None,
        Top,
        Bottom,
        All
    }

    // Which images of an ImageSet the caption shows (CollapsedGlyphs, ExpandedGlyphs, ImageItems).
    public class ImageItems
    {
        public ImageSet ImageSet { get; set; }
        public int Normal { get; set; }
        public int Highlight { get; set; }
        public int Pressed { get; set; }
    }

    public class PanelColors
    {
        public Color Foreground { get; set; }
        public Color Background { get; set; }
    }

    public class XPPanel : Panel
    {
        private XPPanelState state = XPPanelState.Expanded;
        private int expandedHeight;
        private string caption = "";
        private bool hot;
        private int lastHeight;

        public XPPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw
                     | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            CaptionGradient = new GradientColor(Color.White, Color.FromArgb(200, 213, 247));
            PanelGradient = new GradientColor(Color.FromArgb(214, 223, 247), Color.FromArgb(214, 223, 247));
            CaptionGradientMode = LinearGradientMode.Horizontal;
            PanelGradientMode = LinearGradientMode.Horizontal;
            CaptionCornerType = CornerType.Top;
            CaptionUnderline = Color.White;
            HorzAlignment = StringAlignment.Near;
            VertAlignment = StringAlignment.Center;
            CollapsedGlyphs = new ImageItems();
            ExpandedGlyphs = new ImageItems();
            ImageItems = new ImageItems();
            TextColors = new PanelColors();
            TextHighlightColors = new PanelColors();
        }

        // expandedHeight: the height of the expanded panel (the designed height).
        public XPPanel(int expandedHeight) : this()
        {
            Height = expandedHeight;
        }

        public event EventHandler PanelStateChange;

        public XPPanelState PanelState
        {
            get { return state; }
            set
            {
                if (state == value)
                    return;
                state = value;
                Height = expandedHeight;    // SetBoundsCore turns this into the height of the new state
                Invalidate();
                if (PanelStateChange != null)
                    PanelStateChange(this, EventArgs.Empty);
            }
        }

        public void TogglePanelState()
        {
            PanelState = state == XPPanelState.Expanded ? XPPanelState.Collapsed : XPPanelState.Expanded;
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? ""; Invalidate(); }
        }

        public GradientColor CaptionGradient { get; private set; }
        public GradientColor PanelGradient { get; private set; }
        public LinearGradientMode CaptionGradientMode { get; set; }
        public LinearGradientMode PanelGradientMode { get; set; }
        public CornerType CaptionCornerType { get; set; }
        public int CurveRadius { get; set; }
        public Color CaptionUnderline { get; set; }
        public StringAlignment HorzAlignment { get; set; }
        public StringAlignment VertAlignment { get; set; }
        public ImageItems CollapsedGlyphs { get; private set; }
        public ImageItems ExpandedGlyphs { get; private set; }
        public ImageItems ImageItems { get; private set; }
        public PanelColors TextColors { get; private set; }
        public PanelColors TextHighlightColors { get; private set; }

        // Height of the caption bar, which is all a collapsed panel shows.
        private int CaptionHeight
        {
            get { return Math.Max(33, Font.Height + 12); }
        }

        // The height of the expanded panel: as designed, or with AutoSize the caption plus what the
        // child controls need.
        private int ExpandedHeight
        {
            get
            {
                if (!AutoSize)
                    return expandedHeight;
                int h = CaptionHeight;
                foreach (Control c in Controls)
                    h = Math.Max(h, c.Dock == DockStyle.None ? c.Bottom
                        : CaptionHeight + c.GetPreferredSize(new Size(ClientSize.Width, 0)).Height);
                return h;
            }
        }

        private int WantedHeight
        {
            get { return state == XPPanelState.Collapsed ? CaptionHeight : ExpandedHeight; }
        }

        // The children are laid out (docked, anchored) below the caption in the expanded panel
        // whatever the state, so collapsing only hides them.
        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(0, CaptionHeight, ClientSize.Width, Math.Max(0, ExpandedHeight - CaptionHeight)); }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (state == XPPanelState.Expanded && !AutoSize)
                expandedHeight = height;
            else
                height = WantedHeight;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        // Form scaling while collapsed scales the height the panel expands to.
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            if (state == XPPanelState.Collapsed && (specified & BoundsSpecified.Height) != 0)
                expandedHeight = (int)Math.Round(expandedHeight * factor.Height);
            base.ScaleControl(factor, specified);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(Width, WantedHeight);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The group re-stacks its panels when one grows or shrinks.
            if (Parent != null && Height != lastHeight)
                Parent.PerformLayout(this, "Bounds");
            lastHeight = Height;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Height = Height;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (AutoSize && Height != WantedHeight)
                Height = WantedHeight;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetHot(e.Y < CaptionHeight);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHot(false);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left && e.Y < CaptionHeight)
                TogglePanelState();
        }

        private void SetHot(bool value)
        {
            if (hot == value)
                return;
            hot = value;
            Cursor = hot ? Cursors.Hand : Cursors.Default;
            Invalidate(new Rectangle(0, 0, Width, CaptionHeight));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int ch = CaptionHeight;
            Fill(g, new Rectangle(0, ch, Width, Height - ch), PanelGradient, PanelGradientMode);
            Fill(g, new Rectangle(0, 0, Width, ch), CaptionGradient, CaptionGradientMode);
            using (Pen pen = new Pen(CaptionUnderline))
                g.DrawLine(pen, 0, ch - 1, Width, ch - 1);

            // The glyph at the right: the image of the state's ImageItems, else a plain triangle.
            ImageItems glyphs = state == XPPanelState.Collapsed ? CollapsedGlyphs : ExpandedGlyphs;
            int index = hot ? glyphs.Highlight : glyphs.Normal;
            int right = Width - 6;
            Color text = (hot ? TextHighlightColors.Foreground : TextColors.Foreground);
            if (text.IsEmpty)
                text = ForeColor;
            if (glyphs.ImageSet != null && index >= 0 && index < glyphs.ImageSet.Images.Count)
            {
                Image img = glyphs.ImageSet.Images[index];
                right -= img.Width;
                g.DrawImage(img, right, (ch - img.Height) / 2, img.Width, img.Height);
            }
            else
            {
                right -= 10;
                int m = ch / 2;
                Point[] tri = state == XPPanelState.Collapsed
                    ? new[] { new Point(right, m - 3), new Point(right + 10, m - 3), new Point(right + 5, m + 3) }
                    : new[] { new Point(right, m + 3), new Point(right + 10, m + 3), new Point(right + 5, m - 3) };
                using (Brush b = new SolidBrush(text))
                    g.FillPolygon(b, tri);
            }

            using (Brush b = new SolidBrush(text))
            using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
            {
                sf.Alignment = HorzAlignment;
                sf.LineAlignment = VertAlignment;
                sf.Trimming = StringTrimming.EllipsisCharacter;
                g.DrawString(caption, Font, b, new RectangleF(6, 0, Math.Max(0, right - 12), ch), sf);
            }
            base.OnPaint(e);
        }

        internal static void Fill(Graphics g, Rectangle r, GradientColor c, LinearGradientMode mode)
        {
            if (r.Width <= 0 || r.Height <= 0 || (c.Start.IsEmpty && c.End.IsEmpty))
                return;
            using (LinearGradientBrush b = new LinearGradientBrush(r, c.Start, c.End, mode))
                g.FillRectangle(b, r);
        }
    }
}
