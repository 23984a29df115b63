/*
 * Turns a Visio process diagram into a Word document assembled from per-section templates.
 * writeFileOut first builds the XML process structure, either straight from the selected Visio
 * pages or through the base exporter. It then starts a progress window on its own thread, waits
 * until that window exists, and calls DoWriting. DoWriting loads the document definition and walks
 * its rows, flat or nested. Each row picks a template and a scope: the package, each process, each
 * activity, each transition, or one general section. The row's tokens and tables are filled
 * through the shared DocBuilder and appended to the result. Progress is estimated up front into
 * ProgressContext, and TestCancel unwinds the whole run with CancelException when the user
 * cancels.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using Visio=Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex.Engine.Structure;
using TelveBex.VisioUI;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Word exporter built on FileExportBase. The structure object and the Visio accessors used
	/// here (TheCurrentDoc, TheActivePage, SetVars, page range and extraction flags) are not
	/// declared in this class and are reached through the base.
	/// </summary>
	public class MSWordExport:FileExportBase
	{
		/// <summary>
		/// Set from the constructor. When true, the structure is read directly from Visio pages,
		/// and the data-field, formal-parameter, activity-list, transition-list, attribute and
		/// parameter tables are skipped. MappedName tokens are skipped too.
		/// </summary>
		private bool _DirectExport;
		/// <summary>
		/// Created and initialized in DoWriting before any section is written. _writeMode is copied
		/// from it there and selects flat or nested section writing.
		/// </summary>
		private DocumentDefinition _DocumentDefinition=null;
		private WriteMode _writeMode=WriteMode.Flat;
		/// <summary>
		/// Created in DoWriting and shared by every writer method; the finally block of
		/// writeFileOut disposes it whether the export succeeded, failed or was cancelled.
		/// </summary>
		private DocBuilder _DocBuilder=null;
		#region context
		/// <summary>
		/// Carries the XML element under which a nested definition row is being expanded, so child
		/// rows know whether to list items of one element or of every process.
		/// </summary>
		private class WriteContext
		{
			public XmlElement parentElement;
			public WriteContext(XmlElement pElement)
			{
				parentElement=pElement;
			}

			/// <summary>
			/// Shared context with no element; GetContextType reports None for it, so rows at the
			/// top level and under general sections list activities and transitions across all
			/// processes.
			/// </summary>
			public static WriteContext NullContext=new WriteContext(null);

			/// <summary>
			/// Maps the element name to a scope; "node" and "edge" also map to Process. A nested
			/// activity or transition row under an activity or transition therefore queries
			/// getNodes or getEdgesList on that node or edge element. Activity and Transition are
			/// never returned here.
			/// </summary>
			public ContextType GetContextType()
			{
				if (parentElement==null)
					return ContextType.None;
				switch (parentElement.Name)
				{
					case "processes":return ContextType.Package;
					case "process": return ContextType.Process;
					case "node":    return ContextType.Process;
					case "edge":    return ContextType.Process;
				}
				return ContextType.None;
			}
		}
		enum ContextType
		{
			None,
			Package,
			Process,
			Activity,
			Transition
		} 
		/// <summary>
		/// Attribute names left out of the transition and activity attribute tables; they become
		/// the exclusion filter built in writeExtendedDatas_To_ExtendedAttributes, whose XPath
		/// comparison is case-sensitive, which is why both spellings of performer are listed.
		/// </summary>
		private string[] exAttrsTrans=new string[]{"Id","Name","Description"};
		private string[] exAttrsActivity=new string[]{"Id","Name","Description","Performer","Performers","performer","performers","ActivitySetId","SubFlowId"};


		#endregion

		/// <summary>
		/// Running number for data fields, shared by every WriteDataFields call of this instance
		/// and never reset here. For example, a package with 2 fields gets 1 and 2, and a following
		/// process with 3 fields gets 3, 4 and 5.
		/// </summary>
		protected int _DataFieldIdentity=0;

		/// <summary>
		/// Builds the shape helper over the inherited structure; visioToWord chooses the direct
		/// Visio path in writeFileOut.
		/// </summary>
		public MSWordExport(bool visioToWord) : base()
		{
			this.ExportShapes = new TelveBex.Partner.Shapes.ShapeBase(this.structure);
			_DirectExport = visioToWord;
		}

		/// <summary>
		/// Reads the chosen Visio pages into process elements and opens the output file, returning
		/// true on error. The outer loop makes one process element per pass and the inner loop
		/// walks pages. With ProcessPerPage false, the inner loop covers MultiPageFrom to
		/// MultiPageTo and the outer loop runs once; with it true, each pass reads one page. For
		/// example, pages 2 to 4 give three processes when ProcessPerPage is true and one merged
		/// process when it is false.
		/// </summary>
		protected bool ProcessStructureForVisioDataOnly(Engine.Layout currentLayout, Visio.Application TheApplication, Visio.Selection theSelection)
		{
			bool error=false;
			SetVars(TheApplication,structure);

			EnsurePageRange();

			// Report settings: ExpVisioObjects 0 for all objects and 1 for connected, left unset
			// otherwise. ExpPageRange is 1 for a region, 2 for a single page, 0 when the range
			// ends at the last page, else 3 with explicit bounds. In a 5-page document, pages 2 to
			// 5 give 0, while pages 2 to 4 give 3 with From 2 and To 4.
			_exportReport=new Reporting.HTML.HtmlExportReport();
			if(this.ExtractAll)
				_exportReport.ExpVisioObjects=0;
			else
				if(this.ExtractConnected)
					_exportReport.ExpVisioObjects=1;
			if(this.ExtractRegion)
				_exportReport.ExpPageRange=1;
			else
				if(MultiPageTo == MultiPageFrom)
					_exportReport.ExpPageRange = 2;
				else
					if(MultiPageTo == TheApplication.ActiveDocument.Pages.Count)
						_exportReport.ExpPageRange = 0;
					else
					{
						_exportReport.ExpPageRange = 3;
						_exportReport.ExpPageRangeFrom = MultiPageFrom;
						_exportReport.ExpPageRangeTo = MultiPageTo;
					}

			double origZoom=1.0;
			// Flag and report are handed to the structure before any page is read, so the shape
			// and connection readers below see them.
			this.structure.OnlyVisioData=true;
			this.structure.exportReport=this._exportReport;
			this.structure.setProcessesName(TheCurrentDoc.Name);
			XmlElement process=null;
			string userProcessId=null;
			string activePageName=TheActivePage.Name;
			Visio.Page origActivePage=TheApplication.ActivePage;
			
			// Starts empty so the first process always gets a fresh unique ID; later processes
			// reuse it unless SeperateFiles is set, so without it every process shares one package
			// ID.
			userProcessId=string.Empty;
			int currentPageInde=MultiPageFrom;
			do
			{
				// Create new process element for each selected page
				process=this.structure.createAndAddProcessElement();
				
				if(userProcessId.Length==0 || SeperateFiles)
					userProcessId=VelteviaContext.GetUniqueID.ToString();

				this.structure.setProcessPackageID(process,userProcessId);
				this.structure.removeAllNodes(process);
				
				int pageIndex=currentPageInde;
				Engine.Layout layout;
				do
				{
					// Pages are switched by changing the active window's page, and SetVars is
					// called again after each switch so the active-page name and ID read below
					// belong to the new page.
					TheApplication.ActiveWindow.Page=TheApplication.Documents.Application.ActiveDocument.Pages[pageIndex];

					SetVars(TheApplication,this.structure);

					activePageName=TheActivePage.Name;
					
					// Each page's own zoom is saved after the switch and restored once its shapes
					// and connections are read; ZoomFactor applies only while reading.
					origZoom=TheApplication.ActiveWindow.Zoom;
					TheApplication.ActiveWindow.Zoom=VelteviaContext.ZoomFactor;


					// Only the first page of a process names it and sets its Visio page ID, so
					// pages merged into the same process keep the first page's name.
					if(pageIndex==currentPageInde)
					{
						this.structure.setProcessName(process,activePageName);
						this.structure.setProcessVisioPageId(process,TheActivePageID.ToString());
					}

					// Create a new layout for each page
					layout = new Engine.Layout(TheApplication);

					
					// In region mode only the current selection is read; passing null reads the
					// whole page.
					if(this.ExtractRegion)
					{
						this.structure.getShapes(process,layout,theSelection);
						this.structure.getConnections(process,layout,theSelection);
					}
					else
					{
						this.structure.getShapes(process,layout,null);
						this.structure.getConnections(process,layout,null);
					}

					if(TheApplication.ActiveWindow != null)
						TheApplication.ActiveWindow.Zoom = origZoom;

					pageIndex++;
				}
				while( pageIndex<=MultiPageTo && ProcessPerPage==false);//if page per page then each page is processed separately

				// link references
				linkReferences(process,this.structure);
				
				// Cleanup runs after all pages of the process are merged, so connections whose
				// ends lie on different merged pages are still matched before one-ended
				// connections are dropped.
				this.structure.removeOneEndedConnections(process);

				// Split and join shapes are rewritten only when this vendor option is on; their
				// labels are fetched for language code 1033.
				if(VendorContext.CK_ExportReplaceProcess.BooleanValue)
				{
					String splitLabel = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.SplitNodeID,"1033");
					String joinLabel = CreateMenu.Global.DataShapesDoc.GetShapeName(VendorContext.JoinNodeID,"1033");
					this.ExportShapes.transformSplits(process,this.structure,splitLabel,joinLabel);
				} 

				this.structure.AddToEachShape_itsContainers_ofTheCurrentProcess(process);
				
				// Keeps only the largest connected part when it exists; a null result leaves the
				// full process in place.
				if (ExtractConnected)
				{
					XmlElement processConnected=this.structure.makeLargestConnected(process);
					if (processConnected!=null)
						process=processConnected;
				}
				
				//step 2 - each process element - divide to largest connected subgraphs
				if (this.SeparateIntoProcesses)
				{
					this.structure.separateConnectedIntoProcesses(process);
				}
				currentPageInde++;
			}
			while( currentPageInde <= MultiPageTo && ProcessPerPage==true);//if page per page then each page is processed separately
			
			// After every page is read, the original active page is put back so the user's view is
			// unchanged.
			this.structure.getProcesses();

			if(origActivePage != null)
				TheApplication.ActiveWindow.Page = origActivePage;
			
			// The file dialog filter and extension are set just before OpenFile; error is the
			// inverse of its result, and the structure XML is saved either way.
			this._xeFileInfo = XmlHelper.InitRootElement(TAG_FILE);

			this.mFileOpenInfo="Word File|*.doc";
			this.mFileExt=".doc";

			error=!OpenFile(this.mFileOpenInfo,this.mFileExt,"UTF-8");

			this.structure.saveXML();
			
			return error;
		}
		/// <summary>
		/// Finds a page of the current document by exact name, searching the 1-based Pages
		/// collection in order; returns the first match, or null for a null or empty name or no
		/// match.
		/// </summary>
		protected Visio.Page IdentifyPage(string pageName)
		{
			if(pageName==null || pageName.Length==0)
				return null;


			for(int i=1;i<=((Visio.IVDocument)TheCurrentDoc).Pages.Count; i++)
			{
				if(((Visio.IVDocument)TheCurrentDoc).Pages[i].Name == pageName)
					return ((Visio.IVDocument)TheCurrentDoc).Pages[i];
			}
			
			return null;
		}
		/// <summary>
		/// Finds a shape by page name and numeric Visio ID. A non-numeric ID leaves id at -1 and
		/// returns null. Only each matching page's own Shapes collection is searched, and the first
		/// hit is returned.
		/// </summary>
		protected Visio.Shape IdentifyShape(string pageName,string shapeId)
		{
			int id=-1;
			try
			{
				id=int.Parse(shapeId);
			}
			catch{}
			if(pageName==null || pageName.Length==0 || id<0)
				return null;

			for(int i=1;i<=((Visio.IVDocument)TheCurrentDoc).Pages.Count; i++)
			{
				if(((Visio.IVDocument)TheCurrentDoc).Pages[i].Name == pageName)
				{
					Visio.Page page=((Visio.IVDocument)TheCurrentDoc).Pages[i];
					for(int j=1;j<=((Visio.IVPage)page).Shapes.Count;j++)
					{
						if(((Visio.IVShape)((Visio.IVPage)page).Shapes[j]).ID==id)
							return ((Visio.IVPage)page).Shapes[j];
					}
				}
			}

			
			return null;
		}

		

		/// <summary>
		/// State shared between this thread and the progress thread: prgContext holds counters,
		/// _frmProg is the window and threadProg its thread.
		/// </summary>
		private ProgressContext prgContext=null;
		private bool _HasErrors=false;
		private frmProgress _frmProg=null;
		private System.Threading.Thread threadProg=null;
		/// <summary>
		/// Performs the writing in a fixed order: load the definition, build the document, write
		/// all sections, update styles, optionally update the table of contents, save. If the
		/// definition fails to load, it records the error, sets _HasErrors and returns without
		/// writing. In every case the finally block closes the progress window and ends its thread.
		/// </summary>
		private void DoWriting()
		{
			try
			{
				this._DocumentDefinition = new DocumentDefinition();
				string docDefFile = this.VendorContext.DocumentDefinitionFile;
				// The definition file path goes by reference, so Initialize may replace it.
				if(!this._DocumentDefinition.Initialize(ref docDefFile, false))
				{
					if(this._exportReport != null)
						this._exportReport.AddError("Could not load Document definition file.");
					this._HasErrors=true;
					return;
				}
				this._writeMode = this._DocumentDefinition.WriteMode;
				this._DocBuilder = new DocBuilder();
				// PreserveCarriageReturns is set before Initialize so it is in force for every
				// later text replacement.
				this._DocBuilder.PreserveCarriageReturns = this._DocumentDefinition.PreserveCR;
				this._DocBuilder.Initialize();

				switch(this._writeMode)
				{
					case WriteMode.Flat:
						WriteSectionsFlat();
						break;
					case WriteMode.Hierachical:
						WriteSectionsHierachical();
						break;
				}
				

				
				// Cancel checks between the final steps mean a cancel before SaveResultDocument
				// leaves no result file written by this call.
				TestCancel();
				this._DocBuilder.UpdateStyles();
				TestCancel();
				if(_DocumentDefinition.UpdateTOC)
					_DocBuilder.UpdateTableOfContents();
				
				TestCancel();
				_DocBuilder.SaveResultDocument(VelteviaContext.CurrentExportFile);

				// Estimates are approximate, so progress is set to the total after saving;
				// ProgressValue then computes exactly 100.
				prgContext.OperationsCompleted = prgContext.TotalOperations;
				ReportProgress();
				
			}
			finally
			{
				try
				{
					if(_frmProg != null)
					{
						// The form belongs to the progress thread, so it is closed through Invoke
						// on that thread. Any failure is ignored, because the form may already be
						// closed.
						FormCloseHandler formCloseDlgt = new FormCloseHandler(_frmProg.Close);
						_frmProg.Invoke(formCloseDlgt,null);
					}
				}
				catch{}
				try
				{
					// Aborting the thread is a fallback for when the form's message loop did not
					// end within a few seconds after Close.
					if(threadProg != null && !threadProg.Join(5000))
						threadProg.Abort();
				}
				catch(System.Threading.ThreadAbortException){}
			}
		}

		/// <summary>
		/// Runs on threadProg: creates the progress form, which is the field writeFileOut polls
		/// for, then runs its message loop until the form is closed.
		/// </summary>
		private void LauchProgressWindow()
		{
			try
			{
				_frmProg=new frmProgress();
				
				System.Windows.Forms.Application.Run(_frmProg);             				
			}
			catch(CancelException)
			{
				;
			}
		}
		/// <summary>
		/// Entry point; returns true for a structure error or a user cancel, false otherwise. The
		/// structure is built first, then the progress thread starts, and DoWriting runs on this
		/// thread. Any other exception is logged to the report and still returns false.
		/// </summary>
		public override bool writeFileOut(Engine.Layout currentLayout,Visio.Application TheApplication, Visio.Selection theSelection)
		{
			try
			{

				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

				bool error;
				error=false;
				if(_DirectExport)
					error=ProcessStructureForVisioDataOnly(currentLayout, TheApplication, theSelection );
				else
					error=base.writeFileOut(currentLayout, TheApplication, theSelection) ;
				// A structure error returns before the progress thread starts; the finally block
				// below still runs and restores the cursor.
				if(error) return error;

				// Lets pending UI messages, such as closing the file dialog, be handled before
				// this thread blocks in writing.
				System.Windows.Forms.Application.DoEvents();

				// The progress form runs its own message loop on a separate thread so it stays
				// responsive while DoWriting blocks this one. Writing begins once that thread has
				// created the form and its window, which TestCancel asks and the end closes.
				threadProg=new System.Threading.Thread(new System.Threading.ThreadStart(LauchProgressWindow));//launch progress window thread
				threadProg.Start();

				while(_frmProg == null || !_frmProg.IsHandleCreated) System.Threading.Thread.Sleep(1);

				// TestCancel and ReportProgress read _frmProg directly from this thread, which is
				// why the wait above must finish first.
				this.DoWriting();

				// False means the export ran to its end, as base.writeFileOut returns, whether or
				// not it had errors: the result and the report tell which. A cancel returns true.
				return false;
			}	
			catch(CancelException)
			{
				// CancelException from any writer reaches here unchanged; DoWriting's finally has
				// already closed the progress form.
				return true;
			}
			catch(System.Exception exc)
			{
				// The message is built from the exception by BuildErrorString and recorded in the
				// report if one exists.
				string errorMsg = GUILanguage.Instance.BuildErrorString(10,exc);
				if(this._exportReport != null)
					this._exportReport.AddError(errorMsg);
				return false;
			}
			finally
			{
				// Runs after every outcome. The collect, wait, collect sequence lets finalizers of
				// objects freed by the first pass run, then reclaims what they released.
				if(_DocBuilder != null)
					_DocBuilder.Dispose();
				
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		#region processing tasks
		/// <summary>
		/// Pushes counters to the form from the writing thread; the checks make it do nothing
		/// before the window exists or after it is disposed.
		/// </summary>
		private void ReportProgress()
		{
			if(this._frmProg != null && this._frmProg.IsHandleCreated && !this._frmProg.IsDisposed)
			{
				this._frmProg.ProgressValue = prgContext.ProgressValue;
				this._frmProg.SetSectionsProgress(prgContext.SectionsCompleted,prgContext.TotalSections);
			}
		}

		/// <summary>
		/// Estimates totals for ProgressContext using the same weights the writers add: 1 per
		/// package, process or general section, 2 per activity, 1.5 per transition, plus 6. For
		/// example, 3 processes, 10 nodes and 7 edges over one row each, plus a package and a
		/// general row: operations 1+3+20+10+1+6=41, sections 22.
		/// </summary>
		private void EstimateWriteTasks(DataTable tableDocDef, out int operations, out int sectionsCount)
		{
			// we have to estimate how many operation, we have to write down to document
			operations=0;
			sectionsCount=0;
			XmlElement packageElement= structure.getProcessesElement();
			int processesCount=0;
			int activitiesCount=0;
			int transitionsCount=0;
			foreach(DataRow rowDocDef in tableDocDef.Rows)
			{
				// Rows not marked for export add nothing, matching the writers, which skip them.
				if(!(bool)rowDocDef["Export"])
					continue;
				if((bool)rowDocDef["ApplyPackage"])
				{
					operations=operations+1;
					sectionsCount=sectionsCount+1;
				}
				else if((bool)rowDocDef["ApplyProcess"])
				{
					// Counts come from the whole package, not from a parent element, so nested
					// rows are counted as though they listed every process's items.
					processesCount=this.structure.GetProcessesCount(packageElement);
					operations=operations+processesCount;
					sectionsCount=sectionsCount+processesCount;
				}
				else if((bool)rowDocDef["ApplyActivity"])
				{
					// To make less precise the estimations in comparison to real value is better than the oposite
					activitiesCount=this.structure.GetNodesCount(packageElement);
					operations=operations+2*activitiesCount;
					sectionsCount=sectionsCount+activitiesCount;
				}
				else if((bool)rowDocDef["ApplyTransition"])
				{
					transitionsCount=this.structure.GetEdgesCount(packageElement);
					// 1.5 times 7 transitions is 10.5, truncated to 10 by the cast.
					operations=operations+(int)(1.5*transitionsCount);
					sectionsCount=sectionsCount+transitionsCount;
				}
				else
				{
					operations=operations+1;
					sectionsCount=sectionsCount+1;
				}
			}
			operations = operations+6;
		}

		/// <summary>
		/// Estimates progress, then writes from the root rows, those whose ParentId is empty.
		/// </summary>
		protected void WriteSectionsHierachical()
		{
			DataTable tableDocDef = this._DocumentDefinition.GetDocumentDefinitionDataSource();
			int operations;
			int sectionsCount;
			EstimateWriteTasks(tableDocDef, out operations, out sectionsCount);
			this.prgContext = new ProgressContext(operations,sectionsCount);
			
			WriteSectionsHierachicalInternal(tableDocDef,String.Empty,WriteContext.NullContext);
		}
		/// <summary>
		/// Writes the rows whose ParentId matches, sorted by Number. After each written element,
		/// that row's own child rows are written at once with the element as context, before any
		/// page break. Output therefore interleaves, for example process A, A's activities, process
		/// B, B's activities.
		/// </summary>
		private void WriteSectionsHierachicalInternal(DataTable tableDocDef, string parentId, WriteContext wContext)
		{
			DataRow[] rows = tableDocDef.Select("ParentId='"+parentId+"'","Number ASC"); // The order is very importatnt
			
			foreach(DataRow rowDocDef in rows)
			{
				TestCancel();
				if(!(bool)rowDocDef["Export"])
					continue;

				string templateFile = rowDocDef["TemplateNameFull"].ToString();
				// Relative template names are joined to the templates directory by plain
				// concatenation, so the directory value supplies any separator.
				if(Utilities.isAbsolutePath(templateFile) == false)
					templateFile = Engine.Context.ExportContext.GetDocumentTemplatesDirectory + templateFile;
				if((bool)rowDocDef["ApplyPackage"])
				{
					WritePackage(this.structure.getProcessesElement(),templateFile);
					prgContext.OperationsCompleted++; 
					this.prgContext.SectionsCompleted++;
					ReportProgress();
					// Children of a package row get the package element as context, so their
					// activity and transition rows list across all processes.
					WriteSectionsHierachicalInternal(tableDocDef, rowDocDef["Id"].ToString(), new WriteContext(structure.getProcessesElement()) );
					if((bool)rowDocDef["Break"])
						_DocBuilder.InsertPageBreak();
				}
				else if((bool)rowDocDef["ApplyProcess"])
				{
					XmlNodeList processElements = structure.getProcesses();
					if(processElements != null)
					{
						foreach(XmlElement processElem in processElements)
						{
							WriteProcess(processElem,templateFile);
							prgContext.OperationsCompleted++; 
							this.prgContext.SectionsCompleted++;
							ReportProgress();
							WriteSectionsHierachicalInternal(tableDocDef, rowDocDef["Id"].ToString(), new WriteContext(processElem) );
							if((bool)rowDocDef["Break"])
								_DocBuilder.InsertPageBreak();
						}
					}
				}
				else if((bool)rowDocDef["ApplyActivity"])
				{
					XmlNodeList nodeElements = null;
					switch(wContext.GetContextType())
					{
						case ContextType.Process:
							// In a Process context only this element's nodes are listed.
							nodeElements = structure.getNodes(wContext.parentElement,true);
							// Inside the switch, continue applies to the enclosing foreach, so a
							// null list skips the rest of this definition row, including its page
							// break.
							if(nodeElements == null)
								continue;
							//each Activity
							foreach(XmlElement nodeElement in nodeElements)
							{
								// False for Pool or Lane nodes or an unusable template; such nodes
								// add no progress, write no children and get no page break.
								if(WriteActivity(nodeElement,templateFile))
								{
									prgContext.OperationsCompleted+=2; 
									this.prgContext.SectionsCompleted++;
									ReportProgress();
									WriteSectionsHierachicalInternal(tableDocDef, rowDocDef["Id"].ToString(), new WriteContext(nodeElement) );
									if((bool)rowDocDef["Break"])
										_DocBuilder.InsertPageBreak();
								}
							}
							break;
						case ContextType.Package:
						case ContextType.None:
							// Package and None contexts list the nodes of every process in
							// document order.
							XmlNodeList processElements = structure.getProcesses();
							if(processElements == null)
								continue;
							foreach(XmlElement processElem in processElements)
							{
								nodeElements = structure.getNodes(processElem,true);
								if(nodeElements != null)
								{
									// each node element is Activity
									foreach(XmlElement nodeElement in nodeElements)
									{
										if(WriteActivity(nodeElement,templateFile))
										{
											prgContext.OperationsCompleted+=2; 
											this.prgContext.SectionsCompleted++;
											ReportProgress();
											WriteSectionsHierachicalInternal(tableDocDef, rowDocDef["Id"].ToString(), new WriteContext(nodeElement) );
											if((bool)rowDocDef["Break"])
												_DocBuilder.InsertPageBreak();
										}
									}
								}
							}
							break;
					}
				}
				else if((bool)rowDocDef["ApplyTransition"])
				{
					XmlNodeList transElements = null;
					switch(wContext.GetContextType())
					{
						case ContextType.Process:
							transElements = structure.getEdgesList(wContext.parentElement,true);
							if(transElements == null)
								continue;
							//each Transition
							foreach(XmlElement transElement in transElements)
							{
								if(WriteTransition(transElement,templateFile))
								{
									// Transitions count 1.5 operations, matching the weight in
									// EstimateWriteTasks, which is why OperationsCompleted is a
									// float.
									prgContext.OperationsCompleted+=1.5f; 
									this.prgContext.SectionsCompleted++;
									ReportProgress();
									WriteSectionsHierachicalInternal(tableDocDef, rowDocDef["Id"].ToString(), new WriteContext(transElement) );
									if((bool)rowDocDef["Break"])
										_DocBuilder.InsertPageBreak();
								}
							}
							break;
						case ContextType.Package:
						case ContextType.None:
							XmlNodeList processElements = structure.getProcesses();
							if(processElements == null)
								continue;
							foreach(XmlElement processElem in processElements)
							{
								transElements = structure.getEdgesList(processElem,true);
								if(transElements != null)
								{
									// each node element is Transition
									foreach(XmlElement transElement in transElements)
									{
										if(WriteTransition(transElement,templateFile))
										{
											prgContext.OperationsCompleted+=1.5f; 
											this.prgContext.SectionsCompleted++;
											ReportProgress();
											WriteSectionsHierachicalInternal(tableDocDef, rowDocDef["Id"].ToString(), new WriteContext(transElement) );
											if((bool)rowDocDef["Break"])
												_DocBuilder.InsertPageBreak();
										}
									}
								}
							}
							break;
					}
				}
				else
				{//General Section
					// A general section passes the empty context, so its child rows behave like
					// top-level rows.
					WriteGeneralSection(templateFile);
					prgContext.OperationsCompleted++; 
					this.prgContext.SectionsCompleted++;
					ReportProgress();
					WriteSectionsHierachicalInternal(tableDocDef, rowDocDef["Id"].ToString(), WriteContext.NullContext );
					if((bool)rowDocDef["Break"])
						_DocBuilder.InsertPageBreak();
				}
			}
			
		}
		/// <summary>
		/// Ignores ParentId and writes every exported row once, in Number order. Activity and
		/// transition rows always list across all processes. The sort is set on the table's
		/// DefaultView, which the loop then enumerates.
		/// </summary>
		protected void WriteSectionsFlat()
		{
			DataTable tableDocDef = this._DocumentDefinition.GetDocumentDefinitionDataSource();
			int operations;
			int sectionsCount;
			this.EstimateWriteTasks(tableDocDef, out operations, out sectionsCount);
			this.prgContext = new ProgressContext(operations,sectionsCount);
			
			// sort according number
			tableDocDef.DefaultView.Sort="Number ASC";
			
			foreach(DataRowView rowDocDef in tableDocDef.DefaultView)
			{
				TestCancel();
				if(!(bool)rowDocDef["Export"])
					continue;

				string templateFile = rowDocDef["TemplateNameFull"].ToString();
				if(Utilities.isAbsolutePath(templateFile) == false)
					templateFile = Engine.Context.ExportContext.GetDocumentTemplatesDirectory + templateFile;

				if((bool)rowDocDef["ApplyPackage"])
				{//each Page package element
					this.WritePackage(structure.getProcessesElement(),templateFile);
					prgContext.OperationsCompleted++; 
					this.prgContext.SectionsCompleted++;
					ReportProgress();
					if((bool)rowDocDef["Break"])
						_DocBuilder.InsertPageBreak();
				}
				else if((bool)rowDocDef["ApplyProcess"])
				{
					XmlNodeList processElements = structure.getProcesses();
					if(processElements != null)
					{
						foreach(XmlElement processElem in processElements)
						{
							WriteProcess(processElem,templateFile);
							prgContext.OperationsCompleted++; 
							this.prgContext.SectionsCompleted++;
							ReportProgress();
							if((bool)rowDocDef["Break"])
								_DocBuilder.InsertPageBreak();
						}
					}
				}
				else if((bool)rowDocDef["ApplyActivity"])
				{
					XmlNodeList processElements = structure.getProcesses();
					if(processElements != null)
					{
						foreach(XmlElement processElem in processElements)
						{
							XmlNodeList nodeElements = structure.getNodes(processElem,true);

							if(nodeElements != null)
							{
								foreach(XmlElement nodeElement in nodeElements)
								{
									if(WriteActivity(nodeElement,templateFile))
									{
										prgContext.OperationsCompleted+=2; 
										this.prgContext.SectionsCompleted++;
										ReportProgress();
										if((bool)rowDocDef["Break"])
											_DocBuilder.InsertPageBreak();
									}
								}
							}
						}
					}
				}
				else if((bool)rowDocDef["ApplyTransition"])
				{
					XmlNodeList processElements = structure.getProcesses();
					if(processElements != null)
					{
						foreach(XmlElement processElem in processElements)
						{
							XmlNodeList edgeList =structure.getEdgesList(processElem,true);

							if(edgeList != null)
							{
								foreach(XmlElement transElement in edgeList)
								{
									if(WriteTransition(transElement,templateFile))
									{
										prgContext.OperationsCompleted+=1.5f; 
										this.prgContext.SectionsCompleted++;
										ReportProgress();
										if((bool)rowDocDef["Break"])
											_DocBuilder.InsertPageBreak();
									}
								}
							}
						}
					}
				}
				else
				{
					WriteGeneralSection(templateFile);
					prgContext.OperationsCompleted++; 
					this.prgContext.SectionsCompleted++;
					ReportProgress();
					if((bool)rowDocDef["Break"])
						_DocBuilder.InsertPageBreak();
				}
			}
		}
		#endregion
		#region document writing
		/// <summary>
		/// Fills only the common tokens and page images into the template and appends it. A
		/// template that UseTemplate rejects writes nothing. CancelException passes through
		/// unchanged, VelteviaException is traced and rethrown, and anything else is wrapped and
		/// processed first; the other writers follow this pattern.
		/// </summary>
		private void WriteGeneralSection(string templateFile)
		{
			try
			{
				if(!_DocBuilder.UseTemplate(templateFile))
					return;
				this.SetCommonFields();
				this.ReplacePages();
				TestCancel();
				_DocBuilder.AppendChanges();
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}
		/// <summary>
		/// Renders a Visio picture through GetImage with the preferred width and height, saves it
		/// as PNG to temp.png in the templates directory and puts it in place of the token with the
		/// given text. Each call overwrites the same file. A null image leaves the token untouched.
		/// </summary>
		private void ImageReplace(string token, stdole.IPictureDisp picture, int prefW, int prefH, string text)
		{
			try
			{
				string tempFile=Engine.Context.ExportContext.GetDocumentTemplatesDirectory + "temp.png";
				System.Drawing.Image img=VisioImageExtractor.GetImage(picture,prefW,prefH);
				if(img != null)
				{
					// Backslashes become the platform separator only for saving; ReplaceWithImage
					// receives the path as built.
					img.Save(tempFile.Replace('\\', Path.DirectorySeparatorChar),System.Drawing.Imaging.ImageFormat.Png);
					_DocBuilder.ReplaceWithImage(token,tempFile,text);
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}

		protected void SetCommonFields()
		{
			_DocBuilder.ReplaceWithText("CopyRight",GUILanguage.Instance.GetMessageString("msgCopyRight"));
			_DocBuilder.ReplaceWithText("OEMReplaceLong",this.VendorContext.OEMVelteviaReplaceLong);
			_DocBuilder.ReplaceWithText("OEMReplaceShort",this.VendorContext.OEMVelteviaReplace);
			_DocBuilder.ReplaceWithText("OEMReplaceVendor",this.VendorContext.OEMLornerioReplace);
			_DocBuilder.ReplaceWithText("VisioFileName",TheCurrentDoc.Name);
			TestCancel();
		}

		/// <summary>
		/// When the template has the PageImages token, each page of the document is rendered within
		/// the available page width and height in pixels. ImageReplace is called once per page with
		/// the same token and the page name as text.
		/// </summary>
		protected void ReplacePages()
		{
			if(_DocBuilder.HasToken("PageImages") == true)
			{
				int maxPixel = _DocBuilder.GetPageAvailableHeightInPixels();
				int maxPWidth = _DocBuilder.GetPageAvailableWidthInPixels();
				for(int i=1;i <= ((Visio.IVDocument)TheCurrentDoc).Pages.Count;i++)
				{
					ImageReplace("PageImages",((Visio.IVDocument)TheCurrentDoc).Pages[i].Picture,maxPWidth,maxPixel,((Visio.IVDocument)TheCurrentDoc).Pages[i].Name);
					TestCancel();
				}
			}
		}

		/// <summary>
		/// Fills a package section in order: template, optional tables, text tokens, page images,
		/// then append. Each table is filled between InitTable and EndEditTable, and a table for
		/// which InitTable returns false is skipped.
		/// </summary>
		protected void WritePackage(XmlElement packageElement, string templateFile)
		{
			try
			{
				if(!_DocBuilder.UseTemplate(templateFile))
					return;
				if(!_DirectExport)
				{
					if(_DocBuilder.InitTable("PackageDataFieldsTable"))
					{
						WriteDataFields(packageElement);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
					
					if(_DocBuilder.InitTable("PackageProcessTable"))
					{
						WritePackageProcessTable(packageElement);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
				}


				SetCommonFields();
				_DocBuilder.ReplaceWithText("PackageName",Path.GetFileName(structure.getProcessesName()));
				_DocBuilder.ReplaceWithText("Vendor",VelteviaContext.CurrentVendor);
				// The "f" format gives the current date as full date and short time in the current
				// culture.
				_DocBuilder.ReplaceWithText("DateCreated",DateTime.Now.ToString("f"));
				_DocBuilder.ReplaceWithText("PackageDescription",PreprocessTextData(structure.getProcessesDescription()));

				TestCancel();
				ReplacePages();

				_DocBuilder.AppendChanges();
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}

		/// <summary>
		/// Fills a process section; the four tables are written only outside direct mode. ProcessId
		/// comes from the "newid" attribute, empty when absent.
		/// </summary>
		protected void WriteProcess(XmlElement processElement, string templateFile)
		{

			try
			{
				if(!_DocBuilder.UseTemplate(templateFile))
					return;
			
				if(!_DirectExport)
				{
					if(_DocBuilder.InitTable("ProcessDataFieldsTable"))
					{
						WriteDataFields(processElement);
						_DocBuilder.EndEditTable();
						TestCancel();
					}

					if(_DocBuilder.InitTable("ProcessFormalParametersTable"))
					{
						WriteDataFormalParameters(processElement);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
					
					if(_DocBuilder.InitTable("ProcessActivitiesTable"))
					{
						WriteProcessActivitiesTable(processElement);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
					
					if(_DocBuilder.InitTable("ProcessTransitionsTable"))
					{
						WriteProcessTransitionsTable(processElement);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
				}


				SetCommonFields();
				_DocBuilder.ReplaceWithText("ProcessName",structure.getProcessName(processElement));
				_DocBuilder.ReplaceWithText("ProcessId",XmlHelper.getAttributeValue(processElement,"newid",""));
				_DocBuilder.ReplaceWithText("ProcessDescription",PreprocessTextData(structure.getProcessDescription(processElement)));

				_DocBuilder.AppendChanges();
				TestCancel();
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}


		/// <summary>
		/// Adds one table row per process. The same Hashtable is refilled for every row, which
		/// relies on AddDataRecordToCurrentTable having used its values by the time it returns.
		/// </summary>
		protected void WritePackageProcessTable(XmlElement packageElement)
		{
			string sValue=null;
			try
			{
				XmlNodeList processElements = structure.getProcesses();
				if(processElements != null)
				{
					Hashtable transitionVars = null;
					foreach(XmlElement processElement in processElements)
					{
						//Initialize data hashs, for their values evaluation
						if(transitionVars == null)
							transitionVars = InitPackageProcessHash();
						else
						{
							// To avoid reallocating hash and wasting memory and time, a reset is done
							ResetHashPackageProcessValues(transitionVars);
						}
						
						sValue = structure.getProcessName(processElement);
						transitionVars["ProcessName"]=sValue;

						sValue = XmlHelper.getAttributeValue(processElement,"newid","");
						transitionVars["ProcessId"]=PreprocessTextData(sValue);

						transitionVars["ProcessDescription"]=PreprocessTextData(structure.getProcessDescription(processElement));
						TestCancel();
						_DocBuilder.AddDataRecordToCurrentTable(transitionVars);
					}
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}

		/// <summary>
		/// Adds one row per node of the process, queried without the second argument the section
		/// writers pass to getNodes. The name falls back to the original shape text when the BPMN
		/// name is empty, and the role is the original name of the node's lane, or empty.
		/// </summary>
		protected void WriteProcessActivitiesTable(XmlElement processElement)
		{
			string sValue=null;
			try
			{
				XmlNodeList nodeElements = structure.getNodes(processElement);
				if(nodeElements != null)
				{
					Hashtable activityHash = null;
					foreach(XmlElement nodeElement in nodeElements)
					{
						//Initialize data hashs, for their values evaluation
						if(activityHash == null)
							activityHash = InitProcessActivitiesHash();
						else
						{
							// To avoid reallocating hash and wasting memory and time, a reset is done
							ResetHashProcessActivitiesValues(activityHash);
						}

						sValue = structure.getExtendedDataBPMNName(nodeElement);
						if(sValue.Length <= 0)
							sValue = structure.getNodeOriginalName(nodeElement);
						activityHash["ActivityName"]=sValue;
						XmlNode laneNode=XmlHelper.getLaneNode(nodeElement,structure.getProcessesElement());
						if(laneNode != null)
							sValue=structure.getNodeOriginalName((XmlElement)laneNode);
						else
							sValue = string.Empty;
						activityHash["ActivityRole"]=PreprocessTextData(sValue);

						activityHash["ActivityId"]=structure.getNodeNewId(nodeElement).ToString();
						
						activityHash["MappedName"]=structure.getNodeMappedName(nodeElement);

						activityHash["ActivityText"]=PreprocessTextData(structure.getNodeOriginalName(nodeElement));

						activityHash["ActivityDescription"]=PreprocessTextData(structure.getExtendedDataBPMNDescription(nodeElement));
						TestCancel();
						_DocBuilder.AddDataRecordToCurrentTable(activityHash);
					}
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}

		/// <summary>
		/// Adds one row per edge of the process; the name falls back to getNodeShape when the BPMN
		/// name is empty.
		/// </summary>
		protected void WriteProcessTransitionsTable(XmlElement processElement)
		{
			string sValue=null;
			try
			{
				XmlNodeList edgeList = structure.getEdgesList(processElement);
				if(edgeList != null)
				{
					Hashtable transitionVars = null;
					foreach(XmlElement edgeElement in edgeList)
					{
						//Initialize data hashs, for their values evaluation
						if(transitionVars == null)
							transitionVars = InitProcessTransitionsHash();
						else
						{
							// To avoid reallocating hash and wasting memory and time, a reset is done
							ResetHashProcessTransitionsValues(transitionVars);
						}

						sValue = structure.getExtendedDataBPMNName(edgeElement);
						if(sValue.Length <= 0)
							sValue = structure.getNodeShape(edgeElement);
						transitionVars["TransitionName"]=sValue;

						transitionVars["TransitionId"]=structure.getNodeNewId(edgeElement).ToString();
						
						transitionVars["MappedName"]=structure.getNodeMappedName(edgeElement);

						transitionVars["TransitionText"]=PreprocessTextData(structure.getNodeOriginalName(edgeElement));

						transitionVars["TransitionDescription"]=PreprocessTextData(structure.getNodeDescription(edgeElement));
						TestCancel();
						_DocBuilder.AddDataRecordToCurrentTable(transitionVars);
					}
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}
		/// <summary>
		/// Keys are the column names handed to the builder for each row; the constructor argument
		/// is only an initial capacity, so the hash grows as needed.
		/// </summary>
		private Hashtable InitPackageProcessHash()
		{
			Hashtable packagevars=new Hashtable(9);
			packagevars.Add("ProcessName",null);
			packagevars.Add("ProcessId",null);
			packagevars.Add("ProcessDescription",null);
				
			return packagevars;
		}

		private void ResetHashPackageProcessValues(Hashtable fProcessesVals)
		{
			fProcessesVals["ProcessName"]=null;
			fProcessesVals["ProcessId"]=null;
			fProcessesVals["ProcessDescription"]=null;
		}
		private Hashtable InitProcessActivitiesHash()
		{
			Hashtable processvars=new Hashtable(9);
			processvars.Add("ActivityName",null);
			processvars.Add("ActivityRole",null);
			processvars.Add("ActivityId",null);
			processvars.Add("MappedName",null); 
			processvars.Add("ActivityText",null);	
			processvars.Add("ActivityDescription",null);
			return processvars;
		}
		private void ResetHashProcessActivitiesValues(Hashtable fActivitiesVals)
		{
			fActivitiesVals["ActivityName"]=null;
			fActivitiesVals["ActivityRole"]=null;
			fActivitiesVals["ActivityId"]=null;
			fActivitiesVals["MappedName"]=null; 
			fActivitiesVals["ActivityText"]=null;			
			fActivitiesVals["ActivityDescription"]=null;
		}
		private Hashtable InitProcessTransitionsHash()
		{
			Hashtable processvars=new Hashtable(9);
			processvars.Add("TransitionName",null);
			processvars.Add("TransitionId",null);
			processvars.Add("MappedName",null); 
			processvars.Add("TransitionText",null);			
			processvars.Add("TransitionDescription",null);
			return processvars;
		}
		private void ResetHashProcessTransitionsValues(Hashtable fTransitionsVals)
		{
			fTransitionsVals["TransitionName"]=null;
			fTransitionsVals["TransitionId"]=null;
			fTransitionsVals["MappedName"]=null; 
			fTransitionsVals["TransitionText"]=null;		
			fTransitionsVals["TransitionDescription"]=null;
		}


		/// <summary>
		/// Adds one row per extended data field of the element and numbers it from
		/// _DataFieldIdentity. The number goes into DataField_Id and is stored back on the field
		/// through setExtendedDataFieldIndexID after the row is added.
		/// </summary>
		protected void WriteDataFields(XmlElement nodeElement)
		{
			string sValue;
			try
			{
				XmlNodeList extFieldList = structure.getExtendedDataFieldList(nodeElement);
				if(extFieldList != null)
				{
					Hashtable dFieldVars = null;
					foreach(XmlElement extElement in extFieldList)
					{
						_DataFieldIdentity++;
						//Initialize data hashs, for their values evaluation
						if(dFieldVars == null)
							dFieldVars = InitDataFieldsHash();
						else
						{
							// To avoid reallocating hash and wasting memory and time, a reset is done
							ResetHashDataFieldValues(dFieldVars);
						}
						
						dFieldVars["DataField_Id"]=_DataFieldIdentity;

						dFieldVars["DataField_Name"]=structure.getExtendedDataFieldName(extElement);

						dFieldVars["DataField_Description"]=PreprocessTextData(structure.getExtendedDataFieldDescription(extElement));

						sValue=structure.getExtendedDataFieldType(extElement);
						// Array fields get the localized "array" word appended after a space, for
						// example "Integer array" for an Integer array.
						if(structure.getExtendedDataFieldIsArray(extElement))
							sValue = sValue+" "+GUILanguage.Instance.GetMessageString("array");
						dFieldVars["DataField_Type"]=sValue;
						
						TestCancel();
						_DocBuilder.AddDataRecordToCurrentTable(dFieldVars);
						structure.setExtendedDataFieldIndexID(extElement,_DataFieldIdentity);
					}
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}
		private Hashtable InitDataFieldsHash()
		{
			Hashtable dFvars=new Hashtable(10);
			dFvars.Add("DataField_Id",null);
			dFvars.Add("DataField_Name",null);
			dFvars.Add("DataField_Description",null);
			dFvars.Add("DataField_Type",null);
			return dFvars;
		}
		private void ResetHashDataFieldValues(Hashtable attrsVals)
		{
			attrsVals["DataField_Id"]=null;
			attrsVals["DataField_Name"]=null;
			attrsVals["DataField_Description"]=null;
			attrsVals["DataField_Type"]=null;
		}

		/// <summary>
		/// Adds one row per formal parameter of a process; the array suffix is decided by
		/// getExtendedDataFieldIsArray on the parameter element.
		/// </summary>
		protected void WriteDataFormalParameters(XmlElement processElement)
		{
			string sValue;
			try
			{
				XmlNodeList formalParamList = structure.getExtendedFormalParamList(processElement);
				if(formalParamList != null)
				{
					Hashtable dFormalParamVars = null;
					foreach(XmlElement extElement in formalParamList)
					{
						//Initialize data hashs, for their values evaluation
						if(dFormalParamVars == null)
							dFormalParamVars = InitFormalParametersHash();
						else
						{
							// To avoid reallocating hash and wasting memory and time, a reset is done
							ResetHashFormalParametersValues(dFormalParamVars);
						}

						dFormalParamVars["FormalParam_Name"]=structure.getExtendedFormalParameterName(extElement);

						dFormalParamVars["FormalParam_Description"]=PreprocessTextData(structure.getExtendedFormalParameterDescription(extElement));

						sValue=structure.getExtendedFormalParameterType(extElement);
						if(structure.getExtendedDataFieldIsArray(extElement))
							sValue = sValue+" "+GUILanguage.Instance.GetMessageString("array");
						dFormalParamVars["FormalParam_Type"]=sValue;
						
						TestCancel();
						_DocBuilder.AddDataRecordToCurrentTable(dFormalParamVars);
					}
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}
		private Hashtable InitFormalParametersHash()
		{
			Hashtable fparamHash=new Hashtable(5);
			fparamHash.Add("FormalParam_Name",null);
			fparamHash.Add("FormalParam_Description",null);
			fparamHash.Add("FormalParam_Type",null);
			return fparamHash;
		}		
		private void ResetHashFormalParametersValues(Hashtable fparamVals)
		{
			fparamVals["FormalParam_Name"]=null;
			fparamVals["FormalParam_Description"]=null;
			fparamVals["FormalParam_Type"]=null;
		}

		/// <summary>
		/// Writes one activity section and returns whether it was written. The two comparisons
		/// multiply to zero when either one is zero. For example, "Lane" matches Lane and is
		/// skipped. "Task" matches neither, so it is written. An empty BPMNType is also written.
		/// </summary>
		protected bool WriteActivity(XmlElement activityElement, string templateFile)
		{
			string sValue;
			try
			{
				sValue = XmlHelper.getAttributeValue(activityElement,"BPMNType","");
				if(string.Compare(sValue,"Pool",true)*string.Compare(sValue,"Lane",true) == 0)
					return false;
				if(!_DocBuilder.UseTemplate(templateFile))
					return false;
					
				// The From table lists incoming edges and the To table outgoing ones, as chosen in
				// WriteActivityConnectors.
				if(_DocBuilder.InitTable("FromTransitionsTable"))
				{
					WriteActivityConnectors(activityElement,"from");
					_DocBuilder.EndEditTable();
					TestCancel();
				}

				if(_DocBuilder.InitTable("ToTransitionsTable"))
				{
					WriteActivityConnectors(activityElement,"to");
					_DocBuilder.EndEditTable();
					TestCancel();
				}

				if(!_DirectExport)
				{
					if(_DocBuilder.InitTable("ActivityAttributesTable"))
					{
						writeExtendedDatas_To_ExtendedAttributes(activityElement,this.exAttrsActivity);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
				}


					

				if(_DocBuilder.InitTable("ActivityCustomPropertiesTable"))
				{
					writeExtendedCustomProperties(activityElement);
					_DocBuilder.EndEditTable();
					TestCancel();
				}

				if(!_DirectExport)
				{
					if(_DocBuilder.InitTable("ActivityParametersTable"))
					{
						WriteActivityParameters(activityElement);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
				}

				SetCommonFields();

				sValue = structure.getExtendedDataBPMNName(activityElement);
				if(sValue.Length <= 0)
					sValue = structure.getNodeOriginalName(activityElement);
				_DocBuilder.ReplaceWithText("ActivityName",sValue);


				XmlNode laneNode=XmlHelper.getLaneNode(activityElement,structure.getProcessesElement());
				if(laneNode != null)
					sValue=structure.getNodeOriginalName((XmlElement)laneNode);
				else
					sValue = string.Empty;
				this._DocBuilder.ReplaceWithText("ActivityRole",PreprocessTextData(sValue));
				
				this._DocBuilder.ReplaceWithText("ActivityId",structure.getNodeNewId(activityElement).ToString());
				if(!_DirectExport)
					this._DocBuilder.ReplaceWithText("MappedName",structure.getNodeMappedName(activityElement));
				this._DocBuilder.ReplaceWithText("ActivityText",PreprocessTextData(structure.getNodeOriginalName(activityElement)));
				
				this._DocBuilder.ReplaceWithText("ActivityDescription",PreprocessTextData(structure.getExtendedDataBPMNDescription(activityElement)));

				
			
				// The activity image is found by page name and Visio ID; any failure while
				// rendering is swallowed, so the activity is still written with its token left as
				// is.
				if(_DocBuilder.HasToken("ActivityImage") == true)// resolve visio image with high resolution
				{
					Visio.Shape shape=IdentifyShape(structure.getNodePage(activityElement),structure.getNodeVisioId(activityElement).ToString());
					if(shape!=null)
					{
						try
						{
							ImageReplace("ActivityImage",shape.Picture,0,0,null);					
						}
						catch{}
					}
				}
				TestCancel();
				_DocBuilder.AppendChanges();
				return true;
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}		
		/// <summary>
		/// Fills the connector table: "from" lists incoming edges, "to" lists outgoing ones, and
		/// any other value adds no rows. The name is taken from getNodeShape and the description
		/// from the original text.
		/// </summary>
		private void WriteActivityConnectors(XmlElement activityElement, string direction)
		{
			XmlNodeList edgeList = null;
			if (direction == "from")
			{
				edgeList = structure.getEdgesIn(activityElement);
			}
			else if (direction == "to")
			{
				edgeList = structure.getEdgesOut(activityElement);
			}


			if (edgeList != null)
			{
				Hashtable transitionVars = null;
				foreach (XmlElement edgeElement in edgeList)
				{
					//Initialize data hashs, for their values evaluation
					if(transitionVars == null)
						transitionVars = InitConnHash();
					else
					{
						// To avoid reallocating hash and wasting memory and time, a reset is done
						ResetHashConnValues(transitionVars);
					}
					
					transitionVars["Transition_Id"]=structure.getNodeNewId(edgeElement);
					
					transitionVars["Transition_Name"]=structure.getNodeShape(edgeElement);

					transitionVars["Transition_Description"]=PreprocessTextData(structure.getNodeOriginalName(edgeElement));

					_DocBuilder.AddDataRecordToCurrentTable(transitionVars);
					TestCancel();
				}
			}

		}
		private Hashtable InitConnHash()
		{
			Hashtable transitionvars=new Hashtable(2);
			transitionvars.Add("Transition_Id",null);
			transitionvars.Add("Transition_Name",null);
			transitionvars.Add("Transition_Description",null);
			return transitionvars;
		}
		private void ResetHashConnValues(Hashtable attrsVals)
		{
			attrsVals["Transition_Id"]=null;
			attrsVals["Transition_Name"]=null;
			attrsVals["Transition_Description"]=null;
		}

		/// <summary>
		/// Writes one transition section; unlike activities there is no Pool or Lane filter, so it
		/// returns false only when the template is rejected.
		/// </summary>
		protected bool WriteTransition(XmlElement transitionElement, string templateFile)
		{
			string sValue;
			try
			{
				if (!_DocBuilder.UseTemplate(templateFile))
					return false;
					
				if (!_DirectExport)
				{
					if (_DocBuilder.InitTable("TransitionAttributesTable"))
					{
						writeExtendedDatas_To_ExtendedAttributes(transitionElement, this.exAttrsTrans);
						_DocBuilder.EndEditTable();
						TestCancel();
					}
				}

				if (_DocBuilder.InitTable("TransitionCustomPropertiesTable"))
				{
					writeExtendedCustomProperties(transitionElement);
					_DocBuilder.EndEditTable();
					TestCancel();
				}

				SetCommonFields();

				sValue = structure.getExtendedDataBPMNName(transitionElement);
				if(sValue.Length <= 0)
					sValue = structure.getNodeShape(transitionElement);
				_DocBuilder.ReplaceWithText("TransitionName",sValue);
				
				_DocBuilder.ReplaceWithText("TransitionId",structure.getNodeNewId(transitionElement).ToString());
				if(!_DirectExport)
					this._DocBuilder.ReplaceWithText("MappedName",structure.getNodeMappedName(transitionElement));

				_DocBuilder.ReplaceWithText("TransitionText",PreprocessTextData(structure.getNodeOriginalName(transitionElement)));
					
				_DocBuilder.ReplaceWithText("TransitionDescription",PreprocessTextData(structure.getNodeDescription(transitionElement)));
				TestCancel();
				_DocBuilder.AppendChanges();
				return true;
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}


		#region Utilities for Attributes and Datas
		private void writeExtendedDatas_To_ExtendedAttributes(XmlElement nodeElement, string[] exemptionList)
		{
			string querie="extended/data";
			string exemptionRelation = "[@name!='";
			string exemptionRelationLink = "' and @name!='";
			string exemptionRelationEnd = "']";
			string expression=null;
			try
			{
				int size = exemptionList.Length;
				expression=querie;
				if(size > 0)
				{	
					expression=expression+exemptionRelation+exemptionList[0];
					for (int rr = 1; rr < size; rr++)
					{
						expression=expression+exemptionRelationLink+exemptionList[rr];
					}
					expression+=exemptionRelationEnd;
				}
			


				XmlNodeList extDataList = nodeElement.SelectNodes(expression);
				if(extDataList != null && extDataList.Count > 0)
				{
					Hashtable attrsVals=null;
					foreach(XmlElement extAttrElement in extDataList)
					{
						if (attrsVals == null)
							attrsVals=InitAttrsHash();
						else
						{
							attrsVals = InitAttrsHash();
						}


						attrsVals["Attribute_Name"]=XmlHelper.getAttributeValue(extAttrElement,"xmltargetnode","");
						attrsVals["Attribute_Type"]=structure.getExtendedDataTypeId(extAttrElement);
						attrsVals["Attribute_Min"]=structure.getExtendedDataMin(extAttrElement);
						attrsVals["Attribute_Max"]=structure.getExtendedDataMax(extAttrElement);
						attrsVals["Attribute_Value"]=PreprocessTextData(XmlHelper.getAttributeValue(extAttrElement,"value",""));
						TestCancel();
						_DocBuilder.AddDataRecordToCurrentTable(attrsVals);
					}
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
		}
		/// <summary>
		/// Adds one row per custom property. It has no handler of its own, so exceptions reach the
		/// calling writer, which wraps them.
		/// </summary>
		private void writeExtendedCustomProperties(XmlElement nodeElement)
		{
			XmlNodeList customPropList=structure.getExtendedCustomPropList(nodeElement);
			if(customPropList != null)
			{
				Hashtable customPropVals=null;
				foreach(XmlElement extPropElement in customPropList)
				{
					if(customPropVals == null)
						customPropVals = InitCustomPropHash();
					else
					{
						// To avoid reallocating hash and wasting memory and time, a reset is done
						ResetHashCustomPropValues(customPropVals);
					}
						
					customPropVals["Custom_Prop_Name"]=structure.getExtendedCustomPropName(extPropElement);
					customPropVals["Custom_Prop_Type"]=structure.getExtendedCustomPropType(extPropElement);
					customPropVals["Custom_Prop_Value"]=structure.getExtendedCustomPropValue(extPropElement);
					TestCancel();
					_DocBuilder.AddDataRecordToCurrentTable(customPropVals);
				}
			}

		}
		private Hashtable InitCustomPropHash()
		{
			Hashtable attrs=new Hashtable(10);
			attrs.Add("Custom_Prop_Name",null);
			attrs.Add("Custom_Prop_Type",null);	
			attrs.Add("Custom_Prop_Value",null);

			

			return attrs;
		}
		private void ResetHashCustomPropValues(Hashtable attrsVals)
		{
			attrsVals["Custom_Prop_Name"]=null;
			attrsVals["Custom_Prop_Type"]=null;	
			attrsVals["Custom_Prop_Value"]=null;
		}
		private Hashtable InitAttrsHash()
		{
			Hashtable attrs=new Hashtable(10);
			attrs.Add("Attribute_Name",null);
			attrs.Add("Attribute_Type",null);	
			attrs.Add("Attribute_Min",null);
			attrs.Add("Attribute_Max",null);
			attrs.Add("Attribute_Value",null);

			

			return attrs;
		}
		private void ResetHashAttrValues(Hashtable attrsVals)
		{
			attrsVals["Attribute_Name"]=null;
			attrsVals["Attribute_Type"]=null;	
			attrsVals["Attribute_Min"]=null;
			attrsVals["Attribute_Max"]=null;
			attrsVals["Attribute_Value"]=null;
		}
		#endregion

		/// <summary>
		/// Adds one row per extended parameter of an activity, holding only its name.
		/// </summary>
		protected void WriteActivityParameters(XmlElement activityElem)
		{
			
			try
			{
				XmlNodeList extParamList=structure.getExtendedParamList(activityElem);
				if(extParamList != null)
				{
					Hashtable paramVars = null;
					foreach(XmlElement paramElement in extParamList)
					{
						//Initialize data hashs, for their values evaluation
						if(paramVars == null)
							paramVars = InitParamsHash();
						else
						{
							// To avoid reallocating hash and wasting memory and time, a reset is done
							ResetHashParamValues(paramVars);
						}
						
						paramVars["Parameter_Name"]=structure.getExtendedParamName(paramElement);
					
						
						_DocBuilder.AddDataRecordToCurrentTable(paramVars);
						TestCancel();
					}
				}
			}
			catch(CancelException)
			{
				throw;
			}
			catch(VelteviaException byzExc)
			{
				byzExc.TraceError();
				throw byzExc;
			}
			catch(System.Exception exc)
			{
				VelteviaException bzExc=new VelteviaException(exc);
				bzExc.ProcessError();
				throw bzExc;
			}
			
		}
		private Hashtable InitParamsHash()
		{
			Hashtable paramvars=new Hashtable(8);
			paramvars.Add("Parameter_Name",null);

			

			return paramvars;
		}
		private void ResetHashParamValues(Hashtable attrsVals)
		{
			attrsVals["Parameter_Name"]=null;
		}
		#endregion

		/// <summary>
		/// Left empty, so nothing is written when it is called.
		/// </summary>
		protected override void WriteCreatedByInfo()
		{}

		#region private utilities

		/// <summary>
		/// Returns the text unchanged; every description and text value passes through here before
		/// reaching the document.
		/// </summary>
		private string PreprocessTextData(string text)
		{
			return text;
		}

		/// <summary>
		/// Throws CancelException once the user cancels in the progress window. Each writer
		/// rethrows it unchanged so it reaches writeFileOut, which returns true.
		/// </summary>
		private void TestCancel()
		{
			// Reads _frmProg without a null check, so it relies on writeFileOut having waited for
			// the form to exist.
			if(this._frmProg.IsCanceled)
				throw new CancelException();
		}
		#endregion

		#region Utility classes

		/// <summary>
		/// Progress counters. OperationsCompleted is a float so transitions can add 1.5.
		/// ProgressValue is its share of the estimated total as a whole percentage.
		/// </summary>
		private class ProgressContext
		{
			public int TotalOperations;
			public int TotalSections;
			
			public float OperationsCompleted;
			public int SectionsCompleted;

			public ProgressContext(int totalOperations,int totalSections)
			{
				this.TotalOperations = totalOperations;
				this.TotalSections = totalSections;
			}
			public int ProgressValue
			{
				get{ return GetProgressValue(this.TotalOperations,this.OperationsCompleted);}
			}
			/// <summary>
			/// A zero total reports 100. Otherwise the share is truncated: for example 20.5 of 41
			/// gives (int)(2050/41), which is 50. A count above the estimate gives more than 100.
			/// </summary>
			private int GetProgressValue(int TotalOperations,float OperationsCompleted)
			{
				if(TotalOperations==0)
					return 100;
				return (int)((OperationsCompleted*100)/TotalOperations);
			}
		}
		#endregion
	}
}
