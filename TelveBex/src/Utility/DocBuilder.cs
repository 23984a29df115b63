/*
 * Drives a hidden Word instance through COM to build one result document out of filled templates.
 * Initialize starts Word and creates an empty result document with page numbers. UseTemplate opens
 * a template, whose merge fields are filled by ReplaceWithText, ReplaceWithImage and the table
 * calls (InitTable, AddDataRecordToCurrentTable, EndEditTable). AppendChanges pastes the filled
 * template into the result and closes the template, so the cycle can repeat for each template.
 * SaveResultDocument writes the result and Dispose quits Word. Many helpers move the one shared
 * Word Selection, so they activate their document first.
 */
using System;
using System.Collections;
using System.IO;

using Microsoft.Office.Interop.Word;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using Microsoft.Win32;

namespace TelveBex.Utility
{
	public partial class DocBuilder: IDisposable
	{

		#region Member Variables
        /// <summary>
        /// Shared by every helper; null until InitWord succeeds and again after CloseWord.
        /// </summary>
        private Microsoft.Office.Interop.Word.ApplicationClass appWord = null;
        /// <summary>
        /// Missing.Value lets Word use its default for an optional COM parameter; the booleans are
        /// boxed objects because the interop methods take their arguments by ref.
        /// </summary>
        private object oMissing = System.Reflection.Missing.Value;
        private object oFalse = false;
        private object oTrue = true;
        /// <summary>
        /// owdChar is the unit for Range.Next when placing a further picture; oWrap is the break
        /// typed for each newline when carriage returns are preserved.
        /// </summary>
        private object owdChar = Microsoft.Office.Interop.Word.WdUnits.wdCharacter;
        private object oWrap = WdBreakType.wdTextWrappingBreak;

		/// <summary>
		/// When true, "\n" in field data becomes a text-wrapping break typed at the field instead
		/// of plain result text.
		/// </summary>
		private bool _PreserveCarriageReturns = false;
		/// <summary>
		/// Set by each added record; EndEditTable reads it to decide between deleting the template
		/// row and filling it with NullText.
		/// </summary>
		private bool _CurrentTableHasRows = false;


		/// <summary>
		/// Static, so every new DocBuilder overwrites it for all instances with the localized word
		/// in parentheses.
		/// </summary>
		private static string NullText = "(none)";
		/// <summary>
		/// True only between a successful InitWord and CloseWord; most public methods return early
		/// while it is false.
		/// </summary>
		private bool _Initialized = false;
        /// <summary>
        /// templateDoc is the open template being filled; resultDoc collects every appended
        /// template.
        /// </summary>
        private Microsoft.Office.Interop.Word._Document templateDoc = null;
        private Microsoft.Office.Interop.Word._Document resultDoc = null;

        /// <summary>
        /// Set by InitTable from one bookmark; the row's cells hold the fields that are copied into
        /// each added record.
        /// </summary>
        private Microsoft.Office.Interop.Word.Table _CurrentTable = null;
        private Microsoft.Office.Interop.Word.Row _CurrentTemplateRow = null;


		#endregion

		#region Constructure/Init

		public DocBuilder()
		{
			NullText = "(" + GUILanguage.Instance.GetMessageString("none") + ")";
		}

		public bool PreserveCarriageReturns
		{
			get { return _PreserveCarriageReturns; }
			set { _PreserveCarriageReturns = value; }
		}

		public void Initialize()
		{
            InitWord();
			// The result document exists only once Word is running; page numbers go into it once,
			// before any template is appended.
			if(_Initialized)
			{
				resultDoc = NewDocument();
				InsertPageNumbers(resultDoc);
			}
		}
		#endregion

		#region Public Methods
        /// <summary>
        /// Opening a new template first closes the previous one unsaved. Returns false when Word is
        /// not running or when LoadDocument gives null, for example because the file does not
        /// exist.
        /// </summary>
        public bool UseTemplate(string templateDocName)
        {

            if (!_Initialized)
            {
                return false;
            }

			if (templateDoc != null)
			{
				CloseDocument(templateDoc,false);
				templateDoc = null;
			}

            templateDoc = LoadDocument(templateDocName);
			if(templateDoc == null)
				return false;
            else
                return true;
        }

