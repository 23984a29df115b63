/*
 * xUnit tests that drive the add-in's buttons by id to check the Savvion export, the ALVERO
 * buttons, the Fujitsu import and the notices of engines without an export. Each test turns on an
 * engine with Edition, opens a drawing in an AddIn, clicks the engine's Set button and answers the
 * dialogs before the click that shows them. It then clicks Export or Import and checks the dialogs
 * shown, the file written or the drawn page. Savvion output is read back as XML by ExportSavvion,
 * and Zone fixes the time zone for one export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TelveBex.Engine.Context;
using TelveBex.VisioUI;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace TelveBex.Tests
{
	/// <summary>
	/// The engines that the add-in offers in other editions: Savvion, Fujitsu, ALVERO and those
	/// whose export is left out of this one.
	/// </summary>
	public class VendorExportTests
	{
		[Fact]
		public void SavvionExportWritesTheStepsAndLinksOfTheDrawing()
		{
			// On a machine in Mountain time, whose zone's letters are also format codes.
			XmlDocument spt;
			// Only the export runs inside the zone; the TZ value is restored before the asserts,
			// which read the file already written.
			using (new Zone("America/Denver"))
				spt = ExportSavvion("Process.vdx");

			// DocumentType is the DOCTYPE, which is still parsed even though ExportSavvion loads
			// with no resolver.
			Assert.Equal("Process", spt.DocumentType.Name);
			Assert.Equal(new[] { "Start:Start", "Task:Activity", "End:End" },
				Nodes(spt, "/Process/AtomicWS").Select(e => e.GetAttribute("name") + ":" + e.GetAttribute("template")));
			Assert.Equal(new[] { "Start>Task", "Task>End" },
				Nodes(spt, "/Process/Link").Select(e => e["Source"].InnerText + ">" + e["Target"].InnerText));
			Assert.Equal("Do work", spt.SelectSingleNode("/Process/AtomicWS[@name='Task']/Description").InnerText);
			// Both stamps must end in an all-capital zone abbreviation followed by a four-digit
			// year, so any lower-case or digit text in the zone part fails the match.
			foreach (string time in new[] { "/Process/TimeCreated", "/Process/History/Created" })
				Assert.Matches(@"^\w{3} \w{3} \d{2} \d{2}:\d{2}:\d{2} [A-Z]+ \d{4}$", spt.SelectSingleNode(time).InnerText);
		}

		[Fact]
		public void SavvionWritesGatewaysAfterAllStepsAndAnnotationsAsNotes()
		{
			XmlDocument spt = ExportSavvion("Vendors/Gateway.vdx");

			// An XPath union returns nodes in document order, so this shows the gateway element
			// follows all three steps.
			Assert.Equal(new[] { "AtomicWS", "AtomicWS", "AtomicWS", "ConnectorWS" },
				Nodes(spt, "/Process/AtomicWS | /Process/ConnectorWS").Select(e => e.Name));
			XmlElement gateway = (XmlElement)spt.SelectSingleNode("/Process/ConnectorWS");
			Assert.Equal("Decision", gateway.GetAttribute("template"));
			Assert.Equal("DecisionSplit", gateway["ConnectorType"].InnerText);
			Assert.Equal(3, spt.SelectNodes("/Process/Link").Count);
			XmlElement note = (XmlElement)spt.SelectSingleNode("/Process/Notes/Note");
			Assert.Equal("annotation", note.GetAttribute("shape"));
			Assert.EndsWith("Checked daily", note.InnerText);

			// A note linked with two steps is attached to the first; both links are written.
			spt = ExportSavvion("Vendors/Note.vdx");
			Assert.Equal("Task", ((XmlElement)spt.SelectSingleNode("/Process/Notes/Note")).GetAttribute("connectTo"));
			// Links are picked out by their Source text, so both links from the annotation are
			// counted even though the note is attached to a single step.
			Assert.Equal(2, spt.SelectNodes("/Process/Link[Source='Text Annotation']").Count);
		}

		[Fact]
		public void EnginesLeftOutOfThisEditionShowANoticeAndWriteNoFile()
		{
			// Each engine is paired with the text its notice must contain; two different wordings
			// are expected.
			var notices = new Dictionary<string, string>
			{
				{ "Adobe", "not included in this release" },
				{ "Appian", "not included in this release" },
				{ "Fujitsu", "not included in this release" },
				{ "Tibco", "not included in this release" },
				{ "TibcoStudio", "not included in this release" },
				{ "Global360", "not been implemented yet" },
				{ "Metastorm", "not been implemented yet" },
			};
			foreach (KeyValuePair<string, string> engine in notices)
			{
				// A fresh name for each engine, so a file left by an earlier pass cannot affect
				// the File.Exists check.
				string file = TempFile(".xpdl");
				using (new Edition(engine.Key))
				using (AddIn addIn = new AddIn("Process.vdx"))
				{
					addIn.Click("Lornerio.Set" + engine.Key);
					AnswerExtract(addIn);
					addIn.Dialogs.AnswerFile(file);
					// Cleared so the checks below see only what the Export click showed.
					addIn.Dialogs.Shown.Clear();
					addIn.Click("Lornerio.Export");

					Assert.Contains(addIn.Dialogs.Shown, s => s.StartsWith("MessageBoxForm") && s.Contains(engine.Value));
					Assert.DoesNotContain(addIn.Dialogs.Shown, s => s.StartsWith("DialogForm"));
					// The engine name is passed as the failure message to show which engine wrote
					// a file.
					Assert.False(File.Exists(file), engine.Key);
				}
			}
		}

		[Fact]
		public void AlveroHasItsOwnExportAndImportButtonsWhichWriteAndReadNothing()
		{
			string file = TempFile(".xml");
			using (new Edition("ALVERO"))
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetALVERO");
				Assert.False(addIn.Find("Lornerio.Export").Visible);
				Assert.True(addIn.Find("Lornerio.ExportALVERO").Visible);
				Assert.False(addIn.Find("Lornerio.Import").Visible);
				Assert.True(addIn.Find("Lornerio.ImportALVERO").Visible);

				AnswerExtract(addIn);
				addIn.Dialogs.Shown.Clear();
				addIn.Click("Lornerio.ExportALVERO");
				Assert.Contains(addIn.Dialogs.Shown, s => s.Contains("has not been included in this build"));

				// A minimal package gives the import something readable.
				File.WriteAllText(file, "<Package />");
				addIn.Dialogs.Answer<frmImportOptions>(f => f.DialogResult = DialogResult.OK);
				addIn.Dialogs.AnswerFile(file);
				// Counted before the click, so an unchanged count shows the import opened no new
				// document.
				int documents = addIn.App.Documents.Count;
				addIn.Dialogs.Shown.Clear();
				addIn.Click("Lornerio.ImportALVERO");
				Assert.Contains(addIn.Dialogs.Shown, s => s.StartsWith("DialogForm"));
				Assert.Equal(documents, addIn.App.Documents.Count);
			}
			File.Delete(file);
		}

		[Fact]
		public void FujitsuImportDrawsTheProcessOfTheFile()
		{
			using (new Edition("Fujitsu"))
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetFujitsu");
				addIn.Dialogs.Answer<frmImportOptions>(f => f.DialogResult = DialogResult.OK);
				addIn.Dialogs.AnswerFile(AddIn.Data("Vendors/Fujitsu.xpdl"));
				addIn.Click("Lornerio.Import");

				// Visio collections are 1-based, so this is the first page.
				Visio.Page page = (Visio.Page)addIn.App.ActiveDocument.Pages[1];
				List<Visio.Shape> shapes = page.Shapes.Cast<Visio.Shape>().ToList();
				Assert.Equal(new[] { "Start:Receive", "Task:Check", "Exclusive XOR (Data-Based):Valid?", "End:Done" },
					shapes.Where(s => s.OneD == 0).Select(s => s.Master.NameU + ":" + s.Text));
				Assert.Equal(3, shapes.Count(s => s.OneD != 0));
				// Six connects are expected for the three connectors, two for each.
				Assert.Equal(6, page.Connects.Count);
			}
		}

		#region Helpers

		/// <summary>Exports the drawing with the Savvion engine and reads the file written.</summary>
		private static XmlDocument ExportSavvion(string drawing)
		{
			string file = TempFile(".spt");
			using (new Edition("Savvion"))
			using (AddIn addIn = new AddIn(drawing))
			{
				addIn.Click("Lornerio.SetSavvion");
				AnswerExtract(addIn);
				addIn.Dialogs.AnswerFile(file);
				addIn.Click("Lornerio.Export");
			}
			// With no resolver, the DTD named in the DOCTYPE is not fetched.
			XmlDocument spt = new XmlDocument { XmlResolver = null };
			spt.Load(file);
			File.Delete(file);
			return spt;
		}

		private static IEnumerable<XmlElement> Nodes(XmlDocument document, string xpath)
		{
			// Cast throws if the XPath selects anything other than elements.
			return document.SelectNodes(xpath).Cast<XmlElement>();
		}

		private static string TempFile(string extension)
		{
			// The "N" format gives 32 hex digits with no hyphens, making a unique name in the temp
			// folder.
			return Path.Combine(Path.GetTempPath(), "telvebex-" + Guid.NewGuid().ToString("N") + extension);
		}

		/// <summary>Answers the export options with OK, as they stand.</summary>
		private static void AnswerExtract(AddIn addIn)
		{
			addIn.Dialogs.Answer<frmExtract>(f => f.DialogResult = DialogResult.OK);
		}

		/// <summary>
		/// The machine's time zone, while the object lives: the zone named by TZ, with the
		/// runtime's cached zones cleared.
		/// </summary>
		private sealed class Zone : IDisposable
		{
			/// <summary>
			/// Read when the object is built, before the constructor changes TZ; null if TZ was
			/// unset, and setting null later removes the variable.
			/// </summary>
			private readonly string before = Environment.GetEnvironmentVariable("TZ");

			public Zone(string name)
			{
				Set(name);
			}

			public void Dispose()
			{
				Set(before);
			}

			private static void Set(string name)
			{
				Environment.SetEnvironmentVariable("TZ", name);
				TimeZoneInfo.ClearCachedData();
				// The legacy TimeZone class keeps its own cached current zone in this private
				// static field; setting it to null makes it build a new one from the TZ just set.
				typeof(TimeZone).GetField("currentTimeZone", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
		}

		/// <summary>
		/// An edition of the add-in that offers this engine in its engine list, while the object
		/// lives (the add-in's engine switches are shared by all its instances).
		/// </summary>
		private sealed class Edition : IDisposable
		{
			private readonly PropertyInfo display;

			public Edition(string engine)
			{
				// The switch is a GUIContext property named "Display" plus the engine, so the
				// names passed in must match those properties exactly.
				display = typeof(GUIContext).GetProperty("Display" + engine);
				display.SetValue(new GUIContext(), true, null);
			}

			public void Dispose()
			{
				// Always turns the switch off, whatever its value was before.
				display.SetValue(new GUIContext(), false, null);
			}
		}

		#endregion
	}
}
