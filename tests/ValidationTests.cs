/*
 * Opens test drawings with the XML engine selected, clicks the validation menu items, and checks
 * either the HTML report each writes to the install folder's Reports directory or the dialogs
 * shown. ClickForReport empties that folder before the click, so exactly one report with the
 * expected name prefix must appear. It then checks that each table-of-contents link has its
 * heading, and flattens the page to single-spaced text so a row's cells can be matched as one
 * phrase. Dialogs records every dialog shown, and the failure messages, the summary check and the
 * no-drawing check read it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace TelveBex.Tests
{
	public class ValidationTests
	{
		/// <summary>The add-in with the drawing open and the XML engine (BPMN shapes and mapping) selected.</summary>
		private static AddIn Open(string drawing)
		{
			AddIn addIn = new AddIn(drawing);
			addIn.Click("Lornerio.SetXML");
			return addIn;
		}

		private static string ReportsFolder
		{
			get { return AddIn.Install("Reports"); }
		}

		/// <summary>Clicks the item and returns the text of the report it wrote whose name starts so.</summary>
		private static string ClickForReport(AddIn addIn, string tag, string report)
		{
			// Earlier reports are removed so that the one file found after the click is the one
			// just written; the folder need not exist yet.
			if (Directory.Exists(ReportsFolder))
			{
				foreach (string old in Directory.GetFiles(ReportsFolder)) File.Delete(old);
			}
			addIn.Click(tag);
			// If the click wrote nothing, or the folder was never made, the assertion fails and
			// lists the dialogs shown.
			string[] files = Directory.Exists(ReportsFolder) ? Directory.GetFiles(ReportsFolder, report + "*.html") : new string[0];
			Assert.True(files.Length == 1, report + " not written: " + string.Join("\n", addIn.Dialogs.Shown));
			string html = File.ReadAllText(files[0]);
			// Each table-of-contents link leads to the heading it names.
			foreach (Match link in Regex.Matches(html, "href=#(\\w+)>([^<]+)<"))
			{
				// For a link such as href=#sum>Summary<, the text after the tag holding name="sum"
				// must begin with Summary; IndexOf('>', anchor) + 1 skips the rest of that tag.
				int anchor = html.IndexOf("name=\"" + link.Groups[1].Value + "\"");
				Assert.True(anchor >= 0, "No anchor " + link.Groups[1].Value);
				Assert.StartsWith(link.Groups[2].Value, Text(html.Substring(html.IndexOf('>', anchor) + 1)).TrimStart());
			}
			return Text(html);
		}

		private static string Text(string html)
		{
			// Tags and &nbsp; become spaces and runs of whitespace collapse, so <td>End</td> then
			// a newline then <td>Finish</td> reads " End Finish ".
			return Regex.Replace(Regex.Replace(html, "<[^>]*>", " ").Replace("&nbsp;", " "), "\\s+", " ");
		}

		[Fact]
		public void ValidateBPMNReportsAStartWithAnIncomingAndAnEndWithAnOutgoingFlow()
		{
			using (AddIn addIn = Open("Validation/Loop.vdx"))
			{
				string report = ClickForReport(addIn, "Lornerio.ValidateBPMN", "ValidationBPMNReport");

				Assert.Contains("Status: failed", report);
				Assert.Contains("Shapes checked: 3", report);
				Assert.Contains("Shapes that failed a rule: 2", report);
				Assert.Contains("End End Finish Error An end event must not have outgoing sequence flows.", report);
				Assert.Contains("Start Start Begin Error A start event must not have incoming sequence flows.", report);
			}
		}

		[Fact]
		public void ValidateLinesListsTheFlowsNotGluedAtBothEnds()
		{
			using (AddIn addIn = Open("Validation/LooseLines.vdx"))
			{
				string report = ClickForReport(addIn, "Lornerio.ValidateLines", "ValidationConnectionReport");

				// Each table reads as its heading, then its column titles, then its rows; the word
				// none after the titles marks a table with no rows.
				Assert.Contains("Connections not glued at their end Connection name Connection text Shape text Severity Normal Flow Do work Warning", report);
				Assert.Contains("Connections not glued at their start Connection name Connection text Shape text Severity none", report);
				Assert.Contains("Connections glued at neither end Connection name Connection text Severity Normal Flow Warning", report);
			}
		}

		[Fact]
		public void ValidateMappingListsEachShapeWithItsEngineShape()
		{
			using (AddIn addIn = Open("Validation/Unmapped.vdx"))
			{
				string report = ClickForReport(addIn, "Lornerio.ValidateMapping", "ValidationLinesReport");

				Assert.Contains("Start Begin Start Event Shape", report);
				Assert.Contains("Task Do work Task Shape", report);
				Assert.Contains("End Finish End Event Shape", report);
				Assert.Contains("Normal Flow Sequence Flow Shape", report);
				Assert.Contains("Normal Flow.5 Sequence Flow Shape", report);
				// The shape made from no master has no mapping and no engine shape.
				Assert.DoesNotContain("Cloud", report);

				// With it alone on the page, nothing is mapped.
				for (int id = 1; id <= 5; id++) addIn.App.ActivePage.Shapes.get_ItemFromID(id).Delete();
				// Deleting shape IDs 1 to 5 leaves only the shape made from no master.
				report = ClickForReport(addIn, "Lornerio.ValidateMapping", "ValidationLinesReport");
				Assert.Contains("No shape or text of the drawing is mapped to an engine shape.", report);
				Assert.DoesNotContain("Cloud", report);
			}
		}

		[Theory]
		[InlineData("Process.vdx", "successful", "successful", "successful")]
		[InlineData("Validation/LooseLines.vdx", "failed", "successful", "successful")]
		[InlineData("Validation/Loop.vdx", "successful", "failed", "successful")]
		[InlineData("Validation/Unmapped.vdx", "successful", "successful", "failed")]
		public void ValidateAllSummarisesTheLineBPMNAndMappingChecks(string drawing, string lines, string bpmn, string mapping)
		{
			using (AddIn addIn = Open(drawing))
			{
				// Queues Yes for the message box the run shows; without it, the box would be
				// closed with Cancel.
				addIn.Dialogs.AnswerMessage(DialogResult.Yes);
				string report = ClickForReport(addIn, "Lornerio.ValidateAll", "ValidationAllReport");

				// The message lists the checks in this order, one per line, so Loop.vdx gives " -
				// Line validation: successful\n - BPMN validation: failed\n - Mapping validation:
				// successful\n".
				string results = " - Line validation: " + lines + "\n - BPMN validation: " + bpmn + "\n - Mapping validation: " + mapping + "\n";
				Assert.Contains(addIn.Dialogs.Shown, s => s.Contains("Validation results") && s.Contains(results));
				Assert.Contains("Summary Line validation Status: " + lines + " BPMN validation Status: " + bpmn, report);
				Assert.Contains("Mapping validation Status: " + mapping, report);
			}
		}

		[Fact]
		public void ValidatingWithoutADrawingWarns()
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.ValidateAll");
				addIn.Click("Lornerio.ValidateBPMN");
				addIn.Click("Lornerio.ValidateLines");

				// Only the last three dialogs are compared, one per click and in click order.
				string[] shown = addIn.Dialogs.Shown.Skip(addIn.Dialogs.Shown.Count - 3).ToArray();
				Assert.EndsWith("Open a drawing before validating.", shown[0]);
				Assert.EndsWith("Open a drawing before exporting.", shown[1]);
				Assert.EndsWith("Open a drawing before editing the mapping.", shown[2]);
			}
		}
	}
}
