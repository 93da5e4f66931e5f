// Replaces UIComponents.ImageSet of the third-party XP panel library: the glyph images (loaded
// from the form's .resx) that XPPanel draws in its caption, and their size.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace UIComponents
{
    public class ImageSet : Component
    {
        private readonly List<Image> images = new List<Image>();

        public List<Image> Images { get { return images; } }
        public Size Size { get; set; }
        public Color TransparentColor { get; set; }
    }
}
