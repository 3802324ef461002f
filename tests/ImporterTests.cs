/*
 * Runs the importer's entry point end to end on XML report descriptions written to a per-test
 * temporary directory, then checks the exported report XML, the exit codes and the saved import
 * messages. The exit code is read from the process-wide Environment.ExitCode, so test
 * parallelization is turned off for the whole assembly, and both Run and Dispose reset the code to
 * 0. SectionType and ImportMessages are also tested directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CrystalDecisions.Shared;
using ReportDesignerApp.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class ImporterTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own directory named by a new GUID, so files written by
		/// different tests never share a path.
		/// </summary>
		private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		public void Dispose()
		{
			// Left at 0 so that a failure code from the last run does not become the exit code of
			// the test process.
			Environment.ExitCode = 0;
			Directory.Delete(_dir, true);
		}

		private string PathOf(string name) => Path.Combine(_dir, name);

		private static int Run(params string[] args)
		{
			// Reset first, so a code left by an earlier run is not read back if this run sets
			// none.
			Environment.ExitCode = 0;
			// Calls the importer's Main, which is static, so the target is null; the arguments go
			// in as its single string array parameter.
			typeof(CrystalFilter).Assembly.EntryPoint.Invoke(null, new object[] { args });
			return Environment.ExitCode;
		}

		private string WriteReport()
		{
			var rpt = PathOf("Sales.rpt");
			// Orders is the first table and Customers.Country the only group. The two Detail
			// sections of 300 and 200 twips are expected to come out as one section of 500. The
			// page header is suppressed, and the logo is a picture object.
			File.WriteAllText(rpt, @"<Report><Table Name='Orders'/><Table Name='Customers'/><Group Field='Customers.Country'/>
  <Area Kind='ReportHeader'><Section Name='RH' Height='600'><PictureObject Name='Logo' Left='0' Top='0' Width='10' Height='10'/></Section></Area>
  <Area Kind='PageHeader'><Section Name='PH' Height='300' Suppress='true'/></Area>
  <Area Kind='GroupHeader'><Section Name='GH' Height='400'><FieldObject Name='Country' DataSource='Customers.Country' Left='0' Top='50' Width='3000' Height='300'/></Section></Area>
  <Area Kind='Detail'><Section Name='D1' Height='300'><TextObject Name='Label' Left='0' Top='0' Width='2000' Height='300'>Amount</TextObject></Section>
    <Section Name='D2' Height='200'><LineObject Name='Rule' Left='0' Top='100' Width='6000' Height='0'/><BoxObject Name='Frame' Left='0' Top='0' Width='6000' Height='200'/></Section></Area>
  <Area Kind='GroupFooter'><Section Name='GF' Height='400'/></Area>
</Report>");
			return rpt;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void MainImportsTheReport(bool ras)
		{
			var args = new[] { WriteReport(), PathOf("out.xml"), PathOf("messages.xml") };
			// The same output is expected with and without the trailing /RAS switch.
			Assert.Equal(0, Run(ras ? args.Concat(new[] { "/RAS" }).ToArray() : args));

			var report = XDocument.Load(PathOf("out.xml")).Root.Element("Report");
			Assert.Equal("Sales", report.Element("Name").Value);
			Assert.Equal("Orders", report.Element("DataSource").Element("RecordSource").Value);
			Assert.Equal("Customers.Country", report.Element("Groups").Element("Group").Element("GroupBy").Value);
			var sections = report.Element("Sections").Elements().Select(s => s.Element("Type").Value + ":" + s.Element("Height").Value + ":" + s.Element("Visible").Value);
			// With one group the types read report header 1, page header 3, group header 5, detail
			// 0 and group footer 6. The suppressed page header is exported with Visible 0, every
			// other section with -1.
			Assert.Equal(new[] { "1:600:-1", "3:300:0", "5:400:-1", "0:500:-1", "6:400:-1" }, sections);
			var fields = report.Element("Fields").Elements().ToDictionary(f => f.Element("Name").Value);
			// A field bound to a data source is exported with Calculated set to -1.
			Assert.Equal("-1", fields["Country"].Element("Calculated").Value);
			Assert.Equal("Amount", fields["Label"].Element("Text").Value);
			// The line sits at 100 inside D2, which follows the 300 twips of D1 in the merged
			// detail section, so its top becomes 400.
			Assert.Equal("400", fields["Rule"].Element("Top").Value);
			Assert.Equal("1", fields["Rule"].Element("LineSlant").Value);
			Assert.Equal("1", fields["Frame"].Element("BorderStyle").Value);
			// The picture is not exported as a field; it gives rise to the single warning checked
			// below.
			Assert.False(fields.ContainsKey("Logo"));

			var messages = new ImportMessages();
			messages.Load(PathOf("messages.xml"));
			Assert.Equal(ImportMessageType.Warning, messages.Single().Type);
			Assert.Contains("Logo", messages.Single().Text);
		}

		[Fact]
		public void ExitCodes()
		{
			// Two arguments, or four without /RAS as the fourth, give exit code 1; the test above
			// runs with three, or with /RAS appended.
			Assert.Equal(1, Run("a.rpt", "b.xml"));
			Assert.Equal(1, Run("a", "b", "c", "d"));
			// A missing report file and a description whose Section lacks the required Height both
			// fail to load and give 2, and no output file is written.
			Assert.Equal(2, Run(PathOf("missing.rpt"), PathOf("out.xml"), PathOf("messages.xml")));
			File.WriteAllText(PathOf("bad.rpt"), "<Report><Area Kind='Detail'><Section Name='D'/></Area></Report>");
			Assert.Equal(2, Run(PathOf("bad.rpt"), PathOf("out.xml"), PathOf("messages.xml")));
			Assert.False(File.Exists(PathOf("out.xml")));
		}

		[Fact]
		public void GroupSectionsAreNumberedOutermostFirst()
		{
			// Headers run outermost first, footers innermost first; group sections past the
			// number of groups stay with the innermost one.
			Assert.Equal(new[] { 5, 7, 7 }, new[] { 0, 1, 2 }.Select(i => CrystalFilter.SectionType(AreaSectionKind.GroupHeader, i, 2)));
			// With two groups, headers get 5 and 7 and footers get 8 and 6, so footer index 0, the
			// innermost, is 8.
			Assert.Equal(new[] { 8, 6, 6 }, new[] { 0, 1, 2 }.Select(i => CrystalFilter.SectionType(AreaSectionKind.GroupFooter, i, 2)));
			// The other kinds map to the fixed numbers 0 to 4, with Detail as 0.
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, new[] { AreaSectionKind.Detail, AreaSectionKind.ReportHeader, AreaSectionKind.ReportFooter, AreaSectionKind.PageHeader, AreaSectionKind.PageFooter }
				.Select(k => CrystalFilter.SectionType(k, 0, 2)));
		}

		[Fact]
		public void MessagesSaveAndLoad()
		{
			var messages = new ImportMessages();
			// An empty collection saves no file at all.
			messages.Save(PathOf("none.xml"));
			Assert.False(File.Exists(PathOf("none.xml")));

			messages.Add(ImportMessageType.Error, "broken");
			messages.Add(ImportMessageType.Information, "fine");
			messages.Save(PathOf("m.xml"));
			var loaded = new ImportMessages();
			loaded.Load(PathOf("m.xml"));
			// Messages come back in the order they were added, each with its type.
			Assert.Equal(new[] { "Error:broken", "Information:fine" }, loaded.Select(m => m.Type + ":" + m.Text));
			// Loading a missing file does not throw; it empties the collection, dropping what the
			// earlier load read.
			loaded.Load(PathOf("missing.xml"));
			Assert.Empty(loaded);
		}
	}
}
