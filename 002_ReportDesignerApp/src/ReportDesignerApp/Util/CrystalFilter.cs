using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace ReportDesignerApp.Util
{
	/// <summary>
	/// Converts a Crystal report into the report definition that the report designer loads.
	/// </summary>
	internal static class CrystalFilter
	{
		/// <summary>
		/// Loads the report, writes its definition to xmlFileName and the import's messages to
		/// messagesFileName. With useRas the sections are read through the RAS client document.
		/// Failures propagate to the caller.
		/// </summary>
		public static void DoImport(string rptFileName, string xmlFileName, string messagesFileName, bool useRas)
		{
			var doc = new ReportDocument();
			doc.Load(rptFileName);

			var groupCount = doc.DataDefinition.Groups.Count;
			var sections = new List<KeyValuePair<int, Section>>();
			var ordinals = new Dictionary<AreaSectionKind, int>();
			if (useRas)
			{
				// An area is one unit of its kind: all its sections share one group number.
				foreach (var area in doc.ReportClientDocument.ReportDefController.ReportDefinition.Areas)
				{
					var type = SectionType(area.Kind, NextOrdinal(ordinals, area.Kind), groupCount);
					foreach (Section section in area.Sections)
						sections.Add(new KeyValuePair<int, Section>(type, section));
				}
			}
			else
			{
				// The flat list knows no areas: each group section is taken as the next group's,
				// and any beyond the number of groups stay with the innermost group.
				foreach (Section section in doc.ReportDefinition.Sections)
					sections.Add(new KeyValuePair<int, Section>(SectionType(section.Kind, NextOrdinal(ordinals, section.Kind), groupCount), section));
			}

			var messages = new ImportMessages();
			var xml = new XmlDocument();
			var report = Append(Append(xml, "Reports"), "Report");
			Append(report, "Name", Path.GetFileNameWithoutExtension(rptFileName));
			if (doc.Database.Tables.Count > 0)
				Append(Append(report, "DataSource"), "RecordSource", doc.Database.Tables[0].Name);

			var groups = Append(report, "Groups");
			for (int i = 0; i < groupCount; i++)
			{
				var group = Append(groups, "Group");
				Append(group, "Name", "Group" + (i + 1));
				Append(group, "GroupBy", doc.DataDefinition.Groups[i].ConditionField.Name);
			}

			var sectionsNode = Append(report, "Sections");
			var fields = Append(report, "Fields");
			var heights = new Dictionary<int, int>();
			var nodes = new Dictionary<int, XmlElement>();
			foreach (var pair in sections)
			{
				var type = pair.Key;
				var section = pair.Value;
				if (!nodes.ContainsKey(type))
				{
					var node = Append(sectionsNode, "Section");
					Append(node, "Name", section.Name);
					Append(node, "Type", type.ToString());
					Append(node, "Height", "0");
					Append(node, "Visible", "0");
					nodes[type] = node;
					heights[type] = 0;
				}

				// Sections of one kind and group are stacked: each next one starts below the others.
				var offset = heights[type];
				heights[type] = offset + section.Height;
				nodes[type]["Height"].InnerText = heights[type].ToString();
				if (!section.SectionFormat.EnableSuppress)
					nodes[type]["Visible"].InnerText = "-1";

				foreach (ReportObject obj in section.ReportObjects)
					AddField(fields, obj, type, offset, section, messages);
			}

			xml.Save(xmlFileName);
			messages.Save(messagesFileName);
		}

		/// <summary>
		/// Detail 0, report header 1, report footer 2, page header 3, page footer 4, group header k
		/// 3 + 2k and group footer k 4 + 2k, k being 1 for the outermost group. Group footers come
		/// innermost first, so the footers count down from the number of groups.
		/// </summary>
		internal static int SectionType(AreaSectionKind kind, int ordinal, int groupCount)
		{
			switch (kind)
			{
			case AreaSectionKind.ReportHeader: return 1;
			case AreaSectionKind.ReportFooter: return 2;
			case AreaSectionKind.PageHeader: return 3;
			case AreaSectionKind.PageFooter: return 4;
			case AreaSectionKind.GroupHeader: return 3 + 2 * Math.Max(1, Math.Min(ordinal + 1, groupCount));
			case AreaSectionKind.GroupFooter: return 4 + 2 * Math.Max(1, groupCount - ordinal);
			default: return 0;
			}
		}

		private static int NextOrdinal(Dictionary<AreaSectionKind, int> ordinals, AreaSectionKind kind)
		{
			int ordinal;
			ordinals.TryGetValue(kind, out ordinal);
			ordinals[kind] = ordinal + 1;
			return ordinal;
		}

		private static void AddField(XmlElement fields, ReportObject obj, int type, int offset, Section section, ImportMessages messages)
		{
			string text = null, flag = null, flagValue = "1";
			if (obj is TextObject)
				text = ((TextObject)obj).Text;
			else if (obj is FieldObject)
			{
				text = ((FieldObject)obj).DataSource.Name;
				flag = "Calculated";
				flagValue = "-1";
			}
			else if (obj is LineObject)
				flag = "LineSlant";
			else if (obj is BoxObject)
				flag = "BorderStyle";
			else
			{
				messages.Add(ImportMessageType.Warning, $"{obj.Kind} '{obj.Name}' in section '{section.Name}' was not imported.");
				return;
			}

			var field = Append(fields, "Field");
			Append(field, "Name", obj.Name);
			Append(field, "Section", type.ToString());
			if (text != null)
				Append(field, "Text", text);
			if (flag != null)
				Append(field, flag, flagValue);
			Append(field, "Left", obj.Left.ToString());
			Append(field, "Top", (obj.Top + offset).ToString());
			Append(field, "Width", obj.Width.ToString());
			Append(field, "Height", obj.Height.ToString());
		}

		private static XmlElement Append(XmlNode parent, string name, string text = null)
		{
			var element = (parent as XmlDocument ?? parent.OwnerDocument).CreateElement(name);
			if (text != null)
				element.InnerText = text;
			parent.AppendChild(element);
			return element;
		}
	}
}
