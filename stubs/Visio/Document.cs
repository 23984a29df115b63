// Stand-in for Microsoft Visio's interop (Microsoft.Office.Interop.Visio), which is not available here.
// Documents (drawings and stencils) with their pages, masters, fonts and colours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio
{
	public interface IVDocument
	{
		Pages Pages { get; }
	}

	public class Document : IVDocument
	{
		internal Application application;
		internal int id;
		internal string fullName;	// empty until the document is saved or opened from a file
		internal string untitledName;
		internal VisDocumentTypes type = VisDocumentTypes.visTypeDrawing;
		internal Pages pages;
		internal Masters masters;
		internal Shape documentSheet;
		internal List<Font> fonts = new List<Font>();
		internal List<Color> colors = new List<Color>();
		internal Dictionary<string, string> properties = new Dictionary<string, string>();

		internal Document(Application application)
		{
			this.application = application;
			pages = new Pages(this);
			masters = new Masters(this);
			documentSheet = new Shape(this) { type = (short)VisShapeTypes.visTypeDoc };
		}

		public Application Application { get { return application; } }
		public int ID { get { return id; } }
		public VisDocumentTypes Type { get { return type; } }
		public Pages Pages { get { return pages; } }
		public Masters Masters { get { return masters; } }
		public Shape DocumentSheet { get { return documentSheet; } }
		public Fonts Fonts { get { return new Fonts(this); } }
		public Colors Colors { get { return new Colors(this); } }

		/// <summary>The file name (Drawing1 for a drawing not yet saved).</summary>
		public string Name { get { return string.IsNullOrEmpty(fullName) ? untitledName : System.IO.Path.GetFileName(fullName); } }
		public string FullName { get { return string.IsNullOrEmpty(fullName) ? untitledName : fullName; } }

		#region Properties
		public string Title { get { string v; return properties.TryGetValue("Title", out v) ? v : ""; } }
		#endregion

		#region Print setup (letter paper, quarter-inch margins)
		/// <summary>
		/// These fixed values give every document letter paper with quarter-inch margins, and
		/// nothing here changes them; Visio reports each document's own print setup.
		/// </summary>
		internal double paperWidth = 8.5, paperHeight = 11, topMargin = 0.25, bottomMargin = 0.25, leftMargin = 0.25, rightMargin = 0.25;
		private static double Inches(double value, object units) { return FormulaValue.ToUnits(new FormulaValue { Num = value, Kind = 'l' }, units); }
		public double get_PaperWidth(object UnitsNameOrCode) { return Inches(paperWidth, UnitsNameOrCode); }
		public double get_PaperHeight(object UnitsNameOrCode) { return Inches(paperHeight, UnitsNameOrCode); }
		public double get_TopMargin(object UnitsNameOrCode) { return Inches(topMargin, UnitsNameOrCode); }
		public double get_BottomMargin(object UnitsNameOrCode) { return Inches(bottomMargin, UnitsNameOrCode); }
		public double get_LeftMargin(object UnitsNameOrCode) { return Inches(leftMargin, UnitsNameOrCode); }
		public double get_RightMargin(object UnitsNameOrCode) { return Inches(rightMargin, UnitsNameOrCode); }
		#endregion

		// every shape sheet of the document: its own, the pages', the shapes' and the masters'
		internal IEnumerable<Shape> AllSheets()
		{
			yield return documentSheet;
			foreach (Page p in pages.list)
			{
				yield return p.pageSheet;
				foreach (Shape s in p.shapes.list)
				{
					foreach (Shape d in s.SelfAndDescendants()) yield return d;
				}
			}
			foreach (Master m in masters.list)
			{
				foreach (Shape s in m.shapes.list)
				{
					foreach (Shape d in s.SelfAndDescendants()) yield return d;
				}
			}
		}

		/// <summary>Writes the document in the XML drawing format (see VdxFile).</summary>
		public void SaveAs(string FileName)
		{
			string path = System.IO.Path.GetFullPath(FileName);
			// The document is always written in the XML drawing format, whatever the extension of
			// FileName; Visio chooses the file format from the extension.
			VdxFile.Write(this, path);
			fullName = path;
		}

		/// <summary>Closes the document and its windows.</summary>
		public void Close()
		{
			foreach (Window w in application.windows.list.ToArray())
			{
				if (w.document == this) w.CloseWindow(false);
				else w.windows.list.RemoveAll(x => x.document == this);
			}
			application.documents.list.Remove(this);
		}

		internal void DefaultContent()
		{
			string[] faceNames = { "Arial", "Times New Roman", "Courier New", "Symbol" };
			for (int i = 0; i < faceNames.Length; i++) fonts.Add(new Font(this, i + 1, faceNames[i]));
			int[] rgb = { 0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
				0x800000, 0x008000, 0x000080, 0x808000, 0x800080, 0x008080, 0xC0C0C0, 0x808080 };
			foreach (int c in rgb) colors.Add(new Color(this, c));
		}
	}

	/// <summary>The open documents, numbered from 1.</summary>
	public class Documents : IEnumerable
	{
		internal readonly Application application;
		internal readonly List<Document> list = new List<Document>();
		private int lastId;
		private int untitled;

		internal Documents(Application application) { this.application = application; }

		public Application Application { get { return application; } }
		public short Count { get { return (short)list.Count; } }
		/// <summary>A document by its 1-based position, its name or its full name.</summary>
		public Document this[object NameOrIndex]
		{
			get
			{
				string name = NameOrIndex as string;
				if (name == null)
				{
					int i = Convert.ToInt32(NameOrIndex);
					if (i < 1 || i > list.Count) throw new COMException("Invalid document index " + i);
					return list[i - 1];
				}
				Document doc = list.Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))
					?? list.Find(d => string.Equals(d.FullName, name, StringComparison.OrdinalIgnoreCase));
				if (doc == null) throw new COMException("Document not found: " + name);
				return doc;
			}
		}

		internal Document NewDocument(VisDocumentTypes type)
		{
			Document doc = new Document(application) { id = ++lastId, type = type };
			doc.untitledName = (type == VisDocumentTypes.visTypeStencil ? "Stencil" : "Drawing") + (++untitled);
			return doc;
		}

		/// <summary>A new drawing: empty with one page, or a copy of the template named (".vst" ...).</summary>
		public Document Add(string FileName)
		{
			Document doc;
			if (string.IsNullOrEmpty(FileName))
			{
				doc = NewDocument(VisDocumentTypes.visTypeDrawing);
				doc.DefaultContent();
				doc.pages.Add();
			}
			else
			{
				doc = NewDocument(TypeOf(FileName) == VisDocumentTypes.visTypeStencil ? VisDocumentTypes.visTypeStencil : VisDocumentTypes.visTypeDrawing);
				VdxFile.Read(doc, Locate(FileName));
				if (doc.type == VisDocumentTypes.visTypeDrawing && doc.pages.list.Count == 0) doc.pages.Add();
			}
			list.Add(doc);
			application.ShowDocument(doc, 0);
			application.RaiseDocumentCreated(doc);
			return doc;
		}

		public Document Open(string FileName)
		{
			return OpenEx(FileName, 0);
		}

		/// <summary>Opens a drawing or stencil written in the XML drawing format; Flags are VisOpenSaveArgs.</summary>
		public Document OpenEx(string FileName, short Flags)
		{
			string path = Locate(FileName);
			Document open = list.Find(d => string.Equals(d.fullName, path, StringComparison.OrdinalIgnoreCase));
			if (open != null) return open;
			VisDocumentTypes type = TypeOf(path);
			if (type == VisDocumentTypes.visTypeTemplate) return Add(path);
			Document doc = NewDocument(type);
			VdxFile.Read(doc, path);
			doc.fullName = path;
			list.Add(doc);
			application.ShowDocument(doc, Flags);
			application.RaiseDocumentOpened(doc);
			return doc;
		}

		internal static VisDocumentTypes TypeOf(string fileName)
		{
			switch (System.IO.Path.GetExtension(fileName).ToLowerInvariant())
			{
				case ".vss":
				case ".vsx":
					return VisDocumentTypes.visTypeStencil;
				case ".vst":
				case ".vtx":
					return VisDocumentTypes.visTypeTemplate;
			}
			return VisDocumentTypes.visTypeDrawing;
		}

		private static string Locate(string fileName)
		{
			string path = System.IO.Path.GetFullPath(fileName);
			if (!File.Exists(path)) throw new COMException("File not found: " + fileName);
			return path;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Document>(list).GetEnumerator();
		}
	}

	public interface IVPage
	{
		int ID { get; }
		Shapes Shapes { get; }
	}

	public class Page : IVPage
	{
		internal Document document;
		internal int id;
		internal string name;
		internal string nameU;
		internal Shapes shapes;
		internal List<Connect> connects = new List<Connect>();
		internal Shape pageSheet;
		internal int lastShapeId;

		internal Page(Document document)
		{
			this.document = document;
			shapes = new Shapes(this);
			pageSheet = new Shape(document) { type = (short)VisShapeTypes.visTypePage, page = this };
		}

		public Application Application { get { return document.Application; } }
		public Document Document { get { return document; } }
		public int ID { get { return id; } }
		public short Index { get { return (short)(document.pages.list.IndexOf(this) + 1); } }
		public Shapes Shapes { get { return shapes; } }
		public Shape PageSheet { get { return pageSheet; } }
		public Connects Connects { get { return new Connects(new List<Connect>(connects)); } }

		public string Name
		{
			get { return name ?? nameU; }
			set { name = nameU = value; }
		}

		public string NameU { get { return nameU ?? name; } }

		internal int NewShapeId()
		{
			return ++lastShapeId;
		}

		/// <summary>
		/// Drops a copy of a master (or of a shape) with its pin at x, y. The master is copied into the
		/// drawing's masters first when it comes from another document (a stencil).
		/// </summary>
		public Shape Drop(object ObjectToDrop, double x, double y)
		{
			Master fromMaster = ObjectToDrop as Master;
			Shape source;
			Master instanceOf = null;
			if (fromMaster != null)
			{
				instanceOf = document.masters.Import(fromMaster);
				if (instanceOf.shapes.list.Count == 0) throw new COMException("The master " + fromMaster.NameU + " has no shape.");
				source = instanceOf.shapes.list[0];
			}
			else
			{
				source = ObjectToDrop as Shape;
				if (source == null) throw new COMException("Only a master or a shape can be dropped.");
			}

			Shape shape = source.CloneTo(document, this, null, null, x => NewShapeId());
			if (instanceOf != null)
			{
				foreach (Shape s in shape.SelfAndDescendants())
				{
					s.master = instanceOf;
				}
				Shape[] copies = new List<Shape>(shape.SelfAndDescendants()).ToArray();
				Shape[] originals = new List<Shape>(source.SelfAndDescendants()).ToArray();
				for (int i = 0; i < copies.Length; i++) copies[i].masterShape = originals[i];
				string baseName = instanceOf.NameU;
				shape.nameU = shapes.list.Exists(s => s.NameU == baseName) ? baseName + "." + shape.id : baseName;
				shape.name = shape.nameU == baseName ? instanceOf.Name : instanceOf.Name + "." + shape.id;
			}
			shapes.list.Add(shape);
			shape.MoveTo(x, y);
			return shape;
		}

		/// <summary>The page's top-level shapes around the point x, y (within Tolerance), front to back
		/// when Flags has visSpatialFrontToBack (4). Relation 8 (touching) takes shapes whose edge is
		/// within Tolerance of the point; the others take shapes the point lies in.</summary>
		public Selection get_SpatialSearch(double x, double y, short Relation, double Tolerance, short Flags)
		{
			List<Shape> found = new List<Shape>();
			foreach (Shape s in shapes.list)
			{
				double l, b, r, t;
				s.PageBox(out l, out b, out r, out t);
				// Only each shape's bounding box is tested, and any Relation other than 8 is
				// treated as the point lying inside that box; Visio tests the shapes' actual
				// geometry and tells apart the containing, contained, overlapping and touching
				// relations.
				bool inside = x >= l - Tolerance && x <= r + Tolerance && y >= b - Tolerance && y <= t + Tolerance;
				bool nearEdge = inside && (x <= l + Tolerance || x >= r - Tolerance || y <= b + Tolerance || y >= t - Tolerance);
				if (Relation == 8 ? nearEdge : inside) found.Add(s);
			}
			if ((Flags & 4) != 0) found.Reverse();
			return new Selection(found);
		}

		/// <summary>Writes a picture of the page (each shape's box and text); the extension names the format.</summary>
		public void Export(string FileName)
		{
			// The picture holds only each shape's box and text, while Visio renders the page's
			// full geometry, lines and fills.
			PagePicture.Export(this, FileName);
		}

		public stdole.IPictureDisp Picture
		{
			get { return PagePicture.ToPicture(PagePicture.Draw(shapes.list)); }
		}

	}

	/// <summary>The pages of a document, numbered from 1.</summary>
	public class Pages : IEnumerable
	{
		internal readonly Document document;
		internal readonly List<Page> list = new List<Page>();
		internal int lastId = -1;

		internal Pages(Document document) { this.document = document; }

		public Application Application { get { return document.Application; } }
		public Document Document { get { return document; } }
		public short Count { get { return (short)list.Count; } }
		[System.Runtime.CompilerServices.IndexerName("ItemAt")]
		public Page this[object NameOrIndex] { get { return get_Item(NameOrIndex); } }

		public Page get_Item(object NameOrIndex)
		{
			string name = NameOrIndex as string;
			if (name == null)
			{
				int i = Convert.ToInt32(NameOrIndex);
				if (i < 1 || i > list.Count) throw new COMException("Invalid page index " + i);
				return list[i - 1];
			}
			Page page = list.Find(p => p.Name == name) ?? list.Find(p => p.NameU == name);
			if (page == null) throw new COMException("Page not found: " + name);
			return page;
		}

		public Page get_ItemU(object NameUOrIndex)
		{
			string name = NameUOrIndex as string;
			if (name == null) return get_Item(NameUOrIndex);
			Page page = list.Find(p => p.NameU == name);
			if (page == null) throw new COMException("Page not found: " + name);
			return page;
		}

		/// <summary>Adds a page named Page-n at the end.</summary>
		public Page Add()
		{
			Page page = new Page(document) { id = ++lastId };
			int n = list.Count + 1;
			while (list.Exists(p => p.Name == "Page-" + n)) n++;
			page.Name = "Page-" + n;
			page.pageSheet.get_Cells("PageWidth").FormulaU = "8.5 in";
			page.pageSheet.get_Cells("PageHeight").FormulaU = "11 in";
			list.Add(page);
			return page;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Page>(list).GetEnumerator();
		}
	}

	/// <summary>A master: the shape template that Page.Drop copies.</summary>
	public class Master
	{
		internal Document document;
		internal int id;
		internal string name;
		internal string nameU;
		internal string uniqueId;
		internal string baseId;
		internal string prompt = "";
		internal Shapes shapes;
		internal int lastShapeId;

		internal Master(Document document)
		{
			this.document = document;
			shapes = new Shapes(this);
		}

		public Application Application { get { return document.Application; } }
		public Document Document { get { return document; } }
		public int ID { get { return id; } }
		public Shapes Shapes { get { return shapes; } }
		public string UniqueID { get { return uniqueId; } }
		public short OneD { get { return shapes.list.Count > 0 ? shapes.list[0].OneD : (short)0; } }

		public string Name { get { return name ?? nameU; } }
		public string NameU { get { return nameU ?? name; } }

		internal int NewShapeId()
		{
			return ++lastShapeId;
		}

		public void Delete()
		{
			document.masters.list.Remove(this);
		}
	}

	/// <summary>The masters of a document, numbered from 1.</summary>
	public class Masters : IEnumerable
	{
		internal readonly Document document;
		internal readonly List<Master> list = new List<Master>();
		internal int lastId = -1;

		internal Masters(Document document) { this.document = document; }

		public Application Application { get { return document.Application; } }
		public Document Document { get { return document; } }
		public short Count { get { return (short)list.Count; } }
		[System.Runtime.CompilerServices.IndexerName("ItemAt")]
		public Master this[object NameOrIndex] { get { return get_Item(NameOrIndex); } }

		public Master get_Item(object NameOrIndex)
		{
			string name = NameOrIndex as string;
			if (name == null)
			{
				int i = Convert.ToInt32(NameOrIndex);
				if (i < 1 || i > list.Count) throw new COMException("Invalid master index " + i);
				return list[i - 1];
			}
			Master m = list.Find(x => x.Name == name) ?? list.Find(x => x.NameU == name);
			if (m == null) throw new COMException("Object name not found: " + name);
			return m;
		}

		public Master get_ItemU(object NameUOrIndex)
		{
			string name = NameUOrIndex as string;
			if (name == null) return get_Item(NameUOrIndex);
			Master m = list.Find(x => x.NameU == name);
			if (m == null) throw new COMException("Object name not found: " + name);
			return m;
		}

		public void GetNames(out Array NameArray)
		{
			NameArray = list.ConvertAll(m => m.Name).ToArray();
		}

		public void GetNamesU(out Array NameArray)
		{
			NameArray = list.ConvertAll(m => m.NameU).ToArray();
		}

		internal Master NewMaster()
		{
			Master m = new Master(document) { id = ++lastId };
			list.Add(m);
			return m;
		}

		/// <summary>This document's copy of a master: the one with its UniqueID (or NameU), else a new copy.</summary>
		internal Master Import(Master from)
		{
			if (from.document == document) return from;
			Master m = list.Find(x => !string.IsNullOrEmpty(from.uniqueId) && x.uniqueId == from.uniqueId)
				?? list.Find(x => x.NameU == from.NameU);
			if (m != null) return m;
			m = NewMaster();
			m.name = from.name;
			m.nameU = from.nameU;
			m.uniqueId = from.uniqueId;
			m.baseId = from.baseId;
			m.prompt = from.prompt;
			foreach (Shape s in from.shapes.list)
			{
				m.shapes.list.Add(s.CloneTo(document, null, m, null, x => x.id));
			}
			foreach (Shape s in m.shapes.list)
			{
				foreach (Shape d in s.SelfAndDescendants()) m.lastShapeId = Math.Max(m.lastShapeId, d.id);
			}
			return m;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Master>(list).GetEnumerator();
		}
	}

	public class Font
	{
		private readonly Document document;
		internal Font(Document document, int id, string name) { this.document = document; ID = id; Name = name; }
		public Document Document { get { return document; } }
		public int ID { get; private set; }
		public string Name { get; private set; }
	}

	/// <summary>The document's fonts, numbered from 1; get_ItemFromID finds one by its ID (null when none has it).</summary>
	public class Fonts : IEnumerable
	{
		private readonly Document document;
		internal Fonts(Document document) { this.document = document; }
		public short Count { get { return (short)document.fonts.Count; } }
		[System.Runtime.CompilerServices.IndexerName("ItemAt")]
		public Font this[object NameOrIndex] { get { return get_Item(NameOrIndex); } }

		public Font get_Item(object NameOrIndex)
		{
			string name = NameOrIndex as string;
			// A name that no font has gives null in this stub, unlike Visio, which raises an
			// error.
			if (name != null) return document.fonts.Find(f => f.Name == name);
			// An index outside 1 to Count throws the list's ArgumentOutOfRangeException here
			// instead of a COMException.
			return document.fonts[Convert.ToInt32(NameOrIndex) - 1];
		}

		public Font get_ItemFromID(int nID)
		{
			return document.fonts.Find(f => f.ID == nID);
		}

		public IEnumerator GetEnumerator()
		{
			return document.fonts.GetEnumerator();
		}
	}

	public class Color
	{
		private readonly Document document;
		internal Color(Document document, int rgb)
		{
			this.document = document;
			Red = (short)((rgb >> 16) & 0xFF);
			Green = (short)((rgb >> 8) & 0xFF);
			Blue = (short)(rgb & 0xFF);
		}
		public Document Document { get { return document; } }
		public short Red { get; private set; }
		public short Green { get; private set; }
		public short Blue { get; private set; }
	}

	/// <summary>The document's colour table, numbered from 0 as the colour cells index it.</summary>
	public class Colors : IEnumerable
	{
		private readonly Document document;
		internal Colors(Document document) { this.document = document; }
		public short Count { get { return (short)document.colors.Count; } }

		public Color this[int Index]
		{
			get
			{
				if (Index < 0 || Index >= document.colors.Count) throw new COMException("Invalid colour index " + Index);
				return document.colors[Index];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return document.colors.GetEnumerator();
		}
	}
}
