// STAND-IN for the Crystal Reports engine (CrystalDecisions.*), which no registry serves and which
// needs Windows. It holds only the members that CrystalFilter calls. In place of a binary .rpt file,
// ReportDocument.Load reads a small XML description of a report:
//
//   <Report>
//     <Table Name="Customers"/>                        one per database table, in order
//     <Group Field="Customers.Country"/>               one per group, outermost first
//     <Area Kind="GroupHeader">                        an AreaSectionKind name, in report order
//       <Section Name="GroupHeaderSection1" Height="400" Suppress="true">   heights and positions in twips
//         <TextObject Name="Text1" Left="0" Top="0" Width="2000" Height="300">text</TextObject>
//         <FieldObject Name="Field1" DataSource="Customers.Country" Left=".." Top=".." Width=".." Height=".."/>
//         <LineObject .../>  <BoxObject .../>  <PictureObject .../>  (any ReportObjectKind name)
//       </Section>
//     </Area>
//   </Report>
//
// A missing or malformed file throws, as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CrystalDecisions.ReportAppServer.ClientDoc;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Shared
{
	public enum AreaSectionKind { ReportHeader, PageHeader, GroupHeader, Detail, GroupFooter, PageFooter, ReportFooter }

	public enum ReportObjectKind { TextObject, FieldObject, LineObject, BoxObject, PictureObject, SubreportObject, ChartObject }
}

namespace CrystalDecisions.CrystalReports.Engine
{
	public class ReportDocument
	{
		public ReportDefinition ReportDefinition { get; private set; }
		public Database Database { get; private set; }
		public DataDefinition DataDefinition { get; private set; }
		/// <summary>The in-process RAS client document over the same report.</summary>
		public ISCDReportClientDocument ReportClientDocument { get; private set; }

		public void Load(string fileName)
		{
			var report = XDocument.Load(fileName).Root;
			if (report == null || report.Name != "Report")
				throw new FormatException("Not a report description: " + fileName);

			Database = new Database { Tables = report.Elements("Table").Select(t => new Table { Name = Required(t, "Name") }).ToList() };
			DataDefinition = new DataDefinition
			{
				Groups = report.Elements("Group").Select(g => new Group { ConditionField = new FieldDefinition { Name = Required(g, "Field") } }).ToList()
			};
			var areas = report.Elements("Area").Select(ReadArea).ToList();
			ReportDefinition = new ReportDefinition { Sections = areas.SelectMany(a => a.Sections).ToList() };
			ReportClientDocument = new ISCDReportClientDocument { ReportDefController = new ReportDefController { ReportDefinition = new RasReportDefinition { Areas = areas } } };
		}

		private static Area ReadArea(XElement element)
		{
			var kind = (AreaSectionKind)Enum.Parse(typeof(AreaSectionKind), Required(element, "Kind"));
			return new Area
			{
				Kind = kind,
				Sections = element.Elements("Section").Select(s => new Section
				{
					Name = Required(s, "Name"),
					Kind = kind,
					Height = int.Parse(Required(s, "Height")),
					SectionFormat = new SectionFormat { EnableSuppress = (bool?)s.Attribute("Suppress") ?? false },
					ReportObjects = s.Elements().Select(ReadObject).ToList()
				}).ToList()
			};
		}

		private static ReportObject ReadObject(XElement element)
		{
			var kind = (ReportObjectKind)Enum.Parse(typeof(ReportObjectKind), element.Name.LocalName);
			ReportObject result;
			switch (kind)
			{
			case ReportObjectKind.TextObject: result = new TextObject { Text = element.Value }; break;
			case ReportObjectKind.FieldObject: result = new FieldObject { DataSource = new FieldDefinition { Name = Required(element, "DataSource") } }; break;
			case ReportObjectKind.LineObject: result = new LineObject(); break;
			case ReportObjectKind.BoxObject: result = new BoxObject(); break;
			default: result = new ReportObject(); break;
			}
			result.Kind = kind;
			result.Name = Required(element, "Name");
			result.Left = int.Parse(Required(element, "Left"));
			result.Top = int.Parse(Required(element, "Top"));
			result.Width = int.Parse(Required(element, "Width"));
			result.Height = int.Parse(Required(element, "Height"));
			return result;
		}

		private static string Required(XElement element, string name)
		{
			var attribute = element.Attribute(name);
			if (attribute == null)
				throw new FormatException($"<{element.Name}> has no {name}.");
			return attribute.Value;
		}
	}

	public class ReportDefinition { public List<Section> Sections { get; internal set; } }
	public class Database { public List<Table> Tables { get; internal set; } }
	public class Table { public string Name { get; internal set; } }
	public class DataDefinition { public List<Group> Groups { get; internal set; } }
	public class Group { public FieldDefinition ConditionField { get; internal set; } }
	public class FieldDefinition { public string Name { get; internal set; } }
	public class SectionFormat { public bool EnableSuppress { get; internal set; } }

	public class Section
	{
		public string Name { get; internal set; }
		public AreaSectionKind Kind { get; internal set; }
		public int Height { get; internal set; }
		public SectionFormat SectionFormat { get; internal set; }
		public List<ReportObject> ReportObjects { get; internal set; }
	}

	public class ReportObject
	{
		public string Name { get; internal set; }
		public ReportObjectKind Kind { get; internal set; }
		public int Left { get; internal set; }
		public int Top { get; internal set; }
		public int Width { get; internal set; }
		public int Height { get; internal set; }
	}

	public class TextObject : ReportObject { public string Text { get; internal set; } }
	public class FieldObject : ReportObject { public FieldDefinition DataSource { get; internal set; } }
	public class LineObject : ReportObject { }
	public class BoxObject : ReportObject { }
}

namespace CrystalDecisions.ReportAppServer.ClientDoc
{
	using CrystalDecisions.CrystalReports.Engine;

	// The RAS object model is reduced to its areas, which hand out the engine's own sections.
	public class ISCDReportClientDocument { public ReportDefController ReportDefController { get; internal set; } }
	public class ReportDefController { public RasReportDefinition ReportDefinition { get; internal set; } }
	public class RasReportDefinition { public List<Area> Areas { get; internal set; } }
	public class Area
	{
		public AreaSectionKind Kind { get; internal set; }
		public List<Section> Sections { get; internal set; }
	}
}
