// Stand-in for Microsoft Visio's interop (Microsoft.Office.Interop.Visio), which is not available here.
// Reads and writes documents in Visio's XML drawing format (VDX/VSX, Visio 2003 schema), the subset
// that this model holds. Drawings, stencils (.vss) and templates (.vst) all use it, whatever the
// extension. Elements read (namespace http://schemas.microsoft.com/visio/2003/core, or none):
//
//   VisioDocument
//     DocumentProperties > Title, Subject, Creator, Manager, Company, Category, Keywords, Desc
//     Colors > ColorEntry (IX, RGB="#RRGGBB")                      default: the 16 basic colours
//     FaceNames > FaceName (ID, Name)                              default: 1 Arial, 2 Times New Roman ...
//     DocumentSheet > cell sections (below)
//     Masters > Master (ID, Name, NameU, UniqueID, BaseID, Prompt) > Shapes > Shape ...
//     Pages > Page (ID, Name, NameU)
//       PageSheet > cell sections (PageProps > PageWidth, PageHeight; Prop; User)
//       Shapes > Shape (ID, Name, NameU, Type="Shape"|"Group", Master=master ID, MasterShape=shape ID in the master)
//         cell sections, Text (its text content), Shapes (the members of a group)
//       Connects > Connect (FromSheet, FromCell, FromPart, ToSheet, ToCell, ToPart)
//
//   Cell sections:
//     XForm > PinX, PinY, Width, Height, LocPinX, LocPinY, Angle
//     XForm1D > BeginX, BeginY, EndX, EndY                         (present = a 1-D shape)
//     Line > LineWeight, LineColor, LinePattern, BeginArrow, EndArrow
//     Fill > FillForegnd, FillBkgnd, FillPattern
//     Protection > LockWidth, LockHeight, LockAspect, LockMoveX, LockMoveY, LockRotate, LockDelete,
//                  LockSelect, LockFormat, LockTextEdit, LockCrop
//     Misc > GlueType, Comment
//     Char (IX) > Font, Color, Style, Size
//     Connection (IX) > X, Y                                       (Connections.X1 is IX 0)
//     Prop (NameU or Name) > Value, Prompt, Label, Format, SortKey, Type, Invisible, Verify, LangID, Calendar
//     User (NameU or Name) > Value, Prompt
//
//   A cell carries its formula in attribute F and its value as text: <PinX F="2 in">2</PinX>,
//   <Label F="&quot;Cost&quot;">Cost</Label>. Without F (or with F="Inh"), the value is the formula:
//   a number in inches, or a string when Unit="STR". Formulas computed here: numbers with units (in,
//   mm, cm, m, ft, pt, deg, rad), quoted strings, the shape's own cells by name, + - * / &, GUARD(),
//   DATEVALUE(), TRUE, FALSE; for any other formula the value text is the result. An instance of a
//   master takes the master shape's cells and text that it does not list itself. A master without a
//   UniqueID gets a new one. Everything else in a file is left aside.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Visio
{
	internal static class VdxFile
	{
		internal static readonly XNamespace Ns = "http://schemas.microsoft.com/visio/2003/core";

		#region Reading

		static IEnumerable<XElement> Children(XElement e, string name)
		{
			foreach (XElement c in e.Elements())
			{
				if (c.Name.LocalName == name) yield return c;
			}
		}

		static XElement Child(XElement e, string name)
		{
			foreach (XElement c in Children(e, name)) return c;
			return null;
		}

		static string Attr(XElement e, string name)
		{
			XAttribute a = e.Attribute(name);
			return a == null ? null : a.Value;
		}

		static int IntAttr(XElement e, string name, int fallback)
		{
			int i;
			return int.TryParse(Attr(e, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : fallback;
		}

		internal static void Read(Document doc, string path)
		{
			XElement root = XDocument.Load(path).Root;
			if (root == null || root.Name.LocalName != "VisioDocument") throw new FormatException(path + " is not a Visio XML document.");

			XElement props = Child(root, "DocumentProperties");
			if (props != null)
			{
				foreach (XElement p in props.Elements()) doc.properties[p.Name.LocalName] = p.Value;
			}
			XElement colors = Child(root, "Colors");
			XElement faces = Child(root, "FaceNames");
			if (colors == null || faces == null) doc.DefaultContent();
			if (colors != null)
			{
				doc.colors.Clear();
				foreach (XElement c in Children(colors, "ColorEntry"))
				{
					doc.colors.Add(new Color(doc, int.Parse(Attr(c, "RGB").TrimStart('#'), NumberStyles.HexNumber)));
				}
			}
			if (faces != null)
			{
				doc.fonts.Clear();
				foreach (XElement f in Children(faces, "FaceName")) doc.fonts.Add(new Font(doc, IntAttr(f, "ID", 0), Attr(f, "Name")));
			}
			XElement docSheet = Child(root, "DocumentSheet");
			if (docSheet != null) ReadCells(doc.documentSheet, docSheet);

			XElement masters = Child(root, "Masters");
			if (masters != null)
			{
				foreach (XElement m in Children(masters, "Master"))
				{
					Master master = new Master(doc)
					{
						id = IntAttr(m, "ID", doc.masters.lastId + 1),
						name = Attr(m, "Name"),
						nameU = Attr(m, "NameU"),
						uniqueId = Attr(m, "UniqueID") ?? "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}",
						baseId = Attr(m, "BaseID"),
						prompt = Attr(m, "Prompt") ?? "",
					};
					doc.masters.list.Add(master);
					doc.masters.lastId = Math.Max(doc.masters.lastId, master.id);
					XElement shapes = Child(m, "Shapes");
					if (shapes != null) ReadShapes(doc, null, master, null, master.shapes, shapes);
					foreach (Shape s in master.shapes.list)
					{
						foreach (Shape d in s.SelfAndDescendants()) master.lastShapeId = Math.Max(master.lastShapeId, d.id);
					}
				}
			}

			XElement pages = Child(root, "Pages");
			if (pages != null)
			{
				foreach (XElement p in Children(pages, "Page"))
				{
					Page page = new Page(doc)
					{
						id = IntAttr(p, "ID", doc.pages.lastId + 1),
						name = Attr(p, "Name"),
						nameU = Attr(p, "NameU"),
					};
					doc.pages.list.Add(page);
					doc.pages.lastId = Math.Max(doc.pages.lastId, page.id);
					XElement pageSheet = Child(p, "PageSheet");
					if (pageSheet != null) ReadCells(page.pageSheet, pageSheet);
					XElement shapes = Child(p, "Shapes");
					if (shapes != null) ReadShapes(doc, page, null, null, page.shapes, shapes);
					foreach (Shape s in page.shapes.list)
					{
						foreach (Shape d in s.SelfAndDescendants()) page.lastShapeId = Math.Max(page.lastShapeId, d.id);
					}
					XElement connects = Child(p, "Connects");
					if (connects == null) continue;
					foreach (XElement c in Children(connects, "Connect"))
					{
						Shape from = page.shapes.get_ItemFromID(IntAttr(c, "FromSheet", 0));
						Shape to = page.shapes.get_ItemFromID(IntAttr(c, "ToSheet", 0));
						page.connects.Add(new Connect
						{
							FromSheet = from,
							ToSheet = to,
							FromPart = (short)IntAttr(c, "FromPart", 0),
							ToPart = (short)IntAttr(c, "ToPart", 0),
							FromCell = Attr(c, "FromCell") == null ? null : from.get_Cells(Attr(c, "FromCell")),
							ToCell = Attr(c, "ToCell") == null ? null : to.get_Cells(Attr(c, "ToCell")),
						});
					}
				}
			}
		}

		static void ReadShapes(Document doc, Page page, Master ownerMaster, Shape parent, Shapes into, XElement shapesElement)
		{
			foreach (XElement e in Children(shapesElement, "Shape"))
			{
				Shape s = new Shape(doc)
				{
					id = IntAttr(e, "ID", 0),
					name = Attr(e, "Name"),
					nameU = Attr(e, "NameU"),
					page = page,
					ownerMaster = ownerMaster,
					parent = parent,
				};
				into.list.Add(s);
				string master = Attr(e, "Master");
				s.master = master != null ? doc.masters.list.Find(m => m.id == int.Parse(master, CultureInfo.InvariantCulture)) : parent == null ? null : parent.master;
				if (s.master != null)
				{
					string masterShape = Attr(e, "MasterShape");
					if (masterShape != null) s.masterShape = s.master.shapes.get_ItemFromID(int.Parse(masterShape, CultureInfo.InvariantCulture));
					else if (master != null && s.master.shapes.list.Count > 0) s.masterShape = s.master.shapes.list[0];
				}
				ReadCells(s, e);
				XElement text = Child(e, "Text");
				if (text != null) s.text = text.Value;
				if (s.masterShape != null)
				{
					s.sheet.Inherit(s.masterShape.sheet);
					if (text == null) s.text = s.masterShape.text;
				}
				XElement children = Child(e, "Shapes");
				if (children != null) ReadShapes(doc, page, ownerMaster, s, s.shapes, children);
				switch (Attr(e, "Type"))
				{
					case "Group": s.type = (short)VisShapeTypes.visTypeGroup; break;
					case "Shape": s.type = (short)VisShapeTypes.visTypeShape; break;
					default: s.type = s.shapes.list.Count > 0 ? (short)VisShapeTypes.visTypeGroup : (short)VisShapeTypes.visTypeShape; break;
				}
			}
		}

		static void ReadCells(Shape s, XElement sheet)
		{
			foreach (XElement section in sheet.Elements())
			{
				string name = section.Name.LocalName;
				object[] fixedRow = Array.Find(SheetNames.FixedRows, r => (string)r[0] == name);
				if (fixedRow != null)
				{
					ReadRow(s, (short)VisSectionIndices.visSectionObject, (short)(VisRowIndices)fixedRow[1], (string[])fixedRow[2], section);
					continue;
				}
				short index;
				switch (name)
				{
					case "Char": index = (short)VisSectionIndices.visSectionCharacter; break;
					case "Connection": index = (short)VisSectionIndices.visSectionConnectionPts; break;
					case "Prop": index = (short)VisSectionIndices.visSectionProp; break;
					case "User": index = (short)VisSectionIndices.visSectionUser; break;
					default: continue;
				}
				SheetSection sec = s.sheet.Section(index, true);
				short row;
				if (name == "Prop" || name == "User")
				{
					row = s.sheet.NewRow(sec, sec.rows.Count, Attr(section, "NameU") ?? Attr(section, "Name"), 0).Index;
				}
				else
				{
					row = (short)IntAttr(section, "IX", sec.rows.Count);
				}
				ReadRow(s, index, row, SheetNames.NamedCells(index), section);
			}
		}

		static void ReadRow(Shape s, short section, short row, string[] cellNames, XElement rowElement)
		{
			s.sheet.Row(section, row, true);
			foreach (XElement c in rowElement.Elements())
			{
				int column = Array.FindIndex(cellNames, x => x == c.Name.LocalName);
				if (column < 0) continue;
				string f = Attr(c, "F");
				string value = c.Value;
				if (f == null || f == "Inh" || f == "No Formula")
				{
					f = Attr(c, "Unit") == "STR" ? FormulaValue.Quote(value) : value;
				}
				s.sheet.Cell(section, row, (short)column, true).SetFile(f, value);
			}
		}

		#endregion

		#region Writing

		internal static void Write(Document doc, string path)
		{
			XElement root = new XElement(Ns + "VisioDocument");
			XElement props = new XElement(Ns + "DocumentProperties");
			foreach (string p in new[] { "Title", "Subject", "Creator", "Manager", "Company", "Category", "Keywords", "Desc" })
			{
				string v;
				if (doc.properties.TryGetValue(p, out v)) props.Add(new XElement(Ns + p, v));
			}
			root.Add(props);
			XElement colors = new XElement(Ns + "Colors");
			for (int i = 0; i < doc.colors.Count; i++)
			{
				Color c = doc.colors[i];
				colors.Add(new XElement(Ns + "ColorEntry", new XAttribute("IX", i), new XAttribute("RGB", string.Format("#{0:X2}{1:X2}{2:X2}", c.Red, c.Green, c.Blue))));
			}
			root.Add(colors);
			XElement faces = new XElement(Ns + "FaceNames");
			foreach (Font f in doc.fonts) faces.Add(new XElement(Ns + "FaceName", new XAttribute("ID", f.ID), new XAttribute("Name", f.Name)));
			root.Add(faces);
			root.Add(WriteCells(new XElement(Ns + "DocumentSheet"), doc.documentSheet));

			XElement masters = new XElement(Ns + "Masters");
			foreach (Master m in doc.masters.list)
			{
				XElement me = new XElement(Ns + "Master", new XAttribute("ID", m.id));
				if (m.nameU != null) me.Add(new XAttribute("NameU", m.nameU));
				if (m.name != null) me.Add(new XAttribute("Name", m.name));
				if (m.uniqueId != null) me.Add(new XAttribute("UniqueID", m.uniqueId));
				if (m.baseId != null) me.Add(new XAttribute("BaseID", m.baseId));
				me.Add(new XAttribute("Prompt", m.prompt));
				me.Add(WriteShapes(m.shapes));
				masters.Add(me);
			}
			root.Add(masters);

			XElement pages = new XElement(Ns + "Pages");
			foreach (Page p in doc.pages.list)
			{
				XElement pe = new XElement(Ns + "Page", new XAttribute("ID", p.id));
				if (p.nameU != null) pe.Add(new XAttribute("NameU", p.nameU));
				if (p.name != null) pe.Add(new XAttribute("Name", p.name));
				pe.Add(WriteCells(new XElement(Ns + "PageSheet"), p.pageSheet));
				pe.Add(WriteShapes(p.shapes));
				XElement connects = new XElement(Ns + "Connects");
				foreach (Connect c in p.connects)
				{
					XElement ce = new XElement(Ns + "Connect", new XAttribute("FromSheet", c.FromSheet.id));
					if (c.FromCell != null) ce.Add(new XAttribute("FromCell", c.FromCell.Name));
					ce.Add(new XAttribute("FromPart", c.FromPart), new XAttribute("ToSheet", c.ToSheet.id));
					if (c.ToCell != null) ce.Add(new XAttribute("ToCell", c.ToCell.Name));
					ce.Add(new XAttribute("ToPart", c.ToPart));
					connects.Add(ce);
				}
				pe.Add(connects);
				pages.Add(pe);
			}
			root.Add(pages);

			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
			using (XmlWriter w = XmlWriter.Create(path, settings))
			{
				new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(w);
			}
		}

		static XElement WriteShapes(Shapes shapes)
		{
			XElement list = new XElement(Ns + "Shapes");
			foreach (Shape s in shapes.list)
			{
				XElement e = new XElement(Ns + "Shape", new XAttribute("ID", s.id));
				if (s.nameU != null) e.Add(new XAttribute("NameU", s.nameU));
				if (s.name != null) e.Add(new XAttribute("Name", s.name));
				e.Add(new XAttribute("Type", s.type == (short)VisShapeTypes.visTypeGroup ? "Group" : "Shape"));
				if (s.master != null && (s.parent == null || s.parent.master != s.master)) e.Add(new XAttribute("Master", s.master.id));
				if (s.masterShape != null) e.Add(new XAttribute("MasterShape", s.masterShape.id));
				WriteCells(e, s);
				e.Add(new XElement(Ns + "Text", s.text));
				if (s.shapes.list.Count > 0) e.Add(WriteShapes(s.shapes));
				list.Add(e);
			}
			return list;
		}

		static XElement WriteCells(XElement e, Shape s)
		{
			foreach (SheetSection sec in s.sheet.sections.Values)
			{
				string[] cellNames = SheetNames.NamedCells(sec.index);
				foreach (SheetRow row in sec.rows)
				{
					XElement re;
					switch (sec.index)
					{
						case (short)VisSectionIndices.visSectionObject:
							object[] fixedRow = Array.Find(SheetNames.FixedRows, r => (short)(VisRowIndices)r[1] == row.fixedIndex);
							if (fixedRow == null) continue;
							re = new XElement(Ns + (string)fixedRow[0]);
							cellNames = (string[])fixedRow[2];
							break;
						case (short)VisSectionIndices.visSectionCharacter:
							re = new XElement(Ns + "Char", new XAttribute("IX", row.Index));
							break;
						case (short)VisSectionIndices.visSectionConnectionPts:
							re = new XElement(Ns + "Connection", new XAttribute("IX", row.Index));
							break;
						case (short)VisSectionIndices.visSectionProp:
							re = new XElement(Ns + "Prop", new XAttribute("NameU", row.Name));
							break;
						case (short)VisSectionIndices.visSectionUser:
							re = new XElement(Ns + "User", new XAttribute("NameU", row.Name));
							break;
						default:
							continue;
					}
					foreach (Cell c in row.cells.Values)
					{
						if (c.column >= cellNames.Length || cellNames[c.column] == null || c.FormulaU.Length == 0 && c.fileValue == null) continue;
						XElement ce = new XElement(Ns + cellNames[c.column], new XAttribute("F", c.FormulaU));
						try
						{
							FormulaValue v = c.Evaluate();
							if (v.Kind == 's') ce.Add(new XAttribute("Unit", "STR"), v.Str);
							else ce.Add(FormulaValue.Number(v.Num));
						}
						catch (Exception)
						{
						}
						re.Add(ce);
					}
					e.Add(re);
				}
			}
			return e;
		}

		#endregion
	}
}
