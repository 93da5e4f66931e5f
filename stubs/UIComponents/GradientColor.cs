// Replaces UIComponents.GradientColor of the third-party XP panel library: a start/end colour pair
// for the panels' gradients. It reads from and writes to "Start; End" (each colour as ColorConverter
// writes it, e.g. "White; 214, 223, 247"), so a .resx can hold it as a plain string.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace UIComponents
{
    [TypeConverter(typeof(GradientColorConverter))]
    public class GradientColor
    {
        public GradientColor() { }

        public GradientColor(Color start, Color end)
        {
            Start = start;
            End = end;
        }

        public Color Start { get; set; }
        public Color End { get; set; }

        public override string ToString()
        {
            ColorConverter cc = new ColorConverter();
            return cc.ConvertToInvariantString(Start) + "; " + cc.ConvertToInvariantString(End);
        }
    }

    // String to GradientColor; the way back is ToString.
    public class GradientColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            string[] parts = s.Split(';');
            if (parts.Length != 2)
                throw new FormatException("GradientColor expects \"Start; End\", got \"" + s + "\"");
            ColorConverter cc = new ColorConverter();
            return new GradientColor((Color)cc.ConvertFromInvariantString(parts[0].Trim()),
                                     (Color)cc.ConvertFromInvariantString(parts[1].Trim()));
        }
    }
}
