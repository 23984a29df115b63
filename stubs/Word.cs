// Stand-in for Microsoft Word's interop (Microsoft.Office.Interop.Word); Word is not available here.
// A plain in-memory Word: a document keeps its text in order, with paragraph marks, page and line
// breaks, fields, bookmarks, tables as rows of cells and pictures, and SaveAs writes it as a simple
// RTF file. Documents.Open reads an RTF file (text, fields, bookmarks, tables, pictures, style
// names, outline levels) or a plain text file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word
{
	#region Enums
	public enum WdUnits
	{
		wdCharacter = 1
	}

	public enum WdBreakType
	{
		wdPageBreak = 7,
		wdTextWrappingBreak = 11
	}

	public enum WdMeasurementUnits
	{
		wdInches = 0,
		wdCentimeters = 1,
		wdMillimeters = 2,
		wdPicas = 4
	}

	public enum WdPageNumberAlignment
	{
		wdAlignPageNumberCenter = 1
	}

	public enum WdHeaderFooterIndex
	{
		wdHeaderFooterPrimary = 1
	}

	public enum WdFindWrap
	{
		wdFindContinue = 1
	}

	public enum WdReplace
	{
		wdReplaceAll = 2
	}

	public enum WdRecoveryType
	{
		wdPasteDefault = 0
	}

	public enum WdFieldType
	{
		wdFieldEmpty = -1,
		wdFieldMergeField = 59
	}

	/// <summary>Named by the add-in in a using alias only.</summary>
	public enum WdNavigationDirection
	{
	}
	#endregion

	#region Application
	public class ApplicationClass
	{
		/// <summary>Screen pixels per inch used by the conversions: the standard logical resolution.</summary>
		private const float PixelsPerInch = 96f;

		private readonly Documents documents;
		private readonly Options options = new Options();
		internal _Document ActiveDocument;
		internal List<_Document.Node> Clipboard = new List<_Document.Node>();
		internal List<string> ClipboardStyles = new List<string>();

		public ApplicationClass()
		{
			documents = new Documents(this);
		}

		public bool Visible { get; set; }

		public Documents Documents
		{
			get { return documents; }
		}

		public Options Options
		{
			get { return options; }
		}

		/// <summary>The selection of the active document.</summary>
		public Selection Selection
		{
			get { return ActiveDocument == null ? null : ActiveDocument.Selection; }
		}

		public float PointsToPixels(float Points, ref object fVertical)
		{
			// The fVertical argument is ignored and the result always assumes 96 pixels per inch,
			// whereas Word converts with the actual screen resolution, horizontal or vertical as
			// fVertical asks.
			return Points * PixelsPerInch / 72f;
		}

		public float CentimetersToPoints(float Centimeters)
		{
			return Centimeters * 72f / 2.54f;
		}

		public float MillimetersToPoints(float Millimeters)
		{
			return Millimeters * 72f / 25.4f;
		}

		public float InchesToPoints(float Inches)
		{
			return Inches * 72f;
		}

		public float PicasToPoints(float Picas)
		{
			return Picas * 12f;
		}

		/// <summary>Closes every open document, saving them when SaveChanges is true.</summary>
		public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
			// Only the open documents are closed; no application process ends, as it does when
			// Word quits.
			foreach (_Document doc in documents.List.ToArray())
				doc.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
		}
	}

	public class Options
	{
		private WdMeasurementUnits measurementUnit = WdMeasurementUnits.wdInches;

		public WdMeasurementUnits MeasurementUnit
		{
			get { return measurementUnit; }
			set { measurementUnit = value; }
		}
	}

	public class Documents
	{
		private readonly ApplicationClass app;
		internal readonly List<_Document> List = new List<_Document>();

		internal Documents(ApplicationClass app)
		{
			this.app = app;
		}

		/// <summary>A new empty document, which becomes the active one.</summary>
		public _Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
		{
			// Template, NewTemplate, DocumentType and Visible are ignored, so the document always
			// starts empty with only the Normal style. Word builds a new document from Normal.dotm
			// or from the template that is named.
			_Document doc = new _Document(app, null);
			List.Add(doc);
			doc.Activate();
			return doc;
		}

		/// <summary>Reads an RTF or plain text file into a new document, which becomes the active one.</summary>
		public _Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
			ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
			ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
			ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
		{
			// Only FileName is used, and the file is read as RTF or as plain text. ReadOnly,
			// passwords, Format, Encoding and the other arguments have no effect. Word also opens
			// its own binary and Open XML formats and honours those arguments.
			_Document doc = new _Document(app, (string)FileName);
			doc.Load();
			List.Add(doc);
			doc.Activate();
			return doc;
		}
	}
	#endregion

	#region Document
	public class _Document
	{
		// Marks that stand in the text for what is not a character.
		internal const char FieldBegin = '\u0013';
		internal const char FieldSeparator = '\u0014';
		internal const char FieldEnd = '\u0015';
		internal const char PictureMark = '\u0001';
		internal const char RowStart = '\u001D';
		internal const char CellEnd = '\u0007';
		internal const char RowEnd = '\u001E';

		/// <summary>
		/// One position of the text. A paragraph mark keeps its paragraph's style (null: Normal)
		/// and outline level plus one (0: body text); a picture mark keeps its picture.
		/// </summary>
		internal struct Node
		{
			public char C;
			public string Style;
			public int Level;
			public PictureData Picture;
		}

		internal class PictureData
		{
			public byte[] Data;
			public string Blip;
			public int WidthTwips;
			public int HeightTwips;
		}

		internal readonly ApplicationClass App;
		internal string FullName;
		internal readonly List<Node> Nodes = new List<Node>();
		internal readonly List<Bookmark> BookmarkList = new List<Bookmark>();
		internal readonly List<string> StyleNames = new List<string>();
		internal readonly Dictionary<WdHeaderFooterIndex, HeaderFooter> FooterList = new Dictionary<WdHeaderFooterIndex, HeaderFooter>();
		internal readonly Selection Selection;
		private readonly List<WeakReference> ranges = new List<WeakReference>();
		private readonly PageSetup pageSetup = new PageSetup();
		private string activeTheme;

		internal _Document(ApplicationClass app, string fullName)
		{
			App = app;
			FullName = fullName;
			StyleNames.Add("Normal");
			Selection = new Selection(this);
		}

		#region Members the add-in calls
		public void Activate()
		{
			App.ActiveDocument = this;
		}

		public PageSetup PageSetup
		{
			get { return pageSetup; }
		}

		public Styles Styles
		{
			// Only Normal and the style names read from an RTF file or brought in by pasting are
			// listed. In Word, Styles also holds the many built-in styles.
			get { return new Styles(StyleNames); }
		}

		public Sections Sections
		{
			get { return new Sections(this); }
		}

		public TablesOfContents TablesOfContents
		{
			get { return new TablesOfContents(this); }
		}

		public Bookmarks Bookmarks
		{
			get { return new Bookmarks(BookmarkList); }
		}

		public Fields Fields
		{
			get { return new Fields(this, 0, Nodes.Count); }
		}

		public MailMerge MailMerge
		{
			get { return new MailMerge(this); }
		}

		public string ActiveTheme
		{
			get { return activeTheme; }
		}

		public void ApplyTheme(string Name)
		{
			// Only the name is stored, and any name is accepted; the text and styles are left
			// unchanged. Word applies the theme's formatting to the document.
			activeTheme = Name;
		}

		/// <summary>A range from Start to End; a missing argument stands for the start or the end of the text.</summary>
		public Range Range(ref object Start, ref object End)
		{
			return new Range(this, IntArg(Start, 0), IntArg(End, Nodes.Count));
		}

		/// <summary>Writes the document as RTF to FileName, which becomes its name.</summary>
		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
			ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
			ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
			ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
		{
			// FileFormat and every other argument are ignored, so the file is always written as
			// RTF whatever its extension. Word saves in the format that FileFormat names.
			FullName = (string)FileName;
			Save();
		}

		/// <summary>Closes the document, saving it first when SaveChanges is true and it has a file.</summary>
		public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
			// A document is saved only when SaveChanges is a boolean true. An int wdSaveChanges
			// (-1) does not save here, although Word takes it as saving. A document with no file
			// name is closed unsaved, where Word would ask for a name.
			if (SaveChanges is bool && (bool)SaveChanges && FullName != null)
				Save();
			App.Documents.List.Remove(this);
			if (App.ActiveDocument == this)
				App.ActiveDocument = App.Documents.List.Count > 0 ? App.Documents.List[App.Documents.List.Count - 1] : null;
		}
		#endregion

		#region Text model
		internal static int IntArg(object value, int missing)
		{
			return value is IConvertible ? Convert.ToInt32(value) : missing;
		}

		internal static List<Node> ToNodes(string text)
		{
			List<Node> nodes = new List<Node>();
			foreach (char c in text ?? string.Empty)
				nodes.Add(new Node { C = c });
			return nodes;
		}

		internal void Register(Range range)
		{
			ranges.Add(new WeakReference(range));
		}

		/// <summary>
		/// Replaces the text of target with nodes. Target then covers the new text; every other
		/// live range keeps to the text it covered: a position after the replaced text moves with
		/// it, a position inside it goes to its start, and a range ending where text is inserted
		/// does not take it in.
		/// </summary>
		internal void Replace(Range target, IList<Node> nodes)
		{
			int s = target.S, e = target.E, delta = nodes.Count - (e - s);
			Nodes.RemoveRange(s, e - s);
			Nodes.InsertRange(s, nodes);
			ranges.RemoveAll(w => !w.IsAlive);
			foreach (WeakReference w in ranges)
			{
				Range r = w.Target as Range;
				if (r == null || r == target)
					continue;
				r.S = Shift(r.S, s, e, delta, true);
				r.E = Math.Max(r.S, Shift(r.E, s, e, delta, false));
			}
			target.E = s + nodes.Count;
		}

		private static int Shift(int p, int s, int e, int delta, bool isStart)
		{
			if (p < s)
				return p;
			if (p >= e && (p > s || isStart))
				return p + delta;
			return s;
		}

		internal string TextOf(int s, int e)
		{
			StringBuilder text = new StringBuilder();
			for (int i = s; i < e; i++)
				text.Append(Nodes[i].C);
			return text.ToString();
		}

		internal void CopyToClipboard(int s, int e)
		{
			App.Clipboard = Nodes.GetRange(s, e - s);
			App.ClipboardStyles = new List<string>(StyleNames);
		}

		/// <summary>Pastes the clipboard over the range; the styles of the copied document come along.</summary>
		internal void Paste(Range target)
		{
			Replace(target, App.Clipboard);
			foreach (string style in App.ClipboardStyles)
				if (!StyleNames.Contains(style))
					StyleNames.Add(style);
		}

		internal static bool EndsParagraph(char c)
		{
			return c == '\r' || c == '\f' || c == RowStart || c == CellEnd || c == RowEnd;
		}

		/// <summary>The paragraph marks of the paragraphs in the style.</summary>
		internal List<int> ParagraphsInStyle(string style)
		{
			List<int> marks = new List<int>();
			for (int i = 0; i < Nodes.Count; i++)
				if (Nodes[i].C == '\r' && (Nodes[i].Style ?? "Normal") == style)
					marks.Add(i);
			return marks;
		}

		internal void SetParagraphStyle(int mark, string style)
		{
			Node node = Nodes[mark];
			node.Style = style;
			Nodes[mark] = node;
		}

		internal int ParagraphStartOf(int mark)
		{
			while (mark > 0 && !EndsParagraph(Nodes[mark - 1].C))
				mark--;
			return mark;
		}

		/// <summary>Position of the next match at or after from, or -1.</summary>
		internal int IndexOf(string what, int from, StringComparison comparison, bool wholeWord)
		{
			string text = TextOf(0, Nodes.Count);
			while (from <= text.Length)
			{
				int at = text.IndexOf(what, from, comparison);
				if (at < 0)
					return -1;
				int after = at + what.Length;
				if (!wholeWord || ((at == 0 || !char.IsLetterOrDigit(text[at - 1])) &&
					(after == text.Length || !char.IsLetterOrDigit(text[after]))))
					return at;
				from = at + 1;
			}
			return -1;
		}

		internal int FieldEndOf(int begin)
		{
			int depth = 0;
			for (int i = begin; i < Nodes.Count; i++)
			{
				if (Nodes[i].C == FieldBegin)
					depth++;
				else if (Nodes[i].C == FieldEnd && --depth == 0)
					return i;
			}
			return Nodes.Count;
		}

		/// <summary>The field's separator between code and result; its end when it has none.</summary>
		internal int FieldSeparatorOf(int begin)
		{
			int depth = 0;
			for (int i = begin; i < Nodes.Count; i++)
			{
				if (Nodes[i].C == FieldBegin)
					depth++;
				else if (Nodes[i].C == FieldSeparator && depth == 1)
					return i;
				else if (Nodes[i].C == FieldEnd && --depth == 0)
					return i;
			}
			return Nodes.Count;
		}

		/// <summary>The begin marks of the fields that start in [s, e).</summary>
		internal List<int> FieldsIn(int s, int e)
		{
			List<int> fields = new List<int>();
			for (int i = s; i < e && i < Nodes.Count; i++)
				if (Nodes[i].C == FieldBegin)
					fields.Add(i);
			return fields;
		}

		internal int RowEndOf(int rowStart)
		{
			int i = rowStart;
			while (i < Nodes.Count - 1 && Nodes[i].C != RowEnd)
				i++;
			return i;
		}

		/// <summary>The starts of the table rows that the range [s, e) touches.</summary>
		internal List<int> RowsIn(int s, int e)
		{
			List<int> rows = new List<int>();
			for (int p = 0; p < Nodes.Count; p++)
			{
				if (Nodes[p].C != RowStart)
					continue;
				int q = RowEndOf(p);
				if (p < Math.Max(e, s + 1) && q >= s)
					rows.Add(p);
				p = q;
			}
			return rows;
		}

		/// <summary>The first row of the table that holds the row starting at rowStart.</summary>
		internal int TableStartOf(int rowStart)
		{
			while (rowStart > 0 && Nodes[rowStart - 1].C == RowEnd)
			{
				rowStart--;
				while (Nodes[rowStart].C != RowStart)
					rowStart--;
			}
			return rowStart;
		}

		/// <summary>The rows of the table whose row starts at p.</summary>
		internal List<int> TableRows(int p)
		{
			if (p >= Nodes.Count || Nodes[p].C != RowStart)
				return new List<int>();
			int start = TableStartOf(p);
			int end = RowEndOf(start);
			while (end + 1 < Nodes.Count && Nodes[end + 1].C == RowStart)
				end = RowEndOf(end + 1);
			return RowsIn(start, end + 1);
		}

		internal int CellCount(int rowStart)
		{
			int count = 0;
			for (int i = rowStart; i < RowEndOf(rowStart); i++)
				if (Nodes[i].C == CellEnd)
					count++;
			return count;
		}

		/// <summary>The text of the cell in column column (1-based) with its end mark, as in Word.</summary>
		internal Range CellRange(int rowStart, int column)
		{
			int s = rowStart + 1;
			for (int i = s; i < RowEndOf(rowStart); i++)
			{
				if (Nodes[i].C != CellEnd)
					continue;
				if (--column == 0)
					return new Range(this, s, i + 1);
				s = i + 1;
			}
			throw new ArgumentOutOfRangeException("column");
		}

		/// <summary>
		/// Fills the result of the TOC field at begin with the paragraphs whose outline level its
		/// \o switch takes in (all levels without one), one line each.
		/// </summary>
		internal void UpdateTableOfContents(int begin)
		{
			int separator = FieldSeparatorOf(begin), end = FieldEndOf(begin);
			int low = 1, high = 9;
			Match levels = Regex.Match(TextOf(begin + 1, separator), "\\\\o\\s+\"(\\d)-(\\d)\"");
			if (levels.Success)
			{
				low = int.Parse(levels.Groups[1].Value);
				high = int.Parse(levels.Groups[2].Value);
			}
			StringBuilder entries = new StringBuilder();
			int paragraphStart = 0;
			for (int i = 0; i < Nodes.Count; i++)
			{
				char c = Nodes[i].C;
				if (c == '\r' && Nodes[i].Level >= low && Nodes[i].Level <= high && (i < begin || i > end))
					entries.Append(VisibleText(paragraphStart, i)).Append('\r');
				if (EndsParagraph(c))
					paragraphStart = i + 1;
			}
			new Range(this, Math.Min(separator + 1, end), end).Text = entries.ToString();
		}

		/// <summary>The characters of [s, e) as shown: field codes and marks left out.</summary>
		private string VisibleText(int s, int e)
		{
			StringBuilder text = new StringBuilder();
			Stack<bool> inCode = new Stack<bool>();
			for (int i = s; i < e; i++)
			{
				char c = Nodes[i].C;
				if (c == FieldBegin)
					inCode.Push(true);
				else if (c == FieldSeparator && inCode.Count > 0)
				{
					inCode.Pop();
					inCode.Push(false);
				}
				else if (c == FieldEnd && inCode.Count > 0)
					inCode.Pop();
				else if ((c >= ' ' || c == '\t') && !inCode.Contains(true))
					text.Append(c);
			}
			return text.ToString();
		}

		/// <summary>A picture from an image file, kept as PNG with its size.</summary>
		internal static PictureData ReadPicture(string fileName)
		{
			using (Stream file = File.OpenRead(fileName))
			using (Image image = Image.FromStream(file))
			using (MemoryStream png = new MemoryStream())
			{
				image.Save(png, ImageFormat.Png);
				PictureData picture = new PictureData();
				picture.Data = png.ToArray();
				picture.Blip = "pngblip";
				picture.WidthTwips = (int)(image.Width * 1440 / image.HorizontalResolution);
				picture.HeightTwips = (int)(image.Height * 1440 / image.VerticalResolution);
				return picture;
			}
		}
		#endregion

		#region Files
		/// <summary>Reads FullName: RTF when it starts as RTF, plain text (one paragraph a line) otherwise.</summary>
		internal void Load()
		{
			byte[] bytes = File.ReadAllBytes(FullName);
			char[] chars = new char[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
				chars[i] = (char)bytes[i];
			string raw = new string(chars);
			if (raw.TrimStart().StartsWith("{\\rtf"))
				ReadRtf(raw);
			else
				Nodes.AddRange(ToNodes(File.ReadAllText(FullName).Replace("\r\n", "\r").Replace('\n', '\r')));
		}

		private class RtfState
		{
			public bool Skip, Star, Field, Owner;
			public string Destination;
			public int Uc = 1;

			public RtfState Child()
			{
				RtfState child = (RtfState)MemberwiseClone();
				child.Star = child.Field = child.Owner = false;
				return child;
			}
		}

		private static readonly string[] RtfSkipped = { "fonttbl", "colortbl", "info", "header", "headerl", "headerr", "headerf",
			"footer", "footerl", "footerr", "footerf", "object", "nonshppict", "revtbl", "filetbl", "pntext", "listtext" };
		private static readonly string[] RtfStarredKnown = { "fldinst", "bkmkstart", "bkmkend", "shppict", "cs", "ds", "ts" };
		private static readonly Dictionary<string, char> RtfCharacters = new Dictionary<string, char> {
			{ "par", '\r' }, { "sect", '\r' }, { "page", '\f' }, { "line", '\v' }, { "tab", '\t' },
			{ "lquote", '\u2018' }, { "rquote", '\u2019' }, { "ldblquote", '\u201C' }, { "rdblquote", '\u201D' },
			{ "bullet", '\u2022' }, { "endash", '\u2013' }, { "emdash", '\u2014' } };
		private static readonly Dictionary<string, Action<PageSetup, float>> RtfPageSetup = new Dictionary<string, Action<PageSetup, float>> {
			{ "paperw", (p, v) => p.PageWidth = v }, { "paperh", (p, v) => p.PageHeight = v },
			{ "margl", (p, v) => p.LeftMargin = v }, { "margr", (p, v) => p.RightMargin = v },
			{ "margt", (p, v) => p.TopMargin = v }, { "margb", (p, v) => p.BottomMargin = v },
			{ "gutter", (p, v) => p.Gutter = v }, { "headery", (p, v) => p.HeaderDistance = v },
			{ "footery", (p, v) => p.FooterDistance = v } };
		private static readonly string[] RtfBlips = { "pngblip", "jpegblip", "emfblip", "wmetafile", "dibitmap", "wbitmap" };

		/// <summary>
		/// Reads the text of an RTF file: paragraphs, breaks, tabs, special characters, fields,
		/// bookmarks, table rows and cells, pictures, the names of the styles, outline levels (from
		/// \outlinelevel or a "heading N" style) and the page setup. Other formatting is left out.
		/// </summary>
		private void ReadRtf(string rtf)
		{
			Stack<RtfState> groups = new Stack<RtfState>();
			RtfState st = new RtfState();
			StringBuilder destination = new StringBuilder();
			Dictionary<string, int> bookmarkStarts = new Dictionary<string, int>();
			Dictionary<int, string> styles = new Dictionary<int, string>();
			Stack<bool> fields = new Stack<bool>();
			PictureData picture = null;
			int styleNumber = 0, level = 0, skipChars = 0;
			string paragraphStyle = null;
			bool inTable = false, rowOpen = false;
			StyleNames.Clear();

			Action<Node> put = node =>
			{
				if (inTable && !rowOpen)
				{
					Nodes.Add(new Node { C = RowStart });
					rowOpen = true;
				}
				Nodes.Add(node);
			};
			Action<char> add = c => put(c == '\r' ? new Node { C = c, Style = paragraphStyle, Level = level } : new Node { C = c });
			Action<char> text = c =>
			{
				if (st.Skip)
					return;
				if (skipChars > 0)
				{
					skipChars--;
					return;
				}
				if (st.Destination == null || st.Destination == "fldinst" || st.Destination == "fldrslt")
					add(c);
				else
					destination.Append(c);
			};

			int i = 0;
			while (i < rtf.Length)
			{
				char c = rtf[i++];
				if (c == '{')
				{
					groups.Push(st);
					st = st.Child();
					skipChars = 0;
					if (st.Destination == "stylesheet" && !st.Skip)
					{
						st.Destination = "style";
						st.Owner = true;
						destination.Length = 0;
						styleNumber = 0;
					}
				}
				else if (c == '}')
				{
					if (st.Field)
					{
						if (!fields.Pop())
							add(FieldSeparator);
						add(FieldEnd);
					}
					if (st.Owner && !st.Skip)
					{
						string name = destination.ToString().Trim();
						int start;
						if (st.Destination == "bkmkstart")
							bookmarkStarts[name] = Nodes.Count;
						else if (st.Destination == "bkmkend" && bookmarkStarts.TryGetValue(name, out start))
							BookmarkList.Add(new Bookmark(name, new Range(this, start, Nodes.Count)));
						else if (st.Destination == "pict" && picture.Blip != null)
						{
							picture.Data = FromHex(name);
							put(new Node { C = PictureMark, Picture = picture });
						}
						else if (st.Destination == "style")
						{
							styles[styleNumber] = name.TrimEnd(';').Trim();
							StyleNames.Add(styles[styleNumber]);
						}
					}
					if (groups.Count == 0)
						break;
					st = groups.Pop();
					skipChars = 0;
				}
				else if (c == '\\' && i < rtf.Length)
				{
					char symbol = rtf[i];
					if (!char.IsLetter(symbol))
					{
						i++;
						if (symbol == '\'' && i + 2 <= rtf.Length)
						{
							text((char)Convert.ToInt32(rtf.Substring(i, 2), 16));
							i += 2;
						}
						else if (symbol == '*')
							st.Star = true;
						else if (symbol == '~')
							text('\u00A0');
						else if (symbol == '_')
							text('-');
						else if (symbol == '\r' || symbol == '\n')
							text('\r');
						else if (symbol == '\\' || symbol == '{' || symbol == '}')
							text(symbol);
						continue;
					}
					int w = i;
					while (i < rtf.Length && char.IsLetter(rtf[i]))
						i++;
					string word = rtf.Substring(w, i - w);
					int p = i;
					if (i < rtf.Length && rtf[i] == '-')
						i++;
					while (i < rtf.Length && char.IsDigit(rtf[i]))
						i++;
					int param;
					bool hasParam = int.TryParse(rtf.Substring(p, i - p), out param);
					if (i < rtf.Length && rtf[i] == ' ')
						i++;

					if (st.Skip)
						continue;
					if (skipChars > 0)
					{
						skipChars--;
						continue;
					}
					if (st.Star)
					{
						st.Star = false;
						if (Array.IndexOf(RtfStarredKnown, word) < 0)
						{
							st.Skip = true;
							continue;
						}
					}
					if (Array.IndexOf(RtfSkipped, word) >= 0)
					{
						st.Skip = true;
						continue;
					}
					if (st.Destination == "style" && word != "s" && word != "u" && word != "uc")
						continue;
					char character;
					Action<PageSetup, float> setPage;
					if (RtfCharacters.TryGetValue(word, out character))
					{
						text(character);
						continue;
					}
					if (RtfPageSetup.TryGetValue(word, out setPage))
					{
						setPage(pageSetup, param / 20f);
						continue;
					}
					if (Array.IndexOf(RtfBlips, word) >= 0)
					{
						if (picture != null)
							picture.Blip = word + (hasParam ? param.ToString() : string.Empty);
						continue;
					}
					string style;
					switch (word)
					{
						case "stylesheet":
							st.Destination = "stylesheet";
							break;
						case "s":
							if (st.Destination == "style")
								styleNumber = param;
							else
							{
								paragraphStyle = styles.TryGetValue(param, out style) ? style : null;
								level = style != null ? HeadingLevel(style) : 0;
							}
							break;
						case "outlinelevel":
							level = param + 1;
							break;
						case "pard":
							inTable = false;
							level = 0;
							paragraphStyle = null;
							break;
						case "intbl":
							inTable = true;
							break;
						case "u":
							text((char)(param < 0 ? param + 65536 : param));
							skipChars = st.Uc;
							break;
						case "uc":
							st.Uc = param;
							break;
						case "cell":
							add(CellEnd);
							break;
						case "row":
							if (!rowOpen)
								Nodes.Add(new Node { C = RowStart });
							Nodes.Add(new Node { C = RowEnd });
							rowOpen = false;
							break;
						case "field":
							add(FieldBegin);
							fields.Push(false);
							st.Field = true;
							break;
						case "fldinst":
							st.Destination = word;
							break;
						case "fldrslt":
							if (fields.Count > 0 && !fields.Peek())
							{
								fields.Pop();
								fields.Push(true);
								add(FieldSeparator);
							}
							st.Destination = word;
							break;
						case "bkmkstart":
						case "bkmkend":
						case "pict":
							st.Destination = word;
							st.Owner = true;
							destination.Length = 0;
							if (word == "pict")
								picture = new PictureData();
							break;
						case "picwgoal":
							if (picture != null)
								picture.WidthTwips = param;
							break;
						case "pichgoal":
							if (picture != null)
								picture.HeightTwips = param;
							break;
					}
				}
				else if (c != '\r' && c != '\n')
					text(c);
			}
			if (StyleNames.Count == 0)
				StyleNames.Add("Normal");
		}

		/// <summary>1 to 9 for the styles "heading 1" to "heading 9", 0 for any other.</summary>
		private static int HeadingLevel(string style)
		{
			int level;
			if (style.StartsWith("heading ", StringComparison.OrdinalIgnoreCase) &&
				int.TryParse(style.Substring(8), out level) && level >= 1 && level <= 9)
				return level;
			return 0;
		}

		private static byte[] FromHex(string hex)
		{
			List<byte> bytes = new List<byte>();
			int high = -1;
			foreach (char c in hex)
			{
				int digit = Uri.IsHexDigit(c) ? Uri.FromHex(c) : -1;
				if (digit < 0)
					continue;
				if (high < 0)
					high = digit;
				else
				{
					bytes.Add((byte)(high * 16 + digit));
					high = -1;
				}
			}
			return bytes.ToArray();
		}

		private static int Twips(float points)
		{
			return (int)Math.Round(points * 20);
		}

		private static void Escape(StringBuilder rtf, string text)
		{
			foreach (char c in text)
			{
				if (c == '\\' || c == '{' || c == '}')
					rtf.Append('\\').Append(c);
				else if (c > 127)
					rtf.Append("\\u").Append((short)c).Append('?');
				else if (c >= ' ')
					rtf.Append(c);
			}
		}

		/// <summary>
		/// Writes the document to FullName as RTF: the style names, the page setup, the primary
		/// footer's page numbers, then the text with its paragraphs, breaks, fields, tables (cells
		/// of equal width) and pictures.
		/// </summary>
		private void Save()
		{
			StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Times New Roman;}}\r\n{\\stylesheet");
			for (int i = 0; i < StyleNames.Count; i++)
			{
				rtf.Append("{\\s").Append(i).Append(' ');
				Escape(rtf, StyleNames[i]);
				rtf.Append(";}");
			}
			rtf.Append("}\r\n");
			rtf.AppendFormat("\\paperw{0}\\paperh{1}\\margl{2}\\margr{3}\\margt{4}\\margb{5}\\gutter{6}\\headery{7}\\footery{8}\r\n",
				Twips(pageSetup.PageWidth), Twips(pageSetup.PageHeight), Twips(pageSetup.LeftMargin), Twips(pageSetup.RightMargin),
				Twips(pageSetup.TopMargin), Twips(pageSetup.BottomMargin), Twips(pageSetup.Gutter),
				Twips(pageSetup.HeaderDistance), Twips(pageSetup.FooterDistance));
			HeaderFooter footer;
			if (FooterList.TryGetValue(WdHeaderFooterIndex.wdHeaderFooterPrimary, out footer) && footer.PageNumberAlignment >= 0)
			{
				if (!footer.PageNumberOnFirstPage)
					rtf.Append("\\titlepg{\\footerf\\pard\\par}");
				rtf.Append("{\\footer\\pard\\")
					.Append(footer.PageNumberAlignment == 0 ? "ql" : footer.PageNumberAlignment == 2 ? "qr" : "qc")
					.Append("{\\field{\\*\\fldinst PAGE}{\\fldrslt }}\\par}\r\n");
			}

			bool inRow = false;
			float textWidth = pageSetup.PageWidth - pageSetup.LeftMargin - pageSetup.RightMargin - pageSetup.Gutter;
			for (int i = 0; i < Nodes.Count; i++)
			{
				Node node = Nodes[i];
				switch (node.C)
				{
					case RowStart:
						int cells = Math.Max(1, CellCount(i));
						rtf.Append("\\trowd\\trgaph108");
						for (int k = 1; k <= cells; k++)
							rtf.Append("\\cellx").Append(Twips(textWidth * k / cells));
						rtf.Append("\\pard\\intbl ");
						inRow = true;
						break;
					case CellEnd:
						rtf.Append("\\cell ");
						break;
					case RowEnd:
						rtf.Append("\\row\\pard\r\n");
						inRow = false;
						break;
					case '\r':
						if (node.Level == 0 && node.Style == null)
						{
							rtf.Append("\\par\r\n");
							break;
						}
						if (StyleNames.Contains(node.Style))
							rtf.Append("\\s").Append(StyleNames.IndexOf(node.Style));
						if (node.Level > 0)
							rtf.Append("\\outlinelevel").Append(node.Level - 1);
						rtf.Append("\\par\\pard").Append(inRow ? "\\intbl " : " ");
						break;
					case '\f':
						rtf.Append("\\page ");
						break;
					case '\v':
					case '\n':
						rtf.Append("\\line ");
						break;
					case '\t':
						rtf.Append("\\tab ");
						break;
					case FieldBegin:
						rtf.Append("{\\field{\\*\\fldinst ");
						break;
					case FieldSeparator:
						rtf.Append("}{\\fldrslt ");
						break;
					case FieldEnd:
						rtf.Append("}}");
						break;
					case PictureMark:
						rtf.Append("{\\pict\\").Append(node.Picture.Blip);
						if (node.Picture.WidthTwips > 0 && node.Picture.HeightTwips > 0)
							rtf.Append("\\picwgoal").Append(node.Picture.WidthTwips).Append("\\pichgoal").Append(node.Picture.HeightTwips);
						for (int b = 0; b < node.Picture.Data.Length; b++)
							rtf.Append(b % 64 == 0 ? "\r\n" : string.Empty).Append(node.Picture.Data[b].ToString("x2"));
						rtf.Append("}");
						break;
					default:
						Escape(rtf, node.C.ToString());
						break;
				}
			}
			rtf.Append("}\r\n");
			File.WriteAllText(FullName, rtf.ToString(), Encoding.ASCII);
		}
		#endregion
	}

	public class PageSetup
	{
		// A new document's page: Letter with Word's standard margins, in points.
		private float pageWidth = 612f, pageHeight = 792f, leftMargin = 90f, rightMargin = 90f,
			topMargin = 72f, bottomMargin = 72f, gutter = 0f, headerDistance = 36f, footerDistance = 36f;

		public float PageWidth { get { return pageWidth; } set { pageWidth = value; } }
		public float PageHeight { get { return pageHeight; } set { pageHeight = value; } }
		public float LeftMargin { get { return leftMargin; } set { leftMargin = value; } }
		public float RightMargin { get { return rightMargin; } set { rightMargin = value; } }
		public float TopMargin { get { return topMargin; } set { topMargin = value; } }
		public float BottomMargin { get { return bottomMargin; } set { bottomMargin = value; } }
		public float Gutter { get { return gutter; } set { gutter = value; } }
		public float HeaderDistance { get { return headerDistance; } set { headerDistance = value; } }
		public float FooterDistance { get { return footerDistance; } set { footerDistance = value; } }
	}

	public class Style
	{
		private readonly string name;

		internal Style(string name)
		{
			this.name = name;
		}

		public string NameLocal
		{
			get { return name; }
		}
	}

	public class Styles : IEnumerable
	{
		private readonly List<Style> list = new List<Style>();

		internal Styles(List<string> names)
		{
			foreach (string name in names)
				list.Add(new Style(name));
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	/// <summary>A document is one section.</summary>
	public class Sections
	{
		private readonly List<Section> list = new List<Section>();

		internal Sections(_Document doc)
		{
			// There is always exactly one section, because section breaks read from RTF become
			// plain paragraph marks. A Word document has as many sections as it has section breaks
			// plus one.
			list.Add(new Section(doc));
		}

		public int Count
		{
			get { return list.Count; }
		}

		public Section this[int Index]
		{
			get { return list[Index - 1]; }
		}
	}

	public class Section
	{
		private readonly _Document doc;

		internal Section(_Document doc)
		{
			this.doc = doc;
		}

		public HeadersFooters Footers
		{
			get { return new HeadersFooters(doc); }
		}
	}

	public class HeadersFooters
	{
		private readonly _Document doc;

		internal HeadersFooters(_Document doc)
		{
			this.doc = doc;
		}

		public HeaderFooter this[WdHeaderFooterIndex Index]
		{
			get
			{
				HeaderFooter footer;
				if (!doc.FooterList.TryGetValue(Index, out footer))
					doc.FooterList[Index] = footer = new HeaderFooter();
				return footer;
			}
		}
	}

	public class HeaderFooter
	{
		/// <summary>-1 while the footer has no page number.</summary>
		internal int PageNumberAlignment = -1;
		internal bool PageNumberOnFirstPage;

		public PageNumbers PageNumbers
		{
			get { return new PageNumbers(this); }
		}
	}

	public class PageNumbers
	{
		private readonly HeaderFooter footer;

		internal PageNumbers(HeaderFooter footer)
		{
			this.footer = footer;
		}

		/// <summary>Puts the page number into the footer, with its alignment and whether the first page shows it.</summary>
		public void Add(ref object PageNumberAlignment, ref object FirstPage)
		{
			footer.PageNumberAlignment = _Document.IntArg(PageNumberAlignment, (int)WdPageNumberAlignment.wdAlignPageNumberCenter);
			footer.PageNumberOnFirstPage = !(FirstPage is bool) || (bool)FirstPage;
		}
	}

	/// <summary>The TOC fields of a document.</summary>
	public class TablesOfContents
	{
		private readonly List<TableOfContents> list = new List<TableOfContents>();

		internal TablesOfContents(_Document doc)
		{
			foreach (Field field in doc.Fields)
				if (field.CodeWord == "TOC")
					list.Add(new TableOfContents(field));
		}

		public int Count
		{
			get { return list.Count; }
		}

		public TableOfContents this[int Index]
		{
			get { return list[Index - 1]; }
		}
	}

	public class TableOfContents
	{
		private readonly Field field;

		internal TableOfContents(Field field)
		{
			this.field = field;
		}

		public void Update()
		{
			// The entries are the headings' plain text, one paragraph each. They carry no page
			// numbers, tab leaders, hyperlinks or TOC styles, all of which the table Word builds
			// on update does.
			field.Anchor.Doc.UpdateTableOfContents(field.Anchor.S);
		}
	}

	/// <summary>Named by the add-in in a using alias only.</summary>
	public class Variable
	{
	}

	/// <summary>Named by the add-in in a using alias only.</summary>
	public class Variables
	{
	}
	#endregion

	#region Ranges and selection
	/// <summary>A stretch [S, E) of a document's text that keeps to its text while the document changes.</summary>
	public class Range
	{
		internal readonly _Document Doc;
		internal int S;
		internal int E;

		internal Range(_Document doc, int start, int end)
		{
			Doc = doc;
			S = start;
			E = end;
			doc.Register(this);
		}

		public int End
		{
			get { return E; }
		}

		public string Text
		{
			get { return Doc.TextOf(S, E); }
			set { Doc.Replace(this, _Document.ToNodes(value)); }
		}

		public void Select()
		{
			Doc.Selection.Current.S = S;
			Doc.Selection.Current.E = E;
		}

		public Tables Tables
		{
			get { return new Tables(Doc, S, E); }
		}

		public Rows Rows
		{
			get { return new Rows(Doc, Doc.RowsIn(S, E)); }
		}

		public Fields Fields
		{
			get { return new Fields(Doc, S, E); }
		}

		public InlineShapes InlineShapes
		{
			get { return new InlineShapes(this); }
		}

		public void Paste()
		{
			Doc.Paste(this);
		}

		/// <summary>The Count-th character after the range, or null past the end of the text.</summary>
		public Range Next(ref object Unit, ref object Count)
		{
			// Unit is ignored, so Count always counts characters. In Word, units such as wdWord or
			// wdParagraph make Next return the next word or paragraph instead.
			int p = E + _Document.IntArg(Count, 1) - 1;
			if (p < 0 || p >= Doc.Nodes.Count)
				return null;
			return new Range(Doc, p, p + 1);
		}
	}

	public class Selection
	{
		internal readonly Range Current;
		private readonly Find find;

		internal Selection(_Document doc)
		{
			Current = new Range(doc, 0, 0);
			find = new Find(this);
		}

		public Find Find
		{
			get { return find; }
		}

		public string Text
		{
			get { return Current.Text; }
			set { Current.Text = value; }
		}

		public InlineShapes InlineShapes
		{
			get { return new InlineShapes(Current); }
		}

		public void WholeStory()
		{
			Current.S = 0;
			Current.E = Current.Doc.Nodes.Count;
		}

		public void Copy()
		{
			Current.Doc.CopyToClipboard(Current.S, Current.E);
		}

		public void TypeText(string Text)
		{
			Type(_Document.ToNodes(Text));
		}

		public void TypeParagraph()
		{
			TypeText("\r");
		}

		public void InsertBreak(ref object Type)
		{
			// Every break type other than wdPageBreak gives a line break here, including section
			// and column breaks, which Word inserts as breaks of their own kind.
			TypeText(_Document.IntArg(Type, (int)WdBreakType.wdPageBreak) == (int)WdBreakType.wdPageBreak ? "\f" : "\v");
		}

		public void PasteAndFormat(WdRecoveryType Type)
		{
			// Type is ignored, so every paste brings the copied text together with the source
			// document's style names. In Word, types such as wdFormatPlainText change what
			// formatting the pasted text keeps.
			Current.Doc.Paste(Current);
			Current.S = Current.E;
		}

		/// <summary>Replaces the selection and leaves it as an insertion point after the new text.</summary>
		private void Type(List<_Document.Node> nodes)
		{
			Current.Doc.Replace(Current, nodes);
			Current.S = Current.E;
		}
	}

	public class Find
	{
		private readonly Selection selection;
		private readonly Replacement replacement = new Replacement();
		private string style;

		internal Find(Selection selection)
		{
			this.selection = selection;
		}

		public Replacement Replacement
		{
			get { return replacement; }
		}

		public void ClearFormatting()
		{
			style = null;
		}

		/// <summary>The paragraph style to look for, by name.</summary>
		public void set_Style(ref object Style)
		{
			style = Style as string;
		}

		/// <summary>
		/// Looks for FindText after the selection, from the start again when Wrap is
		/// wdFindContinue, and selects it; with Replace wdReplaceAll every match is replaced by
		/// ReplaceWith (Replacement.Text when missing) instead. MatchCase and MatchWholeWord apply;
		/// the other options are taken as not set. An empty FindText with Format and a style looks
		/// for the paragraphs in that style; replacing gives them the replacement's style.
		/// </summary>
		public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
			ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
			ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics,
			ref object MatchAlefHamza, ref object MatchControl)
		{
			Range current = selection.Current;
			_Document doc = current.Doc;
			string what = FindText as string;
			bool replaceAll = _Document.IntArg(Replace, 0) == (int)WdReplace.wdReplaceAll;
			bool wrap = _Document.IntArg(Wrap, 0) == (int)WdFindWrap.wdFindContinue;
			if (what == string.Empty && Format is bool && (bool)Format && style != null)
			{
				List<int> marks = doc.ParagraphsInStyle(style);
				if (replaceAll)
				{
					foreach (int mark in marks)
						doc.SetParagraphStyle(mark, replacement.StyleName ?? style);
					return marks.Count > 0;
				}
				int next = marks.FindIndex(mark => mark >= current.E);
				if (next < 0 && wrap)
					next = marks.Count > 0 ? 0 : -1;
				if (next < 0)
					return false;
				current.S = doc.ParagraphStartOf(marks[next]);
				current.E = marks[next] + 1;
				return true;
			}
			if (string.IsNullOrEmpty(what))
				return false;
			StringComparison comparison = MatchCase is bool && (bool)MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			bool wholeWord = MatchWholeWord is bool && (bool)MatchWholeWord;

			if (replaceAll)
			{
				string with = ReplaceWith as string ?? replacement.Text;
				bool found = false;
				int at, from = wrap ? 0 : current.E;
				while ((at = doc.IndexOf(what, from, comparison, wholeWord)) >= 0)
				{
					Range match = new Range(doc, at, at + what.Length);
					match.Text = with;
					from = match.E;
					found = true;
				}
				return found;
			}

			int pos = doc.IndexOf(what, current.E, comparison, wholeWord);
			if (pos < 0 && wrap)
				pos = doc.IndexOf(what, 0, comparison, wholeWord);
			if (pos < 0)
				return false;
			current.S = pos;
			current.E = pos + what.Length;
			return true;
		}
	}

	public class Replacement
	{
		private string text = string.Empty;
		internal string StyleName;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public void ClearFormatting()
		{
			StyleName = null;
		}

		/// <summary>The paragraph style that replacing gives, by name.</summary>
		public void set_Style(ref object Style)
		{
			StyleName = Style as string;
		}
	}
	#endregion

	#region Fields and bookmarks
	public class Field
	{
		/// <summary>Stays on the field's begin mark.</summary>
		internal readonly Range Anchor;

		internal Field(_Document doc, int begin)
		{
			Anchor = new Range(doc, begin, begin);
		}

		public Range Code
		{
			get { return new Range(Anchor.Doc, Anchor.S + 1, Anchor.Doc.FieldSeparatorOf(Anchor.S)); }
		}

		public Range Result
		{
			get
			{
				int separator = Anchor.Doc.FieldSeparatorOf(Anchor.S), end = Anchor.Doc.FieldEndOf(Anchor.S);
				return new Range(Anchor.Doc, Math.Min(separator + 1, end), end);
			}
		}

		internal string CodeWord
		{
			get
			{
				string[] words = Code.Text.Trim().Split(' ');
				return words[0].ToUpperInvariant();
			}
		}

		public WdFieldType Type
		{
			// Only MERGEFIELD is recognised. Every other code, such as TOC or PAGE, reports
			// wdFieldEmpty, whereas Word returns the matching WdFieldType value.
			get { return CodeWord == "MERGEFIELD" ? WdFieldType.wdFieldMergeField : WdFieldType.wdFieldEmpty; }
		}

		/// <summary>Copies the whole field, code and result, to the clipboard.</summary>
		public void Copy()
		{
			Anchor.Doc.CopyToClipboard(Anchor.S, Anchor.Doc.FieldEndOf(Anchor.S) + 1);
		}
	}

	/// <summary>The fields that start in a stretch of text, in order.</summary>
	public class Fields : IEnumerable
	{
		private readonly List<Field> list = new List<Field>();

		internal Fields(_Document doc, int s, int e)
		{
			foreach (int begin in doc.FieldsIn(s, e))
				list.Add(new Field(doc, begin));
		}

		public int Count
		{
			get { return list.Count; }
		}

		public Field this[int Index]
		{
			get { return list[Index - 1]; }
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class MailMerge
	{
		private readonly _Document doc;

		internal MailMerge(_Document doc)
		{
			this.doc = doc;
		}

		public MailMergeFields Fields
		{
			get { return new MailMergeFields(doc); }
		}
	}

	/// <summary>The document's MERGEFIELD fields.</summary>
	public class MailMergeFields : IEnumerable
	{
		private readonly List<MailMergeField> list = new List<MailMergeField>();

		internal MailMergeFields(_Document doc)
		{
			foreach (Field field in doc.Fields)
				if (field.Type == WdFieldType.wdFieldMergeField)
					list.Add(new MailMergeField(field));
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class MailMergeField
	{
		private readonly Field mergeField;

		internal MailMergeField(Field field)
		{
			mergeField = field;
		}

		public Range Code
		{
			get { return mergeField.Code; }
		}
	}

	public class Bookmark
	{
		private readonly string name;
		private readonly Range range;

		internal Bookmark(string name, Range range)
		{
			this.name = name;
			this.range = range;
		}

		public string Name
		{
			get { return name; }
		}

		public Range Range
		{
			get { return range; }
		}
	}

	public class Bookmarks : IEnumerable
	{
		private readonly List<Bookmark> list;

		internal Bookmarks(List<Bookmark> bookmarks)
		{
			list = new List<Bookmark>(bookmarks);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}
	#endregion

	#region Pictures
	public class InlineShape
	{
		private readonly Range range;

		internal InlineShape(Range range)
		{
			this.range = range;
		}

		public Range Range
		{
			get { return range; }
		}
	}

	/// <summary>The pictures in a stretch of text.</summary>
	public class InlineShapes
	{
		private readonly Range owner;
		private readonly List<InlineShape> list = new List<InlineShape>();

		internal InlineShapes(Range owner)
		{
			this.owner = owner;
			for (int i = owner.S; i < owner.E; i++)
				if (owner.Doc.Nodes[i].C == _Document.PictureMark)
					list.Add(new InlineShape(new Range(owner.Doc, i, i + 1)));
		}

		public int Count
		{
			get { return list.Count; }
		}

		public InlineShape this[int Index]
		{
			get { return list[Index - 1]; }
		}

		/// <summary>
		/// Puts the picture of the file into the text: it replaces Range (the owner's range when
		/// missing), or is inserted there when the range is empty. The picture is kept in the
		/// document, so the file may change afterwards.
		/// </summary>
		public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
		{
			Range at = Range as Range ?? owner;
			Range picture = new Range(at.Doc, at.S, at.E);
			List<_Document.Node> nodes = new List<_Document.Node>();
			nodes.Add(new _Document.Node { C = _Document.PictureMark, Picture = _Document.ReadPicture(FileName) });
			at.Doc.Replace(picture, nodes);
			return new InlineShape(picture);
		}
	}
	#endregion

	#region Tables
	/// <summary>The tables that a stretch of text touches.</summary>
	public class Tables
	{
		private readonly List<Table> list = new List<Table>();

		internal Tables(_Document doc, int s, int e)
		{
			List<int> starts = new List<int>();
			foreach (int row in doc.RowsIn(s, e))
			{
				int start = doc.TableStartOf(row);
				if (!starts.Contains(start))
				{
					starts.Add(start);
					list.Add(new Table(doc, start));
				}
			}
		}

		public int Count
		{
			get { return list.Count; }
		}

		public Table this[int Index]
		{
			get { return list[Index - 1]; }
		}
	}

	public class Table
	{
		/// <summary>Stays on the start of a row of the table.</summary>
		private readonly Range anchor;

		internal Table(_Document doc, int start)
		{
			anchor = new Range(doc, start, start);
		}

		public Rows Rows
		{
			get { return new Rows(anchor.Doc, anchor.Doc.TableRows(anchor.S)); }
		}
	}

	public class Rows
	{
		private readonly _Document doc;
		private readonly List<Row> list = new List<Row>();

		internal Rows(_Document doc, List<int> rowStarts)
		{
			this.doc = doc;
			foreach (int start in rowStarts)
				list.Add(new Row(doc, start));
		}

		public int Count
		{
			get { return list.Count; }
		}

		public Row this[int Index]
		{
			get { return list[Index - 1]; }
		}

		/// <summary>A new row of empty cells, as many as the last row has, before BeforeRow or after the last row.</summary>
		public Row Add(ref object BeforeRow)
		{
			Row last = list[list.Count - 1];
			Row before = BeforeRow as Row;
			int at = before != null ? before.Start : doc.RowEndOf(last.Start) + 1;
			List<_Document.Node> nodes = new List<_Document.Node>();
			nodes.Add(new _Document.Node { C = _Document.RowStart });
			for (int i = doc.CellCount(last.Start); i > 0; i--)
				nodes.Add(new _Document.Node { C = _Document.CellEnd });
			nodes.Add(new _Document.Node { C = _Document.RowEnd });
			doc.Replace(new Range(doc, at, at), nodes);
			return new Row(doc, at);
		}
	}

	public class Row
	{
		/// <summary>Stays on the row's start mark.</summary>
		private readonly Range anchor;

		internal Row(_Document doc, int start)
		{
			anchor = new Range(doc, start, start);
		}

		internal int Start
		{
			get { return anchor.S; }
		}

		/// <summary>The row's place in its table, from 1.</summary>
		public int Index
		{
			get { return anchor.Doc.TableRows(Start).IndexOf(Start) + 1; }
		}

		public Cells Cells
		{
			get { return new Cells(this, anchor.Doc.CellCount(Start)); }
		}

		internal Range CellRange(int column)
		{
			return anchor.Doc.CellRange(Start, column);
		}

		public void Delete()
		{
			anchor.Doc.Replace(new Range(anchor.Doc, Start, anchor.Doc.RowEndOf(Start) + 1), new List<_Document.Node>());
		}
	}

	public class Cells : IEnumerable
	{
		private readonly List<Cell> list = new List<Cell>();

		internal Cells(Row row, int count)
		{
			for (int column = 1; column <= count; column++)
				list.Add(new Cell(row, column));
		}

		public Cell this[int Index]
		{
			get { return list[Index - 1]; }
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class Cell
	{
		private readonly Row row;
		private readonly int column;

		internal Cell(Row row, int column)
		{
			this.row = row;
			this.column = column;
		}

		public int ColumnIndex
		{
			get { return column; }
		}

		/// <summary>The cell's text with its end mark, as in Word.</summary>
		public Range Range
		{
			get { return row.CellRange(column); }
		}
	}
	#endregion
}
