// Stand-in for Microsoft Visio's interop (Microsoft.Office.Interop.Visio), which is not available here.
// The application: documents, windows, selection, the command bars, and the events it raises.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Visio
{
	public delegate void EApplication_DocumentCreatedEventHandler(Document doc);
	public delegate void EApplication_DocumentOpenedEventHandler(Document doc);
	public delegate void EApplication_BeforeQuitEventHandler(Application app);
	public delegate void EApplication_SelectionChangedEventHandler(Window Window);
	public delegate void EApplication_MouseDownEventHandler(int Button, int KeyButtonState, double x, double y, ref bool CancelDefault);
	public delegate void EApplication_VisioIsIdleEventHandler(Application app);
	public delegate void EApplication_NoEventsPendingEventHandler(Application app);
	public delegate void EApplication_BeforeShapeTextEditEventHandler(Shape Shape);
	public delegate void EApplication_ShapeExitedTextEditEventHandler(Shape Shape);

	/// <summary>Gives Application its own Application property, as the interop's IVApplication does.</summary>
	public abstract class ApplicationBase
	{
		public Application Application { get { return (Application)this; } }
	}

	public class Application : ApplicationBase
	{
		internal readonly Documents documents;
		internal readonly Windows windows;
		private readonly CommandBars commandBars;
		private Master connector;
		private Window activeWindow;
		private bool idleHooked;
		private readonly Dictionary<int, List<KeyValuePair<Shape, ShapeSheet>>> undoScopes = new Dictionary<int, List<KeyValuePair<Shape, ShapeSheet>>>();
		private int lastUndoScope;

		public Application()
		{
			documents = new Documents(this);
			windows = new Windows();
			// the menu bar (with Visio's Help menu) and the drawing-object context menu
			commandBars = new CommandBars(this);
			CommandBarControl help = commandBars.ActiveMenuBar.Controls.Add(MsoControlType.msoControlPopup, 30010);
			help.Caption = "&Help";
			CommandBar drawingObject = commandBars.Add("Drawing Object Selected", MsoBarPosition.msoBarPopup, false, true);
			drawingObject.Id = 32777;
			ShowChanges = true;
		}

		public string Version { get { return "11.0"; } }
		public Documents Documents { get { return documents; } }
		public Windows Windows { get { return windows; } }
		public object CommandBars { get { return commandBars; } }
		public short AlertResponse { get; set; }
		public bool ShowChanges { get; set; }

		public Window ActiveWindow { get { return activeWindow; } }
		public Document ActiveDocument { get { return activeWindow == null ? null : activeWindow.document; } }
		public Page ActivePage { get { return activeWindow == null ? null : activeWindow.page; } }

		/// <summary>What dropping the connector tool gives: the dynamic connector, a 1-D shape.</summary>
		public object ConnectorToolDataObject
		{
			get
			{
				if (connector == null)
				{
					Document builtIn = new Document(this) { type = VisDocumentTypes.visTypeStencil };
					connector = builtIn.masters.NewMaster();
					connector.nameU = "Dynamic connector";
					connector.uniqueId = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
					Shape line = new Shape(builtIn) { id = connector.NewShapeId(), ownerMaster = connector };
					line.nameU = "Dynamic connector";
					line.sheet.Row((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, true);
					line.get_Cells("EndX").ResultIU = 1;
					line.LineFromEnds();
					connector.shapes.list.Add(line);
				}
				return connector;
			}
		}

		/// <summary>Starts recording: EndUndoScope with bCommit false puts back every shape's cells and
		/// text as they were here.</summary>
		public int BeginUndoScope(string bstrUndoScopeName)
		{
			List<KeyValuePair<Shape, ShapeSheet>> saved = new List<KeyValuePair<Shape, ShapeSheet>>();
			foreach (Document doc in documents.list)
			{
				foreach (Shape s in doc.AllSheets())
				{
					ShapeSheet copy = new ShapeSheet(s);
					copy.CopyFrom(s.sheet);
					copy.text = s.text;
					saved.Add(new KeyValuePair<Shape, ShapeSheet>(s, copy));
				}
			}
			undoScopes[++lastUndoScope] = saved;
			return lastUndoScope;
		}

		public void EndUndoScope(int nScopeID, bool bCommit)
		{
			List<KeyValuePair<Shape, ShapeSheet>> saved;
			if (!undoScopes.TryGetValue(nScopeID, out saved)) return;
			undoScopes.Remove(nScopeID);
			if (bCommit) return;
			foreach (KeyValuePair<Shape, ShapeSheet> s in saved)
			{
				s.Key.sheet = s.Value;
				s.Key.text = s.Value.text;
			}
		}

		/// <summary>Closes every document and raises BeforeQuit first.</summary>
		public void Quit()
		{
			if (BeforeQuit != null) BeforeQuit(this);
			foreach (Document doc in documents.list.ToArray()) doc.Close();
		}

		// a drawing gets its own window; a stencil is docked in the active drawing window, or shown
		// in a window of its own; a hidden document gets none
		internal void ShowDocument(Document doc, short flags)
		{
			if ((flags & (short)VisOpenSaveArgs.visOpenHidden) != 0) return;
			if (doc.type == VisDocumentTypes.visTypeStencil && activeWindow != null && activeWindow.Type == (short)VisWinTypes.visDrawing)
			{
				activeWindow.windows.list.Add(new Window(this, doc, (short)VisWinTypes.visStencil, activeWindow));
				return;
			}
			Window w = new Window(this, doc, doc.type == VisDocumentTypes.visTypeStencil ? (short)VisWinTypes.visStencil : (short)VisWinTypes.visDrawing, null);
			windows.list.Add(w);
			w.Activate();
		}

		internal void WindowClosed(Window w)
		{
			if (activeWindow == w) activeWindow = windows.list.Count > 0 ? windows.list[windows.list.Count - 1] : null;
		}

		internal void SetActiveWindow(Window w)
		{
			activeWindow = w;
		}

		#region Events

		public event EApplication_DocumentCreatedEventHandler DocumentCreated;
		public event EApplication_DocumentOpenedEventHandler DocumentOpened;
		public event EApplication_BeforeQuitEventHandler BeforeQuit;
		public event EApplication_SelectionChangedEventHandler SelectionChanged;
		public event EApplication_MouseDownEventHandler MouseDown;
		public event EApplication_BeforeShapeTextEditEventHandler BeforeShapeTextEdit;
		public event EApplication_ShapeExitedTextEditEventHandler ShapeExitedTextEdit;

		private EApplication_VisioIsIdleEventHandler visioIsIdle;
		private EApplication_NoEventsPendingEventHandler noEventsPending;

		/// <summary>Raised when the host's message loop has nothing left to do.</summary>
		public event EApplication_VisioIsIdleEventHandler VisioIsIdle
		{
			add { visioIsIdle += value; HookIdle(); }
			remove { visioIsIdle -= value; }
		}

		/// <summary>Raised when the host's message loop has nothing left to do.</summary>
		public event EApplication_NoEventsPendingEventHandler NoEventsPending
		{
			add { noEventsPending += value; HookIdle(); }
			remove { noEventsPending -= value; }
		}

		private void HookIdle()
		{
			if (idleHooked) return;
			idleHooked = true;
			System.Windows.Forms.Application.Idle += delegate
			{
				if (noEventsPending != null) noEventsPending(this);
				if (visioIsIdle != null) visioIsIdle(this);
			};
		}

		internal void RaiseDocumentCreated(Document doc)
		{
			if (DocumentCreated != null) DocumentCreated(doc);
		}

		internal void RaiseDocumentOpened(Document doc)
		{
			if (DocumentOpened != null) DocumentOpened(doc);
		}

		internal void RaiseSelectionChanged(Window w)
		{
			if (SelectionChanged != null) SelectionChanged(w);
		}

		/// <summary>The host reports a mouse button pressed at x, y (page coordinates) in the active window.</summary>
		public bool RaiseMouseDown(int Button, int KeyButtonState, double x, double y)
		{
			bool cancelDefault = false;
			if (MouseDown != null) MouseDown(Button, KeyButtonState, x, y, ref cancelDefault);
			return cancelDefault;
		}

		/// <summary>The host edits a shape's text: BeforeShapeTextEdit, the new text, ShapeExitedTextEdit.</summary>
		public void EditShapeText(Shape shape, string text)
		{
			if (BeforeShapeTextEdit != null) BeforeShapeTextEdit(shape);
			shape.Text = text;
			if (ShapeExitedTextEdit != null) ShapeExitedTextEdit(shape);
		}

		#endregion
	}

	public class Window
	{
		internal readonly Application application;
		internal readonly Document document;
		internal readonly Window parent;
		internal readonly Windows windows;
		internal Page page;
		internal List<Shape> selection = new List<Shape>();
		private readonly short type;

		internal Window(Application application, Document document, short type, Window parent)
		{
			this.application = application;
			this.document = document;
			this.type = type;
			this.parent = parent;
			windows = new Windows();
			page = document.pages.list.Count > 0 ? document.pages.list[0] : null;
			Width = 1024;
			Height = 768;
			Zoom = 1;
		}

		public Application Application { get { return application; } }
		public Document Document { get { return document; } }
		public short Type { get { return type; } }
		public Windows Windows { get { return windows; } }
		public string Caption { get { return document.Name; } }
		public int WindowHandle32 { get { return 0; } }
		public short ShowRulers { get; set; }
		public double Zoom { get; set; }
		internal int Left, Top, Width, Height;

		/// <summary>The page shown (a drawing window); setting it shows another page of the document.</summary>
		public object Page
		{
			get { return page; }
			set
			{
				Page p = value as Page;
				if (p == null || p.document != document) throw new COMException("The page is not in this window's document.");
				if (p != page)
				{
					page = p;
					selection.Clear();
				}
			}
		}

		/// <summary>The full names of the stencils docked in this window.</summary>
		public void DockedStencils(out Array NameArray)
		{
			NameArray = windows.list.FindAll(w => w.type == (short)VisWinTypes.visStencil).ConvertAll(w => w.document.FullName).ToArray();
		}

		public void Activate()
		{
			if (parent == null) application.SetActiveWindow(this);
		}

		/// <summary>Closes the window; closing a document's last window closes the document (with its docked stencils).</summary>
		public void Close()
		{
			CloseWindow(true);
		}

		internal void CloseWindow(bool closeDocument)
		{
			foreach (Window child in windows.list.ToArray()) child.CloseWindow(true);
			if (parent != null) parent.windows.list.Remove(this);
			else application.windows.list.Remove(this);
			application.WindowClosed(this);
			if (closeDocument && application.documents.list.Contains(document) && !AnyWindowShows(application.windows, document))
			{
				document.Close();
			}
		}

		private static bool AnyWindowShows(Windows ws, Document doc)
		{
			foreach (Window w in ws.list)
			{
				if (w.document == doc || AnyWindowShows(w.windows, doc)) return true;
			}
			return false;
		}

		#region Selection

		public Selection Selection
		{
			get { return new Selection(new List<Shape>(selection)); }
			set
			{
				selection = value == null ? new List<Shape>() : new List<Shape>(value.list);
				application.RaiseSelectionChanged(this);
			}
		}

		/// <summary>Flags: 1 deselects the shape, 2 adds it, 256 deselects all first.</summary>
		public void Select(Shape SheetObject, short SelectAction)
		{
			if ((SelectAction & 256) != 0) selection.Clear();
			if ((SelectAction & 3) == 1) selection.Remove(SheetObject);
			else if ((SelectAction & 3) == 2 && !selection.Contains(SheetObject)) selection.Add(SheetObject);
			application.RaiseSelectionChanged(this);
		}

		public void DeselectAll()
		{
			selection.Clear();
			application.RaiseSelectionChanged(this);
		}

		#endregion

		/// <summary>
		/// The part of the drawing in view (left, top, width, height in inches): the window's size
		/// at its zoom (96 pixels an inch at 100%), centred on the page.
		/// </summary>
		public void GetViewRect(out double pdLeft, out double pdTop, out double pdWidth, out double pdHeight)
		{
			double pageWidth = page == null ? 0 : page.pageSheet.Value("PageWidth");
			double pageHeight = page == null ? 0 : page.pageSheet.Value("PageHeight");
			pdWidth = Width / (Zoom * 96);
			pdHeight = Height / (Zoom * 96);
			pdLeft = (pageWidth - pdWidth) / 2;
			pdTop = (pageHeight + pdHeight) / 2;
		}

		public void GetWindowRect(out int pnLeft, out int pnTop, out int pnWidth, out int pnHeight)
		{
			pnLeft = Left;
			pnTop = Top;
			pnWidth = Width;
			pnHeight = Height;
		}
	}

	/// <summary>Windows numbered from 1: the application's, or those docked in a window.</summary>
	public class Windows : IEnumerable
	{
		internal readonly List<Window> list = new List<Window>();

		public short Count { get { return (short)list.Count; } }

		public Window get_ItemEx(object CaptionOrIndex)
		{
			string caption = CaptionOrIndex as string;
			if (caption != null)
			{
				Window w = list.Find(x => x.Caption == caption);
				if (w == null) throw new COMException("Window not found: " + caption);
				return w;
			}
			int i = Convert.ToInt32(CaptionOrIndex);
			if (i < 1 || i > list.Count) throw new COMException("Invalid window index " + i);
			return list[i - 1];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Window>(list).GetEnumerator();
		}
	}

	/// <summary>Selected shapes, numbered from 1.</summary>
	public class Selection : IEnumerable
	{
		internal readonly List<Shape> list;

		internal Selection(List<Shape> list)
		{
			this.list = list;
		}

		public int Count { get { return list.Count; } }
		public Shape this[int Index]
		{
			get
			{
				if (Index < 1 || Index > list.Count) throw new COMException("Invalid selection index " + Index);
				return list[Index - 1];
			}
		}

		/// <summary>Joins the selected shapes, in order, with dynamic connectors.</summary>
		public void ConnectShapes()
		{
			for (int i = 0; i + 1 < list.Count; i++)
			{
				Page page = list[i].page;
				Shape line = page.Drop(page.Application.ConnectorToolDataObject, 0, 0);
				line.get_Cells("BeginX").GlueTo(list[i].get_Cells("PinX"));
				line.get_Cells("EndX").GlueTo(list[i + 1].get_Cells("PinX"));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