        /// <summary>
        /// Pastes the whole filled template at the end of the result, then closes the template
        /// unsaved, so the next UseTemplate starts fresh. Any failure surfaces as a new Exception
        /// with a fixed message.
        /// </summary>
        public void AppendChanges()
        {
            try
			{
                if (!_Initialized)
                {
                    return;
                }
				if(resultDoc != null && templateDoc != null)
					CopyDocument(resultDoc, templateDoc);

				// The template is closed even when there was no result document to copy into.
				CloseDocument(templateDoc, false);
				templateDoc = null;
			}
			catch(Exception e)
			{
				throw new Exception("Could not append changes");
			}
		}

		/// <summary>
		/// Saves under destinationFile, then closes the result document; Word itself keeps running
		/// until Dispose.
		/// </summary>
		public void SaveResultDocument(string destinationFile)
		{
			if(!_Initialized)
				return;

			SaveDocumentAs(resultDoc, destinationFile);
			CloseDocument(resultDoc,false);
		}


		/// <summary>
		/// Fills each merge field whose parsed name equals token, ignoring case. A null value
		/// leaves the fields as they are; an empty one becomes a single space (see
		/// ReplaceFieldDataText).
		/// </summary>
		public void ReplaceWithText(string token, string tokenValue)
		{
			if(!_Initialized || templateDoc == null)
				return;
			ReplaceFieldWithTextHelper(templateDoc, token, tokenValue);
		}

		/// <summary>
		/// Puts imageFile into each matching merge field and, when text is not null, types it on a
		/// new paragraph after the picture; nothing happens if the file does not exist.
		/// </summary>
		public void ReplaceWithImage(string token, string imageFile, string text)
		{
			if(!_Initialized || templateDoc == null)
				return;
			ReplaceFieldWithImageHelper(templateDoc, token, imageFile, text);
		}
		/// <summary>
		/// Looks through the template's mail-merge fields, not its plain text, for a field named
		/// token, ignoring case.
		/// </summary>
		public bool HasToken(string token)
		{
			if(!_Initialized || templateDoc == null)
				return false;

			return HasMergeField(templateDoc, token);
		}


		/// <summary>
		/// Both lookups use the same bookmark: the first table in its range and the first row in
		/// its range. Returns false when no table is found, even if a row was found.
		/// </summary>
		public bool InitTable(string tableName)
		{

			if(!_Initialized || templateDoc == null)
				return false;

			_CurrentTable =  GetTableAtBookmark(templateDoc, tableName) ;
			_CurrentTemplateRow = GetRowAtBookmark(templateDoc, tableName);
			_CurrentTableHasRows = false;
			return _CurrentTable == null? false:true;
		}

		/// <summary>
		/// Each call adds one row. Values are looked up by the field names parsed from the codes of
		/// the template row's fields.
		/// </summary>
		public void AddDataRecordToCurrentTable(Hashtable values)
		{
			if(!_Initialized || templateDoc == null)
				return;

			AddDataRecordToCurrentTable(templateDoc, values) ;
		}


		/// <summary>
		/// If no record was added, the template row stays and its merge fields show NullText;
		/// otherwise the template row is deleted, so only the added rows remain. Does nothing
		/// unless InitTable found both a table and a row.
		/// </summary>
		public void EndEditTable()
		{
			if( _CurrentTable != null && _CurrentTemplateRow != null)
			{
				if(!_CurrentTableHasRows)
				{
					ReplaceTemplateRowWithNulls();
				}
				else
				{
					_CurrentTable.Rows[_CurrentTemplateRow.Index].Delete();
				}

			}
		}

		/// <summary>
		/// Types the break at wherever the Selection stands in the result document after activating
		/// it.
		/// </summary>
		public void InsertPageBreak()
		{
			if(!_Initialized)
				return;
            resultDoc.Activate();
            object objBreak = WdBreakType.wdPageBreak;
            appWord.Selection.InsertBreak(ref objBreak);
		}

