/*
 * Drives the add-in through its context menu items to check where shape, file and process
 * attributes end up in a Visio drawing, and that the attribute form shows them again when
 * reopened. Each test starts a session with Load or Open, selects or deselects shapes, and then
 * calls Edit to type a value into the form's first attribute and press OK. Shown reopens the same
 * form and reads that value back. Every form answer is registered on addIn.Dialogs before the
 * click that brings the form up, and Idle is raised after the click. Stored values are then read
 * straight from Visio cells through Value.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;
using TelveBex.AttributesUI;
using TelveBex.Engine.Context;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace TelveBex.Tests
{
	public class AttributeTests
	{
		/// <summary>
		/// Names of the property cells checked below. Adding ".Label" to Performer gives the cell
		/// that holds that attribute's label.
		/// </summary>
		private const string Performer = "Prop.ZAttr_79fb6a02_6feb_554f_b07d_3b9bc57c57ea_0";
		private const string Author = "Prop.ZAttr_68efe028_a7ef_5225_8b8c_63e097ade6f5_0";

		/// <summary>The add-in loaded, Visio idle after its start.</summary>
		private static AddIn Load()
		{
			AddIn addIn = new AddIn("Process.vdx");
			// Raised once after construction, so the add-in's idle-time work has run before any
			// test clicks.
			Idle();
			return addIn;
		}

		/// <summary>The add-in with Process.vdx open and the XML engine (BPMN shapes file) selected.</summary>
		private static AddIn Open()
		{
			AddIn addIn = Load();
			// Every test built on Open runs with this engine selected. The others call Load and
			// click their own engine's tag.
			addIn.Click("Lornerio.SetXML");
			return addIn;
		}

		/// <summary>Visio has finished the click and is idle again.</summary>
		private static void Idle()
		{
			// Fires the Windows Forms Application.Idle event, so idle handlers run before the next
			// step reads the result.
			Application.RaiseIdle(EventArgs.Empty);
		}

		private static bool Visible(AddIn addIn, string tag)
		{
			// The cast assumes the tag names an Office CommandBarControl. Its Visible tells which
			// context items the current selection offers.
			return ((CommandBarControl)addIn.Find(tag)).Visible;
		}

		/// <summary>Clicks the context item; the attribute form gets the value typed into its first attribute and OK.</summary>
		private static void Edit(AddIn addIn, string tag, string value)
		{
			// Find searches nested controls too (its true argument), so the field is found on
			// whatever tab or panel holds it. OK is pressed inside the loop, so it runs only if
			// that field exists.
			addIn.Dialogs.Answer<frmFillShapeAttributes>(f =>
			{
				// A form that offers no attribute is left unanswered (Cancel).
				foreach (Control attribute in f.Controls.Find("attrVal0_0", true))
				{
					attribute.Text = value;
					((Button)f.Controls.Find("bOK", true)[0]).PerformClick();
				}
			});
			addIn.Click(tag);
			Idle();
		}

		/// <summary>Clicks the context item and returns what the attribute form shows in its first attribute.</summary>
		private static string Shown(AddIn addIn, string tag)
		{
			// Stays null when the form has no attrVal0_0. This answer only reads the field and
			// presses no button.
			string shown = null;
			addIn.Dialogs.Answer<frmFillShapeAttributes>(f =>
			{
				foreach (Control attribute in f.Controls.Find("attrVal0_0", true)) shown = attribute.Text;
			});
			addIn.Click(tag);
			Idle();
			return shown;
		}

		private static string Value(Visio.Shape shape, string cell)
		{
			// Reads the cell's evaluated result as a string, not its formula, so it can be
			// compared directly with the typed text.
			return shape.get_CellsU(cell).get_ResultStr(Visio.VisUnitCodes.visUnitsString);
		}

		[Fact]
		public void ShapeAttributesAreOfferedForTheSelectedShapeAndKeptInItsCells()
		{
			using (AddIn addIn = Open())
			{
				// The shape with ID 2 is held as task. Passing 2 to Select uses visSelect, which
				// adds the shape to the window's selection.
				Visio.Shape task = addIn.App.ActivePage.Shapes.get_ItemFromID(2);
				addIn.App.ActiveWindow.Select(task, 2);
				// With exactly one shape selected, only the shape item is offered.
				Assert.True(Visible(addIn, "ShapeContext"));
				Assert.False(Visible(addIn, "FileContext"));
				Assert.False(Visible(addIn, "ProcessContext"));

				Edit(addIn, "ShapeContext", "Alice");

				// The value lands in the shape's own cell, and the attribute's name goes into that
				// row's Label. The form then shows the stored value again.
				Assert.Equal("Alice", Value(task, Performer));
				Assert.Equal("Performer", Value(task, Performer + ".Label"));
				Assert.Equal("Alice", Shown(addIn, "ShapeContext"));
			}
		}

		[Fact]
		public void FileAttributesAreKeptOnTheDocumentSheet()
		{
			using (AddIn addIn = Open())
			{
				// Clearing the selection swaps the shape item for the file and process items.
				addIn.App.ActiveWindow.DeselectAll();
				Assert.False(Visible(addIn, "ShapeContext"));
				Assert.True(Visible(addIn, "FileContext"));

				Edit(addIn, "FileContext", "Bob");

				// File attributes are written to the document's ShapeSheet, not to a page or a
				// shape.
				Assert.Equal("Bob", Value(addIn.App.ActiveDocument.DocumentSheet, Author));
				Assert.Equal("Bob", Shown(addIn, "FileContext"));
			}
		}

		[Fact]
		public void ProcessAttributesAreKeptOnTheDocumentSheetUnderThePage()
		{
			using (AddIn addIn = Open())
			{
				addIn.App.ActiveWindow.DeselectAll();
				Assert.True(Visible(addIn, "ProcessContext"));

				Edit(addIn, "ProcessContext", "Carol");

				// One property row per process, labelled with the page's id, holding its attributes as XML.
				Visio.Shape sheet = addIn.App.ActiveDocument.DocumentSheet;
				string stored = null;
				// Rows are scanned because only the Label ties a row to a page. If no row's Label
				// equals the active page's ID, stored stays null and the next assertion fails.
				for (short row = 0; row < sheet.get_RowCount((short)Visio.VisSectionIndices.visSectionProp); row++)
				{
					Visio.Cell value = sheet.get_CellsSRC((short)Visio.VisSectionIndices.visSectionProp, row, (short)Visio.VisCellIndices.visCustPropsValue);
					// RowNameU is the row's universal name. Prefixing "Prop." to it addresses that
					// row's Label and value cells by name.
					if (Value(sheet, "Prop." + value.RowNameU + ".Label") == addIn.App.ActivePage.ID.ToString()) stored = Value(sheet, "Prop." + value.RowNameU);
				}
				Assert.Contains("name=\"Owner\"", stored);
				Assert.Contains("Carol", stored);
				Assert.Equal("Carol", Shown(addIn, "ProcessContext"));
			}
		}

		/// <summary>An engine that declares no process attribute still keeps the process name typed in.</summary>
		[Fact]
		public void TheProcessNameIsKeptWhereTheEngineDeclaresNoProcessAttribute()
		{
			// The switch is turned off in finally even when an assertion throws, so later tests
			// start with it off.
			GUIContext gui = new GUIContext();
			gui.DisplaySavvion = true;
			try
			{
				using (AddIn addIn = Load())
				{
					addIn.Click("Lornerio.SetSavvion");
					addIn.App.ActiveWindow.DeselectAll();
					addIn.Dialogs.Answer<frmFillShapeAttributes>(f =>
					{
						// With this engine the form's txtName box takes the process name, and that
						// is the field filled in here.
						f.Controls.Find("txtName", true)[0].Text = "Orders";
						((Button)f.Controls.Find("bOK", true)[0]).PerformClick();
					});
					addIn.Click("ProcessContext");
					Idle();
					string shown = null;
					// The second click reopens the form only to read the name back.
					addIn.Dialogs.Answer<frmFillShapeAttributes>(f => shown = f.Controls.Find("txtName", true)[0].Text);
					addIn.Click("ProcessContext");

					Assert.Equal("Orders", shown);
				}
			}
			finally
			{
				gui.DisplaySavvion = false;
			}
		}

		/// <summary>
		/// The data fields defined from a task's parameters: "+" adds a field to the empty list and
		/// selects each new one.
		/// </summary>
		[Fact]
		public void DataFieldsAreAddedFromAnEmptyListAndSelected()
		{
			using (AddIn addIn = Load())
			{
				addIn.Click("Lornerio.SetXPDL2");
				addIn.App.ActiveWindow.Select(addIn.App.ActivePage.Shapes.get_ItemFromID(2), 2);
				// Cleared so that the final check sees only the dialogs raised by this test's
				// click.
				addIn.Dialogs.Shown.Clear();
				// One slot per press of "+". Each press is followed by reading CurrentRowIndex, so
				// the expected values are 0 after the first press and 1 after the second.
				int[] current = new int[2];
				addIn.Dialogs.Answer<frmFillShapeAttributes>(f =>
				{
					// The data fields dialog is opened from inside the attribute form, so its
					// answer is registered within the outer answer.
					addIn.Dialogs.Answer<frmDataFieldsDefinition>(d =>
					{
						DataGrid grid = (DataGrid)d.Controls.Find("dgDataFields", true)[0];
						for (int i = 0; i < current.Length; i++)
						{
							addIn.Dialogs.While(() => ((Button)d.Controls.Find("btnAddDF", true)[0]).PerformClick());
							current[i] = grid.CurrentRowIndex;
						}
					});
					// The tab that holds btnDefine is selected before that button is pressed.
					TabControl tabs = (TabControl)f.Controls.Find("tabAttrs", true)[0];
					tabs.SelectedTab = tabs.TabPages["tabBizDef"];
					addIn.Dialogs.While(() => ((Button)f.Controls.Find("btnDefine", true)[0]).PerformClick());
				});
				addIn.Click("ShapeContext");

				Assert.Equal(new[] { 0, 1 }, current);	// FieldName1, then FieldName2 after it
				// A message box shown during the adds would appear in Shown as an entry starting
				// with MessageBoxForm.
				Assert.DoesNotContain(addIn.Dialogs.Shown, s => s.StartsWith("MessageBoxForm"));
			}
		}

		[Fact]
		public void FileNetEditsShapeAttributesInItsOwnForm()
		{
			GUIContext gui = new GUIContext();
			gui.DisplayFilenet = true;
			try
			{
				using (AddIn addIn = Load())
				{
					addIn.Click("Lornerio.SetFileNetXPDL");
					Visio.Shape task = addIn.App.ActivePage.Shapes.get_ItemFromID(2);
					addIn.App.ActiveWindow.Select(task, 2);
					object name = null;
					// -1 stays if the answer never ran, so the final check of 0 would then fail.
					int parameter = -1;
					addIn.Dialogs.Shown.Clear();
					// This engine edits shapes in frmSpecificAttributes, not in
					// frmFillShapeAttributes.
					addIn.Dialogs.Answer<frmSpecificAttributes>(f =>
					{
						// A parameter is added to the empty list and selected.
						TabControl tabs = (TabControl)f.Controls.Find("tabAttr", true)[0];
						tabs.SelectedTab = tabs.TabPages["tpageParameters"];
						addIn.Dialogs.While(() => ((Button)f.Controls.Find("btnAddParam", true)[0]).PerformClick());
						parameter = ((DataGrid)f.Controls.Find("dgDataFieldsVals", true)[0]).CurrentRowIndex;
						// dgAttributes is bound to a DataView, so writing Value on the row named
						// Performer edits the underlying table. name records that such a row was
						// found.
						foreach (System.Data.DataRowView attribute in (System.Data.DataView)((DataGrid)f.Controls.Find("dgAttributes", true)[0]).DataSource)
						{
							if (!"Performer".Equals(attribute["Name"])) continue;
							name = attribute["Name"];
							attribute["Value"] = "Dave";
						}
						((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
					});
					addIn.Click("ShapeContext");
					Idle();

					Assert.Equal("Performer", name);
					// The value written through the grid is read back from the same cell that the
					// XML engine tests use.
					Assert.Equal("Dave", Value(task, Performer));
					Assert.Equal(0, parameter);
					Assert.DoesNotContain(addIn.Dialogs.Shown, s => s.StartsWith("MessageBoxForm"));
				}
			}
			finally
			{
				gui.DisplayFilenet = false;
			}
		}
	}
}
