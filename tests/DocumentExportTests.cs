using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TelveBex.Engine.Context;
using TelveBex.Partner.Export;
using TelveBex.VisioUI;
using Xunit;

namespace TelveBex.Tests
{
	/// <summary>
	/// The document exports (RTF, CSV, MS Word) of tests/Data/Process.vdx: Start "Begin", Task
	/// "Do work" and End "Finish", joined by two flows. The exports number the elements, so the
	/// tests follow the flows by the numbers they find.
	/// </summary>
	public class DocumentExportTests : IDisposable
	{
		private readonly string output = Path.Combine(Path.GetTempPath(), "telvebex-documents-" + Guid.NewGuid().ToString("N"));

		public DocumentExportTests()
		{
			Directory.CreateDirectory(output);
		}

		public void Dispose()
		{
			Directory.Delete(output, true);
		}

		[Fact]
		public void RtfExportDescribesEachActivityAndTransition()
		{
			string file = Path.Combine(output, "Process.rtf");
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetRTF");
				Export(addIn, file, null);
			}

			string rtf = File.ReadAllText(file);
			Assert.StartsWith("{\\rtf1", rtf);
			Assert.Equal(rtf.Split('{').Length, rtf.Split('}').Length);
			string text = PlainText(rtf);
			Assert.Contains("Vendor: RTF", text);
			Find(text, "Package: Extract Process\nId: (\\d+)\n");
			Find(text, "Process: Page-1\nId: (\\d+)\n");
			string[] start = Find(text, "Activity Name: Start Event\\.(\\d+)\nId: \\1\nText: Begin\nDescription: Begin\nPerformer:\nEvent: StartEvent\nTrigger: None\nTransitions In:\nTransitions Out: (\\d+)\n");
			string[] task = Find(text, "Activity Name: Task\\.(\\d+)\nId: \\1\nText: Do work\nDescription: Do work\nPerformer:\nTransitions In: " + start[2] + "\nTransitions Out: (\\d+)\n");
			string[] end = Find(text, "Activity Name: End Event\\.(\\d+)\nId: \\1\nText: Finish\nDescription: Finish\nPerformer:\nEvent: EndEvent\nResult: None\nTransitions In: " + task[2] + "\nTransitions Out:\n");
			Find(text, "Transition Name: Sequence Flow\\." + start[2] + "\nId: " + start[2] + "\nConnects From: " + start[1] + "\nConnects To: " + task[1] + "\n");
			Find(text, "Transition Name: Sequence Flow\\." + task[2] + "\nId: " + task[2] + "\nConnects From: " + task[1] + "\nConnects To: " + end[1] + "\n");
		}

		/// <summary>
		/// Braces and backslashes of a shape's text are written as text, not as RTF markup that
		/// would break the document.
		/// </summary>
		[Fact]
		public void RtfExportWritesBracesAndBackslashesOfAShapesTextAsText()
		{
			string file = Path.Combine(output, "Braces.rtf");
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.App.ActivePage.Shapes.get_ItemFromID(2).Text = @"Do {work}\now";
				addIn.Click("Lornerio.SetRTF");
				Export(addIn, file, null);
			}

