using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelveBex.Engine.Attributes;
using TelveBex.Engine.Context;
using TelveBex.MappingUI;
using TelveBex.Reporting.HTML;
using TelveBex.VisioUI;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace TelveBex.Tests
{
	/// <summary>
	/// Import: the file is read into a new drawing made of the BPMN stencil's masters, its
	/// transitions glued as connectors, and the import report written.
	/// </summary>
	public class ImportTests
	{
		[Fact]
		public void XpdlImportDrawsTheProcessAndReportsIt()
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetXPDL2");
				addIn.Dialogs.Answer(f => f.Text == "Import Status", f => f.DialogResult = DialogResult.Yes);
				Import(addIn, "Process.xpdl");

				AssertProcessDrawn(addIn);
				string report = File.ReadAllText(Directory.GetFiles(AddIn.Install("Reports"), "ImportReport*.html")
					.OrderBy(File.GetLastWriteTime).Last());
				Assert.Contains("Process.xpdl", report);
				Assert.Contains("<b>Shapes imported:</b> 3<br />", report);
				Assert.Contains("<b>Connections imported:</b> 2<br />", report);

				// A shape whose mapping is not marked for import is listed as not imported.
				HtmlImportReport skipped = new HtmlImportReport();
				skipped.AddProcessNodeNotImported("Orders", "Widget", "Wrap the gift", "The mapping of the shape is not marked for import.");
				skipped.CreateReport();
				Assert.Contains("Wrap the gift", File.ReadAllText(AddIn.Install("Reports", skipped.ReportFileName)));
			}
		}

		[Fact]
		public void BpmnImportDrawsTheProcess()
		{
			GUIContext edition = new GUIContext();
			edition.DisplayBPMNv1 = true;
			try
			{
				using (AddIn addIn = new AddIn())
				{
					addIn.Click("Lornerio.SetBPMN1");
					Import(addIn, "Process.bpmn.xml");

					AssertProcessDrawn(addIn);
				}
			}
			finally
			{
				edition.DisplayBPMNv1 = false;
			}
		}

		/// <summary>
		/// Pools whose graphics info names no page are drawn on their processes' pages, and the
		/// transitions' names are the texts of their connectors.
		/// </summary>
		[Fact]
		public void XpdlImportDrawsPoolsWithoutAPageAndTheTransitionsNames()
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetXPDL2");
				Import(addIn, "Pools.xpdl");

				Assert.Equal(new[] { "Order:Order", "Ship:Ship" }, addIn.App.ActiveDocument.Pages.Cast<Visio.Page>()
					.SelectMany(p => p.Shapes.Cast<Visio.Shape>().Where(s => s.Master.NameU == "Pool (Horizontal)").Select(s => p.Name + ":" + s.Text)));
				Visio.Page page = addIn.App.ActiveDocument.Pages[1];
				Assert.Equal(new[] { "Received>Check order:yes", "Received>Done:no" },
					page.Shapes.Cast<Visio.Shape>().Where(s => s.OneD != 0).Select(s => Glued(page, s, "BeginX") + ">" + Glued(page, s, "EndX") + ":" + s.Text));
			}
		}

		/// <summary>
		/// Join gateways and an XOR of no XORType are drawn from the stencil's gateway masters with
		/// all their connections and target shapes, also after OK in the mapping form, and the
		/// drawing exports without asking which mapping a gateway takes.
		/// </summary>
		[Fact]
		public void BpmnImportDrawsJoinGateways()
		{
			GUIContext edition = new GUIContext();
			edition.DisplayBPMNv1 = true;
			try
			{
				using (AddIn addIn = new AddIn())
				{
					addIn.Click("Lornerio.SetXPDL2");
					addIn.Dialogs.Answer<frmTransformsn>(f => f.AcceptButton.PerformClick());
					addIn.Click("Lornerio.Mapping");
					addIn.Click("Lornerio.SetBPMN1");
					Import(addIn, "Gateways.bpmn.xml");

					Visio.Page page = addIn.App.ActivePage;
					List<Visio.Shape> shapes = page.Shapes.Cast<Visio.Shape>().ToList();
					Assert.Equal(new[] { "Start:Received", "Parallel AND:Split", "Task:Pack", "Task:Bill", "Parallel AND:Join",
						"Exclusive XOR (Data-Based):Paid?", "Exclusive XOR (Data-Based):Merge", "Inclusive OR:Any", "End:Done" },
						shapes.Where(s => s.OneD == 0).Select(s => s.Master.NameU + ":" + s.Text));
					Assert.Equal(new[] { "6d4ef17a", "c60df53f", "4acfa929", "1c5bb5ef" }, shapes.Where(s => new[] { "Join", "Paid?", "Merge", "Any" }.Contains(s.Text))
						.Select(s => (AttributesHelper.GetVelteviaPropertyValue(s, PropType.Attribute, AttributesHelper.PropTargetID) ?? "").Split('-')[0]));
					Assert.Equal(new[] { "Received>Split", "Split>Pack", "Split>Bill", "Pack>Join", "Bill>Join", "Join>Paid?", "Paid?>Merge", "Merge>Any", "Any>Done" },
						shapes.Where(s => s.OneD != 0).Select(s => Glued(page, s, "BeginX") + ">" + Glued(page, s, "EndX")));

					addIn.Click("Lornerio.SetXPDL2");
					addIn.Dialogs.Answer<frmExtract>(f => f.AcceptButton.PerformClick());
					addIn.Dialogs.AnswerFile(Path.Combine(Path.GetTempPath(), "Gateways.xpdl"));
					addIn.Click("Lornerio.Export");
					Assert.Contains(addIn.Dialogs.Shown, s => s.Contains("Result of the export: successful."));
					Assert.DoesNotContain(addIn.Dialogs.Shown, s => s.StartsWith("frmDefaultMapping"));
				}
			}
			finally
			{
				edition.DisplayBPMNv1 = false;
			}
		}

		/// <summary>
		/// An activity of no known kind becomes a task when the options ask for it; otherwise it is
		/// left out and the import fails, and a failed import's drawing is deleted when asked.
		/// </summary>
		[Theory]
		[InlineData(true, false, "successful", "Start:Received Task:Ask the customer End:Done")]
		[InlineData(false, false, "failed", "Start:Received End:Done")]
		[InlineData(false, true, "failed", null)]
		public void UnknownActivityFollowsTheImportOptions(bool convertUnknown, bool deletePartial, string status, string drawn)
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetXPDL2");
				addIn.Dialogs.Answer<frmImportOptions>(f =>
				{
					((CheckBox)f.Controls.Find("chkConvertUnknown", true)[0]).Checked = convertUnknown;
					((CheckBox)f.Controls.Find("chkDelPartialImp", true)[0]).Checked = deletePartial;
					f.AcceptButton.PerformClick();
				});
				addIn.Dialogs.AnswerFile(AddIn.Data("Import/Unknown.xpdl"));
				addIn.Click("Lornerio.Import");

				Assert.Contains(addIn.Dialogs.Shown, s => s.Contains("Result of the import: " + status + "."));
				Assert.Equal(drawn, addIn.App.ActivePage == null ? null
					: string.Join(" ", addIn.App.ActivePage.Shapes.Cast<Visio.Shape>().Where(s => s.OneD == 0).Select(s => s.Master.NameU + ":" + s.Text)));
			}
		}

		/// <summary>A new drawing holds Start -> Task -> End from the stencil's masters, glued.</summary>
		private static void AssertProcessDrawn(AddIn addIn)
		{
			Visio.Page page = addIn.App.ActivePage;
			Assert.NotEqual("Process.vdx", addIn.App.ActiveDocument.Name);
			List<Visio.Shape> shapes = page.Shapes.Cast<Visio.Shape>().ToList();
			Assert.Equal(new[] { "Start:Received", "Task:Check order", "End:Done" },
				shapes.Where(s => s.OneD == 0).Select(s => s.Master.NameU + ":" + s.Text));
			Assert.Contains("BPMN_U.vss", addIn.App.Documents.Cast<Visio.Document>().Select(d => d.Name));
			Assert.Equal(new[] { "Received>Check order", "Check order>Done" },
				shapes.Where(s => s.OneD != 0).Select(s => Glued(page, s, "BeginX") + ">" + Glued(page, s, "EndX")));
		}

		private static string Glued(Visio.Page page, Visio.Shape connector, string end)
		{
			return page.Connects.Cast<Visio.Connect>().Single(c => c.FromSheet == connector && c.FromCell.Name == end).ToSheet.Text;
		}

		/// <summary>Clicks Import, accepts the import options and opens the file.</summary>
		private static void Import(AddIn addIn, string file)
		{
			addIn.Dialogs.Answer<frmImportOptions>(f => f.AcceptButton.PerformClick());
			addIn.Dialogs.AnswerFile(AddIn.Data("Import/" + file));
			addIn.Click("Lornerio.Import");
		}

	}
}
