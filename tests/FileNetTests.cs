using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TelveBex.AttributesUI;
using TelveBex.Engine.Context;
using TelveBex.VisioUI;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace TelveBex.Tests
{
	/// <summary>
	/// The FileNet engine: its export (FileNet XPDL), its import, the FileNet menu items, the
	/// validation that runs through the FileNet exporter and the renaming of FileNet pools.
	/// </summary>
	public class FileNetTests : IDisposable
	{
		private const string XPDL = "http://www.wfmc.org/2004/XPDL2.0alpha";
		private const string FN = "http://www.filenet.com/ns/fnpe/2005/07/pe/schema/XPDLExtensions";

		/// <summary>
		/// FileNet is offered where its engine is switched on, as in a FileNet edition.
		/// </summary>
		public FileNetTests()
		{
			new GUIContext().DisplayFilenet = true;
		}

		public void Dispose()
		{
			new GUIContext().DisplayFilenet = false;
		}

		/// <summary>
		/// Each shape becomes the FileNet step it is mapped to (start: launch step, task: general
		/// step, end: terminate instruction), and its pool the pool of the process; a flow takes
		/// its default mapping without asking.
		/// </summary>
		[Fact]
		public void ExportWritesTheDrawingAsFileNetSteps()
		{
			using (AddIn addIn = new AddIn("FileNet/Pool.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				XmlDocument doc = Export(addIn, TempFile("Pool.xpdl"));

				Assert.Equal(Value(doc, "//x:WorkflowProcess/@Id"), Value(doc, "//x:Pools/x:Pool[@Name='Orders']/@Process"));
				Assert.Equal("true", Value(doc, "//x:Activity[@Name='Begin']/@StartActivity"));
				Assert.Equal("2", Value(doc, "//x:Activity[@Name='Do work']/fn:Step/x:ModelAttributes/x:ModelAttribute[@Name='UI_StepType']/x:Value/@Val"));
				Assert.Equal("terminateProcess", Value(doc, "//x:Activity[@Name='Finish']/fn:CompoundStep/x:Instruction/@Action"));
				Assert.Equal(new[] { "Begin>Do work", "Do work>Finish" }, Transitions(doc));
				Assert.DoesNotContain(addIn.Dialogs.Shown, s => s.StartsWith("frmDefaultMapping"));
			}
		}

		/// <summary>A step's performer, set in FileNet's attribute form, becomes its performer and a participant role.</summary>
		[Fact]
		public void ExportMakesAStepsPerformerAParticipant()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				addIn.App.ActiveWindow.Select(addIn.App.ActivePage.Shapes.get_ItemFromID(2), 2);
				addIn.Dialogs.Answer<frmSpecificAttributes>(f =>
				{
					foreach (DataRowView attribute in (DataView)((DataGrid)f.Controls.Find("dgAttributes", true)[0]).DataSource)
					{
						if ("Performer".Equals(attribute["Name"])) attribute["Value"] = "Clerk";
					}
					((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
				});
				addIn.Click("ShapeContext");
				Application.RaiseIdle(EventArgs.Empty);

				XmlDocument doc = Export(addIn, TempFile("Performer.xpdl"));
				Assert.Equal("Clerk", Value(doc, "//x:Activity[@Name='Do work']/x:Performer/text()"));
				Assert.Equal("Clerk", Value(doc, "//x:Participants/x:Participant[x:ParticipantType/@Type='Role']/@Name"));
			}
		}

		/// <summary>
		/// An exported file imported back draws the same shapes, connected alike, at their sizes
		/// and at their places relative to each other, upright; its unnamed flows stay unnamed.
		/// </summary>
		[Fact]
		public void ImportDrawsAnExportedFileBack()
		{
			string path = TempFile("RoundTrip.xpdl");
			using (AddIn addIn = new AddIn("FileNet/Pool.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Export(addIn, path);
			}
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Import(addIn, path);

				Visio.Page page = addIn.App.ActivePage;
				Assert.Equal(new[] { "Pool (Horizontal):Orders", "Start:Begin", "Task:Do work", "End:Finish" },
					page.Shapes.Cast<Visio.Shape>().Where(s => s.OneD == 0).Select(s => s.Master.NameU + ":" + s.Text));
				Assert.Equal(new[] { "Begin>Do work", "Do work>Finish" },
					page.Shapes.Cast<Visio.Shape>().Where(s => s.OneD != 0).Select(s => Glued(page, s, "BeginX") + ">" + Glued(page, s, "EndX")));
				Assert.Equal(new[] { "", "" }, page.Shapes.Cast<Visio.Shape>().Where(s => s.OneD != 0).Select(s => s.Text));
				Visio.Shape start = page.Shapes.Cast<Visio.Shape>().Single(s => s.Text == "Begin");
				Visio.Shape task = page.Shapes.Cast<Visio.Shape>().Single(s => s.Text == "Do work");
				Visio.Shape end = page.Shapes.Cast<Visio.Shape>().Single(s => s.Text == "Finish");
				Assert.Equal(0.5, start.get_Cells("Width").ResultIU, 2);
				Assert.Equal(0.5, start.get_Cells("Height").ResultIU, 2);
				Assert.Equal(3, task.get_Cells("PinX").ResultIU - start.get_Cells("PinX").ResultIU, 2);
				Assert.Equal(0, task.get_Cells("PinY").ResultIU - start.get_Cells("PinY").ResultIU, 2);
				Assert.Equal(-1, end.get_Cells("PinY").ResultIU - start.get_Cells("PinY").ResultIU, 1);
			}
		}

		/// <summary>
		/// Conditional and default flows are drawn as the stencil's flows, named as in the file,
		/// and exported again as conditional and default transitions.
		/// </summary>
		[Fact]
		public void ImportDrawsConditionalAndDefaultFlowsWithTheirNames()
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Import(addIn, AddIn.Data("FileNet/Flows.xpdl"));

				Visio.Page page = addIn.App.ActivePage;
				Assert.Equal(new[] { "Normal Flow:yes:Received>Ship", "Normal Flow:no:Received>Reject" },
					page.Shapes.Cast<Visio.Shape>().Where(s => s.OneD != 0).Select(s => s.Master.NameU + ":" + s.Text + ":" + Glued(page, s, "BeginX") + ">" + Glued(page, s, "EndX")));

				XmlDocument doc = Export(addIn, TempFile("Flows.xpdl"));
				Assert.Equal("CONDITION", Value(doc, "//x:Transition[@Name='yes']/x:Condition/@Type"));
				Assert.Equal("OTHERWISE", Value(doc, "//x:Transition[@Name='no']/x:Condition/@Type"));
			}
		}

		/// <summary>
		/// An imported FileNet file is kept with its drawing: the export writes back what the
		/// drawing does not hold (the engine's vendor extension, applications) and each data
		/// field, pool, activity and transition once, the transitions between the file's activities,
		/// also where a transition has no mapped master and is drawn as a plain connector.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ExportOfAnImportedFileKeepsWhatTheDrawingDoesNotHold(bool unmappedConditions)
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				string mapping = AddIn.Install("Internal", "Mapping", "Mapping-FileNet.xml");
				if (unmappedConditions) File.WriteAllLines(mapping, File.ReadAllLines(mapping).Where(l => !l.Contains("38a25f6a")));
				Import(addIn, AddIn.Data("FileNet/Order.xpdl"));
				XmlDocument doc = Export(addIn, TempFile("Order.xpdl"));

				Assert.NotNull(Value(doc, "//x:PackageHeader/x:VendorExtensions/x:VendorExtension[@ToolId='FileNetPE']/@ToolId"));
				Assert.Equal("Mailer", Value(doc, "/x:Package/x:Applications/x:Application/@Name"));
				Assert.Equal(new[] { "Amount" }, doc.SelectNodes("//x:WorkflowProcess/x:DataFields/x:DataField/@Name", Ns(doc)).Cast<XmlNode>().Select(n => n.Value));
				Assert.Equal(new[] { "Order" }, doc.SelectNodes("//x:Pools/x:Pool/@Name", Ns(doc)).Cast<XmlNode>().Select(n => n.Value));
				Assert.Equal(new[] { "Received", "Check order", "Done" },
					doc.SelectNodes("//x:WorkflowProcess/x:Activities/x:Activity/@Name", Ns(doc)).Cast<XmlNode>().Select(n => n.Value));
				Assert.Equal(new[] { "Received>Check order", "Check order>Done" }, Transitions(doc));
			}
		}

		/// <summary>
		/// The data fields defined for the process, on its pool or with no pool selected, are
		/// written in its export.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ExportWritesTheDataFieldsDefinedForTheProcess(bool onThePool)
		{
			using (AddIn addIn = new AddIn("FileNet/Pool.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				if (onThePool) addIn.App.ActiveWindow.Select(addIn.App.ActivePage.Shapes.Cast<Visio.Shape>().Single(s => s.Text == "Orders"), 2);
				addIn.Dialogs.Answer<frmSpecificAttributes>(f =>
				{
					TabControl tabs = (TabControl)f.Controls.Find("tabAttr", true)[0];
					tabs.SelectedTab = tabs.TabPages["tpageDataFields"];
					((Button)f.Controls.Find("btnAddDF", true)[0]).PerformClick();
					((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
				});
				addIn.Click("ProcessContext");
				Application.RaiseIdle(EventArgs.Empty);

				XmlDocument doc = Export(addIn, TempFile("Fields.xpdl"));
				Assert.Equal("FieldName1", Value(doc, "//x:WorkflowProcess/x:DataFields/x:DataField/@Name"));
			}
		}

		/// <summary>
		/// An imported submap keeps its activity set on a page of its own; exported with a
		/// process per page, the set goes back into the submap's process, the submap keeps its
		/// collector (AND) join, and the process its data fields.
		/// </summary>
		[Fact]
		public void ExportWritesAnImportedSubmapsActivitySetIntoItsProcess()
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Import(addIn, AddIn.Data("FileNet/Submap.xpdl"));
				Assert.Equal(new[] { "Order", "Deliver" }, addIn.App.ActiveDocument.Pages.Cast<Visio.Page>().Select(p => p.Name));

				XmlDocument doc = Export(addIn, TempFile("Submap.xpdl"), f => ((CheckBox)f.Controls.Find("chkSepProcessesByPages", true)[0]).Checked = true);
				Assert.Equal(new[] { "Order" }, doc.SelectNodes("//x:WorkflowProcess/@Name", Ns(doc)).Cast<XmlNode>().Select(n => n.Value));
				string set = Value(doc, "//x:Activity[@Name='Deliver']/x:BlockActivity/@ActivitySetId");
				Assert.Equal(new[] { "Pack", "Ship" },
					doc.SelectNodes("//x:ActivitySets/x:ActivitySet[@Id='" + set + "']/x:Activities/x:Activity/@Name", Ns(doc)).Cast<XmlNode>().Select(n => n.Value));
				Assert.Equal("AND", Value(doc, "//x:Activity[@Name='Deliver']/x:TransitionRestrictions/x:TransitionRestriction/x:Join/@Type"));
				Assert.Equal("Amount", Value(doc, "//x:WorkflowProcess/x:DataFields/x:DataField/@Name"));
				XmlElement definition = (XmlElement)doc.SelectSingleNode("//x:WorkflowProcess/x:ProcessHeader/fn:WorkflowDefinition", Ns(doc));
				Assert.Equal("JavaAPI", definition.GetAttribute("Origin"));
				Assert.False(definition.HasAttribute("xmlns"));
			}

			// Two submaps of one activity set: the set is written once and the export goes on.
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Import(addIn, AddIn.Data("FileNet/SubmapTwice.xpdl"));
				XmlDocument doc = Export(addIn, TempFile("SubmapTwice.xpdl"), f => ((CheckBox)f.Controls.Find("chkSepProcessesByPages", true)[0]).Checked = true);
				string set = Value(doc, "//x:Activity[@Name='Deliver']/x:BlockActivity/@ActivitySetId");
				Assert.NotNull(set);
				Assert.Equal(set, Value(doc, "//x:Activity[@Name='Redeliver']/x:BlockActivity/@ActivitySetId"));
				Assert.Equal(1, doc.SelectNodes("//x:ActivitySets/x:ActivitySet", Ns(doc)).Count);
			}
		}

		/// <summary>
		/// An imported file of two processes, exported with a process per page under FileNet or
		/// XPDL 2.0, keeps in each process its own original header and data fields.
		/// </summary>
		[Theory]
		[InlineData("Lornerio.SetFileNetXPDL")]
		[InlineData("Lornerio.SetXPDL2")]
		public void ExportOfAnImportedFileKeepsEachProcesssOwnData(string engine)
		{
			using (AddIn addIn = new AddIn())
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Import(addIn, AddIn.Data("FileNet/Claims.xpdl"));
				addIn.Click(engine);
				XmlDocument doc = Export(addIn, TempFile("Claims.xpdl"), f => ((CheckBox)f.Controls.Find("chkSepProcessesByPages", true)[0]).Checked = true);
				Assert.Equal(new[] { "Handle claim 1 ClaimNo", "Pay out 5 IBAN" }, doc.SelectNodes("//x:WorkflowProcess", Ns(doc)).Cast<XmlElement>()
					.Select(p => p.GetAttribute("Name") + " " + p.SelectSingleNode("x:ProcessHeader/x:Priority", Ns(doc)).InnerText + " " + p.SelectSingleNode("x:DataFields/x:DataField/@Name", Ns(doc)).Value));
			}
		}

		[Fact]
		public void FileNetShowsItsOwnMenuItemsInPlaceOfTheGeneralOnes()
		{
			string[] fileNet = { "Lornerio.ValidateFN", "Lornerio.Advanced", "Lornerio.HelpFN" };
			string[] general = { "Lornerio.Validate", "Lornerio.Mapping", "Lornerio.Options", "Lornerio.Help" };
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				Assert.All(fileNet, tag => Assert.True(addIn.Find(tag).Visible, tag));
				Assert.All(general, tag => Assert.False(addIn.Find(tag).Visible, tag));

				addIn.Click("Lornerio.SetXPDL2");
				Assert.All(fileNet, tag => Assert.False(addIn.Find(tag).Visible, tag));
				Assert.All(general, tag => Assert.True(addIn.Find(tag).Visible, tag));
			}
		}

		[Theory]
		[InlineData("Lornerio.MappingFN", "frmTransformsn", "Mapping-FileNet.xml")]
		[InlineData("Lornerio.OptionsFN", "frmOptions", "Options")]
		[InlineData("Lornerio.ExportOptions", "frmExtract", "Export")]
		[InlineData("Lornerio.ImportOptions", "frmImportOptions", "Import")]
		public void AdvancedItemsOpenTheirSettings(string tag, string form, string caption)
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				addIn.Dialogs.Shown.Clear();
				addIn.Click(tag);
				Assert.Contains(addIn.Dialogs.Shown, s => s.StartsWith(form + ":") && s.Contains(caption));
			}
		}

		/// <summary>
		/// The FileNet validation checks the BPMN rules on the drawing as FileNet reads it; its
		/// report names the drawing.
		/// </summary>
		[Theory]
		[InlineData("Process.vdx", "BPMN validation: successful")]
		[InlineData("FileNet/IntoStart.vdx", "BPMN validation: failed")]
		public void ValidationChecksTheBpmnRules(string drawing, string result)
		{
			using (AddIn addIn = new AddIn(drawing))
			{
				addIn.Click("Lornerio.SetFileNetXPDL");
				addIn.Dialogs.Shown.Clear();
				if (Directory.Exists(AddIn.Install("Reports"))) Directory.Delete(AddIn.Install("Reports"), true);
				addIn.Dialogs.AnswerMessage(DialogResult.Yes);
				addIn.Click("Lornerio.ValidateFN");
				string shown = string.Join("\n", addIn.Dialogs.Shown);
				Assert.Contains(result, shown);
				Assert.Contains("Line validation: successful", shown);
				Assert.Contains("Mapping validation: successful", shown);
				string report = File.ReadAllText(Directory.GetFiles(AddIn.Install("Reports"), "ValidationAllReport*.html").Single());
				Assert.Contains("Visio file : </b>" + Path.GetFileName(drawing) + "<", report);
			}
		}

		/// <summary>
		/// FileNet names a process by its pool, so renaming a pool offers to rename the pools of
		/// the same name; other engines leave them.
		/// </summary>
		[Theory]
		[InlineData("Lornerio.SetFileNetXPDL", "Sales Sales")]
		[InlineData("Lornerio.SetXPDL2", "Sales Orders")]
		public void RenamingAPoolRenamesItsNamesakesForFileNet(string engine, string texts)
		{
			using (AddIn addIn = new AddIn("FileNet/Pools.vdx"))
			{
				addIn.Click(engine);
				Visio.Document doc = addIn.App.ActiveDocument;
				addIn.Dialogs.AnswerMessage(DialogResult.Yes);
				addIn.Dialogs.While(() => addIn.App.EditShapeText(doc.Pages[1].Shapes[1], "Sales"));
				Assert.Equal(texts, doc.Pages[1].Shapes[1].Text + " " + doc.Pages[2].Shapes[1].Text);
			}
		}

		private static XmlDocument Export(AddIn addIn, string path)
		{
			return Export(addIn, path, null);
		}

		/// <summary>
		/// Clicks Export, sets the options in the export settings and accepts them, and saves to
		/// the file; gives the file read.
		/// </summary>
		private static XmlDocument Export(AddIn addIn, string path, Action<frmExtract> options)
		{
			addIn.Dialogs.Answer<frmExtract>(f =>
			{
				if (options != null) options(f);
				f.AcceptButton.PerformClick();
			});
			addIn.Dialogs.AnswerFile(path);
			addIn.Click("Lornerio.Export");
			Assert.True(File.Exists(path), string.Join("\n", addIn.Dialogs.Shown));
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}

		/// <summary>Clicks Import, accepts the import options and opens the file.</summary>
		private static void Import(AddIn addIn, string path)
		{
			addIn.Dialogs.Answer<frmImportOptions>(f => f.AcceptButton.PerformClick());
			addIn.Dialogs.AnswerFile(path);
			addIn.Click("Lornerio.Import");
		}

		private static string TempFile(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "FileNetTests");
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, name);
			File.Delete(path);
			return path;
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
	}
}
