// Stand-in for Microsoft Visio's interop (Microsoft.Office.Interop.Visio), which is not available here.
// Shapes (with groups), their cells, text, glue and connections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio
{
	public interface IVShape
	{
		int ID { get; }
	}

	public class Shape : IVShape
	{
		internal ShapeSheet sheet;
		internal int id;
		internal string name;
		internal string nameU;
		internal string text = "";
		internal short type = (short)VisShapeTypes.visTypeShape;
		internal Document document;
		internal Page page;				// the page holding the shape (null inside a master)
		internal Master ownerMaster;	// the master holding the shape (null on a page)
		internal Shape parent;			// the group holding the shape
		internal Master master;			// the master this shape is an instance of
		internal Shape masterShape;		// the master's shape this shape was made from
		internal Shapes shapes;

		internal Shape(Document document)
		{
			this.document = document;
			sheet = new ShapeSheet(this);
			shapes = new Shapes(this);
		}

		public Application Application { get { return document.Application; } }
		public Document Document { get { return document; } }
		public int ID { get { return id; } }
		public short Type { get { return type; } }
		public short OneD { get { return sheet.Row((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, false) != null ? (short)-1 : (short)0; } }
		public Shapes Shapes { get { return shapes; } }
		public Page ContainingPage { get { return page; } }
		public Shape ContainingShape { get { return parent ?? (page != null ? page.pageSheet : null); } }
		public Master Master { get { return master; } }
		public Shape MasterShape { get { return masterShape; } }
		public Characters Characters { get { return new Characters(this); } }

		public string Name { get { return name ?? NameU; } }
		public string NameU { get { return nameU ?? (type == (short)VisShapeTypes.visTypePage ? "ThePage" : type == (short)VisShapeTypes.visTypeDoc ? "TheDoc" : "Sheet." + id); } }

		public string NameID { get { return "Sheet." + id; } }

		public string Text
		{
			get { return text; }
			set { text = value ?? ""; }
		}

		#region Cells

		public Cell get_Cells(string localeSpecificCellName)
		{
			Cell cell = sheet.Cell(localeSpecificCellName, true);
			if (cell == null) throw new COMException("Unexpected end of file. No cell " + localeSpecificCellName + " in " + Name);
			return cell;
		}

		public Cell get_CellsU(string localeIndependentCellName)
		{
			return get_Cells(localeIndependentCellName);
		}

		public Cell get_CellsSRC(short Section, short Row, short Column)
		{
			SheetRow row = sheet.Row(Section, Row, false);
			if (row == null && (Section == (short)VisSectionIndices.visSectionObject || Section == (short)VisSectionIndices.visSectionCharacter) && SheetNames.AlwaysPresent(this, Section, Row))
			{
				row = sheet.Row(Section, Row, true);
			}
			if (row == null) throw new COMException("Unexpected end of file. No row " + Section + "," + Row + " in " + Name);
			return sheet.Cell(Section, Row, Column, true);
		}

		public short get_CellExists(string localeSpecificCellName, short fExistsLocally)
		{
			return sheet.Exists(localeSpecificCellName) ? (short)-1 : (short)0;
		}

		/// <summary>Cells["PinX"], as the interop's indexed property reads it.</summary>
		public CellsByName Cells { get { return new CellsByName(this); } }

		/// <summary>CellExists["PinX", flags], as the interop's indexed property reads it.</summary>
		public CellExistsByName CellExists { get { return new CellExistsByName(this); } }

		public short get_SectionExists(short Section, short fExistsLocally)
		{
			return sheet.Section(Section, false) != null ? (short)-1 : (short)0;
		}

		public short get_RowCount(short Section)
		{
			SheetSection sec = sheet.Section(Section, false);
			return sec == null ? (short)0 : (short)sec.rows.Count;
		}

		public Section get_Section(short Index)
		{
			SheetSection sec = sheet.Section(Index, false);
			if (sec == null) throw new COMException("Section " + Index + " does not exist in " + Name);
			return new Section(this, sec);
		}

		/// <summary>Adds an unnamed row before Row (or at the end); returns its index.</summary>
		public short AddRow(short Section, short Row, short RowTag)
		{
			SheetSection sec = sheet.Section(Section, true);
			int position = Row < 0 || Row > sec.rows.Count ? sec.rows.Count : Row;
			return sheet.NewRow(sec, position, null, RowTag).Index;
		}

		/// <summary>Adds a row named RowName at the end of the section; returns its index.</summary>
		public short AddNamedRow(short Section, string RowName, short RowTag)
		{
			SheetSection sec = sheet.Section(Section, true);
			if (sec.rows.Exists(x => string.Equals(x.Name, RowName, StringComparison.OrdinalIgnoreCase)))
			{
				throw new COMException("A row named " + RowName + " already exists in " + Name);
			}
			return sheet.NewRow(sec, sec.rows.Count, RowName, RowTag).Index;
		}

		public void DeleteRow(short Section, short Row)
		{
			SheetSection sec = sheet.Section(Section, false);
			SheetRow row = sec == null ? null : sec.Find(Row);
			if (row == null) throw new COMException("No row " + Section + "," + Row + " in " + Name);
			sec.rows.Remove(row);
		}

		#endregion

		#region Geometry

		// the page coordinates of the origin that this shape's PinX/PinY/BeginX... are measured from
		internal void Origin(out double x, out double y)
		{
			x = y = 0;
			if (parent != null)
			{
				double r, t;
				parent.PageBox(out x, out y, out r, out t);
			}
		}

		internal double Value(string cellName)
		{
			Cell cell = sheet.Cell(cellName, false);
			return cell == null ? 0 : cell.ResultIU;
		}

		/// <summary>Left, bottom, right, top of the shape in page coordinates (rotation left aside).</summary>
		internal void PageBox(out double left, out double bottom, out double right, out double top)
		{
			double ox, oy;
			Origin(out ox, out oy);
			if (OneD != 0)
			{
				double bx = Value("BeginX"), by = Value("BeginY"), ex = Value("EndX"), ey = Value("EndY");
				left = ox + Math.Min(bx, ex);
				right = ox + Math.Max(bx, ex);
				bottom = oy + Math.Min(by, ey);
				top = oy + Math.Max(by, ey);
				return;
			}
			left = ox + Value("PinX") - Value("LocPinX");
			bottom = oy + Value("PinY") - Value("LocPinY");
			right = left + Value("Width");
			top = bottom + Value("Height");
		}

		public void BoundingBox(short Flags, out double lpdLeft, out double lpdBottom, out double lpdRight, out double lpdTop)
		{
			PageBox(out lpdLeft, out lpdBottom, out lpdRight, out lpdTop);
			if ((Flags & (short)VisBoundingBoxArgs.visBBoxUprightWH) != 0)
			{
				lpdRight -= lpdLeft;
				lpdTop -= lpdBottom;
			}
		}

		// keeps a 1-D shape's pin, length and angle on the line from its begin to its end
		internal void LineFromEnds()
		{
			double bx = Value("BeginX"), by = Value("BeginY"), ex = Value("EndX"), ey = Value("EndY");
			get_Cells("PinX").ResultIU = (bx + ex) / 2;
			get_Cells("PinY").ResultIU = (by + ey) / 2;
			get_Cells("Width").ResultIU = Math.Sqrt((ex - bx) * (ex - bx) + (ey - by) * (ey - by));
			get_Cells("LocPinX").ResultIU = Value("Width") / 2;
			get_Cells("LocPinY").ResultIU = Value("Height") / 2;
			get_Cells("Angle").ResultIU = Math.Atan2(ey - by, ex - bx);
		}

		/// <summary>Moves the shape (its begin and end for a 1-D shape) so that its pin is at x, y.</summary>
		internal void MoveTo(double x, double y)
		{
			if (OneD != 0)
			{
				double dx = x - Value("PinX"), dy = y - Value("PinY");
				foreach (string end in new[] { "Begin", "End" })
				{
					get_Cells(end + "X").ResultIU = Value(end + "X") + dx;
					get_Cells(end + "Y").ResultIU = Value(end + "Y") + dy;
				}
				LineFromEnds();
				return;
			}
			get_Cells("PinX").ResultIU = x;
			get_Cells("PinY").ResultIU = y;
		}

		#endregion

		#region Glue and connections

		/// <summary>Glues this 1-D shape's begin or end (endCell) to a shape's connection point or, for
		/// any other cell, to the whole shape; records the Connect and moves the end there.</summary>
		internal void GlueEnd(Cell endCell, Cell target)
		{
			if (page == null || target.shape.page != page) throw new COMException("Shapes to glue must be on the same page.");
			if (endCell.Section != (short)VisSectionIndices.visSectionObject || endCell.Row != (short)VisRowIndices.visRowXForm1D)
			{
				throw new COMException("Only the begin or end of a 1-D shape can be glued.");
			}
			bool begin = endCell.Column <= (short)VisCellIndices.visBeginY;
			short fromPart = begin ? (short)VisFromParts.visBegin : (short)VisFromParts.visEnd;
			Shape to = target.shape;
			double l, b, r, t, x, y;
			to.PageBox(out l, out b, out r, out t);
			Connect connect = new Connect
			{
				FromSheet = this,
				ToSheet = to,
				FromPart = fromPart,
				FromCell = get_Cells(begin ? "BeginX" : "EndX"),
			};
			if (target.Section == (short)VisSectionIndices.visSectionConnectionPts)
			{
				connect.ToPart = (short)(VisToParts.visConnectionPoint + target.Row);
				connect.ToCell = to.get_CellsSRC(target.Section, target.Row, (short)VisCellIndices.visX);
				x = l + connect.ToCell.ResultIU;
				y = b + to.get_CellsSRC(target.Section, target.Row, (short)VisCellIndices.visY).ResultIU;
			}
			else
			{
				connect.ToPart = (short)VisToParts.visWholeShape;
				connect.ToCell = to.get_Cells("PinX");
				x = (l + r) / 2;
				y = (b + t) / 2;
			}
			page.connects.RemoveAll(c => c.FromSheet == this && c.FromPart == fromPart);
			page.connects.Add(connect);

			double ox, oy;
			Origin(out ox, out oy);
			get_Cells(begin ? "BeginX" : "EndX").ResultIU = x - ox;
			get_Cells(begin ? "BeginY" : "EndY").ResultIU = y - oy;
			LineFromEnds();
		}

		/// <summary>The connections this shape makes (its begin and end glued to other shapes).</summary>
		public Connects Connects
		{
			get { return new Connects(page == null ? new List<Connect>() : page.connects.FindAll(c => c.FromSheet == this)); }
		}

		/// <summary>The connections other shapes make to this shape.</summary>
		public Connects FromConnects
		{
			get { return new Connects(page == null ? new List<Connect>() : page.connects.FindAll(c => c.ToSheet == this)); }
		}

		/// <summary>Exchanges the begin and end of a 1-D shape, with their glue.</summary>
		public void SwapEnds()
		{
			if (OneD == 0) return;
			foreach (string axis in new[] { "X", "Y" })
			{
				Cell b = get_Cells("Begin" + axis), e = get_Cells("End" + axis);
				string f = b.FormulaU, v = b.fileValue;
				b.SetFile(e.FormulaU, e.fileValue);
				e.SetFile(f, v);
			}
			if (page != null)
			{
				foreach (Connect c in page.connects.FindAll(x => x.FromSheet == this))
				{
					bool begin = c.FromPart == (short)VisFromParts.visBegin;
					c.FromPart = begin ? (short)VisFromParts.visEnd : (short)VisFromParts.visBegin;
					c.FromCell = get_Cells(begin ? "EndX" : "BeginX");
				}
			}
			LineFromEnds();
		}

		#endregion

		internal IEnumerable<Shape> SelfAndDescendants()
		{
			yield return this;
			foreach (Shape child in shapes.list)
			{
				foreach (Shape s in child.SelfAndDescendants()) yield return s;
			}
		}

		internal Shapes ParentShapes
		{
			get { return parent != null ? parent.shapes : page != null ? page.shapes : ownerMaster != null ? ownerMaster.shapes : null; }
		}

		public void Delete()
		{
			if (ParentShapes != null) ParentShapes.list.Remove(this);
			if (page != null)
			{
				List<Shape> gone = new List<Shape>(SelfAndDescendants());
				page.connects.RemoveAll(c => gone.Contains(c.FromSheet) || gone.Contains(c.ToSheet));
				foreach (Window w in Application.windows.list)
				{
					w.selection.RemoveAll(x => gone.Contains(x));
				}
			}
		}

		public void SendToBack()
		{
			Shapes siblings = ParentShapes;
			if (siblings != null && siblings.list.Remove(this)) siblings.list.Insert(0, this);
		}

		/// <summary>A picture of the shape: its box and its text.</summary>
		public stdole.IPictureDisp Picture
		{
			get { return PagePicture.ToPicture(PagePicture.Draw(new List<Shape> { this })); }
		}

		/// <summary>A copy of this shape (its cells, text and member shapes) for another page, group or master.</summary>
		internal Shape CloneTo(Document doc, Page toPage, Master toMaster, Shape toParent, Func<Shape, int> newId)
		{
			Shape copy = new Shape(doc)
			{
				id = newId(this),
				type = type,
				text = text,
				page = toPage,
				ownerMaster = toMaster,
				parent = toParent,
				master = master,
				masterShape = masterShape,
			};
			copy.sheet.CopyFrom(sheet);
			foreach (Shape child in shapes.list)
			{
				copy.shapes.list.Add(child.CloneTo(doc, toPage, toMaster, copy, newId));
			}
			return copy;
		}
	}

	public class CellsByName
	{
		private readonly Shape shape;
		internal CellsByName(Shape shape) { this.shape = shape; }
		public Cell this[string localeSpecificCellName] { get { return shape.get_Cells(localeSpecificCellName); } }
	}

	public class CellExistsByName
	{
		private readonly Shape shape;
		internal CellExistsByName(Shape shape) { this.shape = shape; }
		public short this[string localeSpecificCellName, short fExistsLocally] { get { return shape.get_CellExists(localeSpecificCellName, fExistsLocally); } }
	}

	/// <summary>One section of a shape's cells.</summary>
	public class Section
	{
		private readonly Shape shape;
		private readonly SheetSection section;
		internal Section(Shape shape, SheetSection section) { this.shape = shape; this.section = section; }
	}

	public class Characters
	{
		private readonly Shape shape;
		internal Characters(Shape shape) { this.shape = shape; }
		public Shape Shape { get { return shape; } }
		public string Text { get { return shape.Text; } }
	}

	/// <summary>The shapes of a page, a group or a master, numbered from 1 in stacking order.</summary>
	public class Shapes : IEnumerable
	{
		internal readonly List<Shape> list = new List<Shape>();
		internal readonly object owner;

		internal Shapes(object owner) { this.owner = owner; }

		public short Count { get { return (short)list.Count; } }

		/// <summary>A shape by its 1-based position or by its name.</summary>
		public Shape this[object NameOrIndex]
		{
			get
			{
				string name = NameOrIndex as string;
				if (name == null)
				{
					int i = Convert.ToInt32(NameOrIndex);
					if (i < 1 || i > list.Count) throw new COMException("Invalid sheet identifier " + i);
					return list[i - 1];
				}
				Shape found = list.Find(s => s.Name == name) ?? list.Find(s => s.NameU == name);
				if (found == null) throw new COMException("Object name not found: " + name);
				return found;
			}
		}

		/// <summary>A shape by its ID, looked for in member shapes too.</summary>
		public Shape get_ItemFromID(int nID)
		{
			foreach (Shape s in list)
			{
				foreach (Shape d in s.SelfAndDescendants())
				{
					if (d.id == nID) return d;
				}
			}
			throw new COMException("Invalid sheet identifier " + nID);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Shape>(list).GetEnumerator();
		}
	}

	public class Connect
	{
		public Shape FromSheet { get; internal set; }
		public Shape ToSheet { get; internal set; }
		public short FromPart { get; internal set; }
		public short ToPart { get; internal set; }
		public Cell FromCell { get; internal set; }
		public Cell ToCell { get; internal set; }
	}

	/// <summary>Connections numbered from 1.</summary>
	public class Connects : IEnumerable
	{
		private readonly List<Connect> list;
		internal Connects(List<Connect> list) { this.list = list; }
		public short Count { get { return (short)list.Count; } }
		public Connect this[int Index]
		{
			get
			{
				if (Index < 1 || Index > list.Count) throw new COMException("Invalid connection index " + Index);
				return list[Index - 1];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
}