			string rtf = File.ReadAllText(file);
			Assert.Contains(@"Text: Do \{work\}\\now", rtf);
			Assert.Contains(@"Description: Do \{work\}\\now", rtf);
		}

		[Fact]
		public void CsvExportWritesOneFilePerKindOfRecord()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetCSV");
				Export(addIn, output, null);
			}

			Assert.Equal(new[] { "Activities.csv", "Packages.csv", "Processes.csv", "Transitions.csv" },
				Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n));
			string[] packages = File.ReadAllLines(Path.Combine(output, "Packages.csv"));
			Assert.Equal("Id,Name,Vendor,Created,Description,DateFormat", packages[0]);
			string[] package = Find(packages[1], "^(\\d+),\"Extract Process\",CSV,\"\\d{8}\",,");
			string[] processes = File.ReadAllLines(Path.Combine(output, "Processes.csv"));
			Assert.Equal("Id,Name,AccessLevel,ProcessType,Status,Created,Description,PackageId,IsActivitySet,ParentProcessId", processes[0]);
			Assert.Equal(2, processes.Length);
			string[] process = Find(processes[1], "^(\\d+),Page-1,PUBLIC,None,None,\"\\d{8}\",," + package[1] + ",\"False\",$");
			string[] activities = File.ReadAllLines(Path.Combine(output, "Activities.csv"));
			Assert.StartsWith("Id,Name,Text,Description,Performer,Event,Trigger,Result,ProcessId,ToolId,MappedName,", activities[0]);
			Assert.Equal(4, activities.Length);
			string[] start = Find(activities[1], "^(\\d+),\"Start Event\\.\\1\",Begin,Begin,,StartEvent,None,," + process[1] + ",");
			string[] task = Find(activities[2], "^(\\d+),Task\\.\\1,\"Do work\",\"Do work\",,,,," + process[1] + ",");
			string[] end = Find(activities[3], "^(\\d+),\"End Event\\.\\1\",Finish,Finish,,EndEvent,,None," + process[1] + ",");
			string[] transitions = File.ReadAllLines(Path.Combine(output, "Transitions.csv"));
			Assert.StartsWith("Id,Name,Text,From,To,Quantity,Description,ProcessId,", transitions[0]);
			Assert.Equal(3, transitions.Length);
			Find(transitions[1], "^(\\d+),\"Sequence Flow\\.\\1\",," + start[1] + "," + task[1] + ",1,," + process[1] + ",");
			Find(transitions[2], "^(\\d+),\"Sequence Flow\\.\\1\",," + task[1] + "," + end[1] + ",1,," + process[1] + ",");
		}

		/// <summary>
		/// The MS Word export fills the templates and shows its result; without its document
		/// definition it shows and reports its failure.
		/// </summary>
		[Fact]
		public void MSWordExportFillsTheTemplatesForTheProcessActivitiesAndTransitions()
		{
			string file = Path.Combine(output, "Process.doc");
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetMSWord");
				new VendorContext().DocumentDefinitionFile = "WordDocument.xml";
				Export(addIn, file, null);
				Assert.Contains(addIn.Dialogs.Shown, s => s.Contains("Result of the export: successful."));

				// Without its document definition the export writes no document; its result and
				// report tell why.
				new VendorContext().DocumentDefinitionFile = "Missing.xml";
				Application.RaiseIdle(EventArgs.Empty);	// Visio has finished the first export
				addIn.Dialogs.AnswerMessage(DialogResult.Yes);
				string[] opened = AddIn.Opened(() => Export(addIn, Path.Combine(output, "Missing.doc"), null));
				new VendorContext().DocumentDefinitionFile = "WordDocument.xml";
				Assert.Contains(addIn.Dialogs.Shown, s => s.EndsWith("Result of the export: failed. Open the report?"));
				Assert.Contains("Could not load Document definition file.", File.ReadAllText(opened.Single()));
			}

			string text = PlainText(File.ReadAllText(file));
			Assert.Contains("Package: Extract Process\nVendor: MSWord\nCreated: ", text);
			Assert.Contains("Process: Page-1\n", text);
			string[] first = Find(text, "Activity: Begin\nText: Begin\nIncoming transitions:\n\\(none\\) \\| \\(none\\) \\|\nOutgoing transitions:\n(\\d+) \\| Normal Flow \\|\n");
			string[] second = Find(text, "Activity: Do work\nText: Do work\nIncoming transitions:\n" + first[1] + " \\| Normal Flow \\|\nOutgoing transitions:\n(\\d+) \\| Normal Flow \\|\n");
			Find(text, "Activity: Finish\nText: Finish\nIncoming transitions:\n" + second[1] + " \\| Normal Flow \\|\nOutgoing transitions:\n\\(none\\) \\| \\(none\\) \\|\n");
			Find(text, "Transition: Normal Flow \\(" + first[1] + "\\)\n");
			Find(text, "Transition: Normal Flow \\(" + second[1] + "\\)\n");
		}

		/// <summary>
		/// The page and shape pictures of the template tokens PageImages and ActivityImage come from
		/// Visio's pictures through the OLE picture conversion and a picture file.
		/// </summary>
		[Fact]
		public void MSWordExportPutsPageAndShapePicturesInPlaceOfTheirTokens()
		{
			string file = Path.Combine(output, "Pictures.doc");
			File.Delete(AddIn.Install("Internal", "Templates", "temp.png"));
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetMSWord");
				VendorContext vendorContext = new VendorContext();
				vendorContext.DocumentDefinitionFile = @"..\..\Data\Documents\Pictures.xml";
				Export(addIn, file, null);
				vendorContext.DocumentDefinitionFile = "WordDocument.xml";
			}

			Assert.Equal("[picture]\nPage-1\nBegin: [picture]\nDo work: [picture]\nFinish: [picture]", PlainText(File.ReadAllText(file)));
		}

		/// <summary>
		/// A table cell of a template holding two fields gets both, not only the last, in each row.
		/// </summary>
		[Fact]
		public void MSWordExportFillsEveryFieldOfATableCell()
		{
			string file = Path.Combine(output, "Cell.doc");
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetMSWord");
				VendorContext vendorContext = new VendorContext();
				vendorContext.DocumentDefinitionFile = @"..\..\Data\Documents\TransitionCell.xml";
				Export(addIn, file, null);
				vendorContext.DocumentDefinitionFile = "WordDocument.xml";
			}

			Find(PlainText(File.ReadAllText(file)), "Begin:\n\\d+Normal Flow \\|\n");
		}

		/// <summary>
		/// Names given in the package and process prompts go into the files; a value holding the
		/// separator or quotes is quoted with its quotes doubled; files left by an earlier export
		/// are written anew.
		/// </summary>
		[Fact]
		public void CsvExportQuotesThePromptedNamesAndReplacesEarlierFiles()
		{
			File.WriteAllText(Path.Combine(output, "Packages.csv"), "Id,Name\r\n1,Earlier\r\n");
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetCSV");
				addIn.Dialogs.Answer<frmPackageInput>(f => { f.PackageName = "Orders, \"rush\""; OK(f); });
				addIn.Dialogs.Answer<frmProcessInput>(f => { f.ProcessName = "Receive order"; OK(f); });
				Export(addIn, output, f =>
				{
					((CheckBox)f.Controls.Find("chkPackage", true)[0]).Checked = true;
					((CheckBox)f.Controls.Find("chkProcess", true)[0]).Checked = true;
				});
				VendorContext vendorContext = new VendorContext();
				vendorContext.CK_ExportAnnotatePackage.BooleanValue = false;
				vendorContext.CK_ExportAnnotateProcess.BooleanValue = false;
			}

			string[] packages = File.ReadAllLines(Path.Combine(output, "Packages.csv"));
			Assert.Equal(2, packages.Length);
			Assert.Matches("^\\d+,\"Orders, \"\"rush\"\"\",CSV,", packages[1]);
			Assert.Matches("^\\d+,\"Receive order\",PUBLIC,", File.ReadAllLines(Path.Combine(output, "Processes.csv"))[1]);
		}

		/// <summary>
		/// Clicks Export, answers the export options with OK (after setting them) and the save
		/// dialog (file or folder) with the given path.
		/// </summary>
		private static void Export(AddIn addIn, string path, Action<frmExtract> options)
		{
			addIn.Dialogs.Answer<frmExtract>(f =>
			{
				if (options != null) options(f);
				OK(f);
			});
			addIn.Dialogs.AnswerFile(path);
			addIn.Click("Lornerio.Export");
		}

		/// <summary>The groups of the first match of pattern in text, which must match.</summary>
		private static string[] Find(string text, string pattern)
		{
			Match match = Regex.Match(text, pattern);
			Assert.True(match.Success, "No match for " + pattern + " in:\n" + text);
			return match.Groups.Cast<Group>().Select(g => g.Value).ToArray();
		}

		private static void OK(Form form)
		{
			((Button)form.AcceptButton).PerformClick();
		}

		/// <summary>
		/// The text of an RTF document, one line per paragraph or line break: table cells end with
		/// " |", pictures read "[picture]", field codes and formatting are left out.
		/// </summary>
		private static string PlainText(string rtf)
		{
			rtf = rtf.Replace("\r", "").Replace("\n", "");
			rtf = Regex.Replace(rtf, @"\{\\(fonttbl|colortbl|stylesheet)(\{[^{}]*\}|[^{}])*\}", "");
			rtf = Regex.Replace(rtf, @"\{\\(footerf?|header)(\{[^{}]*\}|[^{}])*\}", "");
			rtf = Regex.Replace(rtf, @"\{\\pict[^{}]*\}", "[picture]");
			rtf = Regex.Replace(rtf, @"\{\\\*\\fldinst[^{}]*\}", "");
			rtf = Regex.Replace(rtf, @"\\(par|line|row)(?![a-z]) ?", "\n");
			rtf = Regex.Replace(rtf, @"\\cell(?![a-z]) ?", " | ");
			rtf = Regex.Replace(rtf, @"\\[a-z]+-?\d* ?", "");
			rtf = rtf.Replace("{", "").Replace("}", "");
			return string.Join("\n", Array.FindAll(Array.ConvertAll(rtf.Split('\n'), l => l.Trim()), l => l.Length > 0));
		}
	}
}
