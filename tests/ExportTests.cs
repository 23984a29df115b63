/*
 * Exports the test drawings through the add-in's Export command, then checks the written XPDL or
 * XML, the export report and history log, and which dialogs appeared. Export answers the settings
 * dialog, frmExtract, by clearing the nine listed check boxes and choosing rdbtnExtractAll before
 * applying a test's own options. It then answers the save dialog with a new temporary file name
 * and clicks Export. The dialog's private controls are reached by reflection through Field. XPDL
 * queries use the prefix x bound by Xpdl, and ExportXpdl runs a whole session for each export so
 * that several option sets can be compared on one drawing. Some tests rewrite installed files
 * (Config.xml, Configuration-XPDL.xml) that later sessions read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TelveBex.Engine.Context;
using TelveBex.Partner.Export;
using TelveBex.VisioUI;
using Xunit;

namespace TelveBex.Tests
{
	public class ExportTests
	{
		/// <summary>Sets a key of the add-in's saved settings (Config.xml), as a user's last session left it.</summary>
		private static void SetConfigKey(string name, string value)
		{
			// If Config.xml has no Key with this Name, SelectSingleNode returns null and the cast
			// result throws on SetAttribute, so only existing keys can be set. The name sits
			// between single quotes in the XPath, so it must not contain one.
			string config = AddIn.Install("Config.xml");
			XmlDocument doc = new XmlDocument();
			doc.Load(config);
			((XmlElement)doc.SelectSingleNode("/configuration/Key[@Name='" + name + "']")).SetAttribute("Value", value);
			doc.Save(config);
		}

		private static T Field<T>(object owner, string name)
		{
			// Reads a non-public instance field by its exact name. A wrong name makes GetField
			// return null, and the call then throws. A field of another type fails the cast.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>
		/// Clicks Export with the engine selected, sets the export options in the settings dialog
		/// (frmExtract) and clicks its OK, saves to a new temporary file and gives its name.
		/// </summary>
		private static string Export(AddIn addIn, Action<frmExtract> options)
		{
			// A new GUID in the name keeps every export's file apart. Nothing creates the file
			// here, so if it exists afterwards, the export wrote it.
			string file = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xml");
			addIn.Dialogs.Answer<frmExtract>(f =>
			{
				// The options are kept from session to session: each export starts from the same ones.
				foreach (string name in new[] { "chkConvertUnknown", "chkAddStartStop", "chkReplaceProcess", "chkPackage", "chkProcess", "chkSepProcessesByPages", "chkSeparateFilesPerProcess", "chkDelPartialExp", "chkTransformOutput" })
				{
					Field<CheckBox>(f, name).Checked = false;
				}
				// rdbtnExtractAll is set as the base choice before the test's options run, and
				// those options may pick rdbtnCurPage or rdbtnConnOnly instead.
				Field<RadioButton>(f, "rdbtnExtractAll").Checked = true;
				// The options run after the reset, so each test only turns on the options it is
				// testing.
				if (options != null) options(f);
				Field<Button>(f, "btnOK").PerformClick();
			});
			// The save answer is registered before the click, like the settings answer, because
			// the click is what brings up both dialogs.
			addIn.Dialogs.AnswerFile(file);
			addIn.Click("Lornerio.Export");
			// The name is returned whether or not anything was written. Callers either Load it or
			// assert that it does not exist.
			return file;
		}

		/// <summary>Checks the option (a check box or radio button) of the settings dialog.</summary>
		private static void Check(frmExtract form, string name)
		{
			// Check boxes and radio buttons share ButtonBase. Anything that is not a CheckBox is
			// cast to RadioButton, and any other control type throws there.
			ButtonBase option = Field<ButtonBase>(form, name);
			if (option is CheckBox) ((CheckBox)option).Checked = true;
			else ((RadioButton)option).Checked = true;
		}

		private static XmlNamespaceManager Xpdl(XmlDocument doc)
		{
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			// XPath 1.0 has no default namespace, so every query for an XPDL element must use the
			// prefix x and pass this manager, or it matches nothing.
			ns.AddNamespace("x", "http://www.wfmc.org/2004/XPDL2.0alpha");
			return ns;
		}

		private static XmlDocument Load(string file)
		{
			// Asserting first gives a readable failure instead of a FileNotFoundException from
			// Load.
			Assert.True(File.Exists(file), "no file written");
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}

		/// <summary>Exports the drawing to XPDL with these options, in a session of its own.</summary>
		private static XmlDocument ExportXpdl(string drawing, Action<frmExtract> options)
		{
			// The return inside using still disposes the session, after the file has been loaded.
			// The next call therefore starts a clean session on the same drawing.
			using (AddIn addIn = new AddIn(drawing))
			{
				addIn.Click("Lornerio.SetXPDL2");
				return Load(Export(addIn, options));
			}
		}

		/// <summary>The activities' names in the XPDL file, in order.</summary>
		private static string[] Activities(XmlDocument doc)
		{
			// //x:Activity matches at any depth in document order, so activities from several
			// processes come out one after another.
			return doc.SelectNodes("//x:Activity", Xpdl(doc)).Cast<XmlElement>().Select(a => a.GetAttribute("Name")).ToArray();
		}

		[Fact]
		public void XpdlExportWritesActivitiesAndTransitions()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				XmlDocument doc = Load(Export(addIn, null));
				XmlNamespaceManager ns = Xpdl(doc);

				// The package holds the page's process, and its activities and transitions are
				// checked against the three shapes of Process.vdx.
				XmlElement process = (XmlElement)doc.SelectSingleNode("/x:Package/x:WorkflowProcesses/x:WorkflowProcess", ns);
				Assert.Equal("Page-1", process.GetAttribute("Name"));
				Assert.Equal(new[] { "Begin", "Do work", "Finish" }, Activities(doc));
				XmlElement begin = (XmlElement)process.SelectSingleNode("x:Activities/x:Activity[@Name='Begin']", ns);
				XmlElement work = (XmlElement)process.SelectSingleNode("x:Activities/x:Activity[@Name='Do work']", ns);
				XmlElement finish = (XmlElement)process.SelectSingleNode("x:Activities/x:Activity[@Name='Finish']", ns);
				Assert.NotNull(begin.SelectSingleNode("x:Event/x:StartEvent", ns));
				Assert.NotNull(work.SelectSingleNode("x:Implementation/x:Task", ns));
				Assert.NotNull(finish.SelectSingleNode("x:Event/x:EndEvent", ns));

				string[] transitions = process.SelectNodes("x:Transitions/x:Transition", ns).Cast<XmlElement>()
					.Select(t => t.GetAttribute("From") + ">" + t.GetAttribute("To")).ToArray();
				// Transitions are compared as "From>To" Id pairs in document order: first Begin to
				// Do work, then Do work to Finish.
				Assert.Equal(new[] { begin.GetAttribute("Id") + ">" + work.GetAttribute("Id"), work.GetAttribute("Id") + ">" + finish.GetAttribute("Id") }, transitions);
			}
		}

		[Fact]
		public void XmlExportWritesNodesAndEdges()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				XmlDocument doc = Load(Export(addIn, null));

				XmlElement process = (XmlElement)doc.SelectSingleNode("/processes/process");
				Assert.Equal("Page-1", process.GetAttribute("name"));
				XmlElement[] nodes = process.SelectNodes("nodes/node").Cast<XmlElement>().ToArray();
				// Each node is described by its shape text and its mappedname, for example
				// "Begin:Start Event".
				Assert.Equal(new[] { "Begin:Start Event", "Do work:Task", "Finish:End Event" }, nodes.Select(n => n.GetAttribute("text") + ":" + n.GetAttribute("mappedname")).ToArray());
				string[] edges = process.SelectNodes("edges/edge").Cast<XmlElement>()
					.Select(e => e.GetAttribute("fromnode") + ">" + e.GetAttribute("tonode")).ToArray();
				// Edges must join the node ids in drawing order, just as the XPDL transitions do.
				Assert.Equal(new[] { nodes[0].GetAttribute("id") + ">" + nodes[1].GetAttribute("id"), nodes[1].GetAttribute("id") + ">" + nodes[2].GetAttribute("id") }, edges);
			}
		}

		/// <summary>A page whose name holds an apostrophe keeps its flows joined to their shapes.</summary>
		[Fact]
		public void XmlExportOfAPageNamedWithAnApostropheJoinsTheEdges()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.App.ActivePage.Name = "Customer's order";
				addIn.Click("Lornerio.SetXML");
				XmlDocument doc = Load(Export(addIn, null));

				XmlElement process = (XmlElement)doc.SelectSingleNode("/processes/process");
				XmlElement[] nodes = process.SelectNodes("nodes/node").Cast<XmlElement>().ToArray();
				string[] edges = process.SelectNodes("edges/edge").Cast<XmlElement>()
					.Select(e => e.GetAttribute("fromnode") + ">" + e.GetAttribute("tonode")).ToArray();
				Assert.Equal(new[] { nodes[0].GetAttribute("id") + ">" + nodes[1].GetAttribute("id"), nodes[1].GetAttribute("id") + ">" + nodes[2].GetAttribute("id") }, edges);
			}
		}

		[Theory]
		[InlineData("BPMNv1", "Lornerio.SetBPMN1", "Export to this engine is not included in this release.")]
		[InlineData("BPEL", "Lornerio.SetBPEL", "This has not been implemented yet.")]
		public void BpmnAndBpelExportOnlyTellTheyAreNotInThisRelease(string engine, string tag, string notice)
		{
			GUIContext gui = new GUIContext();
			// The property is looked up by name as "Display" plus engine, so each InlineData
			// engine must match a GUIContext property: DisplayBPMNv1 or DisplayBPEL.
			PropertyInfo display = typeof(GUIContext).GetProperty("Display" + engine);
			// An edition that offers the engine in its engine list (the switches are shared by all
			// instances, so it is switched off again).
			display.SetValue(gui, true, null);
			try
			{
				using (AddIn addIn = new AddIn("Process.vdx"))
				{
					addIn.Click(tag);
					string file = Export(addIn, null);
					// Each engine shows its notice in a message box, opens no DialogForm, and
					// writes no file.
					Assert.Contains(addIn.Dialogs.Shown, s => s.StartsWith("MessageBoxForm") && s.EndsWith(notice));
					Assert.DoesNotContain(addIn.Dialogs.Shown, s => s.StartsWith("DialogForm"));
					Assert.False(File.Exists(file));
				}
			}
			finally
			{
				// Switched off again even when an assertion throws.
				display.SetValue(gui, false, null);
			}
		}

		[Fact]
		public void PageOptionsExportAllPagesTheCurrentPageOrAProcessPerPage()
		{
			// A drawing of several pages is exported whole by default, into one process.
			XmlDocument all = ExportXpdl("Export/Pages.vdx", null);
			// By default every page goes into a single process, with page 1's activities before
			// page 2's.
			Assert.Equal(new[] { "Begin", "Do work", "Finish", "Start 2", "Second work", "End 2" }, Activities(all));
			Assert.Equal(1, all.SelectNodes("//x:WorkflowProcess", Xpdl(all)).Count);

			// rdbtnCurPage keeps only the active page's three activities.
			Assert.Equal(new[] { "Begin", "Do work", "Finish" }, Activities(ExportXpdl("Export/Pages.vdx", f => Check(f, "rdbtnCurPage"))));

			// chkSepProcessesByPages makes one WorkflowProcess per page, named after the page.
			XmlDocument perPage = ExportXpdl("Export/Pages.vdx", f => Check(f, "chkSepProcessesByPages"));
			XmlNamespaceManager ns = Xpdl(perPage);
			Assert.Equal(new[] { "Page-1:Begin,Do work,Finish", "Page-2:Start 2,Second work,End 2" }, perPage.SelectNodes("//x:WorkflowProcess", ns).Cast<XmlElement>()
				.Select(p => p.GetAttribute("Name") + ":" + string.Join(",", p.SelectNodes("x:Activities/x:Activity/@Name", ns).Cast<XmlNode>().Select(a => a.Value))).ToArray());
		}

		/// <summary>
		/// Exported with a process per page, each page's pool that has no lane gets a default lane of its
		/// own, which its process's activities name, and no Id is given twice.
		/// </summary>
		[Fact]
		public void AProcessPerPageGivesEachLanelessPoolItsOwnDefaultLane()
		{
			XmlDocument doc = ExportXpdl("Export/PoolPages.vdx", f => Check(f, "chkSepProcessesByPages"));
			XmlNamespaceManager ns = Xpdl(doc);
			// For each pool, the Id of its Default Lane is looked up, then the activities of the
			// WorkflowProcess that the pool's Process attribute names and that carry that Id in
			// any LaneId below them. A pool with no Default Lane makes the cast result null, and
			// GetAttribute then throws.
			Assert.Equal(new[] { "Orders:Begin,Do work,Finish", "Shipping:Start 2,Second work,End 2" }, doc.SelectNodes("//x:Pool", ns).Cast<XmlElement>()
				.Select(pool => pool.GetAttribute("Name") + ":" + string.Join(",", doc.SelectNodes("//x:WorkflowProcess[@Id='" + pool.GetAttribute("Process") + "']/x:Activities/x:Activity[.//@LaneId='"
					+ ((XmlElement)pool.SelectSingleNode("x:Lanes/x:Lane[@Name='Default Lane']", ns)).GetAttribute("Id") + "']/@Name", ns).Cast<XmlNode>().Select(a => a.Value))).ToArray());
			// //@Id collects the Id attribute of every element in the file. The total equals the
			// distinct count only when no Id occurs twice.
			string[] ids = doc.SelectNodes("//@Id").Cast<XmlNode>().Select(a => a.Value).ToArray();
			Assert.Equal(ids.Length, ids.Distinct().Count());
		}

		[Fact]
		public void ConnectedShapesOnlyLeavesOutAShapeConnectedToNothing()
		{
			// rdbtnConnOnly leaves out Loose, which the unfiltered export below does include.
			Assert.Equal(new[] { "Begin", "Do work", "Finish" }, Activities(ExportXpdl("Export/Loose.vdx", f => Check(f, "rdbtnConnOnly"))));
		}

		[Fact]
		public void AnUnknownShapeIsLeftOutOrConvertedToATask()
		{
			// Gadget's master has no mapping.
			Assert.Equal(new[] { "Begin", "Do work", "Finish", "Loose" }, Activities(ExportXpdl("Export/Loose.vdx", null)));

			XmlDocument converted = ExportXpdl("Export/Loose.vdx", f => Check(f, "chkConvertUnknown"));
			// With chkConvertUnknown, the unmapped Gadget is exported last and implemented as a
			// Task.
			Assert.Equal(new[] { "Begin", "Do work", "Finish", "Loose", "Gadget" }, Activities(converted));
			Assert.NotNull(converted.SelectSingleNode("//x:Activity[@Name='Gadget']/x:Implementation/x:Task", Xpdl(converted)));
		}

		[Fact]
		public void PackageAndProcessDialogsNameThePackageAndProcess()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				// These answers are registered before Export, whose options check chkPackage and
				// chkProcess. Setting DialogResult on a modal form closes it with that result,
				// without pressing its button.
				addIn.Dialogs.Answer<frmPackageInput>(f =>
				{
					f.PackageName = "Orders";
					f.PackageDescription = "All order handling";
					f.DialogResult = DialogResult.OK;
				});
				addIn.Dialogs.Answer<frmProcessInput>(f =>
				{
					f.ProcessName = "Take order";
					f.ProcessDescription = "From call to confirmation";
					f.DialogResult = DialogResult.OK;
				});
				XmlDocument doc = Load(Export(addIn, f => { Check(f, "chkPackage"); Check(f, "chkProcess"); }));
				XmlNamespaceManager ns = Xpdl(doc);
				Assert.Equal("Orders", doc.SelectSingleNode("/x:Package/@Name", ns).Value);
				Assert.Equal("All order handling", doc.SelectSingleNode("/x:Package/x:PackageHeader/x:Description", ns).InnerText);
				XmlElement process = (XmlElement)doc.SelectSingleNode("//x:WorkflowProcess", ns);
				Assert.Equal("Take order", process.GetAttribute("Name"));
				Assert.Equal("From call to confirmation", process.SelectSingleNode("x:ProcessHeader/x:Description", ns).InnerText);
			}
		}

		[Fact]
		public void TheReportAfterAnExportCountsTheShapesNamesTheUnknownOneAndOpens()
		{
			// HistoryLog is set in the saved settings before the session starts, so the export
			// writes a log entry.
			SetConfigKey("HistoryLog", "True");
			string reports = AddIn.Install("Reports");
			Directory.CreateDirectory(reports);
			// Reports that already exist are recorded so that Except can single out the one this
			// export writes, whatever earlier tests left behind.
			string[] before = Directory.GetFiles(reports, "ExportReport*.html");

			using (AddIn addIn = new AddIn("Export/Loose.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				// Yes answers the failure message's "Open the report?", and Opened records what
				// was opened as a result.
				addIn.Dialogs.AnswerMessage(DialogResult.Yes);
				string[] opened = AddIn.Opened(() => Export(addIn, null));
				Assert.Contains(addIn.Dialogs.Shown, x => x.EndsWith("Result of the export: failed. Open the report?"));

				string report = Directory.GetFiles(reports, "ExportReport*.html").Except(before).Single();
				string html = File.ReadAllText(report);
				// For Loose.vdx the report counts 5 shapes in all, 4 exported, 2 added and 1
				// failed.
				Assert.Contains("<b>Total shapes:</b> 5<br/><b>Shapes exported:</b> 4<br /><b>Shapes added:</b> 2<br /><b>Shapes failed:</b> 1", html);
				Assert.Contains("<h3>Unknown shapes</h3>", html);
				// The search starts at the Unknown shapes heading, so the Widget and Gadget cells
				// must sit in that part of the report, side by side in one row.
				Assert.Matches("rowspan=\"1\" >Widget</td><td [^>]*>Gadget</td>", html.Substring(html.IndexOf("<h3>Unknown shapes</h3>")));
				Assert.Equal(new[] { report }, opened);

				// The history log gets an entry naming the drawing and the report, and the options show it.
				string log = Path.Combine(reports, "ExportLog.txt");
				// LastIndexOf takes the newest failed entry, since earlier runs may have appended
				// entries of their own before it.
				string entry = File.ReadAllText(log).Substring(File.ReadAllText(log).LastIndexOf(" failed"));
				Assert.Contains("Visio file name: Loose.vdx", entry);
				Assert.Contains("Export file name: " + Path.GetFileName(report), entry);
				// btnExportLog is pressed inside the options dialog's answer. Opened captures the
				// file it opens, which must be the log's full path.
				addIn.Dialogs.Answer<frmOptions>(f =>
				{
					opened = AddIn.Opened(() => Field<Button>(f, "btnExportLog").PerformClick());
					Field<Button>(f, "btnOK").PerformClick();
				});
				addIn.Click("Lornerio.Options");
				Assert.Equal(new[] { Path.GetFullPath(log) }, opened);
			}
		}

		[Fact]
		public void TheExportReportNamesAnUnknownShapeWhoseTextHasBraces()
		{
			string reports = AddIn.Install("Reports");
			Directory.CreateDirectory(reports);
			string[] before = Directory.GetFiles(reports, "ExportReport*.html");

			using (AddIn addIn = new AddIn("Export/Loose.vdx"))
			{
				// The braces go into the shape's text before the engine is chosen and the export
				// runs.
				addIn.App.ActivePage.Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().Single(s => s.Text == "Gadget").Text = "Gadget {amount}";
				addIn.Click("Lornerio.SetXPDL2");
				addIn.Dialogs.AnswerMessage(DialogResult.Yes);
				AddIn.Opened(() => Export(addIn, null));

				string report = Directory.GetFiles(reports, "ExportReport*.html").Except(before).Single();
				Assert.Matches("rowspan=\"1\" >Widget</td><td [^>]*>Gadget \\{amount}</td>", File.ReadAllText(report));
			}
		}

		[Fact]
		public void ATransitionStartsAtTheSideOfTheActivityItLeavesAndEndsAtTheOneItEnters()
		{
			XmlDocument doc = ExportXpdl("Process.vdx", null);
			XmlNamespaceManager ns = Xpdl(doc);
			foreach (XmlElement transition in doc.SelectNodes("//x:Transition", ns))
			{
				// The source activity's NodeGraphicsInfo gives its centre Coordinates and its
				// Width. The transition's first Coordinates is its start point.
				XmlElement from = (XmlElement)doc.SelectSingleNode("//x:Activity[@Id='" + transition.GetAttribute("From") + "']//x:NodeGraphicsInfo", ns);
				XmlElement centre = (XmlElement)from.SelectSingleNode("x:Coordinates", ns);
				XmlElement start = (XmlElement)transition.SelectSingleNode(".//x:Coordinates", ns);
				// The connectors leave the right side of their shapes, level with the centre.
				double side = int.Parse(centre.GetAttribute("XCoordinate")) + int.Parse(from.GetAttribute("Width")) / 2.0;
				Assert.InRange(int.Parse(start.GetAttribute("XCoordinate")), side - 1, side + 1);
				Assert.InRange(int.Parse(start.GetAttribute("YCoordinate")), int.Parse(centre.GetAttribute("YCoordinate")) - 1, int.Parse(centre.GetAttribute("YCoordinate")) + 1);
				// and enter the left side of the next one.
				XmlElement to = (XmlElement)doc.SelectSingleNode("//x:Activity[@Id='" + transition.GetAttribute("To") + "']//x:NodeGraphicsInfo", ns);
				// The second Coordinates under the transition is its end point. Only its X is
				// checked, against the centre minus half the width.
				XmlElement end = (XmlElement)transition.SelectNodes(".//x:Coordinates", ns)[1];
				side = int.Parse(((XmlElement)to.SelectSingleNode("x:Coordinates", ns)).GetAttribute("XCoordinate")) - int.Parse(to.GetAttribute("Width")) / 2.0;
				Assert.InRange(int.Parse(end.GetAttribute("XCoordinate")), side - 1, side + 1);
			}
		}

		[Fact]
		public void TheSelectionExportsOnlyTheSelectedShapes()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				Microsoft.Office.Interop.Visio.Window window = addIn.App.ActiveWindow;
				// IDs 1, 2 and 4 are each added to the selection, using visSelect (2). The export
				// yields two activities and one transition.
				foreach (int id in new[] { 1, 2, 4 })
				{
					window.Select(addIn.App.ActivePage.Shapes.get_ItemFromID(id), 2);
				}
				XmlDocument doc = Load(Export(addIn, null));
				Assert.Equal(new[] { "Begin", "Do work" }, Activities(doc));
				Assert.Equal(1, doc.SelectNodes("//x:Transition", Xpdl(doc)).Count);
			}
		}

		[Fact]
		public void AnXmlExportWhoseFileIsNotChosenWritesNothing()
		{
			string earlier;
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				earlier = Export(addIn, null);
			}
			string content = File.ReadAllText(earlier);
			using (AddIn addIn = new AddIn("Export/Loose.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				// Only the settings dialog is answered. No AnswerFile is registered for the save
				// dialog.
				addIn.Dialogs.Answer<frmExtract>(f => Field<Button>(f, "btnOK").PerformClick());
				addIn.Dialogs.Shown.Clear();
				// The save dialog is cancelled.
				addIn.Click("Lornerio.Export");
				// Each Shown entry begins with the form's type name before a colon. Cutting at
				// that colon leaves frmExtract followed by DialogForm.
				Assert.Equal(new[] { "frmExtract", "DialogForm" }, addIn.Dialogs.Shown.Select(s => s.Substring(0, s.IndexOf(':'))).ToArray());
			}
			// The cancelled export of the other drawing leaves the earlier file exactly as it was.
			Assert.Equal(content, File.ReadAllText(earlier));
		}

		[Fact]
		public void AnXmlExportCanBeTransformedByAStylesheet()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXML");
				XmlDocument doc = Load(Export(addIn, f =>
				{
					// The stylesheet is chosen in an open dialog of the settings dialog.
					Dialogs inner = new Dialogs();
					inner.AnswerFile(AddIn.Data("Export/Steps.xsl"));
					inner.While(() => Field<Button>(f, "btnChangeXslt").PerformClick());
					Check(f, "chkTransformOutput");
				}));
				Assert.Equal("<steps><step>Begin</step><step>Do work</step><step>Finish</step></steps>", doc.DocumentElement.OuterXml);
			}
		}

		[Fact]
		public void AddStartAndEndEventsToAProcessWithoutThem()
		{
			XmlDocument doc = ExportXpdl("Export/Tasks.vdx", f => Check(f, "chkAddStartStop"));
			XmlNamespaceManager ns = Xpdl(doc);
			// Returns the Id of the first element the XPath finds. If nothing matches, the cast
			// result is null and GetAttribute throws.
			Func<string, string> id = xpath => ((XmlElement)doc.SelectSingleNode(xpath, ns)).GetAttribute("Id");
			string start = id("//x:Activity[x:Event/x:StartEvent]"), end = id("//x:Activity[x:Event/x:EndEvent]");
			string receive = id("//x:Activity[@Name='Receive']"), ship = id("//x:Activity[@Name='Ship']");
			// Both sides are sorted, so the order in which transitions are written does not
			// matter. Expected are Start to Receive, Receive to Ship, and Ship to End.
			string[] transitions = doc.SelectNodes("//x:Transition", ns).Cast<XmlElement>().Select(t => t.GetAttribute("From") + ">" + t.GetAttribute("To")).OrderBy(t => t).ToArray();
			Assert.Equal(new[] { receive + ">" + ship, ship + ">" + end, start + ">" + receive }.OrderBy(t => t).ToArray(), transitions);
		}

		[Fact]
		public void SeparateFilesWriteEachProcessToAFileOfItsOwn()
		{
			using (AddIn addIn = new AddIn("Export/Pages.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				string second = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xpdl");
				// This answer is registered before Export registers its own. Page 1 goes to this
				// file, and page 2 goes to the name Export returns.
				addIn.Dialogs.AnswerFile(second);
				string first = Export(addIn, f => { Check(f, "chkSepProcessesByPages"); Check(f, "chkSeparateFilesPerProcess"); });
				// The dialog for the first file was answered first.
				Assert.Equal(new[] { "Begin", "Do work", "Finish" }, Activities(Load(second)));
				Assert.Equal(new[] { "Start 2", "Second work", "End 2" }, Activities(Load(first)));
			}
		}

		[Fact]
		public void AnExportWithAFailedShapeIsDeletedWhenPartialExportsAreNotKept()
		{
			using (AddIn addIn = new AddIn("Export/Loose.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				// chkDelPartialExp is checked, and the export with its failed shape leaves no file
				// behind.
				string file = Export(addIn, f => Check(f, "chkDelPartialExp"));
				Assert.Contains(addIn.Dialogs.Shown, x => x.EndsWith("Result of the export: failed. Open the report?"));
				Assert.False(File.Exists(file));
			}
		}

		[Fact]
		public void AnEngineSetToBypassTheSettingsExportsWithoutTheSettingsDialog()
		{
			// Adds a Mapping element holding a ByPassSettings key set to True to the installed
			// XPDL configuration. The new session reads it, and the change stays in the file
			// afterwards.
			string config = AddIn.Install("Internal", "Configuration", "Configuration-XPDL.xml");
			XmlDocument settings = new XmlDocument();
			settings.Load(config);
			XmlElement key = settings.CreateElement("Key");
			key.SetAttribute("Name", "ByPassSettings");
			key.SetAttribute("Value", "True");
			settings.DocumentElement.AppendChild(settings.CreateElement("Mapping")).AppendChild(key);
			settings.Save(config);
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				addIn.Click("Lornerio.SetXPDL2");
				string file = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xpdl");
				// Only the save dialog is answered, since frmExtract is not expected to appear.
				addIn.Dialogs.AnswerFile(file);
				addIn.Click("Lornerio.Export");
				Assert.DoesNotContain(addIn.Dialogs.Shown, x => x.StartsWith("frmExtract"));
				Assert.Equal(new[] { "Begin", "Do work", "Finish" }, Activities(Load(file)));
			}
		}
	}
}
