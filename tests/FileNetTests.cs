using System;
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
	public class FileNetTests : IDisposable
	{
		private const string XPDL = "http://www.wfmc.org/2004/XPDL2.0alpha";
		private const string FN = "http://www.filenet.com/ns/fnpe/2005/07/pe/schema/XPDLExtensions";

		/// <summary>FileNet is offered only where its engine is switched on, as in a FileNet build.</summary>
		public FileNetTests()
		{
			new GUIContext().DisplayFilenet = true;
		}

		public void Dispose()
		{
			new GUIContext().DisplayFilenet = false;
		}

		/// <summary>Answers the next file dialog (save or open) with this file, as a user picks it.</summary>
		private static void AnswerFile(Dialogs dialogs, string path)
		{
			dialogs.Answer(f => f.GetType().Name == "DialogForm", f =>
			{
				FileDialog dialog = (FileDialog)f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
				dialog.FileName = path;
				f.DialogResult = DialogResult.OK;
			});
		}

		private static string TempFile(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "FileNetTests");
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, name);
			File.Delete(path);
			return path;
		}

		private static XmlDocument Export(AddIn addIn, string path)
		{
			addIn.Dialogs.Answer<frmExtract>(f => f.DialogResult = DialogResult.OK);
			AnswerFile(addIn.Dialogs, path);
			addIn.Click("Lornerio.Export");
			Assert.True(File.Exists(path), string.Join("\n", addIn.Dialogs.Shown));
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}

		private static string Glued(Visio.Page page, Visio.Shape connector, string end)
		{
			return page.Connects.Cast<Visio.Connect>().Single(c => c.FromSheet == connector && c.FromCell.Name == end).ToSheet.Text;
		}

		private static XmlNamespaceManager Ns(XmlDocument doc)
		{
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("x", XPDL);
			ns.AddNamespace("fn", FN);
			return ns;
		}

		private static string Value(XmlDocument doc, string xpath)
		{
			XmlNode node = doc.SelectSingleNode(xpath, Ns(doc));
			return node == null ? null : node.Value;
		}

		/// <summary>The transitions of the file as "from activity>to activity" by name.</summary>
		private static string[] Transitions(XmlDocument doc)
		{
			return doc.SelectNodes("//x:WorkflowProcess/x:Transitions/x:Transition", Ns(doc)).Cast<XmlElement>()
				.Select(t => Value(doc, "//x:Activity[@Id='" + t.GetAttribute("From") + "']/@Name") + ">" + Value(doc, "//x:Activity[@Id='" + t.GetAttribute("To") + "']/@Name"))
				.ToArray();
		}

		[Fact]
		public void ExportWritesTheDrawingAsFileNetXpdl()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Assert.Equal("FileNet", new ExportContext().CurrentVendor);
				string path = TempFile("Process.xpdl");
				XmlDocument doc = Export(addIn, path);
				Assert.Equal("true", Value(doc, "//x:Activity[@Name='Begin']/@StartActivity"));
				Assert.Equal("2", Value(doc, "//x:Activity[@Name='Do work']/fn:Step/x:ModelAttributes/x:ModelAttribute[@Name='UI_StepType']/x:Value/@Val"));
				Assert.Equal("terminateProcess", Value(doc, "//x:Activity[@Name='Finish']/fn:CompoundStep/x:Instruction/@Action"));
				Assert.Equal(new[] { "Begin>Do work", "Do work>Finish" }, Transitions(doc));
			}
		}

		[Fact]
		public void ImportDrawsAnExportedFileBack()
		{
			string path = TempFile("RoundTrip.xpdl");
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Export(addIn, path);
			}
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				addIn.Dialogs.Answer<frmImportOptions>(f => f.AcceptButton.PerformClick());
				AnswerFile(addIn.Dialogs, path);
				addIn.Click("Lornerio.Import");
				Visio.Page page = addIn.App.ActivePage;
				Assert.Equal(new[] { "Start:Begin", "Task:Do work", "End:Finish" },
					page.Shapes.Cast<Visio.Shape>().Where(s => s.OneD == 0).Select(s => s.Master.NameU + ":" + s.Text));
				Assert.Equal(new[] { "Begin>Do work", "Do work>Finish" },
					page.Shapes.Cast<Visio.Shape>().Where(s => s.OneD != 0).Select(s => Glued(page, s, "BeginX") + ">" + Glued(page, s, "EndX")));
			}
		}
	}
}
