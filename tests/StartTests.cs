/*
 * Loads the add-in with Process.vdx open and checks three things: the Lornerio menu and its five
 * tagged items exist, XPDL is the starting engine, and clicking the RTF or XML item switches the
 * engine.
 */
using Microsoft.Office.Core;
using TelveBex.Engine.Context;
using Xunit;

namespace TelveBex.Tests
{
	public class StartTests
	{
		[Fact]
		public void LoadingBuildsTheMenuAndAnEngineItemSelectsTheEngine()
		{
			using (AddIn addIn = new AddIn("Process.vdx"))
			{
				CommandBarPopup popup = (CommandBarPopup)addIn.Bars.ActiveMenuBar.FindControl(MsoControlType.msoControlPopup, System.Type.Missing, "Lornerio", System.Type.Missing, System.Type.Missing);
				Assert.NotNull(popup);
				foreach (string tag in new[] { "Lornerio.Export", "Lornerio.Import", "Lornerio.Validate", "Lornerio.SetXML", "Lornerio.SetRTF" })
				{
					// The final true makes FindControl search the popup's nested bars as well.
					Assert.NotNull(popup.CommandBar.FindControl(System.Type.Missing, System.Type.Missing, tag, System.Type.Missing, true));
				}
				// The start's engine is the first one the menu offers, marked.
				Assert.Equal("XPDL", new ExportContext().CurrentVendor);
				Assert.Equal(6290, ((CommandBarButton)((CommandBarPopup)addIn.Find("Lornerio.MultiEngine")).Controls[1]).FaceId);

				addIn.Click("Lornerio.SetRTF");
				// A fresh ExportContext reports the engine just clicked, so the selected engine is
				// not held per instance.
				Assert.Equal("RTF", new ExportContext().CurrentVendor);
				addIn.Click("Lornerio.SetXML");
				Assert.Equal("XML", new ExportContext().CurrentVendor);
			}
		}
	}
}
