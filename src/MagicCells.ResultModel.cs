using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Office.Interop.Excel;
using Adomd = Microsoft.AnalysisServices.AdomdClient;

namespace MagicCells
{
	public partial class MagicCells
	{
		#region MagicCell
		/// <summary>
		/// Copy of one ADOMD cell, kept after the cell set is gone.
		/// </summary>
		public class MagicCell
		{
			public object Value;
			public string FormattedValue;

			public MagicCell()
			{
			}

			public MagicCell(Adomd.Cell cell)
			{
				Value = cell.Value;
				FormattedValue = cell.FormattedValue;
			}

			/// <summary>
			/// The value keeps its type in the Type attribute and is written culture-invariant;
			/// a null value or formatted value is left out.
			/// </summary>
			public void WriteXml(XmlWriter writer)
			{
				writer.WriteStartElement("MagicCell");
				if (Value != null)
				{
					writer.WriteStartElement("Value");
					writer.WriteAttributeString("Type", Value.GetType().FullName);
					writer.WriteString(Value is double ? ((double)Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(Value, CultureInfo.InvariantCulture));
					writer.WriteEndElement();
				}
				if (FormattedValue != null)
				{
					writer.WriteElementString("FormattedValue", FormattedValue);
				}
				writer.WriteEndElement();
			}

			public void ReadXml(XPathNavigator nav)
			{
				XPathNavigator navValue = nav.SelectSingleNode("Value");
				if (navValue != null)
				{
					Value = Convert.ChangeType(navValue.Value, Type.GetType(navValue.GetAttribute("Type", "")), CultureInfo.InvariantCulture);
				}
				FormattedValue = ReadText(nav, "FormattedValue");
			}
		}
		#endregion

		#region MagicNodeData
		/// <summary>
		/// The Tag of every member node of the report tree.
		/// </summary>
		public class MagicNodeData
		{
			public MagicMember memberDimension;
			public int magicRowNr;
			public int virtualLevel;
			public bool drilled;
			public bool nextto;
			public bool total;
			public Collection<MagicCell> cells = new Collection<MagicCell>();

			public MagicNodeData()
			{
			}

			public MagicNodeData(Adomd.Member member, MagicRow row)
			{
				memberDimension = new MagicMember(member);
				magicRowNr = row.nr;
			}

			/// <summary>
			/// The copy has its own member and cell list; the cells themselves are shared.
			/// </summary>
			public MagicNodeData Clone()
			{
				MagicNodeData data = (MagicNodeData)MemberwiseClone();
				data.memberDimension = new MagicMember();
				data.memberDimension.Copy(memberDimension);
				data.cells = new Collection<MagicCell>(new List<MagicCell>(cells));
				return data;
			}

