/*
 * Drives the add-in's menu jobs through the AddIn harness. Each test opens a drawing, queues
 * answers on addIn.Dialogs for the forms a click will open, clicks a menu item by its tag, and
 * then checks the command bar controls, the files written, the messages shown and the settings
 * read back through fresh ExportContext, VendorContext and GUIContext instances. The answer must
 * be queued before the click that opens the form. The tests rely on a new context instance seeing
 * values set elsewhere. So any test that flips a GUIContext flag, an option or a static mode puts
 * it back at its end or in a finally block. The message boxes the start opens are skipped or
 * cleared before counting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using TelveBex.Engine.Context;
using TelveBex.VisioUI;
using Xunit;

namespace TelveBex.Tests
{
	/// <summary>
	/// The start and the menu's own jobs: engine selection, options, help and the other
	/// addresses, activation, about, ALVERO configuration and the utilities.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// Searches the form's whole control tree by name and takes the first match. A missing name
		/// fails on the empty array, and a control of another type fails on the cast.
		/// </summary>
		private static T Control<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>Whether the window takes input again (Mono disables it under a modal dialog).</summary>
		private static bool TakesInput(Form form)
		{
			// XplatUI is internal to Mono's WinForms, so its static IsEnabled is reached by
			// reflection. Reading form.Handle creates the window handle if the form has none yet.
			Type xplatUI = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
			return (bool)xplatUI.GetMethod("IsEnabled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { form.Handle });
		}

		/// <summary>
		/// Entries in Shown begin with the form's type name, so this keeps only the message boxes.
		/// </summary>
		private static string[] Messages(AddIn addIn)
		{
			return addIn.Dialogs.Shown.Where(s => s.StartsWith("MessageBoxForm")).ToArray();
		}

		[Fact]
		public void DisconnectionSavesTheSettingsAndTheNextStartReadsThemBack()
		{
			// Set to the opposite of the stored option, so the test sees a change whichever value
			// it starts from.
			bool unknownToTask;
			using (AddIn addIn = new AddIn("Process.vdx") { KeepSettings = true })
			{
				addIn.Click("Lornerio.SetXPDL2");
				unknownToTask = !new VendorContext().CK_ExportUnknownToTask.BooleanValue;
				addIn.Dialogs.Answer<frmExtract>(f =>
				{
					Control<CheckBox>(f, "chkConvertUnknown").Checked = unknownToTask;
					Control<Button>(f, "btnOK").PerformClick();
				});
				addIn.Click("Lornerio.ExportOptions");
			}
			string config = File.ReadAllText(AddIn.Install("Config.xml"));

			using (AddIn addIn = new AddIn("Process.vdx") { KeepSettings = true })
			{
				Assert.Equal("XPDL", new ExportContext().CurrentVendor);
				// This is the same face id the engine test below treats as the mark of the
				// selected engine.
				Assert.Equal(6290, ((CommandBarButton)addIn.Find("Lornerio.SetXPDL2")).FaceId);
				Assert.Equal(unknownToTask, new VendorContext().CK_ExportUnknownToTask.BooleanValue);
				Assert.True(File.Exists(new VendorContext().MappingInFile), new VendorContext().MappingInFile);
				Assert.Equal(4, Messages(addIn).Length);	// the start's licence and version warnings only
			}
			Assert.Equal(config, File.ReadAllText(AddIn.Install("Config.xml")));
			AddIn.RestoreSettings();
		}

		[Fact]
		public void EachEngineItemMovesTheMarkAndSelectsItsEngine()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				CommandBarPopup engines = (CommandBarPopup)addIn.Find("Lornerio.MultiEngine");
				Dictionary<string, string> vendors = new Dictionary<string, string>
				{
					{ "Lornerio.SetXPDL2", "XPDL" }, { "Lornerio.SetXML", "XML" }, { "Lornerio.SetRTF", "RTF" },
					{ "Lornerio.SetCSV", "CSV" }, { "Lornerio.SetMSWord", "MSWord" }
				};
				// Both sides are sorted, so the menu's order does not matter. Only the set of tags
				// must match the five engines exactly.
				Assert.Equal(vendors.Keys.OrderBy(k => k), engines.Controls.Cast<CommandBarControl>().Select(c => c.Tag).OrderBy(k => k));
				foreach (CommandBarButton item in engines.Controls)
				{
					addIn.Click(item.Tag);
					Assert.Equal(vendors[item.Tag], new ExportContext().CurrentVendor);
					// The context's Vendor is compared with its spaces removed, so a display name
					// with spaces still matches its key.
					Assert.Equal(vendors[item.Tag], new VendorContext().Vendor.Replace(" ", ""));
					// Exactly one item carries the mark, and it is the one just clicked.
					Assert.Equal(new[] { item.Tag }, engines.Controls.Cast<CommandBarButton>().Where(c => c.FaceId == 6290).Select(c => c.Tag));
					Assert.Equal("Export " + new VendorContext().Vendor + "...", addIn.Find("Lornerio.Export").Caption);
				}
				// The first four messages come from the start; no click here may add another.
				Assert.Empty(Messages(addIn).Skip(4));
			}
		}

		[Fact]
		public void FileNetAndALVEROShowTheirOwnMenuItems()
		{
			GUIContext gui = new GUIContext();
			// Both flags are set before the AddIn starts and are cleared in the finally block, so
			// later tests see the default menu.
			gui.DisplayFilenet = gui.DisplayALVERO = true;
			try
			{
				using (AddIn addIn = new AddIn("Process.vdx"))
				{
					// Each expected array lines up by position with the array of tags mapped
					// through this check.
					Func<string, bool> visible = tag => addIn.Find(tag).Visible;

					addIn.Click("Lornerio.SetFileNetXPDL");
					Assert.Equal(new[] { true, true, true }, new[] { "Lornerio.ValidateFN", "Lornerio.Advanced", "Lornerio.HelpFN" }.Select(visible));
					Assert.Equal(new[] { false, false, false, false, false, false }, new[] { "Lornerio.Validate", "Lornerio.Mapping", "Lornerio.Options", "Lornerio.Help", "Lornerio.Contact", "Lornerio.ConfigALVERO" }.Select(visible));

					addIn.Click("Lornerio.SetALVERO");
					Assert.Equal(new[] { false, true, false, true, true, true, false }, new[] { "Lornerio.Export", "Lornerio.ExportALVERO", "Lornerio.Import", "Lornerio.ImportALVERO", "Lornerio.ConfigALVERO", "Lornerio.Validate", "Lornerio.Advanced" }.Select(visible));
					Assert.Equal("Export ALVERO...", addIn.Find("Lornerio.ExportALVERO").Caption);

					addIn.Click("Lornerio.SetXML");
					Assert.Equal(new[] { true, false, true, false, false, true, true }, new[] { "Lornerio.Export", "Lornerio.ExportALVERO", "Lornerio.Import", "Lornerio.ImportALVERO", "Lornerio.ConfigALVERO", "Lornerio.Mapping", "Lornerio.Help" }.Select(visible));
				}
			}
			finally
			{
				gui.DisplayFilenet = gui.DisplayALVERO = false;
			}
		}

		[Fact]
		public void DisableMenuItemsSwitchesTheEngineJobs()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				string[] tags = { "Lornerio.Export", "Lornerio.Import", "Lornerio.Mapping", "Lornerio.ConfigALVERO", "Lornerio.Options" };
				// ToArray takes a snapshot, so each call reads the menu's state right after the
				// preceding DisableMenuItems.
				Func<IEnumerable<bool>> enabled = () => tags.Select(tag => addIn.Find(tag).Enabled).ToArray();

				CreateMenu.DisableMenuItems(1);
				Assert.Equal(new[] { false, false, false, false, true }, enabled());
				CreateMenu.DisableMenuItems(2);
				Assert.Equal(new[] { false, false, false, false, true }, enabled());
				// Mode 0 enables Export, Mapping and ConfigALVERO but leaves Import disabled.
				// Modes 1, 2 and 3 disable all four. Options stays enabled in every mode.
				CreateMenu.DisableMenuItems(0);
				Assert.Equal(new[] { true, false, true, true, true }, enabled());
				CreateMenu.DisableMenuItems(3);
				Assert.Equal(new[] { false, false, false, false, true }, enabled());
			}
		}

		[Fact]
		public void StartWithoutAnEngineConfigurationLeavesTheEngineJobsDisabled()
		{
			string config = File.ReadAllText(AddIn.Install("Config.xml"));
			// The pattern matches any quoted value of CurrentVendor, so the shipped engine name is
			// replaced by one with no configuration file.
			File.WriteAllText(AddIn.Install("Config.xml"), System.Text.RegularExpressions.Regex.Replace(config, "Name=\"CurrentVendor\" Value=\"[^\"]*\"", "Name=\"CurrentVendor\" Value=\"Unknown\""));
			try
			{
				using (AddIn addIn = new AddIn("Process.vdx"))
				{
					// The start reports the missing Configuration-Unknown.xml in a dialog, and it
					// builds no ShapeContext menu.
					Assert.Contains(addIn.Dialogs.Shown, s => s.Contains("Configuration-Unknown.xml"));
					Assert.Equal(new[] { false, false, false, true }, new[] { "Lornerio.Export", "Lornerio.Import", "Lornerio.Mapping", "Lornerio.Options" }.Select(tag => addIn.Find(tag).Enabled));
					Assert.Null(addIn.Find("ShapeContext"));
				}
			}
			finally
			{
				// frmOptions.Mode is static, so it is set back to 0 for the tests that run after
				// this one.
				frmOptions.Mode = 0;
			}
		}

		[Fact]
		public void OptionsShowTheLanguageClearTheReportsAndShowTheConfiguration()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				Directory.CreateDirectory(ExportContext.GetReportsDirectory);
				string report = Path.Combine(Path.GetFullPath(ExportContext.GetReportsDirectory), "menu-report.html");
				File.WriteAllText(report, "<html/>");
				object language = null;
				string[] opened = null;
				addIn.Dialogs.Answer<frmOptions>(f =>
				{
					language = Control<ComboBox>(f, "cbLanguageList").SelectedValue;
					// Each AnswerMessage is queued before the button that asks. The clear and the
					// configuration view each open a question answered Yes.
					addIn.Dialogs.AnswerMessage(DialogResult.Yes);
					addIn.Dialogs.While(() => Control<Button>(f, "btnClearReports").PerformClick());
					addIn.Dialogs.AnswerMessage(DialogResult.Yes);
					opened = AddIn.Opened(() => addIn.Dialogs.While(() => Control<Button>(f, "btnViewConfig").PerformClick()));
					Control<Button>(f, "btnOK").PerformClick();
				});
				addIn.Click("Lornerio.Options");
				Assert.Equal("1033", language);
				Assert.False(File.Exists(report));
				Assert.Equal(new[] { AddIn.Install("Config.xml") }, opened);
			}
		}

		/// <summary>
		/// The options' reset copies the shipped settings, engine settings and mappings back and
		/// reads the settings again.
		/// </summary>
		[Fact]
		public void ResetPutsTheShippedSettingsBack()
		{
			string[] files = { AddIn.Install("Config.xml"), AddIn.Install("Internal", "Configuration", "Configuration-XPDL.xml"), AddIn.Install("Internal", "Mapping", "Mapping-BPMN.xml") };
			// The shipped text of each file, kept so the reset can be compared against it.
			string[] shipped = files.Select(File.ReadAllText).ToArray();
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				// Settings changed in the session, not yet saved: the engine and one of its options.
				addIn.Click("Lornerio.SetRTF");
				addIn.Dialogs.Answer<frmExtract>(f =>
				{
					// Toggled rather than set, so the option differs from the shipped one
					// whichever value it had.
					Control<CheckBox>(f, "chkConvertUnknown").Checked ^= true;
					Control<Button>(f, "btnOK").PerformClick();
				});
				addIn.Click("Lornerio.ExportOptions");
				// Overwriting all three files shows that the reset restores them by copying, not
				// by leaving them untouched.
				foreach (string file in files) File.WriteAllText(file, "<changed/>");
				addIn.Dialogs.Answer<frmOptions>(f =>
				{
					addIn.Dialogs.AnswerMessage(DialogResult.Yes);
					addIn.Dialogs.Answer<frmResetConfig>(r =>
					{
						// All three reset choices are ticked, so the application, engine and
						// mapping files are all copied back.
						Control<CheckBox>(r, "chkbxAppConfig").Checked = Control<CheckBox>(r, "chkbxVendorConfig").Checked = Control<CheckBox>(r, "chkbxMappingFiles").Checked = true;
						Control<Button>(r, "btnOK").PerformClick();
					});
					addIn.Dialogs.While(() => Control<Button>(f, "btnResetConfig").PerformClick());
				});
				addIn.Click("Lornerio.Options");
				Assert.Equal(shipped, files.Select(File.ReadAllText));
				Assert.Equal("XPDL", new ExportContext().CurrentVendor);	// read back from the shipped Config.xml
				// The reset dialog opens once, even though the options form stays open around it.
				Assert.Equal(1, addIn.Dialogs.Shown.Count(s => s.StartsWith("frmResetConfig")));
				Assert.Empty(Messages(addIn).Skip(5));	// the start's licence and version warnings and the reset's question only
			}
		}

		[Fact]
		public void ExportOptionsAreKeptForTheEngine()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				addIn.Dialogs.Answer<frmExtract>(f =>
				{
					Control<RadioButton>(f, "rdbtnMetric").Checked = true;
					Control<RadioButton>(f, "rdbtnVertical").Checked = true;
					Control<Button>(f, "btnOK").PerformClick();
				});
				addIn.Click("Lornerio.ExportOptions");
				Assert.Equal("Metric", new ExportContext().Units);
				Assert.Equal("Vertical", new ExportContext().MultiDirection);

				addIn.Dialogs.Answer<frmExtract>(f =>
				{
					Control<RadioButton>(f, "rdbtnUS").Checked = true;
					// Cancel must discard the US choice, so Units stays Metric.
					Control<Button>(f, "btnCancel").PerformClick();
				});
				addIn.Click("Lornerio.ExportOptions");
				Assert.Equal("Metric", new ExportContext().Units);
				new ExportContext().Units = "US";	// as it was
				// Direction is set back, as Units is above, for the tests that follow.
				new ExportContext().MultiDirection = "Horizontal";
			}
		}

		[Fact]
		public void ImportOptionsAreKeptForTheEngine()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				bool pagePerProcess = !new VendorContext().CK_ImportCreatePageForEachProcess.BooleanValue;
				addIn.Dialogs.Answer<frmImportOptions>(f =>
				{
					Control<CheckBox>(f, "chkPagePerProcess").Checked = pagePerProcess;
					Control<Button>(f, "btnOK").PerformClick();
				});
				addIn.Click("Lornerio.ImportOptions");
				Assert.Equal(pagePerProcess, new VendorContext().CK_ImportCreatePageForEachProcess.BooleanValue);
				new VendorContext().CK_ImportCreatePageForEachProcess.BooleanValue = !pagePerProcess;	// as it was
			}
		}

		[Fact]
		public void HelpOnlineAndContactHandTheirAddressesToTheSystem()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetRTF");
				Assert.Equal(new[] { Path.GetFullPath(ExportContext.GetHelpFile) }, AddIn.Opened(() => addIn.Click("Lornerio.Help")));
				Assert.True(File.Exists(Path.GetFullPath(ExportContext.GetHelpFile)));
				Assert.Equal(new[] { "http://www.lornerio.example" }, AddIn.Opened(() => addIn.Click("Lornerio.Online")));
				Assert.True(addIn.Find("Lornerio.VendOnline").Visible);
				Assert.Equal(new[] { "http://www.vendor.example" }, AddIn.Opened(() => addIn.Click("Lornerio.VendOnline")));
				// Exactly one mail address is opened; its subject holds the current engine's name,
				// RTF here.
				string[] mail = AddIn.Opened(() => addIn.Click("Lornerio.Contact"));
				Assert.Single(mail);
				Assert.StartsWith("mailto:support@vendor.example?subject=", mail[0]);
				Assert.Contains("RTF", mail[0]);
				Assert.Empty(Messages(addIn).Skip(4));
			}
		}

		[Fact]
		public void ActivationShowsTheStatusAndRefusesEveryCodeWithoutTheLicenceComponent()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				List<string> status = new List<string>();
				// Joins the status label and the date label with "|". The date stays empty
				// throughout, so each entry reads "Status: Not activated|" followed by a count.
				Func<Form, string> shown = f => Control<Label>(f, "lblStatus").Text + "|" + Control<Label>(f, "lblDate").Text;
				// Answered once shown, after its Load and the messages the licence component's absence opens there.
				addIn.Dialogs.Answer<TelveBex.Security.frmAuthRequest>(f => f.Shown += delegate
				{
					status.Add(shown(f));
					addIn.Dialogs.While(() => Control<ComboBox>(f, "cmboAuthReqCode").SelectedValue = "3");	// activate licence
					// An empty code, text that is not a code, and a well-formed code. Only the
					// last brings the "could not be processed" message; the first two add 0 and
					// the third adds 1.
					foreach (string code in new[] { "", "no code", "1A2B-3C4D-5E6F-7A8B" })
					{
						f.textBoxActivationCode.Text = code;
						// The count before the click, so only the messages that this click opened
						// are counted.
						int messages = addIn.Dialogs.Shown.Count;
						addIn.Dialogs.While(() => Control<Button>(f, "btnActivationCode").PerformClick());
						status.Add(shown(f) + addIn.Dialogs.Shown.Skip(messages).Count(m => m.Contains("activation code could not be processed")));
					}
					f.Close();
				});
				addIn.Click("Lornerio.Activate");
				Assert.Equal(new[] { "Status: Not activated|", "Status: Not activated|0", "Status: Not activated|0", "Status: Not activated|1" }, status);
				bool activated = true;
				// The flag is read inside Dialogs.While, as the other calls into the add-in are,
				// and it must stay false after every code tried.
				addIn.Dialogs.While(() => activated = Connect.SoftSecurity.bIsActivated);
				Assert.False(activated);
			}
		}

		[Fact]
		public void AboutShowsTheVersion()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Dialogs.Shown.Clear();
				string version = null;
				addIn.Dialogs.Answer<frmAbout>(f => version = Control<Label>(f, "LblVersion").Text);
				addIn.Click("Lornerio.About");
				Assert.Equal("Version 0.1.0.0i", version);
				Assert.Empty(Messages(addIn));
			}
		}

		/// <summary>
		/// Answers the next file dialog with this path once the dialog has drawn the thumbnails of
		/// the pictures in its folder (Mono's file dialog, closed while drawing them, waits for good).
		/// </summary>
		private static void AnswerPicture(Dialogs dialogs, string path)
		{
			// Mono's file dialog is the form named DialogForm. Its FileDialog is held in the
			// private owner field, so FileName is set there by reflection.
			dialogs.Answer(f => f.GetType().Name == "DialogForm", f =>
			{
				// Pumps events 20 times with a 25 ms sleep between them, about half a second, so
				// the thumbnails are drawn before the dialog closes.
				for (int i = 0; i < 20; i++)
				{
					Application.DoEvents();
					Thread.Sleep(25);
				}
				((FileDialog)f.GetType().GetField("owner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f)).FileName = path;
				// Setting DialogResult closes the modal file dialog with OK, and the picker then
				// reads FileName.
				f.DialogResult = DialogResult.OK;
			});
		}

		/// <summary>
		/// The ALVERO configuration lists the engine's shapes; a clicked shape shows its icon, and an
		/// icon picked for it is kept among the icons (a picture from elsewhere is stored there) and
		/// saved with the shape.
		/// </summary>
		[Fact]
		public void ALVEROConfigurationListsTheEngineShapesAndSetsTheirIcons()
		{
			GUIContext gui = new GUIContext();
			gui.DisplayALVERO = true;
			string picked = Path.Combine(Path.GetTempPath(), "Pick.gif");
			File.Copy(AddIn.Install("Internal", "Images", "logo_veltevia.gif"), picked, true);
			// The icons before the test; the only new file afterwards must be Pick.gif.
			string[] icons = Directory.GetFiles(AddIn.Install("Internal", "Images"));
			try
			{
				using (AddIn addIn = new AddIn("Process.vdx"))
				{
					addIn.Click("Lornerio.SetALVERO");
					addIn.Dialogs.Shown.Clear();
					int rows = -1;
					System.Drawing.Size[] shown = new System.Drawing.Size[2];
					addIn.Dialogs.Answer<TelveBex.Partner.SpecificUI.frmALVEROConfig>(f =>
					{
						DataGrid grid = Control<DataGrid>(f, "dgShapes");
						PictureBox picture = Control<PictureBox>(f, "pictureBox");
						rows = ((System.Data.DataSet)grid.DataSource).Tables["shapes"].Rows.Count;
						// Setting CurrentRowIndex alone raises no click, so the form's private
						// handler is invoked with the grid as sender.
						Action<int> click = row =>
						{
							grid.CurrentRowIndex = row;
							f.GetType().GetMethod("dgShapes_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, new object[] { grid, EventArgs.Empty });
						};
						click(3);	// Default Flow, the grid being sorted by name: no icon yet (Unknown.gif)
						// An empty size stands for no image. The shown sizes expected are 16 by 16
						// before the pick and 32 by 32 after it.
						shown[0] = picture.Image == null ? System.Drawing.Size.Empty : picture.Image.Size;
						AnswerPicture(addIn.Dialogs, picked);
						addIn.Dialogs.While(() => Control<Button>(f, "btnSelectBmp").PerformClick());
						shown[1] = picture.Image == null ? System.Drawing.Size.Empty : picture.Image.Size;
						click(4);	// End Event gets an icon of the folder, as the dialog gives a file of its first folder
						AnswerPicture(addIn.Dialogs, new VendorContext().GetIconsDirectory + "information.gif");
						addIn.Dialogs.While(() => Control<Button>(f, "btnSelectBmp").PerformClick());
						Control<Button>(f, "btnOK").PerformClick();
					});
					addIn.Click("Lornerio.ConfigALVERO");
					System.Xml.Linq.XDocument shapes = System.Xml.Linq.XDocument.Load(ExportContext.GetDataDirectory + new VendorContext().ShapeFile);
					Assert.Equal(shapes.Descendants("Shape").Count(), rows);
					Assert.Equal(new[] { new System.Drawing.Size(16, 16), new System.Drawing.Size(32, 32) }, shown);
					// Only the two shapes given an icon carry TargetBmp. Each records the file
					// name alone, whether it came from the icons folder or from outside.
					Assert.Equal(new[] { "End Event:information.gif", "Default Flow:Pick.gif" },
						shapes.Descendants("Shape").Where(e => e.Attribute("TargetBmp") != null).Select(e => e.Attribute("name").Value + ":" + e.Attribute("TargetBmp").Value));
					Assert.Equal(new[] { AddIn.Install("Internal", "Images", "Pick.gif") }, Directory.GetFiles(AddIn.Install("Internal", "Images")).Except(icons));
					Assert.Empty(Messages(addIn));
				}
			}
			finally
			{
				gui.DisplayALVERO = false;
				File.Delete(picked);
				// Both copies are removed, so the Images folder is as it was for the next run.
				File.Delete(AddIn.Install("Internal", "Images", "Pick.gif"));
			}
		}

		[Fact]
		public void UtilitiesAddPagesGoToAPageAndExportThemAsImages()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			using (Form host = new Form())
			{
				host.Show();	// Visio's window, which a dialog of the add-in disables while it is open
				Microsoft.Office.Interop.Visio.Document drawing = addIn.App.ActiveDocument;
				addIn.Dialogs.Answer<frmAddPages>(f =>
				{
					// Two new pages plus the drawing's own make three. The active page stays the
					// first, with index 1.
					Control<NumericUpDown>(f, "numPagesToAdd").Value = 2;
					Control<Button>(f, "btnOk").PerformClick();
				});
				addIn.Click("Lornerio.AddNewPages");
				Assert.Equal(3, drawing.Pages.Count);
				Assert.Equal(1, addIn.App.ActivePage.Index);

				addIn.Dialogs.Answer<frmGotoPage>(f =>
				{
					// List index 2 is the third page, whose one-based page index is 3.
					Control<ListBox>(f, "lstPages").SelectedIndex = 2;
					Control<Button>(f, "btnOk").PerformClick();
				});
				addIn.Click("Lornerio.GoToPage");
				Assert.Equal(3, addIn.App.ActivePage.Index);

				string folder = Path.Combine(Path.GetTempPath(), "menu-images");
				// The folder is emptied first, so its files are exactly those of this export.
				if (Directory.Exists(folder)) Directory.Delete(folder, true);
				Directory.CreateDirectory(folder);
				addIn.Dialogs.Answer<frmExportToImage>(f =>
				{
					// The output folder is read from the label's Tag, so it is set there instead
					// of through a folder dialog.
					Control<Label>(f, "lblOutputPath").Tag = folder;
					Control<CheckBox>(f, "chkAllPages").Checked = true;
					Control<Button>(f, "btnOk").PerformClick();
				});
				addIn.Click("Lornerio.ExportToImage");
				// After the export dialog closes, the host window must take input again.
				Assert.True(TakesInput(host));
				// Exactly one jpg per page, named after the page.
				Assert.Equal(drawing.Pages.Cast<Microsoft.Office.Interop.Visio.Page>().Select(p => p.Name + ".jpg").OrderBy(n => n),
					Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
				using (System.Drawing.Image image = System.Drawing.Image.FromFile(Path.Combine(folder, drawing.Pages[1].Name + ".jpg")))
				{
					Assert.True(image.Width > 0);
				}
				Assert.Empty(Messages(addIn).Skip(4));
			}
		}

		[Fact]
		public void UtilitiesCloseTheStencilsThenTheDrawings()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.App.Documents.OpenEx(AddIn.Install("Internal", "Shadow", "Stencils", "9", "BPMN_U.vss"), 4);
				// Counts the windows docked in the active drawing window, which holds the
				// stencil's window.
				Func<int> stencilWindows = () => addIn.App.ActiveWindow.Windows.Count;
				Assert.Equal(1, stencilWindows());

				addIn.Click("Lornerio.CloseAllStencils");
				Assert.Equal(0, stencilWindows());

				addIn.Click("Lornerio.CloseAllDiagrams");
				Assert.Equal(0, addIn.App.Documents.Count);

				addIn.Dialogs.Shown.Clear();
				addIn.Click("Lornerio.AddNewPages");
				// With no drawing left, Add New Pages only shows one message.
				Assert.Equal(1, Messages(addIn).Length);
			}
		}

		[Fact]
		public void UtilitiesCloseTheDrawingsWhileAStencilIsOpenHidden()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.App.Documents.OpenEx(AddIn.Install("Internal", "Shadow", "Stencils", "9", "BPMN_U.vss"), (short)Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenHidden);	// as the mapping opens its stencils

				addIn.Click("Lornerio.CloseAllDiagrams");

				// The hidden stencil has no window, and every drawing window is closed.
				Assert.Equal(0, addIn.App.Windows.Count);
				Assert.Equal(0, addIn.App.AlertResponse);	// Visio asks again before it closes unsaved work
			}
		}

		[Fact]
		public void ShapeSubstituteReplacesTheShapesOfAMasterAndKeepsTheirText()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				new ExportContext().Units = "US";	// the US stencils
				addIn.Dialogs.Answer<frmShapeSubstitute>(f =>
				{
					ComboBox original = Control<ComboBox>(f, "cboOriginalShape");
					original.SelectedItem = original.Items.Cast<ListViewItem>().First(i => i.Text == "Task");
					ComboBox replacement = Control<ComboBox>(f, "cboNewShape");
					replacement.SelectedItem = replacement.Items.Cast<ListViewItem>().First(i => i.Text == "Collapsed Sub-Process");
					Control<CheckBox>(f, "chkbxText").Checked = true;
					Control<Button>(f, "btnSubstitute").PerformClick();
				});
				addIn.Click("Lornerio.ShapeSubstitute");

				// Shapes without a master are skipped by the checks below through the null test.
				Microsoft.Office.Interop.Visio.Shape[] shapes = addIn.App.ActivePage.Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().ToArray();
				Assert.DoesNotContain(shapes, s => s.Master != null && s.Master.NameU == "Task");
				Microsoft.Office.Interop.Visio.Shape task = shapes.Single(s => s.Master != null && s.Master.NameU == "Collapsed Sub-Process");
				Assert.Equal("Do work", task.Text);
				// The substitute keeps the two connections of the replaced shape: two glues now
				// end on it.
				Assert.Equal(2, addIn.App.ActivePage.Connects.Cast<Microsoft.Office.Interop.Visio.Connect>().Count(c => c.ToSheet.ID == task.ID));
				Assert.Empty(Messages(addIn).Skip(4));
			}
		}

		[Fact]
		public void ShapeSubstituteWithNoneDeletesTheShapesAndLinksTheirNeighbours()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				new ExportContext().Units = "US";	// the US stencils
				addIn.Dialogs.Answer<frmShapeSubstitute>(f =>
				{
					ComboBox original = Control<ComboBox>(f, "cboOriginalShape");
					original.SelectedItem = original.Items.Cast<ListViewItem>().First(i => i.Text == "Task");
					ComboBox replacement = Control<ComboBox>(f, "cboNewShape");
					replacement.SelectedItem = replacement.Items.Cast<ListViewItem>().First(i => i.Text == "None");
					Control<Button>(f, "btnSubstitute").PerformClick();
				});
				addIn.Click("Lornerio.ShapeSubstitute");

				Microsoft.Office.Interop.Visio.Page page = addIn.App.ActivePage;
				Assert.DoesNotContain("Do work", page.Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().Select(s => s.Text));
				// Each connector's glues are ordered by FromPart and joined with ">". The single
				// connector left must run from Begin to Finish, bridging the deleted task.
				Assert.Equal(new[] { "Begin>Finish" }, page.Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().Where(s => s.OneD != 0)
					.Select(s => string.Join(">", s.Connects.Cast<Microsoft.Office.Interop.Visio.Connect>().OrderBy(c => c.FromPart).Select(c => c.ToSheet.Text))).ToArray());
				Assert.Empty(Messages(addIn).Skip(4));
			}
		}

		[Fact]
		public void QuittingRemovesTheMenu()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Dialogs.Shown.Clear();
				// Quit runs inside Dialogs.While. It must open no dialog and must remove the
				// add-in's menu.
				addIn.Dialogs.While(() => addIn.App.Quit());
				Assert.Empty(addIn.Dialogs.Shown);
				Assert.Null(addIn.Find("Lornerio.Export"));
			}
		}
	}
}
