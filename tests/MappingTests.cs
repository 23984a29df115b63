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

		/// <summary>The BPMN mapping file, which the XML engine reads and writes.</summary>
		private static string MappingFile
		{
			get { return AddIn.Install("Internal", "Mapping", "Mapping-BPMN.xml"); }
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
		private static void ClickRow(frmTransformsn form, string grid, string column, string value)
		{
			DataGrid dataGrid = Field<DataGrid>(form, grid);
			DataView view = (DataView)((CurrencyManager)form.BindingContext[dataGrid.DataSource, dataGrid.DataMember]).List;
			dataGrid.CurrentRowIndex = Enumerable.Range(0, view.Count).First(i => view[i][column].ToString() == value);
			form.GetType().GetMethod(grid + "_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { dataGrid, EventArgs.Empty });
		}

		/// <summary>
		/// Clicks Mapping and works the mapping form as the user does; the dialogs the form opens
		/// meanwhile are answered by the inner Dialogs.
		/// </summary>
		private static void Mapping(AddIn addIn, Action<frmTransformsn, Dialogs> user)
		{
			addIn.Dialogs.Answer<frmTransformsn>(f =>
			{
				Dialogs inner = new Dialogs();
				inner.While(() => user(f, inner));
			});
			addIn.Click("Lornerio.Mapping");
			Assert.Contains(addIn.Dialogs.Shown, s => s.StartsWith("frmTransformsn"));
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
			addIn.Dialogs.AnswerFile(file);
			addIn.Click("Lornerio.Export");
			return Load(file);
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
			using (AddIn addIn = new AddIn("Export/Loose.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				Mapping(addIn, (f, inner) =>
				{
					Field<MenuItem>(f, "mnuMergeCurrentSheet").PerformClick();
					ClickRow(f, "dgShapes", "VisioName", "Widget");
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

			// A pool merged from the drawing is mapped to the pool, and a change to it is refused.
			using (AddIn addIn = new AddIn("Export/PoolPages.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				string pool = "/Transformation/ShapeMapping/Shape[@VisioName='Pool (Horizontal)']";
				string target = ((XmlElement)Load(MappingFile).SelectSingleNode(pool)).GetAttribute("TargetShapeID");
				List<string> shown = null;
				Mapping(addIn, (f, inner) =>
				{
					ClickRow(f, "dgShapes", "VisioName", "Pool (Horizontal)");
					inner.AnswerMessage(DialogResult.Yes);
					Click(f, "btnRemove");
					Field<MenuItem>(f, "mnuMergeCurrentSheet").PerformClick();
					ClickRow(f, "dgShapes", "VisioName", "Pool (Horizontal)");
					Field<ComboBox>(f, "comboTargetShape").SelectedValue = TaskID;
					inner.AnswerMessage(DialogResult.OK);
					Click(f, "btnSave");
					Click(f, "btnOK");
					shown = inner.Shown;
				});
				Assert.Contains(shown, s => s.Contains("This mapping cannot be changed."));
				Assert.Equal(target, ((XmlElement)Load(MappingFile).SelectSingleNode(pool)).GetAttribute("TargetShapeID"));
			}
		}

		[Fact]
		public void AnEditedMappingARemovedOneAndTheFileDescriptionAreSaved()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				Mapping(addIn, (f, inner) =>
				{
					ClickRow(f, "dgShapes", "VisioName", "Task");
					Field<ComboBox>(f, "comboTargetShape").SelectedValue = SubProcessID;
					Click(f, "btnSave");

					ClickRow(f, "dgShapes", "VisioName", "Text Annotation");
					inner.AnswerMessage(DialogResult.Yes);
					Click(f, "btnRemove");

					inner.Answer<frmDescription>(d =>
					{
						d.textboxDescription.Text = "Order handling";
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

		/// <summary>
		/// A new attribute is the user's own, not predefined, even after a predefined one was
		/// shown: it is written to the shapes file and can be removed again.
		/// </summary>
		[Fact]
		public void AnAttributeDefinedForATargetShapeIsWrittenToTheShapesFileAndRemovedAgain()
		{
			string shapes = AddIn.Install("Internal", "Configuration", "Shapes-XPDL-1.xml");
			string priority = "//Shape[@id='" + TaskID + "']/Attributes/Attribute[@name='Priority']";
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				string refused = null;
				Mapping(addIn, (f, inner) =>
				{
					SelectTab(f, "AD");
					ClickRow(f, "dgAttributes", "AttributeName", "Performer");
					Click(f, "btnNew");
					Field<ComboBox>(f, "comboTargetShape").SelectedValue = TaskID;
					Field<TextBox>(f, "tbAttrName").Text = "Priority";
					Field<ComboBox>(f, "cmboType").SelectedValue = "number";
					Field<TextBox>(f, "tbTXmlNodeName").Text = "priority";
					Field<TextBox>(f, "tbAttrDefault").Text = "3";
					// A default above the maximum is refused, as for an attribute edited.
					Field<TextBox>(f, "tbAttrMax").Text = "2";
					Click(f, "btnSave");
					refused = Field<ErrorProvider>(f, "errProvTransforms").GetError(Field<TextBox>(f, "tbAttrDefault"));
					Field<TextBox>(f, "tbAttrMax").Text = "";
					Click(f, "btnSave");
					Click(f, "btnOK");
				});
				Assert.NotEqual("", refused);

				XmlElement attribute = (XmlElement)Load(shapes).SelectSingleNode(priority);
				Assert.Equal("number", attribute.GetAttribute("typeId"));
				Assert.Equal("priority", attribute.GetAttribute("targetXmlNodeName"));
				Assert.Equal("3", attribute.GetAttribute("default"));
				Assert.Equal("False", attribute.GetAttribute("predefined"));

				List<string> shown = null;
				Mapping(addIn, (f, inner) =>
				{
					SelectTab(f, "AD");
					ClickRow(f, "dgAttributes", "AttributeName", "Priority");
					Click(f, "btnRemove");
					Click(f, "btnOK");
					shown = inner.Shown;
				});
				Assert.DoesNotContain(shown, s => s.StartsWith("MessageBoxForm"));
				Assert.Null(Load(shapes).SelectSingleNode(priority));
			}
		}

		/// <summary>The report names the mapping file open in the form and lists its mappings.</summary>
		[Fact]
		public void TheMappingReportNamesAndListsTheFileOpen()
		{
			string reports = AddIn.Install("Reports");
			Directory.CreateDirectory(reports);
			string[] before = Directory.GetFiles(reports, "MappingReport*.html");
			string orders = Path.Combine(Path.GetTempPath(), "Orders-" + Guid.NewGuid().ToString("N") + ".xml");
			File.Copy(MappingFile, orders);
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				Mapping(addIn, (f, inner) =>
				{
					inner.AnswerFile(orders);
					Field<MenuItem>(f, "mnuItemOpen").PerformClick();
					Field<MenuItem>(f, "mnuItemPrint").PerformClick();
					Click(f, "btnCancel");
				});
			}
			string report = File.ReadAllText(Directory.GetFiles(reports, "MappingReport*.html").Except(before).Single());
			Assert.Contains(Path.GetFileName(orders), report);
			Assert.DoesNotContain("Mapping-BPMN.xml", report);
			Assert.Contains("<td>Collapsed Sub-Process</td><td>Sub-Process</td>", report);
			Assert.Contains("<td>Task</td><td>Task</td>", report);
		}

		/// <summary>A recent mapping file listed after a missing one opens from its menu entry.</summary>
		[Fact]
		public void ARecentMappingFileListedAfterAMissingOneIsOpened()
		{
			string orders = Path.Combine(Path.GetTempPath(), "Orders-" + Guid.NewGuid().ToString("N") + ".xml");
			File.Copy(MappingFile, orders);
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				TelveBex.Engine.Context.VendorContext vendor = new TelveBex.Engine.Context.VendorContext();
				vendor.setRecentMapping(1, Path.Combine(Path.GetTempPath(), "Missing-" + Guid.NewGuid().ToString("N") + ".xml"));
				vendor.setRecentMapping(2, orders);
				string open = null;
				Mapping(addIn, (f, inner) =>
				{
					Menu.MenuItemCollection items = f.Menu.MenuItems[0].MenuItems;
					items[items.Count - 1].PerformClick();
					open = Field<string>(f, "transformsXMLFile");
					Click(f, "btnCancel");
				});
				Assert.Equal(orders, open);
			}
		}

		/// <summary>
		/// A master added to the Visio names with the picker leaves no name chosen; New and Save
		/// go on from there, and the master is mapped once chosen.
		/// </summary>
		[Fact]
		public void AMasterAddedWithTheVisioShapePickerIsMapped()
		{
			string stencil = AddIn.Install("1033", "Own_U.vss");
			File.Copy(AddIn.Data(Path.Combine("Mapping", "Own_U.vss")), stencil, true);
			try
			{
				using (AddIn addIn = new AddIn("Process.vdx"))
				{
					addIn.Click("Lornerio.SetXPDL2");
					List<string> shown = null;
					Mapping(addIn, (f, inner) =>
					{
						Click(f, "btnNew");
						inner.Answer<frmSelectVisioShape>(d =>
						{
							Field<ListView>(d, "lwStencils").Items.Cast<ListViewItem>().First(i => i.Text == "Own_U.vss").Selected = true;
							Field<ListView>(d, "lwShapes").Items[0].Selected = true;
							Click(d, "btnOK");
						});
						Click(f, "bAddVisioShape");
						Field<ComboBox>(f, "comboTargetShape").SelectedValue = TaskID;
						Click(f, "btnSave");
						Click(f, "btnNew");
						Field<ComboBox>(f, "cmboSourceShapeName").SelectedValue = "Gadget";
						Field<ComboBox>(f, "comboTargetShape").SelectedValue = TaskID;
						Click(f, "btnSave");
						Click(f, "btnOK");
						shown = inner.Shown;
					});
					Assert.DoesNotContain(shown, s => s.StartsWith("MessageBoxForm"));
					XmlElement gadget = (XmlElement)Load(MappingFile).SelectSingleNode("//ShapeMapping/Shape[@VisioName='Gadget']");
					Assert.Equal(TaskID, gadget.GetAttribute("TargetShapeID"));
				}
			}
			finally
			{
				File.Delete(stencil);
			}
		}

		/// <summary>
		/// XPDL's shapes file is listed by the switch dialog; a new one added there is used, and a
		/// target shape added to it is mapped.
		/// </summary>
		[Fact]
		public void ANewShapesFileIsSwitchedToAndATargetShapeAddedToIt()
		{
			string added = AddIn.Install("Internal", "Configuration", "Shapes-XPDL-2.xml");
			try
			{
				using (AddIn addIn = new AddIn("Process.vdx"))
				{
					addIn.Click("Lornerio.SetXPDL2");
					string[] listed = null;
					Mapping(addIn, (f, inner) =>
					{
						inner.Answer<frmSwitchShapesFile>(d =>
						{
							ListView files = Field<ListView>(d, "listView1");
							listed = files.Items.Cast<ListViewItem>().Select(i => i.Text + (i.Selected ? "*" : "")).ToArray();
							Click(d, "btnAddNew");
							// The user clicks the new file, which leaves it selected alone.
							foreach (ListViewItem file in files.Items) file.Selected = file.Text == "Shapes-XPDL-2.xml";
							Click(d, "btnOK");
						});
						Click(f, "btnSwitchShapesFile");

						Click(f, "btnNew");
						inner.AnswerMessage(DialogResult.Yes);
						inner.Answer<frmAddTargetShape>(d =>
						{
							Field<TextBox>(d, "tbName").Text = "Gizmo";
							Click(d, "btnOK");
						});
						Click(f, "btnAddWizard");
						ComboBox target = Field<ComboBox>(f, "comboTargetShape");
						target.SelectedIndex = target.Items.Cast<object>().ToList().FindIndex(i => target.GetItemText(i) == "Gizmo");
						Field<ComboBox>(f, "cmboSourceShapeName").SelectedValue = "Task";
						Click(f, "btnSave");
						Click(f, "btnOK");
					});
					Assert.Equal(new[] { "Shapes-XPDL-1.xml*" }, listed);
					Assert.Equal("Shapes-XPDL-2.xml", new TelveBex.Engine.Context.VendorContext().ShapeFile);
					string gizmo = ((XmlElement)Load(added).SelectSingleNode("//Shape[@name='Gizmo']")).GetAttribute("id");
					Assert.NotNull(Load(MappingFile).SelectSingleNode("//ShapeMapping/Shape[@VisioName='Task' and @TargetShapeID='" + gizmo + "']"));
				}
			}
			finally
			{
				File.Delete(added);
			}
		}
	}
}
