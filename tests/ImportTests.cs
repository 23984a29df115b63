using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelveBex.Engine.Context;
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
				DateTime start = DateTime.Now.AddSeconds(-1);
				Import(addIn, "Process.xpdl");

				AssertProcessDrawn(addIn);
				string report = File.ReadAllText(Directory.GetFiles(Path.Combine(Installed(), "Reports"), "ImportReport*.html")
					.Single(f => File.GetLastWriteTime(f) >= start));
				Assert.Contains("Process.xpdl", report);
				Assert.Contains("<b>Shapes imported:</b> 3<br />", report);
				Assert.Contains("<b>Connections imported:</b> 2<br />", report);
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

		private static string Installed()
		{
			return Path.GetDirectoryName(typeof(Connect).Assembly.Location);
		}

		/// <summary>Clicks Import, accepts the import options and answers the open-file dialog with the file.</summary>
		private static void Import(AddIn addIn, string file)
		{
			addIn.Dialogs.Answer<frmImportOptions>(f => f.AcceptButton.PerformClick());
			addIn.Dialogs.Answer(f => f.GetType().Name == "DialogForm", f =>
			{
				FileDialog dialog = (FileDialog)f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
				dialog.FileName = AddIn.Data("Import/" + file);
				f.DialogResult = DialogResult.OK;
			});
			addIn.Click("Lornerio.Import");
		}
	}
}
