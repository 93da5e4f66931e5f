/*
 * Holds a snapshot of a cube member's caption, unique name, level depth, child count and All flag.
 * It is filled from an ADOMD member, from a cube field for a synthetic All member, or from another
 * instance. WriteXml and ReadXml round-trip these fields as text child elements of a MagicMember
 * element.
 */
using Adomd = Microsoft.AnalysisServices.AdomdClient;

namespace MagicCells 
{
    public class MagicMember 
    {
        public string Caption;
        public string UniqueName;
        public int LevelDepth;
        public long ChildCount;
        public bool All;

        //Constructor to create magic "All" member
        public MagicMember (string cube_field, string caption) 
        {
            Caption = caption;
            // For a cube field "[Dim].[Hier]" the unique name becomes "[Dim].[Hier].[All]". Depth
            // and child count are fixed at 1 rather than queried.
            UniqueName = cube_field + ".[All]";
            LevelDepth = 1;
            ChildCount = 1;
            All = true;
        }

        public MagicMember(Adomd.Member member)
        {
            Caption = member.Caption;
            UniqueName = member.UniqueName;
            LevelDepth = member.LevelDepth;
            // All keeps its default of false here.
            ChildCount = member.ChildCount;
        }

        public MagicMember()
        {
            All = false;
        }

        public void WriteXml(System.Xml.XmlWriter writer, string idattr)
        {
            writer.WriteStartElement("MagicMember");
            writer.WriteAttributeString("id", idattr);

            writer.WriteElementString("Caption", Caption);
            writer.WriteElementString("UniqueName", UniqueName);
            writer.WriteElementString("LevelDepth", LevelDepth.ToString());
            writer.WriteElementString("ChildCount", ChildCount.ToString());
            // bool.ToString writes "True" or "False", which bool.Parse in ReadXml accepts.
            writer.WriteElementString("All", All.ToString());
            
            writer.WriteEndElement();

        }

        public void ReadXml(System.Xml.XPath.XPathNavigator nav)
        {
            System.Xml.XPath.XPathNavigator node;

            // Names are looked up relative to nav, so nav must sit on the MagicMember element. A
            // missing child leaves that field's current value unchanged.
            node = nav.SelectSingleNode("Caption");
            if (node != null) Caption = node.Value;

            node = nav.SelectSingleNode("UniqueName");
            if (node != null) UniqueName = node.Value;
            node = nav.SelectSingleNode("LevelDepth");
            if (node != null) LevelDepth = node.ValueAsInt;
            node = nav.SelectSingleNode("ChildCount");
            if (node != null) ChildCount = node.ValueAsLong;
            node = nav.SelectSingleNode("All");
            if (node != null) All = bool.Parse(node.Value);
 
        }

        public void Copy(MagicMember srcmember)
        {
            // Copies all five fields from srcmember, so it must not be null.
            Caption = srcmember.Caption;
            UniqueName = srcmember.UniqueName;
            LevelDepth = srcmember.LevelDepth;
            ChildCount = srcmember.ChildCount;
            All = srcmember.All;
        }
    }
}
