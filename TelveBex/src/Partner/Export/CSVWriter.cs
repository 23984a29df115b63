/*
 * Writes objects to a delimited text file, one row per WriteRecord call, with columns taken from
 * each record's public instance properties by reflection. WriteRecord opens the file on the first
 * non-null record. CheckNeedsHeader adds a header row only while the file is empty, and
 * InternalWriteRecord then writes the values. Both use GetOrderedFieldList for column order and
 * FormatField for conversion, escaping and quoting, so header and data columns line up. Dispose
 * flushes and closes the one StreamWriter.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace TelveBex.Partner.Export
{
    /// <summary>
    /// It write the list of objects in the Stream that have the properties 
    /// attribuited with the rigth attributes.
    /// </summary>
	public class CSVWriter : IDisposable
    {
        #region Fields
        /// <summary>
        /// When false, no header is ever written. When true, a header is written only while the
        /// file holds no bytes, so appending to a non-empty file adds none.
        /// </summary>
        private bool _WriteHeader = true;
        private bool _Append = false;
        private string _fileName = null;
        /// <summary>
        /// Opened by the first non-null record, so a writer that never gets one creates no file.
        /// </summary>
        private StreamWriter _writer = null;
        /// <summary>
        /// NeedsQuoting searches for these three strings. String.IndexOf returns 0 for an empty
        /// string, so an empty value here quotes every string field.
        /// </summary>
        private string _FieldDelimiter = ",";
        private string _RecordDelimiter = Environment.NewLine;
        private string _FieldQuote = "\"";
        private bool disposed = false;
        #endregion

        #region Properties
        #endregion

        #region Constructors
        public CSVWriter(string fileName, bool append, bool writeHeader)
        {
            _fileName = fileName;
            _Append = append;
            _WriteHeader = writeHeader;
        }

        public CSVWriter(string fileName, bool append, bool writeHeader, string fieldDelimiter, string recordDelimiter,
            string fieldQuote) : this(fileName, append, writeHeader) {
            _FieldDelimiter = fieldDelimiter;
            _RecordDelimiter = recordDelimiter;
            _FieldQuote = fieldQuote;
        }
        #endregion

        #region Methods
        public void Dispose() {
            if (!disposed) {
                if (_writer != null) {
                    _writer.Flush();
                    _writer.Close();
                }
                disposed = true;
            }
        }

        private void InitWriter() {
            // Create truncates an existing file, so the header check then sees length 0; Append
            // keeps the existing content.
            FileMode mode = FileMode.Create;
            if (_Append) {
                mode = FileMode.Append;
            }
            _writer = new StreamWriter(
                new FileStream(_fileName, mode, FileAccess.Write, FileShare.Read));
        }

        /// <summary>
        /// Write a record in the file with the rigth format
        /// </summary>
        /// <param name="record">Class that have the record data</param>
        public void WriteRecord(object record) {
            if (record == null) {
                return;
            }

            if (_writer == null) {
                InitWriter();
            }

            // The header check must come before the row, because it decides by whether the stream
            // is still empty.
            CheckNeedsHeader(record.GetType());
            InternalWriteRecord(record);
        }

        /// <summary>
        /// Returns a SortedList keyed by column position, so enumeration gives properties in
        /// ascending order. A DisplayOrderAttribute index is the key when it is free. Properties
        /// with no index, or with one already taken, get the next key counting up from the property
        /// count. Example with A [DisplayOrder(2)], B (none) and C [DisplayOrder(2)]: A gets 2, B
        /// gets 3, C collides and gets 4. Returns null when there are no properties.
        /// </summary>
        private SortedList GetOrderedFieldList(PropertyInfo[] propInfos) {
            if (propInfos == null || propInfos.Length == 0) {
                return null;
            }

            SortedList list = new SortedList(propInfos.Length);
            int position = propInfos.Length;

            int order;
            object[] attributes;
            foreach (PropertyInfo field in propInfos) {
                order = -1;
                attributes = field.GetCustomAttributes(
                    typeof(DisplayOrderAttribute), true);
                if (attributes != null && attributes.Length > 0) {
                    order = ((DisplayOrderAttribute)attributes[0]).Index;
                }

                // The SortedList indexer returns null for a missing key, which is how an index
                // that is already taken is detected.
                if (order == -1 || list[order] != null) {
                    order = position;
                    position++;
                }
                list.Add(order, field);
            }

            return list;
        }

        /// <summary>
        /// A delimiter goes before every column but the first. Ignored properties leave no empty
        /// placeholder, which keeps the row matched to the header.
        /// </summary>
        protected void InternalWriteRecord(object record) {
            bool first = true;
            SortedList fields = this.GetOrderedFieldList(record.GetType().
                GetProperties(BindingFlags.Instance | BindingFlags.Public));

            foreach (DictionaryEntry entry in fields) {
                PropertyInfo field = entry.Value as PropertyInfo;

                if (!field.IsDefined(typeof(FieldIgnoredAttribute), true)) {
                    if (!first) {
                        _writer.Write(_FieldDelimiter);
                    }
                    else {
                        first = false;
                    }

                    object fieldVal = field.GetValue(record, null);
                    object nullVal = null;
                    // FieldNullValueAttribute is consulted only for a null value; its NullValue is
                    // then formatted in place of the missing value.
                    if (fieldVal == null) {
                        object[] attributes = field.GetCustomAttributes(typeof(FieldNullValueAttribute), true);
                        if (attributes != null && attributes.Length > 0)
                        {
                            nullVal = ((FieldNullValueAttribute)attributes[0]).NullValue;
                            // For example, an int NullValue on a string property throws here,
                            // after the earlier fields of the row have already been written.
                            if (nullVal != null && !field.PropertyType.IsAssignableFrom(nullVal.GetType()))
                            {
                                throw new Exception("The NullValue is of type: " +
                                    nullVal.GetType().Name + " that is not asignable to the field " +
                                    field.Name + " of type: " + field.PropertyType.Name);
                            }
                        }
                    }
                    _writer.Write(this.FormatField(fieldVal, nullVal));
                }
            }
            _writer.Write(_RecordDelimiter);
        }

        protected void CheckNeedsHeader(Type type) {
            // Flushing makes BaseStream.Length count text still buffered in the StreamWriter.
            // Without it, a second record could see length 0 and repeat the header.
            _writer.Flush();
            if (!_WriteHeader || _writer.BaseStream.Length > 0) {
                return;
            }

            SortedList fields = this.GetOrderedFieldList(type.
                GetProperties(BindingFlags.Instance | BindingFlags.Public));

            bool first = true;

            foreach (DictionaryEntry entry in fields) {
                PropertyInfo field = entry.Value as PropertyInfo;

                if (!field.IsDefined(typeof(FieldIgnoredAttribute), true)) {
                    if (!first) {
                        _writer.Write(_FieldDelimiter);
                    }
                    else {
                        first = false;
                    }

                    string fieldName = field.Name;
                    object[] attributes = field.GetCustomAttributes(typeof(FieldDisplayNameAttribute), true);
                    if (attributes != null && attributes.Length > 0) {
                        fieldName = ((FieldDisplayNameAttribute)attributes[0]).DisplayValue;
                        // A display name that is null, empty or only whitespace throws instead of
                        // giving a blank column title.
                        if (fieldName == null || fieldName.Trim().Length == 0) {
                            throw new Exception("Invalid Display Value for " + field.Name);
                        }
                    }
                    // Titles also go through FormatField, so a title containing a space or a
                    // delimiter is quoted.
                    _writer.Write(this.FormatField(fieldName, null));
                }
            }
            _writer.Write(_RecordDelimiter);
        }

        protected string EscapeFieldValue(string value) {
            return value.Replace(_FieldQuote, _FieldQuote + _FieldQuote);
        }

        protected string FormatField(object value, object nullValue) {
            object dataVal = value;
            if (value == null) {
                dataVal = nullValue;
            }

            // A null property value with no configured null value is written as an empty, unquoted field.
            if (dataVal == null) {
                return string.Empty;
            }

            string textVal = null;
            // The converter is chosen by runtime type. Strings, unsigned integers and Byte get
            // null and use ToString. GetDefaultConverter throws for types it does not list and
            // that are not enums, such as Guid.
            ConverterBase converter = ConvertHelpers.GetDefaultConverter(dataVal.GetType());
            if (converter == null) {
                textVal = dataVal.ToString();
            }
            else {
                textVal = converter.FieldToString(dataVal);
            }

            // Escaping happens before the quoting decision. An unquoted string never contains the
            // quote, so escaping only changes text that ends up quoted; with the default quote,
            // a"b becomes a""b.
            textVal = this.EscapeFieldValue(textVal);

            if (this.NeedsQuoting(dataVal)) {
                return _FieldQuote + textVal + _FieldQuote;
            }
            else {
                return textVal;
            }
        }

        /// <summary>
        /// Every non-string value is quoted, so numbers, booleans and dates always appear inside
        /// quotes. A string is quoted if it contains the quote, the field delimiter, the record
        /// delimiter or any whitespace. For example, Main Lane is quoted for its space, while Lane1
        /// is written bare.
        /// </summary>
        protected bool NeedsQuoting(object value) {
            Type type = value.GetType();
            if (type == typeof(string)) {
                string strValue = value.ToString();
                if (strValue.IndexOf(_FieldQuote) != -1 ||
                    strValue.IndexOf(_FieldDelimiter) != -1 ||
                    strValue.IndexOf(_RecordDelimiter) != -1) {
                    return true;
                }

                for (int i = 0; i < strValue.Length; i++) {
                    if (Char.IsWhiteSpace(strValue[i])) {
                        return true;
                    }
                }
                return false;
            }
            else {
                return true;
            }
        }
        #endregion
    }
}