		/// <summary>
		/// Unlike most public methods, these two do not check _Initialized and need Initialize to
		/// have run. Width is the page less both margins and the gutter; oFalse makes
		/// PointsToPixels use the horizontal resolution.
		/// </summary>
		public int GetPageAvailableWidthInPixels()
		{
			float widthInPoints = resultDoc.PageSetup.PageWidth - resultDoc.PageSetup.LeftMargin -
									resultDoc.PageSetup.RightMargin - resultDoc.PageSetup.Gutter;
			return Convert.ToInt32(appWord.PointsToPixels(widthInPoints, ref oFalse));
		}

		public int GetPageAvailableHeightInPixels()
		{
			float heightInPoints = resultDoc.PageSetup.PageHeight - resultDoc.PageSetup.TopMargin -
				resultDoc.PageSetup.BottomMargin - resultDoc.PageSetup.FooterDistance -
				resultDoc.PageSetup.HeaderDistance;
			// oTrue makes PointsToPixels use the vertical resolution; the height also excludes the
			// header and footer distances.
			return Convert.ToInt32(appWord.PointsToPixels(heightInPoints, ref oTrue));
		}

		/// <summary>
		/// Each style of the result document costs one document-wide find-and-replace.
		/// </summary>
		public void UpdateStyles()
		{
			if(!_Initialized || resultDoc == null)
				return;

			foreach(Style s in resultDoc.Styles)
			{
				ReplaceStyle(resultDoc, s.NameLocal, s.NameLocal);
			}
		}

		#endregion

		#region private methods
		/// <summary>
		/// On failure CloseWord clears any partial state and the error is rethrown wrapped, so
		/// _Initialized is true only when the application object was created.
		/// </summary>
		private void InitWord()
		{
			try
			{
				appWord = new ApplicationClass();
				appWord.Visible = false;
				_Initialized = true;
			}
			catch(Exception e)
			{
				CloseWord();
				throw new Exception("Could not initialize word", e);
			}

		}

        /// <summary>
        /// Converts a value in Word's current measurement unit to pixels via points. Any unit not
        /// listed leaves valueInPoints at 0, so the result is 0.
        /// </summary>
        private float ConvertToPixels(float valueCurrentMU)
        {
            float valueInPoints = 0;

            switch (appWord.Options.MeasurementUnit)
            {
                case WdMeasurementUnits.wdCentimeters:
                    valueInPoints = appWord.CentimetersToPoints(valueCurrentMU);
                    break;
                case WdMeasurementUnits.wdMillimeters:
                    valueInPoints = appWord.MillimetersToPoints(valueCurrentMU);
                    break;
                case WdMeasurementUnits.wdInches:
                    valueInPoints = appWord.InchesToPoints(valueCurrentMU);
                    break;
                case WdMeasurementUnits.wdPicas:
                    valueInPoints = appWord.PicasToPoints(valueCurrentMU);
                    break;
            }

            return appWord.PointsToPixels(valueInPoints, ref oFalse);
        }


		/// <summary>
		/// Only the primary footer of the first section gets numbers, centred; oFalse means the
		/// first page shows no number.
		/// </summary>
		private void InsertPageNumbers(_Document doc)
		{
            if (doc.Sections.Count > 0)
            {
                object alignmentCenter = WdPageNumberAlignment.wdAlignPageNumberCenter;
                doc.Sections[1].Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].PageNumbers.Add(ref alignmentCenter, ref oFalse);
            }

		}

		/// <summary>
		/// Whole-story replace-all with wrap-around. The positional arguments set match case, whole
		/// word and forward to true; ReplaceWith is missing, so Replacement.Text supplies the new
		/// text.
		/// </summary>
		private void ReplaceWithTextHelper(_Document doc, string token, string textValue)
		{
			try
			{
                object Wrap;
                object Replace;

                Wrap = WdFindWrap.wdFindContinue;
                Replace = WdReplace.wdReplaceAll;

				doc.Activate();
                appWord.Selection.Find.Replacement.Text = textValue;
                object objMatchCase = token;
                appWord.Selection.Find.Execute(ref objMatchCase, ref oTrue,ref oTrue, ref oFalse , ref oFalse , ref oFalse ,ref oTrue , ref Wrap ,ref oFalse , ref oMissing, ref Replace , ref oFalse , ref oFalse , ref oFalse ,ref oFalse);
			}
			catch(Exception e)
			{
				throw new Exception("String replacemnent could not be completed", e);
			}

		}

