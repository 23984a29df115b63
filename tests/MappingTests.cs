using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TelveBex.MappingUI;
using TelveBex.VisioUI;
using Xunit;

namespace TelveBex.Tests
{
	/// <summary>
	/// The mapping form (Lornerio.Mapping): the shape and text mappings of the selected engine,
	/// its target shapes' attributes, the mapping file it saves, and the mapping report.
	/// </summary>
	public class MappingTests
	{
		private const string TaskID = "fdf662f9-1238-4245-8c54-052b16ece936";
		private const string SubProcessID = "09aebcc0-23a7-4e3e-8d5a-26b8809f13a6";

		private static string InstallDir
		{
			get { return Path.GetDirectoryName(typeof(Connect).Assembly.Location); }
		}

		/// <summary>The BPMN mapping file, which the XML engine reads and writes.</summary>
		private static string MappingFile
		{
			get { return Path.Combine(InstallDir, "Internal", "Mapping", "Mapping-BPMN.xml"); }
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		private static void Click(Form form, string button)
		{
			Field<Button>(form, button).PerformClick();
		}

		/// <summary>Clicks a row of one of the form's grids, as a user does.</summary>
		private static void ClickRow(frmTransformsn form, string grid, string table, string column, string value)
		{
			DataGrid dataGrid = Field<DataGrid>(form, grid);
			DataView view = (DataView)((CurrencyManager)form.BindingContext[Field<DataSet>(form, "dataSet"), table]).List;
			dataGrid.CurrentRowIndex = Enumerable.Range(0, view.Count).First(i => view[i][column].ToString() == value);
			form.GetType().GetMethod(grid + "_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { dataGrid, EventArgs.Empty });
		}

		/// <summary>
		/// Clicks Mapping and works the mapping form as the user does; the dialogs the form opens
		/// meanwhile are answered by the Inner answers queued.
		/// </summary>
		private static void Mapping(AddIn addIn, Action<frmTransformsn, Inner> user)
		{
			addIn.Dialogs.Answer<frmTransformsn>(f =>
			{
				Inner inner = new Inner();
				inner.While(() => user(f, inner));
			});
			addIn.Click("Lornerio.Mapping");
			Assert.Contains(addIn.Dialogs.Shown, s => s.StartsWith("frmTransformsn"));
		}

		/// <summary>Puts the file back as it was when the test is done.</summary>
		private static IDisposable Kept(string file)
		{
			return new Restore(file);
		}

		private sealed class Restore : IDisposable
		{
			private readonly string file;
			private readonly byte[] content;
			public Restore(string file) { this.file = file; content = File.ReadAllBytes(file); }
			public void Dispose() { File.WriteAllBytes(file, content); }
		}

		private static XmlDocument Load(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}

		/// <summary>
		/// Exports the active drawing to XML with the settings as they are and gives the file
		/// written; Visio is idle before (it has finished the click before).
		/// </summary>
		private static XmlDocument ExportXml(AddIn addIn)
		{
			Application.RaiseIdle(EventArgs.Empty);
			string file = Path.Combine(Path.GetTempPath(), "mapping-" + Guid.NewGuid().ToString("N") + ".xml");
			addIn.Dialogs.Answer<frmExtract>(f => Field<Button>(f, "btnOK").PerformClick());
			addIn.Dialogs.Answer(f => f.GetType().Name == "DialogForm", f =>
			{
				Descendants(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				((Button)f.AcceptButton).PerformClick();
			});
			addIn.Click("Lornerio.Export");
			return Load(file);
		}

		private static IEnumerable<Control> Descendants(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandchild in Descendants(child)) yield return grandchild;
			}
		}

		/// <summary>The exported nodes as "text:target shape".</summary>
		private static string[] Nodes(XmlDocument export)
		{
			return export.SelectNodes("/processes/process/nodes/node").Cast<XmlElement>()
				.Select(n => n.GetAttribute("text") + ":" + n.GetAttribute("mappedname")).ToArray();
		}

		[Fact]
		public void AShapeMergedFromTheDrawingIsMappedSavedAndExportedAsItsTarget()
		{
			using (Kept(MappingFile))
			using (AddIn addIn = new AddIn("Export/Loose.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				Mapping(addIn, (f, inner) =>
				{
					Field<MenuItem>(f, "mnuMergeCurrentSheet").PerformClick();
					ClickRow(f, "dgShapes", "shapes", "VisioName", "Widget");
					Assert.Equal("Widget", Field<ComboBox>(f, "cmboSourceShapeName").SelectedValue);
					Field<ComboBox>(f, "comboTargetShape").SelectedValue = TaskID;
					Field<CheckBox>(f, "chkbxShouldExport").Checked = true;
					Click(f, "btnSave");
					Click(f, "btnOK");
				});

				XmlElement widget = (XmlElement)Load(MappingFile).SelectSingleNode("/Transformation/ShapeMapping/Shape[@VisioName='Widget']");
				Assert.Equal(TaskID, widget.GetAttribute("TargetShapeID"));
				Assert.Equal("True", widget.GetAttribute("ShouldExport"));
				Assert.Contains("Gadget:Task", Nodes(ExportXml(addIn)));
			}
		}

		[Fact]
		public void AnEditedMappingARemovedOneAndTheFileDescriptionAreSaved()
		{
			using (Kept(MappingFile))
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				Mapping(addIn, (f, inner) =>
				{
					ClickRow(f, "dgShapes", "shapes", "VisioName", "Task");
					Field<ComboBox>(f, "comboTargetShape").SelectedValue = SubProcessID;
					Click(f, "btnSave");

					ClickRow(f, "dgShapes", "shapes", "VisioName", "Text Annotation");
					inner.Then(DialogResult.Yes);
					Click(f, "btnRemove");

					inner.Then(d =>
					{
						((frmDescription)d).textboxDescription.Text = "Order handling";
						Click(d, "btnOK");
					});
					Click(f, "btnFileDescription");
					Click(f, "btnOK");
				});

				XmlDocument mapping = Load(MappingFile);
				Assert.Equal(SubProcessID, ((XmlElement)mapping.SelectSingleNode("//ShapeMapping/Shape[@VisioName='Task']")).GetAttribute("TargetShapeID"));
				Assert.Null(mapping.SelectSingleNode("//ShapeMapping/Shape[@VisioName='Text Annotation']"));
				Assert.Equal("Order handling", mapping.DocumentElement.GetAttribute("description"));
				Assert.Equal(new[] { "Begin:Start Event", "Do work:Sub-Process", "Finish:End Event" }, Nodes(ExportXml(addIn)));
			}
		}

