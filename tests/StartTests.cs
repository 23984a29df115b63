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
					Assert.NotNull(popup.CommandBar.FindControl(System.Type.Missing, System.Type.Missing, tag, System.Type.Missing, true));
				}

				addIn.Click("Lornerio.SetRTF");
				Assert.Equal("RTF", new ExportContext().CurrentVendor);
				addIn.Click("Lornerio.SetXML");
				Assert.Equal("XML", new ExportContext().CurrentVendor);
			}
		}
	}
}