		/// <summary>
		/// Gives all text of the source style the target style again, through Word's replace of
		/// formatting; a style given as its own target is applied anew over the pasted formatting.
		/// </summary>
		private void ReplaceStyle(_Document doc, string sourceStyle, string targetStyle)
		{
			try
			{
                object Wrap;
                object Replace;
                object emptyText = string.Empty;
                object source = sourceStyle;
                object target = targetStyle;

                Wrap = WdFindWrap.wdFindContinue;
                Replace = WdReplace.wdReplaceAll;

				doc.Activate();
                // ClearFormatting on both Find and Replacement drops style criteria left on the
                // shared Find object by earlier calls.
                appWord.Selection.Find.ClearFormatting();
                appWord.Selection.Find.set_Style(ref source);
                appWord.Selection.Find.Replacement.ClearFormatting();
                appWord.Selection.Find.Replacement.set_Style(ref target);
                appWord.Selection.Find.Replacement.Text = string.Empty;
                // Empty find text with Format true makes Word match on the style alone.
                appWord.Selection.Find.Execute(ref emptyText, ref oFalse, ref oFalse, ref oFalse, ref oFalse, ref oFalse, ref oTrue, ref Wrap, ref oTrue, ref emptyText, ref Replace, ref oFalse, ref oFalse, ref oFalse, ref oFalse);
			}
			catch(Exception e)
			{
				throw new Exception("Style replacement could not be completed", e);
			}
		}

		/// <summary>
		/// Each find with wrap-around moves the Selection to the next hit, clears it and inserts an
		/// inline picture there. The loop ends when Execute reports no further match.
		/// </summary>
		private void ReplaceWithImageHelper(_Document doc, string token, string imageFile)
		{

			try
			{
                object Wrap;

                Wrap = WdFindWrap.wdFindContinue;

				doc.Activate();
                object find = token;

                bool EOF = true;

                do
                {
                    EOF = appWord.Selection.Find.Execute(ref find,ref oTrue , ref oTrue, ref oFalse , ref oFalse , ref oFalse ,ref oTrue ,ref Wrap ,ref oFalse ,ref oMissing , ref oMissing , ref oFalse , ref oFalse , ref oFalse ,ref oFalse );

                    if (EOF)
                    {
                        appWord.Selection.Text = string.Empty;
                        appWord.Selection.InlineShapes.AddPicture(imageFile, ref oFalse, ref oTrue, ref oMissing);
                    }

                }
                while (EOF);
			}
			catch(Exception e)
			{
				throw new Exception("String replacemnent could not be completed", e);
			}


		}

		/// <summary>
		/// Only the first table of contents is refreshed.
		/// </summary>
		public void UpdateTableOfContents()
		{
			if(!_Initialized || resultDoc == null)
				return;

			if(resultDoc.TablesOfContents.Count > 0)
			{
				resultDoc.TablesOfContents[1].Update();
			}
		}

		/// <summary>
		/// True when token occurs as text with matching case and whole word; any COM error is
		/// swallowed and reported as false.
		/// </summary>
		private bool HasTokenHelper(_Document doc, string token)
		{
			try
			{
                object Wrap;

                Wrap = WdFindWrap.wdFindContinue;

				doc.Activate();
                object find = token;

                return appWord.Selection.Find.Execute(ref find, ref oTrue, ref oTrue, ref oFalse, ref oFalse, ref oFalse, ref oTrue, ref Wrap, ref oFalse, ref oMissing, ref oMissing, ref oFalse, ref oFalse, ref oFalse, ref oFalse);
			}
			catch{}
			return false;
		}

		private _Document NewDocument()
		{
			// A blank document based on Word's default template.
			return appWord.Documents.Add(ref oMissing,ref oMissing,ref oMissing,ref oMissing);
		}