		/// <summary>
		/// A second mapping of a Visio shape becomes its default when it has none, and stays so when
		/// OK saves it again; the export takes the default with the mapping defaults option, and
		/// otherwise asks which mapping to use.
		/// </summary>
		[Fact]
		public void ASecondMappingOfAShapeIsItsDefaultOrChosenAtExport()
		{
			using (Kept(MappingFile))
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				List<string> shown = null;
				Mapping(addIn, (f, inner) =>
				{
					Click(f, "btnNew");
					Field<ComboBox>(f, "cmboSourceShapeName").SelectedValue = "Task";
					Field<ComboBox>(f, "comboTargetShape").SelectedValue = SubProcessID;
					Click(f, "btnSave");
					Click(f, "btnOK");
					shown = inner.Shown;
				});
				Assert.Empty(shown);
				XmlElement[] task = Load(MappingFile).SelectNodes("//ShapeMapping/Shape[@VisioName='Task']").Cast<XmlElement>().ToArray();
				Assert.Equal(new[] { TaskID + ":", SubProcessID + ":True" }, task.Select(t => t.GetAttribute("TargetShapeID") + ":" + t.GetAttribute("OutputDefault")).ToArray());

				TelveBex.Engine.Context.VendorContext vendor = new TelveBex.Engine.Context.VendorContext();
				vendor.CK_ExportUseMappingDefaults.BooleanValue = true;
				Assert.Contains("Do work:Sub-Process", Nodes(ExportXml(addIn)));

				vendor.CK_ExportUseMappingDefaults.BooleanValue = false;
				addIn.Dialogs.Answer<frmDefaultMapping>(d =>
				{
					DataGrid grid = Field<DataGrid>(d, "dgShapes");
					DataView view = (DataView)((CurrencyManager)d.BindingContext[Field<DataSet>(d, "dataSet"), "shapes"]).List;
					Assert.Equal(2, view.Count);
					grid.CurrentRowIndex = Enumerable.Range(0, view.Count).First(i => view[i]["TargetName"].ToString() == "Task");
					Click(d, "btnOK");
				});
				Assert.Contains("Do work:Task", Nodes(ExportXml(addIn)));
			}
		}

