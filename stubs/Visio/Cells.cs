// Stand-in for Microsoft Visio's interop (Microsoft.Office.Interop.Visio), which is not available here.
// The ShapeSheet: sections > rows > cells, reached by name ("PinX", "Prop.Cost", "Prop.Cost.Label",
// "User.Kind", "Connections.X1", "Char.Font" ...) and by index (section, row, column) alike.
// A cell keeps its formula; its results are computed from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Visio
{
	public class Cell
	{
		internal Shape shape;
		internal SheetRow row;
		internal short column;
		private string formula = "";
		// the value written beside the formula in a file: used when the formula cannot be computed here
		internal string fileValue;

		internal Cell(Shape shape, SheetRow row, short column)
		{
			this.shape = shape;
			this.row = row;
			this.column = column;
		}

		public Shape Shape { get { return shape; } }
		public short Section { get { return row.section.index; } }
		public short Row { get { return row.Index; } }
		public short Column { get { return column; } }
		public string Name { get { return SheetNames.CellName(this); } }
		public string RowNameU { get { return row.Name; } }

		public string Formula
		{
			get { return formula; }
			// Any text is stored as given, apart from a leading = being dropped, so setting never
			// fails here; a formula that cannot be parsed only fails once a result is read,
			// whereas Visio raises an error when such a formula is set.
			set
			{
				string f = (value ?? "").Trim();
				if (f.StartsWith("=")) f = f.Substring(1).Trim();
				formula = f;
				fileValue = null;
			}
		}
		public string FormulaU { get { return Formula; } set { Formula = value; } }

		public double ResultIU
		{
			get { return Evaluate().Num; }
			set { Formula = FormulaValue.Number(value); }
		}

		public double get_Result(object units)
		{
			return FormulaValue.ToUnits(Evaluate(), units);
		}

		public string get_ResultStr(object units)
		{
			return FormulaValue.ToText(Evaluate(), units);
		}

		public int get_ResultInt(object units, short fRound)
		{
			double d = get_Result(units);
			return fRound == 0 ? (int)Math.Truncate(d) : (int)Math.Round(d, MidpointRounding.AwayFromZero);
		}

		/// <summary>Glues a 1-D shape's begin or end (this cell) to another shape's cell.</summary>
		public void GlueTo(Cell cellObject)
		{
			shape.GlueEnd(this, cellObject);
		}

		internal FormulaValue Evaluate()
		{
			return FormulaValue.Evaluate(this, formula, fileValue, 0);
		}

		internal FormulaValue Evaluate(int depth)
		{
			return FormulaValue.Evaluate(this, formula, fileValue, depth);
		}

		internal void SetFile(string f, string value)
		{
			formula = f ?? "";
			fileValue = value;
		}
	}

	internal class SheetSection
	{
		internal short index;
		internal List<SheetRow> rows = new List<SheetRow>();
		internal SheetSection(short index) { this.index = index; }

		// the Object section holds fixed rows (XForm, Line ...); the others keep their rows in order
		internal bool IsFixed { get { return index == (short)VisSectionIndices.visSectionObject; } }

		internal SheetRow Find(short r)
		{
			if (IsFixed) return rows.Find(x => x.fixedIndex == r);
			return r >= 0 && r < rows.Count ? rows[r] : null;
		}
	}

	internal class SheetRow
	{
		internal SheetSection section;
		internal short fixedIndex;
		internal string Name;
		internal short Tag;
		internal SortedDictionary<short, Cell> cells = new SortedDictionary<short, Cell>();

		internal short Index { get { return section.IsFixed ? fixedIndex : (short)section.rows.IndexOf(this); } }
	}

	/// <summary>The cells of one shape, page or document.</summary>
	internal class ShapeSheet
	{
		internal Shape owner;
		internal string text;	// a copy's shape text (undo)
		internal SortedDictionary<short, SheetSection> sections = new SortedDictionary<short, SheetSection>();

		internal ShapeSheet(Shape owner) { this.owner = owner; }

		internal SheetSection Section(short s, bool create)
		{
			SheetSection sec;
			if (!sections.TryGetValue(s, out sec) && create)
			{
				sec = new SheetSection(s);
				sections[s] = sec;
			}
			return sec;
		}

		internal SheetRow Row(short s, short r, bool create)
		{
			SheetSection sec = Section(s, create);
			if (sec == null) return null;
			SheetRow row = sec.Find(r);
			if (row == null && create)
			{
				if (sec.IsFixed)
				{
					row = new SheetRow { section = sec, fixedIndex = r };
					sec.rows.Add(row);
				}
				else
				{
					while (sec.rows.Count <= r) row = NewRow(sec, sec.rows.Count, null, 0);
				}
			}
			return row;
		}

		internal SheetRow NewRow(SheetSection sec, int position, string name, short tag)
		{
			SheetRow row = new SheetRow { section = sec, Name = name, Tag = tag };
			sec.rows.Insert(position, row);
			if (row.Name == null)
			{
				// unnamed rows are reached as Row_1, Row_2 ... like Visio does
				int n = position + 1;
				while (sec.rows.Exists(x => x != row && x.Name == "Row_" + n)) n++;
				row.Name = "Row_" + n;
			}
			return row;
		}

		internal Cell Cell(short s, short r, short c, bool create)
		{
			SheetRow row = Row(s, r, create);
			if (row == null) return null;
			Cell cell;
			string defaultFormula = DefaultFormula(s, r, c);
			if (!row.cells.TryGetValue(c, out cell) && (create || defaultFormula != null))
			{
				cell = new Cell(owner, row, c);
				cell.Formula = defaultFormula;
				row.cells[c] = cell;
			}
			return cell;
		}

		// the formula a shape's cell has when neither the shape nor its master sets it: like Visio,
		// the local pin sits at the middle of the shape
		static string DefaultFormula(short s, short r, short c)
		{
			if (s != (short)VisSectionIndices.visSectionObject || r != (short)VisRowIndices.visRowXFormOut) return null;
			if (c == (short)VisCellIndices.visXFormLocPinX) return "Width*0.5";
			if (c == (short)VisCellIndices.visXFormLocPinY) return "Height*0.5";
			return null;
		}

		internal Cell Cell(string name, bool create)
		{
			short s, c;
			string rowName;
			short r;
			if (!SheetNames.Parse(name, out s, out r, out rowName, out c)) return null;
			if (rowName == null)
			{
				if (Row(s, r, false) == null && !SheetNames.AlwaysPresent(owner, s, r)) return null;
				return Cell(s, r, c, create);
			}
			SheetRow row = NamedRow(s, rowName);
			if (row == null) return null;
			Cell cell;
			if (!row.cells.TryGetValue(c, out cell) && create)
			{
				cell = new Cell(owner, row, c);
				row.cells[c] = cell;
			}
			return cell;
		}

		internal SheetRow NamedRow(short s, string rowName)
		{
			SheetSection sec = Section(s, false);
			return sec == null ? null : sec.rows.Find(x => string.Equals(x.Name, rowName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Whether the shape has the cell (one of its fixed cells, or one in a row it holds).</summary>
		internal bool Exists(string name)
		{
			short s, r, c;
			string rowName;
			if (!SheetNames.Parse(name, out s, out r, out rowName, out c)) return false;
			if (rowName == null) return Row(s, r, false) != null || SheetNames.AlwaysPresent(owner, s, r);
			return NamedRow(s, rowName) != null;
		}

		internal void CopyFrom(ShapeSheet other)
		{
			CopyFrom(other, false);
		}

		// the master shape's cells that this sheet does not hold itself
		internal void Inherit(ShapeSheet master)
		{
			CopyFrom(master, true);
		}

		private void CopyFrom(ShapeSheet other, bool onlyMissing)
		{
			foreach (SheetSection sec in other.sections.Values)
			{
				SheetSection mine = Section(sec.index, true);
				foreach (SheetRow row in sec.rows)
				{
					SheetRow copy = sec.IsFixed ? Row(sec.index, row.fixedIndex, true)
						: (mine.rows.Find(x => x.Name == row.Name) ?? NewRow(mine, mine.rows.Count, row.Name, row.Tag));
					foreach (Cell cell in row.cells.Values)
					{
						Cell target;
						if (!copy.cells.TryGetValue(cell.column, out target))
						{
							target = new Cell(owner, copy, cell.column);
							copy.cells[cell.column] = target;
						}
						else if (onlyMissing)
						{
							continue;
						}
						target.SetFile(cell.FormulaU, cell.fileValue);
					}
				}
			}
		}
	}

	/// <summary>The names of the cells, and where each lives (section, row, column).</summary>
	internal static class SheetNames
	{
		// XML element of the row in the drawing file, its row index, and its cells
		internal static readonly object[][] FixedRows =
		{
			new object[] { "XForm", VisRowIndices.visRowXFormOut, new[] { "PinX", "PinY", "Width", "Height", "LocPinX", "LocPinY", "Angle" } },
			new object[] { "XForm1D", VisRowIndices.visRowXForm1D, new[] { "BeginX", "BeginY", "EndX", "EndY" } },
			new object[] { "PageProps", VisRowIndices.visRowPage, new[] { "PageWidth", "PageHeight" } },
			new object[] { "Line", VisRowIndices.visRowLine, new[] { "LineWeight", "LineColor", "LinePattern", null, null, "BeginArrow", "EndArrow" } },
			new object[] { "Fill", VisRowIndices.visRowFill, new[] { "FillForegnd", "FillBkgnd", "FillPattern" } },
			new object[] { "Protection", VisRowIndices.visRowLock, new[] { "LockWidth", "LockHeight", "LockAspect", "LockMoveX", "LockMoveY", "LockRotate", null, null, "LockDelete", "LockSelect", "LockFormat", null, "LockTextEdit", null, "LockCrop" } },
			new object[] { "Misc", VisRowIndices.visRowMisc, new[] { null, null, null, null, null, null, null, null, "GlueType", null, null, null, null, "Comment" } },
		};

		internal static readonly string[] CharCells = { "Font", "Color", "Style", null, null, null, null, "Size" };
		internal static readonly string[] PropCells = { "Value", "Prompt", "Label", "Format", "SortKey", "Type", "Invisible", "Verify", "LangID", "Calendar" };
		internal static readonly string[] UserCells = { "Value", "Prompt" };
		internal static readonly string[] ConnectionCells = { "X", "Y" };

		internal static string[] NamedCells(short section)
		{
			switch (section)
			{
				case (short)VisSectionIndices.visSectionProp: return PropCells;
				case (short)VisSectionIndices.visSectionUser: return UserCells;
				case (short)VisSectionIndices.visSectionConnectionPts: return ConnectionCells;
				case (short)VisSectionIndices.visSectionCharacter: return CharCells;
			}
			return null;
		}

		// XForm, Line, Fill, Protection, Misc exist on every shape; XForm1D only on 1-D shapes, PageProps on pages
		internal static bool AlwaysPresent(Shape owner, short s, short r)
		{
			if (s == (short)VisSectionIndices.visSectionCharacter) return true;
			if (s != (short)VisSectionIndices.visSectionObject) return false;
			if (r == (short)VisRowIndices.visRowXForm1D) return owner.OneD != 0;
			if (r == (short)VisRowIndices.visRowPage) return owner.Type == (short)VisShapeTypes.visTypePage;
			return true;
		}

		internal static bool Parse(string name, out short s, out short r, out string rowName, out short c)
		{
			s = r = c = 0;
			rowName = null;
			if (string.IsNullOrEmpty(name)) return false;
			foreach (object[] fixedRow in FixedRows)
			{
				int i = Array.FindIndex((string[])fixedRow[2], x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
				if (i >= 0)
				{
					s = (short)VisSectionIndices.visSectionObject;
					r = (short)(VisRowIndices)fixedRow[1];
					c = (short)i;
					return true;
				}
			}
			int dot = name.IndexOf('.');
			if (dot < 0) return false;
			string prefix = name.Substring(0, dot);
			string rest = name.Substring(dot + 1);
			if (prefix.Equals("Char", StringComparison.OrdinalIgnoreCase))
			{
				s = (short)VisSectionIndices.visSectionCharacter;
				c = (short)Array.FindIndex(CharCells, x => string.Equals(x, rest, StringComparison.OrdinalIgnoreCase));
				return c >= 0;
			}
			if (prefix.Equals("Connections", StringComparison.OrdinalIgnoreCase))
			{
				// Connections.X1 is the X cell of the first row
				int n;
				s = (short)VisSectionIndices.visSectionConnectionPts;
				c = (short)Array.FindIndex(ConnectionCells, x => rest.StartsWith(x, StringComparison.OrdinalIgnoreCase));
				if (c < 0 || !int.TryParse(rest.Substring(1), out n) || n < 1) return false;
				r = (short)(n - 1);
				return true;
			}
			if (prefix.Equals("Prop", StringComparison.OrdinalIgnoreCase)) s = (short)VisSectionIndices.visSectionProp;
			else if (prefix.Equals("User", StringComparison.OrdinalIgnoreCase)) s = (short)VisSectionIndices.visSectionUser;
			else return false;
			string[] cells = NamedCells(s);
			int dot2 = rest.IndexOf('.');
			rowName = dot2 < 0 ? rest : rest.Substring(0, dot2);
			c = dot2 < 0 ? (short)0 : (short)Array.FindIndex(cells, x => string.Equals(x, rest.Substring(dot2 + 1), StringComparison.OrdinalIgnoreCase));
			return c >= 0 && rowName.Length > 0;
		}

		internal static string CellName(Cell cell)
		{
			short s = cell.Section;
			if (s == (short)VisSectionIndices.visSectionObject)
			{
				foreach (object[] fixedRow in FixedRows)
				{
					string[] names = (string[])fixedRow[2];
					if ((short)(VisRowIndices)fixedRow[1] == cell.row.fixedIndex && cell.column < names.Length) return names[cell.column];
				}
				return null;
			}
			string[] cells = NamedCells(s);
			string cellName = cells != null && cell.column < cells.Length ? cells[cell.column] : null;
			switch (s)
			{
				case (short)VisSectionIndices.visSectionCharacter: return "Char." + cellName;
				case (short)VisSectionIndices.visSectionConnectionPts: return "Connections." + cellName + (cell.Row + 1);
				case (short)VisSectionIndices.visSectionProp:
				case (short)VisSectionIndices.visSectionUser:
					string prefix = s == (short)VisSectionIndices.visSectionProp ? "Prop." : "User.";
					return prefix + cell.row.Name + (cell.column == 0 ? "" : "." + cellName);
			}
			return null;
		}
	}

	/// <summary>A computed result: a number (inches for lengths, radians for angles, days for dates) or a string.</summary>
	internal class FormulaValue
	{
		internal double Num;
		internal string Str;
		internal char Kind;	// 'n' number, 'l' length, 'a' angle, 'd' date, 'b' boolean, 's' string

		internal static FormulaValue Evaluate(Cell cell, string formula, string fileValue, int depth)
		{
			if (formula.Length == 0 && fileValue == null) return new FormulaValue { Str = "", Kind = 's' };
			try
			{
				if (depth > 50) throw new FormatException("circular reference");
				Parser p = new Parser { text = formula, cell = cell, depth = depth };
				FormulaValue v = p.Expression();
				p.Skip();
				if (p.pos != formula.Length) throw new FormatException(formula);
				return v;
			}
			catch (Exception)
			{
				if (fileValue == null) throw new COMException("#NAME? " + formula);
				double d;
				if (double.TryParse(fileValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new FormulaValue { Num = d, Kind = 'n' };
				return new FormulaValue { Str = fileValue, Kind = 's' };
			}
		}

		internal static string Number(double d)
		{
			return d.ToString("R", CultureInfo.InvariantCulture);
		}

		internal static string Quote(string s)
		{
			return "\"" + (s ?? "").Replace("\"", "\"\"") + "\"";
		}

		// inches per unit, or radians per unit for angles
		static double Factor(object units, out char kind)
		{
			kind = 'l';
			string u = units as string;
			short code = units is string || units == null ? (short)0 : Convert.ToInt16(units);
			if (u != null) u = u.Trim().TrimEnd('.').ToLowerInvariant();
			if (code == (short)VisUnitCodes.visInches || u == "in" || u == "inch" || u == "inches" || u == "\"") return 1;
			if (code == (short)VisUnitCodes.visFeet || u == "ft" || u == "feet" || u == "'") return 12;
			if (code == (short)VisUnitCodes.visMillimeters || u == "mm") return 1 / 25.4;
			if (code == (short)VisUnitCodes.visCentimeters || u == "cm") return 1 / 2.54;
			if (code == (short)VisUnitCodes.visMeters || u == "m") return 1 / 0.0254;
			if (u == "pt") return 1 / 72.0;
			kind = 'a';
			if (code == (short)VisUnitCodes.visDegrees || u == "deg") return Math.PI / 180;
			if (code == (short)VisUnitCodes.visRadians || u == "rad") return 1;
			kind = 'n';
			return 1;
		}

		internal static double ToUnits(FormulaValue v, object units)
		{
			if (v.Kind == 's')
			{
				double d;
				return double.TryParse(v.Str, NumberStyles.Float, CultureInfo.CurrentCulture, out d) ? d : 0;
			}
			char kind;
			double f = Factor(units, out kind);
			return kind == v.Kind ? v.Num / f : v.Num;
		}

		internal static string ToText(FormulaValue v, object units)
		{
			if (v.Kind == 's') return v.Str;
			if (v.Kind == 'b') return v.Num != 0 ? "TRUE" : "FALSE";
			short code = units is string || units == null ? (short)0 : Convert.ToInt16(units);
			if (v.Kind == 'd' || code == (short)VisUnitCodes.visDate)
				return DateTime.FromOADate(v.Num).ToString(v.Num == Math.Floor(v.Num) ? "d" : "g", CultureInfo.CurrentCulture);
			return ToUnits(v, units).ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>Numbers with units, quoted strings, references to the shape's own cells, + - * / &amp;,
		/// GUARD, DATEVALUE, TRUE/FALSE.</summary>
		class Parser
		{
			internal string text;
			internal int pos;
			internal Cell cell;
			internal int depth;

			internal void Skip()
			{
				while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
			}

			bool Take(string s)
			{
				Skip();
				if (string.Compare(text, pos, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
				pos += s.Length;
				return true;
			}

			/// <summary>
			/// Only &amp; + - are parsed at this level, and * / in Term; a formula using Visio's ^,
			/// %, comparison or logical operators stops parsing early, so it falls back to the
			/// file's value or raises a COMException here.
			/// </summary>
			internal FormulaValue Expression()
			{
				FormulaValue v = Term();
				while (true)
				{
					if (Take("&"))
					{
						FormulaValue b = Term();
						v = new FormulaValue { Str = ToText(v, null) + ToText(b, null), Kind = 's' };
					}
					else if (Take("+")) v = Add(v, Term(), 1);
					else if (Take("-")) v = Add(v, Term(), -1);
					else return v;
				}
			}

			static FormulaValue Add(FormulaValue a, FormulaValue b, int sign)
			{
				if (a.Kind == 's' || b.Kind == 's') throw new FormatException("#VALUE!");
				char kind = a.Kind == 'n' || a.Kind == 'b' ? b.Kind : a.Kind;
				return new FormulaValue { Num = a.Num + sign * b.Num, Kind = kind == 'b' ? 'n' : kind };
			}

			FormulaValue Term()
			{
				FormulaValue v = Unary();
				while (true)
				{
					bool mul = Take("*");
					if (!mul && !Take("/")) return v;
					FormulaValue b = Unary();
					if (v.Kind == 's' || b.Kind == 's') throw new FormatException("#VALUE!");
					char kind = v.Kind != 'n' && v.Kind != 'b' ? v.Kind : (mul ? b.Kind : 'n');
					v = new FormulaValue { Num = mul ? v.Num * b.Num : v.Num / b.Num, Kind = kind == 'b' ? 'n' : kind };
				}
			}

			FormulaValue Unary()
			{
				if (Take("-"))
				{
					FormulaValue v = Unary();
					return new FormulaValue { Num = -v.Num, Kind = v.Kind };
				}
				if (Take("+")) return Unary();
				return Primary();
			}

			FormulaValue Primary()
			{
				Skip();
				if (pos >= text.Length) throw new FormatException("end of formula");
				char ch = text[pos];
				if (ch == '(')
				{
					pos++;
					FormulaValue v = Expression();
					if (!Take(")")) throw new FormatException(")");
					return v;
				}
				if (ch == '"')
				{
					StringBuilder sb = new StringBuilder();
					pos++;
					while (true)
					{
						if (pos >= text.Length) throw new FormatException("\"");
						if (text[pos] == '"')
						{
							if (pos + 1 < text.Length && text[pos + 1] == '"') { sb.Append('"'); pos += 2; continue; }
							pos++;
							break;
						}
						sb.Append(text[pos++]);
					}
					return new FormulaValue { Str = sb.ToString(), Kind = 's' };
				}
				if (char.IsDigit(ch) || ch == '.')
				{
					int start = pos;
					while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
					if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E') && pos + 1 < text.Length
						&& (char.IsDigit(text[pos + 1]) || ((text[pos + 1] == '-' || text[pos + 1] == '+') && pos + 2 < text.Length && char.IsDigit(text[pos + 2]))))
					{
						pos += 2;
						while (pos < text.Length && char.IsDigit(text[pos])) pos++;
					}
					double d = double.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
					return WithUnit(d);
				}
				int nameStart = pos;
				while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.')) pos++;
				string name = text.Substring(nameStart, pos - nameStart);
				if (name.Length == 0) throw new FormatException(text);
				if (Take("("))
				{
					List<FormulaValue> args = new List<FormulaValue>();
					if (!Take(")"))
					{
						do args.Add(Expression()); while (Take(","));
						if (!Take(")")) throw new FormatException(")");
					}
					return Call(name.ToUpperInvariant(), args);
				}
				if (name.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return new FormulaValue { Num = 1, Kind = 'b' };
				if (name.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return new FormulaValue { Num = 0, Kind = 'b' };
				// Only the shape's own cells are looked up; Visio also resolves references to
				// other sheets, such as Sheet.5!PinX or ThePage!PageWidth, which end at the ! here
				// and so fail as #REF!.
				Cell target = cell.shape.sheet.Cell(name, false);
				if (target == null && !cell.shape.sheet.Exists(name)) throw new FormatException("#REF! " + name);
				return target == null ? new FormulaValue { Kind = 'n' } : target.Evaluate(depth + 1);
			}

			FormulaValue WithUnit(double d)
			{
				Skip();
				int start = pos;
				while (pos < text.Length && (char.IsLetter(text[pos]) || text[pos] == '"' && pos == start || text[pos] == '\'' && pos == start)) pos++;
				if (pos < text.Length && text[pos] == '.' && pos > start) pos++;
				string unit = text.Substring(start, pos - start);
				if (unit.Length == 0) return new FormulaValue { Num = d, Kind = 'n' };
				char kind;
				double f = Factor(unit, out kind);
				if (kind == 'n') { pos = start; return new FormulaValue { Num = d, Kind = 'n' }; }
				return new FormulaValue { Num = d * f, Kind = kind };
			}

			static FormulaValue Call(string name, List<FormulaValue> args)
			{
				switch (name)
				{
					case "GUARD":
						return args[0];
					case "DATEVALUE":
						DateTime dt = DateTime.Parse(args[0].Str, args.Count > 1 ? new CultureInfo((int)args[1].Num) : CultureInfo.CurrentCulture);
						return new FormulaValue { Num = dt.ToOADate(), Kind = 'd' };
				}
				// Any function other than GUARD and DATEVALUE fails in this stub, whereas Visio
				// evaluates its whole function set (IF, SUM, INT and the rest).
				throw new FormatException("#NAME? " + name);
			}
		}
	}
}