        /// <summary>
        /// Goes through the clipboard, replacing its content. A paragraph is typed before the
        /// paste, so each appended template starts on its own paragraph.
        /// </summary>
        private void CopyDocument(_Document toDoc, _Document fromDoc)
        {
            fromDoc.Activate();
            appWord.Selection.WholeStory();
            appWord.Selection.Copy();
            toDoc.Activate();
            appWord.Selection.TypeParagraph();
            appWord.Selection.PasteAndFormat(WdRecoveryType.wdPasteDefault);

			// A theme is copied only when the target has none (null, empty or "none") and the
			// source has one, so the first appended template that carries a theme sets it.
			if(toDoc.ActiveTheme == null || toDoc.ActiveTheme.Length == 0 || toDoc.ActiveTheme == "none")
			{
				if(fromDoc.ActiveTheme != null && fromDoc.ActiveTheme.Length > 0 && fromDoc.ActiveTheme != "none")
				{
					toDoc.ApplyTheme(fromDoc.ActiveTheme);
				}
			}
        }

        /// <summary>
        /// Returns null both when the file is absent and when Word fails to open it.
        /// </summary>
        private _Document LoadDocument(string docPath)
        {
            _Document doc = null;
			try
			{
				if (File.Exists(docPath))
				{
                    object fileName = docPath; 
                    doc = appWord.Documents.Open(ref fileName, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

				}

			}
			catch(Exception e)
			{
				doc = null;
			}
			return doc;
		}
        /// <summary>
        /// Close errors are ignored, and the COM reference is released either way. Assigning null
        /// to doc only clears the parameter, so callers reset their own field.
        /// </summary>
        private void CloseDocument(_Document doc, bool save)
        {
            if (doc == null)
                return;
            try
            {
                if(save)
                    doc.Close(ref oTrue,ref oMissing,ref oMissing);
                else
                    doc.Close(ref oFalse,ref oMissing,ref oMissing);
            }
            catch(Exception e)
            {}

            finally
            {
			    if (System.Runtime.InteropServices.Marshal.IsComObject(doc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
                doc=null;
             }

        }

		/// <summary>
		/// A null document is skipped; every other SaveAs option is left to Word's default.
		/// </summary>
		private void SaveDocumentAs(_Document objDocLast, string destinationFile)
		{
			if(objDocLast == null )
				return;
			object replace = destinationFile;
			objDocLast.SaveAs(ref replace,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing); 

		}

        /// <summary>
        /// Each step has its own catch, so a failure closing the template does not stop Quit. Quit
        /// with false discards changes to any document still open, such as an unsaved result.
        /// </summary>
        private void CloseWord()
        {
            if (appWord != null)
            {
                try
                {
                    _CurrentTable = null;
                    _CurrentTemplateRow = null;
                }
                catch
                {

                }
                try
                {
                    if (templateDoc != null)
                    {
                        CloseDocument(templateDoc, false);
                    }
                    templateDoc = null;
                }
                catch
                { }

                try
                {
                    object doNotSaveChanges = false;
                    object objOriginalFormat = System.Reflection.Missing.Value;
                    object objRoutingSlip = System.Reflection.Missing.Value;
                    appWord.Quit(ref doNotSaveChanges, ref objOriginalFormat, ref objRoutingSlip);
                    if (System.Runtime.InteropServices.Marshal.IsComObject(appWord)) System.Runtime.InteropServices.Marshal.ReleaseComObject(appWord);
                    appWord = null;
                    _Initialized = false;
                }
                catch
                { }
            }
        }

		/// <summary>
		/// Builds a field code, e.g. "Name" gives "MERGEFIELD Name".
		/// </summary>
		private string GetMergeFieldCodeText(string fieldName)
		{
			return "MERGEFIELD " + fieldName;
		}

		/// <summary>
		/// For " MERGEFIELD Name \* MERGEFORMAT ", removing the keyword and trimming gives "Name \*
		/// MERGEFORMAT"; cutting at the first space gives "Name". A code without switches is
		/// returned whole after trimming.
		/// </summary>
		private string GetFieldName(string fieldText)
		{
			string fieldText1 = fieldText.Replace("MERGEFIELD ", string.Empty).Trim();
			int fieldEnd = fieldText1.IndexOf(' ');
			if(fieldEnd > 0)
			{
				fieldText1 = fieldText1.Substring(0, fieldEnd).Trim();
			}
			return fieldText1;
		}

		/// <summary>
		/// Returns the first table inside the named bookmark's range, or null.
		/// </summary>
		private Table GetTableAtBookmark(_Document doc, string bmkName)
		{
			foreach(Bookmark bmk in doc.Bookmarks)
			{
				if(bmk.Name == bmkName)
				{
					if( bmk.Range.Tables.Count > 0)
						return bmk.Range.Tables[1];
				}
			}

            return null;
		}

		/// <summary>
		/// Same bookmark lookup as the table, returning the first row in its range, or null.
		/// </summary>
		private Row GetRowAtBookmark(_Document doc, string bmkName)
		{

			foreach(Bookmark bmk in doc.Bookmarks)
			{
				if(bmk.Name == bmkName)
				{
					if( bmk.Range.Rows.Count > 0)
						return bmk.Range.Rows[1];
				}
			}

			return null;
		}

		private void ReplaceFieldDataText(Field field, object data)
		{

			// Null and DBNull leave the field's current result untouched; an empty value is
			// written as a single space.
			if(data == null || data == DBNull.Value)
				return;

			if(data.ToString().Length == 0)
				data = " ";


			// if we are preserving carriage returns then for each CR, we need to add a line break.


			if(_PreserveCarriageReturns)
			{
				ReplaceTextWithBreaks(field.Result, data.ToString());
				return;
			}

			field.Result.Text = data.ToString();
		}


		/// <summary>
		/// Types the text piece by piece over the selected range: "a\nb" types "a", a wrapping
		/// break, then "b". For "a\n" the loop ends after the break with nothing typed after it.
		/// </summary>
		private void ReplaceTextWithBreaks(Range range, string data)
		{
			range.Select();

			int index;
			int pos = 0;
			do
			{
				index = data.IndexOf("\n", pos);
				if(index == -1)
				{
					appWord.Selection.TypeText(data.Substring(pos));
					pos = data.Length;
				}
				else
				{
					appWord.Selection.TypeText(data.Substring(pos, index-pos));
					pos = index + "\n".Length;
                    appWord.Selection.InsertBreak(ref oWrap);
				}
			}
			while(pos < data.Length);
		}



		/// <summary>
		/// Without a picture in the result, the result becomes a space and the picture goes there.
		/// Otherwise the new picture is placed at the character after the last existing one, so
		/// pictures build up in the field.
		/// </summary>
		private void ReplaceFieldDataImage(Field field, string imageFile)
		{
			object o = null;

			if(field.Result.InlineShapes.Count == 0)
			{
				field.Result.Text = " ";
				field.Result.InlineShapes.AddPicture(imageFile,
					ref oFalse, ref oTrue, ref oMissing);
			}
			else
			{

                object objCount = 1;
                o = field.Result.InlineShapes[field.Result.InlineShapes.Count].Range.Next(ref owdChar, ref objCount);
				field.Result.InlineShapes.AddPicture(imageFile, ref oFalse, ref oTrue, ref o);
			}
		}


		/// <summary>
		/// The new row is added at the end of the table. Each field of every template cell is
		/// copied through the clipboard into the same column of that row. Only merge fields receive
		/// data; a name missing from values yields null and leaves the pasted field as copied.
		/// </summary>
		private void AddDataRecordToCurrentTable(_Document doc, Hashtable values)
		{

			_CurrentTableHasRows = true ;
			Row r = _CurrentTable.Rows.Add(ref oMissing);
			foreach(Cell templateCell in _CurrentTemplateRow.Cells)
			{
				if(templateCell.Range.Fields.Count > 0)
				{
					Cell tableCell = r.Cells[templateCell.ColumnIndex];
					foreach(Field field in templateCell.Range.Fields)
					{
						field.Copy();

						string fieldName = field.Code.Text;
						fieldName = GetFieldName(fieldName);

						// End - 1 keeps the paste inside the cell, before its end-of-cell mark.
						object pastePos = tableCell.Range.End - 1;
						doc.Range(ref pastePos, ref pastePos).Paste();

						if(field.Type == WdFieldType.wdFieldMergeField)
						{
							// The field just pasted is taken as the last field of the cell.
							Field pasteField = tableCell.Range.Fields[tableCell.Range.Fields.Count];
							ReplaceFieldDataText(pasteField,values[fieldName]);
						}

					}
				}
			}
		}

		/// <summary>
		/// Fills the template row's own merge fields with NullText; cells without fields are left
		/// as they are.
		/// </summary>
		private void ReplaceTemplateRowWithNulls()
		{
			foreach(Cell templateCell in _CurrentTemplateRow.Cells)
			{
				if(templateCell.Range.Fields.Count > 0)
				{

					Cell tableCell = _CurrentTemplateRow.Cells[templateCell.ColumnIndex];
					foreach(Field field in templateCell.Range.Fields)
					{
						if(field.Type == WdFieldType.wdFieldMergeField)
						{
							ReplaceFieldDataText(field, NullText);
						}
					}
				}
			}
		}

		/// <summary>
		/// Names are parsed from each mail-merge field's code and compared ignoring case; the loop
		/// stops at the first match.
		/// </summary>
		private bool HasMergeField(_Document doc, string fieldName)
		{
			foreach(MailMergeField field in doc.MailMerge.Fields)
			{
				if(string.Compare(GetFieldName(field.Code.Text), fieldName, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Visits every field in the document, so a token that is used several times is filled at
		/// each place.
		/// </summary>
		private void ReplaceFieldWithTextHelper(_Document doc, string token, string textValue)
		{
			try
			{
				foreach(Field field in doc.Fields)
				{
					if(field.Type == WdFieldType.wdFieldMergeField &&
						string.Compare(GetFieldName(field.Code.Text), token, true) == 0)
					{
						ReplaceFieldDataText(field, textValue);
					}
				}
			}
			catch(Exception e)
			{
				throw new Exception("String replacemnent could not be completed", e);
			}

		}

		private void ReplaceFieldWithImageHelper(_Document doc, string token, string imageFile, string text)
		{
			try
			{
				// A missing image file ends the call silently, before any field is visited.
				if(!File.Exists(imageFile)) return;
				foreach(Field field in doc.Fields)
				{
                    if (field.Type == WdFieldType.wdFieldMergeField &&
						string.Compare(GetFieldName(field.Code.Text), token, true) == 0)
					{
						ReplaceFieldDataImage(field, imageFile, text);
					}
				}
			}
			catch(Exception e)
			{
				throw new Exception("String replacemnent could not be completed", e);
			}


		}
		/// <summary>
		/// On first use the field result becomes one picture and the Selection collapses to its
		/// end. When the field already holds a picture, two paragraphs and the new picture go after
		/// the result. Either way the Selection ends after the picture, where any text is added.
		/// </summary>
		private void ReplaceFieldDataImage(Field field, string imageFile, string text)
		{
			if(field.Result.InlineShapes.Count == 0)
			{
				field.Result.Text = " ";
				field.Result.InlineShapes.AddPicture(imageFile, ref oFalse, ref oTrue, ref oMissing);
				object collapseEnd = field.Result.End;
				templateDoc.Range(ref collapseEnd, ref collapseEnd).Select();
			}
			else
			{
				object collapseEnd = field.Result.End;
				templateDoc.Range(ref collapseEnd, ref collapseEnd).Select();
				// we need to add two paragraphs before the image to format properly.
				appWord.Selection.TypeParagraph();
				appWord.Selection.TypeParagraph();
				appWord.Selection.InlineShapes.AddPicture(imageFile, ref oFalse, ref oTrue, ref oMissing);
			}

			// if there is any text move to next paragraph and add to selection
			if(text != null)
			{
				appWord.Selection.TypeParagraph();
				appWord.Selection.TypeText(text);
			}
		}

		#endregion


		#region IDisposable Members

		/// <summary>
		/// After this _Initialized is false, so the public methods return early.
		/// </summary>
		public void Dispose()
		{
			CloseWord();
		}
		#endregion
	}
}