			public void WriteXmlTreenode(XmlWriter writer)
			{
				writer.WriteStartElement("MagicNodeData");
				writer.WriteElementString("MagicRowNr", magicRowNr.ToString());
				writer.WriteElementString("VirtualLevel", virtualLevel.ToString());
				writer.WriteElementString("Drilled", drilled.ToString());
				writer.WriteElementString("Nextto", nextto.ToString());
				writer.WriteElementString("Total", total.ToString());
				memberDimension.WriteXml(writer, null);
				writer.WriteStartElement("Cells");
				foreach (MagicCell cell in cells)
				{
					cell.WriteXml(writer);
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			public void ReadXmlTreenode(XPathNavigator nav)
			{
				magicRowNr = int.Parse(ReadText(nav, "MagicRowNr"));
				virtualLevel = int.Parse(ReadText(nav, "VirtualLevel"));
				drilled = bool.Parse(ReadText(nav, "Drilled"));
				nextto = bool.Parse(ReadText(nav, "Nextto"));
				total = bool.Parse(ReadText(nav, "Total"));
				memberDimension = new MagicMember();
				memberDimension.ReadXml(nav.SelectSingleNode("MagicMember"));
				XPathNodeIterator iter = nav.Select("Cells/MagicCell");
				while (iter.MoveNext())
				{
					MagicCell cell = new MagicCell();
					cell.ReadXml(iter.Current);
					cells.Add(cell);
				}
			}
		}
		#endregion

		#region SessionQuery
		/// <summary>
		/// A CREATE SESSION SET (with the row it was built for) or CREATE SESSION MEMBER (with its
		/// filter text). The filter combo itself is not saved.
		/// </summary>
		public class SessionQuery
		{
			public string sessionName;
			public MagicRow magicRow;
			public FilterCombo magicFilter;
			public string createQuery;
			public string dropQuery;
			public string fmtFilter;

			public void WriteXml(XmlWriter writer, string id)
			{
				writer.WriteStartElement("SessionQuery");
				if (id != null)
				{
					writer.WriteAttributeString("ID", id);
				}
				writer.WriteElementString("SessionName", sessionName);
				writer.WriteElementString("CreateQuery", createQuery);
				writer.WriteElementString("DropQuery", dropQuery);
				if (fmtFilter != null)
				{
					writer.WriteElementString("FmtFilter", fmtFilter);
				}
				if (magicRow != null)
				{
					magicRow.WriteXml(writer, null);
				}
				writer.WriteEndElement();
			}

			public void ReadXml(XPathNavigator nav)
			{
				sessionName = ReadText(nav, "SessionName");
				createQuery = ReadText(nav, "CreateQuery");
				dropQuery = ReadText(nav, "DropQuery");
				fmtFilter = ReadText(nav, "FmtFilter");
				XPathNavigator navRow = nav.SelectSingleNode("MagicRow");
				if (navRow != null)
				{
					magicRow = new MagicRow();
					magicRow.ReadXml(navRow);
				}
			}
		}
		#endregion

		#region DrillQuery
		/// <summary>
		/// One drill-down, kept so Refresh can replay it; the tree node is found again by
		/// SearchNode and is not saved.
		/// </summary>
		public class DrillQuery
		{
			public string query;
			public MagicNodeData data;
			public int levelnr;
			public int r_index;
			public int c_index;
			public System.Windows.Forms.TreeNode node;
			public Range range;

			public DrillQuery()
			{
			}

			public DrillQuery(DrillQuery dq) : this(dq.query, dq.data, dq.levelnr, dq.r_index, dq.c_index, dq.range)
			{
				node = dq.node;
			}

			public DrillQuery(string query, MagicNodeData data, int levelnr, int r_index, int c_index, Range range)
			{
				this.query = query;
				this.data = data;
				this.levelnr = levelnr;
				this.r_index = r_index;
				this.c_index = c_index;
				this.range = range;
			}

			/// <summary>
			/// The range is written as its sheet's name and an Area; the Area is empty without a
			/// range.
			/// </summary>
			public void WriteXml(XmlWriter writer)
			{
				writer.WriteStartElement("DrillQuery");
				writer.WriteElementString("Query", query);
				writer.WriteElementString("Levelnr", levelnr.ToString());
				writer.WriteElementString("RIndex", r_index.ToString());
				writer.WriteElementString("CIndex", c_index.ToString());
				data.WriteXmlTreenode(writer);
				if (range != null)
				{
					writer.WriteElementString("Worksheet", range.Worksheet.Name);
				}
				WriteSingleRangeXml(writer, range);
				writer.WriteEndElement();
			}

			public void ReadXml(XPathNavigator nav)
			{
				query = ReadText(nav, "Query");
				levelnr = int.Parse(ReadText(nav, "Levelnr"));
				r_index = int.Parse(ReadText(nav, "RIndex"));
				c_index = int.Parse(ReadText(nav, "CIndex"));
				data = new MagicNodeData();
				data.ReadXmlTreenode(nav.SelectSingleNode("MagicNodeData"));
				string sheetName = ReadText(nav, "Worksheet");
				if (sheetName != null)
				{
					Worksheet sh = Globals.ThisAddIn.FindSheet(sheetName);
					if (sh != null) range = ReadSingleRangeXml(nav.SelectSingleNode("Area"), sh);
				}
			}
		}
		#endregion

		#region StandardItem
		/// <summary>
		/// The conditional-format standard of one (row level, measure) pair; dirty marks it for
		/// SetConditionalFormats. The icon set conditions are not saved or cloned.
		/// </summary>
		public class StandardItem
		{
			public string standard = "";
			public bool dirty;
			public Collection<IconSetCondition> isc;

			public object Clone()
			{
				StandardItem item = new StandardItem();
				item.standard = standard;
				item.dirty = dirty;
				return item;
			}

			public void WriteXml(XmlWriter writer)
			{
				writer.WriteStartElement("StandardItem");
				writer.WriteElementString("Standard", standard);
				writer.WriteElementString("Dirty", dirty.ToString());
				writer.WriteEndElement();
			}

			public void ReadXml(XPathNavigator nav)
			{
				standard = ReadText(nav, "Standard");
				dirty = bool.Parse(ReadText(nav, "Dirty"));
			}
		}
		#endregion

		#region LevelRangeInfo
		/// <summary>
		/// The sheet blocks of one row level. AddRange batches blocks into multi-area addresses
		/// under 255 characters, as MagicStyle.ApplyTo does; FlushRange closes the pending batch
		/// and BuildRanges turns the batches into ranges.
		/// </summary>
		public class LevelRangeInfo
		{
			public Collection<Range> ranges = new Collection<Range>();
			private StringCollection addresses = new StringCollection();
			private string pending = "";

			public void AddRange(int r1, int c1, int r2, int c2)
			{
				string fmt = FmtRange(r1, c1) + ":" + FmtRange(r2, c2);
				if (pending.Length + fmt.Length + 1 >= 255)
				{
					FlushRange();
				}
				if (pending.Length > 0)
				{
					fmt = CultureInfo.CurrentCulture.TextInfo.ListSeparator + fmt;
				}
				pending += fmt;
			}

			public void FlushRange()
			{
				if (pending.Length > 0)
				{
					addresses.Add(pending);
					pending = "";
				}
			}

			public void BuildRanges(Worksheet sheet)
			{
				foreach (string address in addresses)
				{
					ranges.Add(sheet.get_Range(address, Type.Missing));
				}
				addresses.Clear();
			}

			/// <summary>
			/// The blocks moved by the distance from src to dst, built on dst's sheet (the caller
			/// passes the source's sheet).
			/// </summary>
			public LevelRangeInfo Clone(Worksheet sheet, Range src, Range dst)
			{
				LevelRangeInfo lri = new LevelRangeInfo();
				int dr = dst.Row - src.Row;
				int dc = dst.Column - src.Column;
				foreach (Range r in ranges)
				{
					foreach (string area in r.get_Address(false, false, XlReferenceStyle.xlA1, Type.Missing, Type.Missing).Split(',', ';'))
					{
						string[] corners = area.Split(':');
						int r1 = 0, c1 = 0, r2 = 0, c2 = 0;
						FmtRange(corners[0], ref r1, ref c1);
						FmtRange(corners[corners.Length - 1], ref r2, ref c2);
						lri.AddRange(r1 + dr, c1 + dc, r2 + dr, c2 + dc);
					}
				}
				lri.FlushRange();
				lri.BuildRanges(dst.Worksheet);
				return lri;
			}

			public void WriteXml(XmlWriter writer)
			{
				writer.WriteStartElement("LevelRangeInfo");
				foreach (Range r in ranges)
				{
					WriteRangeXml(writer, r);
				}
				writer.WriteEndElement();
			}

			/// <summary>
			/// A range whose sheet is gone is dropped.
			/// </summary>
			public void ReadXml(XPathNavigator nav)
			{
				XPathNodeIterator iter = nav.Select("Range");
				while (iter.MoveNext())
				{
					Range r = ReadRangeXml(iter.Current);
					if (r != null) ranges.Add(r);
				}
			}
		}
		#endregion
	}
}