		private static void SelectTab(frmTransformsn form, string tag)
		{
			TabControl tabs = Field<TabControl>(form, "tabCtlMappings");
			tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(p => (string)p.Tag == tag);
		}

		[Fact]
		public void AnAttributeDefinedForATargetShapeIsWrittenToTheShapesFile()
		{
			string shapes = Path.Combine(InstallDir, "Internal", "Configuration", "Shapes-BPMN-1.xml");
			using (Kept(MappingFile))
			using (Kept(shapes))
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				Mapping(addIn, (f, inner) =>
				{
					SelectTab(f, "AD");
					Click(f, "btnNew");
					Field<ComboBox>(f, "comboTargetShape").SelectedValue = TaskID;
					Field<TextBox>(f, "tbAttrName").Text = "Priority";
					Field<ComboBox>(f, "cmboType").SelectedValue = "number";
					Field<TextBox>(f, "tbTXmlNodeName").Text = "priority";
					Field<TextBox>(f, "tbAttrDefault").Text = "3";
					Click(f, "btnSave");
					Click(f, "btnOK");
				});

				XmlElement attribute = (XmlElement)Load(shapes).SelectSingleNode("//Shape[@id='" + TaskID + "']/Attributes/Attribute[@name='Priority']");
				Assert.Equal("number", attribute.GetAttribute("typeId"));
				Assert.Equal("priority", attribute.GetAttribute("targetXmlNodeName"));
				Assert.Equal("3", attribute.GetAttribute("default"));
			}
		}

		[Fact]
		public void TheMappingReportListsTheShapeMappings()
		{
			string reports = Path.Combine(InstallDir, "Reports");
			Directory.CreateDirectory(reports);
			string[] before = Directory.GetFiles(reports, "MappingReport*.html");
			using (Kept(MappingFile))
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				Mapping(addIn, (f, inner) =>
				{
					Field<MenuItem>(f, "mnuItemPrint").PerformClick();
					Click(f, "btnCancel");
				});
			}
			string report = File.ReadAllText(Directory.GetFiles(reports, "MappingReport*.html").Except(before).Single());
			Assert.Contains("Mapping-BPMN.xml", report);
			Assert.Contains("<td>Collapsed Sub-Process</td><td>Sub-Process</td>", report);
			Assert.Contains("<td>Task</td><td>Task</td>", report);
		}
	}

	/// <summary>
	/// Answers the dialogs that a dialog's own actions open while the answer to it runs (the
	/// add-in's Dialogs answers one dialog at a time): each gets the next answer queued, else
	/// Cancel. What they showed is kept.
	/// </summary>
	public sealed class Inner
	{
		private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
		public readonly List<string> Shown = new List<string>();

		public Inner Then(Action<Form> answer)
		{
			answers.Enqueue(answer);
			return this;
		}

		public Inner Then(DialogResult result)
		{
			return Then(f => f.DialogResult = result);
		}

		public void While(Action action)
		{
			HashSet<Form> seen = new HashSet<Form>(AddIn.OpenForms());
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in AddIn.OpenForms())
				{
					if (seen.Contains(form) || !form.Visible || !form.Modal) continue;
					seen.Add(form);
					FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					Shown.Add(form.GetType().Name + ": " + form.Text + " " + (text == null ? "" : (string)text.GetValue(form)));
					if (answers.Count > 0) answers.Dequeue()(form);
					else form.DialogResult = DialogResult.Cancel;
					if (form.Visible && form.DialogResult == DialogResult.None) form.Close();
					return;
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
		}
	}
}
