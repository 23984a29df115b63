/*
 * Exports the active Visio document into an internal XML structure saved as validation.xml, then
 * validates it against a BPMN grammar and can show an HTML report. `validateExport` chooses how
 * that XML is produced. The FileNet vendor uses `FileNetBPMNExport`, and any other vendor uses
 * `GenerateInternalXmlRepresentation`, which merges every page into one process element.
 * Validation then loads validation.xml from the executing directory and runs the validator. For
 * FileNet it also checks process rules from debug.xml. The resulting report is kept in
 * `BPMNValidationReport`, and the `ShowReport` flag decides whether it is built and displayed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex.Engine;
using TelveBex.Engine.Attributes;
using TelveBex.Partner.Export;
using TelveBex.Partner.Shapes;
using TelveBex.Partner;
using TelveBex.Reporting.HTML;
using TelveBex.Utility;
using TelveBex.Validation.BPMN;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;

namespace TelveBex.Validation
{
	public class ValidationExport : FileExportBase
	{
		#region Class Properties Definitions 
		/// <summary>
		/// Stays null until a validation run finishes, and is set even when `ShowReport` is false.
		/// </summary>
		private HtmlValidationBPMNReport _oBPMNValidationReport = null;
		/// <summary>
		/// Defaults to true, so the report is displayed unless a caller turns it off first.
		/// </summary>
		private bool _bShowReport = true;

		public bool ShowReport
		{
			set
			{ 
				this._bShowReport = value;
			}
			get 
			{ 
				return this._bShowReport;
			}
		}
		public HtmlValidationBPMNReport BPMNValidationReport
		{
			get 
			{ 
				return this._oBPMNValidationReport;
			}
		}
		#endregion 


		#region Methods : Constructors 
		public ValidationExport() : base()
		{
			// `ExportShapes` works on the same structure that page extraction fills, and its
			// `preProcess` gates the rest of generation.
			ExportShapes = new ShapeBase( this.structure );
			mFileOpenInfo = "XPDL File|*.xpdl|XML File|*.xml|All Files|*.*";
		}
		#endregion 


		#region Methods : Interface Implementation
		/// <summary>
		/// Returns false only when pre-processing fails. Every other failure reaches the caller as
		/// a `VelteviaException`.
		/// </summary>
		public bool GenerateInternalXmlRepresentation()
		{
			double dZoom = 1;
			XmlElement xeProcessElementTemp;
			String templatePageName;
			AttributesHelper AH;

			try
			{
				structure.exportReport = _exportReport;
				SetVars(VelteviaContext.vsoApplication, structure);
				structure.setProcessesName(TheCurrentDoc.Name);
				VelteviaContext.CurrentVisioFile = TheCurrentDoc.Name;

				xeProcessElementTemp = null;
				templatePageName = TheActivePage.Name;
				Visio.Page currentPage = TheApplication.ActivePage;

				// The range always covers every page of the active document, unlike the FileNet
				// path, which takes `VendorContext.PageFrom` and `VendorContext.PageTo`.
				MultiPageFrom = 1;
				MultiPageTo = TheApplication.Documents.Application.ActiveDocument.Pages.Count;

				#region Getting the File Attributes
				// File-level attributes go onto the processes element, while the process-level
				// attributes read below go onto the new process element.
				AH = new AttributesHelper(TheCurrentDoc.DocumentSheet, AttributeEditType.File, "");
				if (AH.IsShapeTargetValid())
					structure.populateExtendedData(AH, structure.getProcessesElement());
				#endregion 

				int i = MultiPageFrom;
				#region process elements
				//Add a process element (for the activePage)
				xeProcessElementTemp = structure.createAndAddProcessElement();
				// Clears the new process element so that only the shapes extracted below end up in
				// it.
				structure.removeAllNodes(xeProcessElementTemp);

				#region Getting the Process Attributes

				AH = new AttributesHelper(TheCurrentDoc.DocumentSheet, AttributeEditType.Process, "");
				if (AH.IsShapeTargetValid())
					structure.populateExtendedData(AH, xeProcessElementTemp);

				#endregion 

				#endregion 

				int processPage = i;

				// The body runs once before the test. With 3 pages, `processPage` takes 1, 2 and
				// 3, and the loop ends at 4. Each page is made active in turn, and its shapes and
				// connections all go into the same process element.
				do
				{
					TheApplication.ActiveWindow.Page = TheApplication.Documents.Application.ActiveDocument.Pages[processPage];
					SetVars(TheApplication , structure);
					templatePageName = TheActivePage.Name;

					// The user's zoom is saved and the context zoom factor is applied while shapes
					// are read. The saved zoom is restored after extraction, but only when a
					// window is still active.
					dZoom = TheApplication.ActiveWindow.Zoom;
					TheApplication.ActiveWindow.Zoom = VelteviaContext.ZoomFactor;
					// Only the first page's name becomes the process name.
					if (processPage == i)
						structure.setProcessName(xeProcessElementTemp, templatePageName);

					Layout L = new Layout( TheApplication);

					//Override flag in the Extract Class
					structure.GenerateShapeText = false;

					//Extracting all the elements from the active page - Shapes and Connections 
					structure.getShapes(xeProcessElementTemp, L, null);
					// Connections are read after shapes, on the same layout.
					structure.getConnections(xeProcessElementTemp, L, null);

					if (TheApplication.ActiveWindow != null)
						TheApplication.ActiveWindow.Zoom = dZoom;

					processPage++;
				} while (processPage <= MultiPageTo);

				// A failed pre-process aborts before references are linked and before
				// validation.xml is written, so validateExport stops without validating.
				if (ExportShapes.preProcess(xeProcessElementTemp) == false)
				{
					return false;
				}
				// These steps run once on the element merged from all pages, after the page loop
				// has finished.
				linkReferences(xeProcessElementTemp, structure);
				structure.removeDNENodes(xeProcessElementTemp);

				structure.AddToEachShape_itsContainers_ofTheCurrentProcess(xeProcessElementTemp);
				structure.separateConnectedIntoProcesses(xeProcessElementTemp);
				structure.removeOneEndedConnections(xeProcessElementTemp);
				structure.removeDoubleConnections(xeProcessElementTemp);

				i++;
				
				int processesCounter = i;

				structure.AddToEachShape_itsContainers();

				// `validateExport` loads this file only after a true return.
				structure.saveXML("validation.xml"); 

				return true;
			}
			catch (VelteviaException oBzE)
			{
				// catched for further error logging
				oBzE.TraceError();
				// `VelteviaException`s are traced and rethrown, while other exceptions are
				// wrapped, processed and thrown as `VelteviaException`.
				throw oBzE;
			}
			catch (Exception oE)
			{
				// wrapping every .net exception into VelteviaException 
				VelteviaException oBzE = new VelteviaException( oE );
				oBzE.ProcessError();
				throw (oBzE);
			}
		}

		/// <summary>
		/// Returns false when generation stops early, when validation fails or when validation
		/// throws. Exceptions from `GenerateInternalXmlRepresentation` are not caught here, because
		/// that call sits outside the try block.
		/// </summary>
		public override bool validateExport( string grammarFile )
		{
			bool retVar = false; 
			// Stays true for the generic path and becomes false for FileNet. It is passed to
			// `ProcessValidation` and also decides whether debug.xml is checked.
			bool usePseudoData = true; 

			Cursor.Current = Cursors.WaitCursor;

			#region FileNet

			if (VelteviaContext.CurrentVendor.Equals("FileNet"))
			{
				FileNetBPMNExport oFileNetBPMNExport = new FileNetBPMNExport();
				oFileNetBPMNExport.XPDLPromptPackageInfo	 = VendorContext.CK_ExportAnnotatePackage.BooleanValue;
				oFileNetBPMNExport.XPDLPromptProcessInfo		= VendorContext.CK_ExportAnnotateProcess.BooleanValue;
				oFileNetBPMNExport.PromptProcessInfo		= VendorContext.CK_ExportAnnotateProcess.BooleanValue;
				oFileNetBPMNExport.ExtractRegion				= VendorContext.ExportPageRange == VendorContext.ExportPageRangeOption.RegionSelected;
				oFileNetBPMNExport.SeparateIntoProcesses	= VendorContext.CK_SeparateIntoProcesses.BooleanValue;
				// Both flags come from one enum value, so `ExtractAll` and `ExtractConnected` are
				// never both true.
				oFileNetBPMNExport.ExtractAll				= ((VendorContext.ExportShapeRangeOption)VendorContext.CK_ExportShapeRange.Value == VendorContext.ExportShapeRangeOption.All);
				oFileNetBPMNExport.ExtractConnected			= ((VendorContext.ExportShapeRangeOption)VendorContext.CK_ExportShapeRange.Value == VendorContext.ExportShapeRangeOption.Connected);
				oFileNetBPMNExport.MultiPageFrom			= VendorContext.PageFrom;
				oFileNetBPMNExport.MultiPageTo				= VendorContext.PageTo;
				oFileNetBPMNExport.ProcessPerPage			= VendorContext.CK_ExportProcessPerPage.BooleanValue;
				oFileNetBPMNExport.SeperateFiles			= VendorContext.CK_ExportSeparateFilePerProcess.BooleanValue;

				Layout TheLayout = new Layout( VelteviaContext.vsoApplication );
				VelteviaContext.CurrentVisioFile = TheLayout.TheCurrentDoc.Name;

				// True means the export stopped early, without writing validation.xml.
				if (oFileNetBPMNExport.GenerateInternalXmlRepresentation( TheLayout, VelteviaContext.vsoApplication, null ))
				{
					Cursor.Current = Cursors.Default;
					return false;
				}

				// Reached only when the FileNet export ran to completion.
				usePseudoData = false; 
			}
			else

			#endregion 

			{
				if (!GenerateInternalXmlRepresentation())
				{
					Cursor.Current = Cursors.Default;
					return false;
				}
			}

			Cursor.Current = Cursors.Default;

			try 
			{
				BPMN.Validator BPMNValidator = new TelveBex.Validation.BPMN.Validator(grammarFile);
				XmlDocument xmlData = new XmlDocument();
				xmlData.XmlResolver = null;
				xmlData.Load( ExportContext.GetExecutingDirectory + "\\\\" + "validation.xml"); 
				BPMNValidator.LoadTestData(xmlData.DocumentElement);

				// The result is false when validation of the loaded data fails.
				retVar = BPMNValidator.ProcessValidation( usePseudoData );

				//Debug Check Shape Rules
				if(!usePseudoData)
				{
					xmlData = new XmlDocument();
					xmlData.XmlResolver = null;
					xmlData.Load( ExportContext.GetExecutingDirectory + "\\\\" + "debug.xml"); 
					// The `&=` keeps the overall result true only when both the validation and the
					// process rule check pass.
					retVar &= BPMNValidator.CheckProcessRules( xmlData.DocumentElement);
				}

				// The report is stored before display, so callers can read it even when
				// `ShowReport` is false.
				_oBPMNValidationReport = BPMNValidator.HTMLReport;
				if( ShowReport  )
				{ 
					BPMNValidator.HTMLReport.CreateReport();
					BPMNValidator.HTMLReport.ShowReport();
				}
			}
			catch (VelteviaException oBzE)
			{
				// catched for further error logging
				oBzE.TraceError();
				// Failures during validation become a false result rather than an exception.
				retVar = false;
			}
			catch (Exception oE)
			{
				// wrapping every .net exception into VelteviaException 
				VelteviaException oBzE = new VelteviaException( oE, GUILanguage.Instance.GetErrorString(21), GUILanguage.Instance.GetMessageString("titleVelteviaExporter") );
				oBzE.ProcessError();
				retVar = false;
			}

			return retVar;
		}
		#endregion 
	}
}
