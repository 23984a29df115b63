using System;

namespace TelveBex.Partner.Export
{
    #region "CSV Engine Atributes"

    /// <summary>
    /// Ignore a field in the process of writer
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FieldIgnoredAttribute : Attribute
    {
        /// <summary>
        /// Marks a property that is left out of both the header and every row.
        /// </summary>
        public FieldIgnoredAttribute()
        {
        }
    }

    /// <summary>
    /// Specify the order of a field in the process of writer
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DisplayOrderAttribute : Attribute
    {
        /// <summary>
        /// The index is only a sort key, so gaps are allowed. A repeated index does not fail; the
        /// later property is moved to a fallback key after the property count.
        /// </summary>
        public DisplayOrderAttribute(int index)
        {
            this._index = index;
        }

        int _index;

        public int Index
        {
            get { return _index; }
        }
    }

    /// <summary>
    /// Give a friendly name for the field to show in header in the proccess of writing
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Class-level name. CSVWriter does not read it; column headers come from
        /// FieldDisplayNameAttribute or the property name.
        /// </summary>
        public DisplayNameAttribute(string displayName)
        {
            this.DisplayName = displayName;
        }

        internal string DisplayName = null;
    }

    /// <summary>
    /// Specify a null value for a field in the process of writer
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FieldNullValueAttribute : Attribute
    {
        /// <summary>
        /// Crate an instance of a FieldNullValueAttribute pasing the null value to replace by the null value.
        /// </summary>
        /// <param name="nullValue">Null value</param>
        public FieldNullValueAttribute(object nullValue)
        {
            this.NullValue = nullValue;
        }

        /// <summary>
        /// Crate an instance of a FieldNullValueAttribute whit the null value is of type "type"
        /// </summary>
        /// <param name="type">Type of the null value</param>
        /// <param name="nullValue">String that repesent the null value</param>
        public FieldNullValueAttribute(Type type, string nullValue)
            : this(Convert.ChangeType(nullValue, type, null))
        {
        }

        internal object NullValue;
    }

    /// <summary>
    /// Give a friendly name for the field to show in header in the proccess of writing
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FieldDisplayNameAttribute : Attribute
    {
        /// <summary>
        /// The display value must contain non-whitespace text, or writing the header throws.
        /// </summary>
        public FieldDisplayNameAttribute(string displayName)
        {
            this.DisplayValue = displayName;
        }

        internal string DisplayValue = null;
    }

    #endregion

    #region "Converter Base"
    /// <summary>
	/// Abstract Class that every converter class must implements
	/// </summary>
	public abstract class ConverterBase
	{
		#region Custom Member

		#region methods

		/// <summary>
		/// This convert the string value from the file to a field value.
		/// </summary>
		/// <param name="from">The string value from the file.</param>
		/// <returns>The converted value (in the field's type).</returns>
		public abstract object StringToField(string from);

		/// <summary>
		/// This convert the field value to a string representation that will be write to the file.
		/// If not overided only call a ToString method of the field's value.
		/// </summary>
		/// <param name="from">The value of the field.</param>
		/// <returns>The string representation that will be write to the file.</returns>
		public virtual string FieldToString(object from)
		{
			// A null value becomes an empty string rather than throwing.
			if (from == null)
				return String.Empty;

			return from.ToString();
		}
		#endregion

		#region Properties
		/// <summary>
		/// This is a protected member, no are intended to the end user of the engine, only for class inheritance.
		/// Indicate if the Converter class overrides us based nulll field's handling. In some cases we need to indicate nulls
		/// in the field converison, and overriding nulls if was converted as null. 
		/// For example if a field have a field associated and we set that will be handled 
		/// .Net/CLR style, Base class will set the field to the convertion of the null value associated to the 
		/// field, but a converter can handle this situation directly saving the state of the class and returning
		/// this state in the convert method.
		/// </summary>
		protected internal virtual bool CustomNullHandling {
			// The default is false. Derived converters override this only to take over null
			// handling.
			get {
				return false;
			}
		}

		#endregion
		#endregion

		/// <summary>
		/// Read only by ThrowConvertException. The converters in this file pass their target type
		/// directly to ConvertException.
		/// </summary>
		internal Type mDestinationType = null;

		/// <summary>
		/// Base constructor
		/// </summary>
		protected ConverterBase() {
		}

		#region Helper Methods
		/// <summary>
		/// This throw the correct exception about conversion to this fields' type using this converter.
		/// </summary>
		/// <param name="from">The string value trying to convert.</param>
		protected void ThrowConvertException(string from, string errorMsg)
		{
			throw new ConvertException(from, mDestinationType, errorMsg);
		}
		#endregion
	}

    #endregion

    #region "Convert Helpers"
    internal sealed class ConvertHelpers
    {
        static System.Globalization.CultureInfo ci;

        private ConvertHelpers() { }

        static ConvertHelpers()
        {
            // new CultureInfo(LCID) gives a writable copy of the current culture. The current
            // culture object itself may be read-only, and setting NumberFormat on it would throw
            // InvalidOperationException. Only the separators change; every other culture setting
            // follows the current culture.
            ci = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);
            ci.NumberFormat.NumberDecimalSeparator = ".";
            ci.NumberFormat.NumberGroupSeparator = ",";
        }

        /// <summary>
        /// If the separator is ".", the group separator becomes ","; for any other separator, the
        /// group separator becomes ".". Example: with ",", the value 1234.5 is written as 1234,5,
        /// and "1.234,5" parses back to 1234.5. decimalSep must not be null.
        /// </summary>
        private static System.Globalization.CultureInfo CreateCulture(string decimalSep)
        {
            System.Globalization.CultureInfo ci = 
                new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);
            if (decimalSep == ".")
            {
                ci.NumberFormat.NumberDecimalSeparator = ".";
                ci.NumberFormat.NumberGroupSeparator = ",";
            }
            else
            {
                ci.NumberFormat.NumberDecimalSeparator = decimalSep.ToString();
                ci.NumberFormat.NumberGroupSeparator = ".";
            }
            return ci;
        }

        /// <summary>
        /// Each call builds a new converter. UInt16, UInt32, UInt64, Byte and String get null,
        /// which means ToString in the current culture. An enum gets its member name. Every other
        /// type, for example Char, Guid or TimeSpan, throws.
        /// </summary>
        internal static ConverterBase GetDefaultConverter(Type fieldType)
        {
            if (fieldType == typeof(Int16))
                return ConvertHelpers.ToInt16();
            else if (fieldType == typeof(Int32))
                return ConvertHelpers.ToInt32();
            else if (fieldType == typeof(Int64))
                return ConvertHelpers.ToInt64();
            else if (fieldType == typeof(SByte))
                return ConvertHelpers.ToSByte();
            else if (fieldType == typeof(Decimal))
                return ConvertHelpers.ToDecimal();
            else if (fieldType == typeof(Double))
                return ConvertHelpers.ToDouble();
            else if (fieldType == typeof(Single))
                return ConvertHelpers.ToSingle();
            else if (fieldType == typeof(DateTime))
                return ConvertHelpers.ToDateTime();
            else if (fieldType == typeof(Boolean))
                return ConvertHelpers.ToBoolean();
            else if (fieldType == typeof(UInt16) ||
                     fieldType == typeof(UInt32) ||
                     fieldType == typeof(UInt64) ||
                     fieldType == typeof(Byte) ||
                     fieldType == typeof(String))
                return null;
            else if (fieldType.IsEnum)
                return new ConvertHelpers.EnumConverter(fieldType);
            else
                throw new Exception("The field of type: " + fieldType.Name + " is a non system type, " +
                    "so this field need a CustomConverter (see the docs for more info).");
        }

        public static ConverterBase ToSByte()
        {
            return new ConvertHelpers.SByteConverter();
        }

        public static ConverterBase ToInt16()
        {
            return new ConvertHelpers.Int16Converter();
        }

        public static ConverterBase ToInt32()
        {
            return new ConvertHelpers.Int32Converter();
        }

        public static ConverterBase ToInt64()
        {
            return new ConvertHelpers.Int64Converter();
        }

        /// <summary>
        /// The parameterless numeric factories fix "." as the decimal separator, independent of the
        /// machine culture.
        /// </summary>
        public static ConverterBase ToDecimal()
        {
            return ToDecimal(".");
        }

        public static ConverterBase ToDecimal(string decimalSeparator)
        {
            return new ConvertHelpers.DecimalConverter(decimalSeparator);
        }

        public static ConverterBase ToSingle()
        {
            return ToSingle(".");
        }

        public static ConverterBase ToSingle(string decimalSeparator)
        {
            return new ConvertHelpers.SingleConverter(decimalSeparator);
        }

        public static ConverterBase ToDouble()
        {
            return ToDouble(".");
        }

        public static ConverterBase ToDouble(string decimalSeparator)
        {
            return new ConvertHelpers.DoubleConverter(decimalSeparator);
        }

        /// <summary>
        /// The default format is two-digit day, two-digit month and four-digit year with no
        /// separators, which is always eight characters.
        /// </summary>
        public static ConverterBase ToDateTime()
        {
            return ToDateTime("ddMMyyyy");
        }

        public static ConverterBase ToDateTime(string format)
        {
            return new ConvertHelpers.DateTimeConverter(format);
        }

        public static ConverterBase ToBoolean()
        {
            return new ConvertHelpers.BooleanConverter();
        }

        internal class SByteConverter : ConverterBase
        {
            /// <summary>
            /// Convert the string value to a SByte (System.SByte).
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The SByte (System.SByte) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                try
                {
                    return SByte.Parse(StringHelper.RemoveBlanks(from));
                }
                catch
                {
                    throw new ConvertException(from, typeof(Byte));
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                return Convert.ChangeType(from, typeof(SByte), null).ToString();
            }
        }

        internal class Int16Converter : ConverterBase
        {
            /// <summary>
            /// Convert the string value to a Int16 (System.Int16).
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Int16 (System.Int16) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                try
                {
                    return Int16.Parse(StringHelper.RemoveBlanks(from));
                }
                catch
                {
                    throw new ConvertException(from, typeof(Int16));
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                return Convert.ChangeType(from, typeof(Int16), null).ToString();
            }
        }

        internal class Int32Converter : ConverterBase
        {
            /// <summary>
            /// Convert the string value to a Int32 (System.Int32).
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Int32 (System.Int32) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                try
                {
                    return Int32.Parse(StringHelper.RemoveBlanks(from), null);
                }
                catch
                {
                    throw new ConvertException(from, typeof(Int32));
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                // A null provider means the current culture is used for the digits and the
                // negative sign.
                return Convert.ToInt32(from).ToString((IFormatProvider)null);
            }
        }

        internal class Int64Converter : ConverterBase
        {
            /// <summary>
            /// Convert the string value to a Int64 (System.Int64).
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Int64 (System.Int64) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                try
                {
                    return Int64.Parse(StringHelper.RemoveBlanks(from));
                }
                catch
                {
                    throw new ConvertException(from, typeof(Int64));
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                return Convert.ToInt64(from).ToString((IFormatProvider)null);
            }
        }

        /// <summary>
        /// Parsing and formatting use the same culture, so a value written with one separator is
        /// read back with that same separator.
        /// </summary>
        internal class DecimalConverter : ConverterBase
        {
            System.Globalization.CultureInfo ci;

            public DecimalConverter(string decimalSep)
            {
                ci = ConvertHelpers.CreateCulture(decimalSep);
            }

            /// <summary>
            /// Convert the string value to a Decimal (System.Decimal) using a decimal separator.
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Decimal (System.Decimal) value that has the String representation.</returns>
            public override object StringToField(string from)
            {

                try
                {
                    return Decimal.Parse(StringHelper.RemoveBlanks(from), ci);
                }
                catch
                {
                    throw new ConvertException(from, typeof(Decimal));
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                return Convert.ToDecimal(from).ToString(ci);
            }
        }

        internal class SingleConverter : ConverterBase
        {
            System.Globalization.CultureInfo ci;

            public SingleConverter(string decimalSep)
            {
                ci = ConvertHelpers.CreateCulture(decimalSep);
            }


            /// <summary>
            /// Convert the string value to a Single (System.Single) using a decimal separator.
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Single (System.Single) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                try
                {
                    return Single.Parse(StringHelper.RemoveBlanks(from), ci);
                }
                catch
                {
                    throw new ConvertException(from, typeof(Single));
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                return Convert.ToSingle(from).ToString(ci);
            }
        }

        internal class DoubleConverter : ConverterBase
        {
            System.Globalization.CultureInfo ci;

            public DoubleConverter(string decimalSep)
            {
                ci = ConvertHelpers.CreateCulture(decimalSep);
            }

            /// <summary>
            /// Convert the string value to a Double (System.Double) using a decimal separator.
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Double (System.Double) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                try
                {
                    return Double.Parse(StringHelper.RemoveBlanks(from), ci);
                }
                catch
                {
                    throw new ConvertException(from, typeof(Double));
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                return Convert.ToDouble(from).ToString(ci);
            }
        }

        internal class DateTimeConverter : ConverterBase
        {
            private string mFormat;

            public DateTimeConverter() : this("ddMMyyyy") { }
            public DateTimeConverter(string format)
            {
                if (format == null || format == String.Empty)
                    throw new Exception("The format of the DateTime Converter can be null or empty.");

                try
                {
                    // The format is checked by formatting the current time once. An invalid
                    // pattern throws a FormatException, which is replaced by an exception that
                    // names the format.
                    System.DateTime.Now.ToString(format);
                }
                catch
                {
                    throw new Exception("The format: " + "'" + format + " is invalid for the DateTime Converter.");
                }

                mFormat = format;
            }

            /// <summary>
            /// Convert the string value to a DateTime (System.DateTime) using a format.
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The DateTime (System.DateTime) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                // A null input is treated as empty. It then fails ParseExact and reaches the
                // diagnostic branch below.
                if (from == null)
                    from = String.Empty;

                try
                {
                    return DateTime.ParseExact(from.Trim(), mFormat, null);
                }
                catch
                {
                    string addInfo = String.Empty;

                    // The hint compares input length with format length. For example, a
                    // 7-character input against ddMMyyyy (8 characters) reports fewer characters.
                    if (from.Length > mFormat.Length)
                        addInfo = " There are more chars than in the format string: '" + mFormat + "'";
                    else if (from.Length < mFormat.Length)
                        addInfo = " There are less chars than in the format string: '" + mFormat + "'";
                    else
                        addInfo = " Using the format: '" + mFormat + "'";

                    throw new ConvertException(from, typeof(DateTime), addInfo);
                }
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                // The current culture is used. A purely numeric format such as ddMMyyyy is not
                // affected by it.
                return Convert.ToDateTime(from).ToString(mFormat);
            }
        }

        internal class BooleanConverter : ConverterBase
        {
            private string mTrueString = null;
            private string mFalseString = null;

            public BooleanConverter() { }
            public BooleanConverter(string trueStr, string falseStr)
            {
                // Both strings are stored in lower case, and both must be non-null.
                mTrueString = trueStr.ToLower();
                mFalseString = falseStr.ToLower();
            }

            /// <summary>
            /// Convert the string value to a Boolean (System.Boolean).
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Boolean (System.Boolean) value that has the String representation.</returns>
            public override object StringToField(string from)
            {
                object ret;
                try
                {
                    // A null input throws here and is reported as a ConvertException.
                    string fromLower = from.ToLower();

                    if (mTrueString == null)
                    {
                        fromLower = fromLower.Trim();
                        // Matching is case-insensitive after trimming. true and 1 give true;
                        // false, 0 and an empty string give false; anything else, such as yes,
                        // fails.
                        if (fromLower == "true" || fromLower == "1")
                            ret = true;
                        else if (fromLower == "false" || fromLower == "0" || fromLower == "")
                            ret = false;
                        else
                            throw new Exception();
                    }
                    else
                    {
                        // para sacar espacios que tengan los elementos.
                        if (fromLower == this.mTrueString || fromLower.Trim() == this.mTrueString)
                            ret = true;
                        else if (fromLower == this.mFalseString || fromLower.Trim() == this.mFalseString)
                            ret = false;
                        else
                            throw new Exception();
                    }
                }
                catch
                {
                    throw new ConvertException(from, typeof(Boolean));
                }
                return ret;
            }

            /// <summary>
            /// This convert the field value to a string representation that will be write to the file.
            /// </summary>
            /// <param name="from">The value of the field.</param>
            /// <returns>The string representation that will be write to the file.</returns>
            public override string FieldToString(object from)
            {
                bool b = Convert.ToBoolean(from);

                // Without custom strings the output is True or False. With custom strings the
                // lower-cased forms are written, so their case may differ from what was passed to
                // the constructor.
                if (b == true)
                {
                    if (mTrueString == null)
                        return "True";
                    else
                        return mTrueString;
                }
                else
                {
                    if (mFalseString == null)
                        return "False";
                    else
                        return mFalseString;
                }
            }
        }

        /// <summary>
        /// FieldToString is not overridden, so the value's ToString is written: the member name, or
        /// a comma-joined list for combined flags. Because an enum is not a string, the value is
        /// always quoted.
        /// </summary>
        internal class EnumConverter : ConverterBase
        {
            private Type mEnumType;

            public EnumConverter(Type sourceEnum)
            {
                if (!sourceEnum.IsEnum)
                    throw new Exception("The sourceType must be an Enum and is of type " + sourceEnum.Name);
                mEnumType = sourceEnum;
            }

            /// <summary>
            /// Convert the string value to a Enum member.
            /// </summary>
            /// <param name="from">The String with the value to convert.</param>
            /// <returns>The Enum member with the String representation.</returns>
            public override object StringToField(string from)
            {
                try
                {
                    // Parsing is case-insensitive. A numeric string is accepted even if no member
                    // has that value. Only ArgumentException is wrapped. A null input raises
                    // NullReferenceException, and a number outside the underlying type raises
                    // OverflowException; both escape unwrapped.
                    return System.Enum.Parse(mEnumType, from.Trim(), true);
                }
                catch (ArgumentException)
                {
                    throw new ConvertException(from, mEnumType, "The value don't is on the Enum.");
                }
            }
        }
    }
    #endregion
}
