/*
 * Describes attributes by id, value type, quantity bounds and an editable flag, and defines the
 * value types that check, normalise, format and edit their values. Create maps a type name to one
 * of five subclasses. The base constructor stores the raw minimum, maximum and default strings and
 * then calls the virtual ParseStoreValues, so each subclass turns them into typed bounds. An empty
 * string means "no bound" or "no default". GetAttributeEditControls and GetValueString both take
 * their value from GetAppropiateValue, which swaps in the default or clamps to the bounds. Apart
 * from the parse fallbacks, most failures are re-thrown as VelteviaException after tracing or
 * processing.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;
using TelveBex.AttributesUI;

namespace TelveBex.Engine.Attributes
{
	/// <summary>
	/// VelteviaAttribute
	/// </summary>
	public class VelteviaAttribute
	{
		/// <summary>
		/// The id, type, quantity bounds and editable flag are set only by the constructor and are
		/// read-only afterwards. The name and default name stay null until they are assigned
		/// through their setters.
		/// </summary>
		protected string _AttributeId;
		protected string _AttributeName;
		protected string _AttributeDefaultName;
		protected int _QuantityMinimum;
		protected int _QuantityMaximum;
		protected AttributeType _AttributeType;
		protected bool _Editable;

		/// <summary>
		/// GetAttributeId
		/// </summary>
		public string AttributeId { get { return _AttributeId; } }

		public string AttributeName
		{
			get { return _AttributeName; }
			set { _AttributeName = value; }
		}

		public string AttributeDefaultName
		{
			get { return _AttributeDefaultName; }
			set { _AttributeDefaultName = value; }
		}

		/// <summary>
		/// GetQuantityMinimum
		/// </summary>
		public int QuantityMinimum { get { return _QuantityMinimum; } }

		/// <summary>
		/// GetQuantityMaximum
		/// </summary>
		public int QuantityMaximum { get { return _QuantityMaximum; } }

		/// <summary>
		/// GetAttributeType
		/// </summary>
		public AttributeType AttributeType { get { return _AttributeType; } }

		/// <summary>
		/// GetEditable
		/// </summary>
		public bool Editable { get { return _Editable; } }

		/// <summary>
		/// VelteviaAttribute
		/// </summary>
		public VelteviaAttribute(string attrId,
			AttributeType attrType,
			int qmin,
			int qmax,
			bool editable)
		{
			_AttributeId = attrId;
			_AttributeType = attrType;
			_QuantityMinimum = qmin;
			_QuantityMaximum = qmax;
			_Editable = editable;
		}
	}

	/// <summary>
	/// AttributeType
	/// </summary>
	public class AttributeType
	{
		/// <summary>
		/// These hold the raw strings given to Create. HasMin, HasMax and HasDefault test only
		/// their length, so an empty string marks a missing bound or default, whatever the parsed
		/// typed field holds.
		/// </summary>
		protected string _SMin;
		protected string _SMax;
		protected string _SDefault;

		#region Factory Method
		/// <summary>
		/// Create
		/// </summary>
		public static AttributeType Create(string type, string sMin, string sMax, string sDefault)
		{
			// The switch uses exact, case-sensitive type names. An unknown or null name reaches
			// default and returns null without throwing, so callers must check the result. Errors
			// thrown while a subclass constructor parses its strings land in the catch blocks
			// below.
			try
			{
				switch (type)
				{
					// The string type takes only a maximum length and the boolean type only a
					// default; the number, calendar and percent types take all three strings.
					case "string":
						return new AttributeStringType(sMax, sDefault);
					case "number":
						return new AttributeNumberType(sMin, sMax, sDefault);
					case "calendar":
						return new AttributeCalendarType(sMin, sMax, sDefault);
					case "boolean":
						return new AttributeBooleanType(sDefault);
					case "percent":
						return new AttributePercentType(sMin, sMax, sDefault);
					default:
						return null;
				}
			}
			catch (VelteviaException ex)
			{
				// A VelteviaException is traced and re-thrown. Any other exception is wrapped,
				// processed once and thrown as a VelteviaException. Many methods below repeat this
				// pattern.
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}
		#endregion

		/// <summary>
		/// AttributeType
		/// </summary>
		public AttributeType(string sMin, string sMax, string sDefault)
		{
			_SMin = sMin;
			_SMax = sMax;
			_SDefault = sDefault;

			// This virtual call dispatches to the subclass override before the subclass
			// constructor body runs. An override can therefore rely on _SMin, _SMax and _SDefault,
			// but on nothing the subclass constructor itself assigns.
			ParseStoreValues();
		}

		#region Conversion Routines
		/// <summary>
		/// ParseStoreValues
		/// </summary>
		protected virtual void ParseStoreValues()
		{ }
		#endregion

		#region Ui routines
		/// <summary>
		/// Type
		/// </summary>
		public virtual string Type
		{
			// Subclasses return the same names that Create switches on. GetAppropiateValue
			// compares this name with the caller's currentType to decide whether the value belongs
			// to this type.
			get { return string.Empty; }
		}

		/// <summary>
		/// HasMin
		/// </summary>
		public virtual bool HasMin
		{
			// The length is read directly, so these checks need non-null strings. The string type
			// is built with a null minimum and overrides HasMin to false; the boolean type is
			// built with null bounds and overrides both HasMin and HasMax.
			get { return _SMin.Length > 0; }
		}

		/// <summary>
		/// HasMax
		/// </summary>
		public virtual bool HasMax
		{
			get { return _SMax.Length > 0; }
		}

		/// <summary>
		/// HasDefault
		/// </summary>
		public virtual bool HasDefault
		{
			get { return _SDefault.Length > 0; }
		}

		/// <summary>
		/// GetAttributeEditControls
		/// </summary>
		public virtual Control[] GetAttributeEditControls(int left,
			int top,
			int maxwidth,
			int maxheight,
			int attributeIndex,
			int valueIndex,
			string currentType,
			object currentValue)
		{
			try
			{
				// A single text box shows what GetAppropiateValue returns with getDefault true. A
				// null or mismatched value therefore shows the default when one exists, and an
				// empty box otherwise.
				TextBox tb = new TextBox();
				tb.Name = frmFillShapeAttributes.ControlNameForAttrLayout(
					"attrVal", attributeIndex, valueIndex);
				tb.Location = new Point(left, top);
				tb.Size = new Size(maxwidth, maxheight);
				object tmp = GetAppropiateValue(currentType, currentValue, true);
				if (tmp != null)
				{
					tb.Text = tmp.ToString();
				}

				return new Control[] { tb };
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// GetRangeString
		/// </summary>
		public virtual string GetRangeString()
		{
			// With min "1" and max "10" the result is "1 - 10". With only a minimum it is "1 - ",
			// with only a maximum " - 10", and with neither an empty string.
			string range = string.Empty;
			if (HasMin)
			{
				range = _SMin + " - ";
				if (HasMax)
				{
					range += _SMax;
				}
			}
			else if (HasMax)
			{
				range = " - " + _SMax;
			}

			return range;
		}
		#endregion

		#region Value Operations
		/// <summary>
		/// GetAppropiateValue
		/// </summary>
		public virtual object GetAppropiateValue(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			// The base passes the value through unchanged; subclasses replace this with defaulting
			// and clamping.
			return curentValue;
		}

		/// <summary>
		/// GetValueString
		/// </summary>
		public virtual string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			// The base produces no text; every subclass overrides both GetValueString overloads.
			return null;
		}
		/// <summary>
		/// GetValueString
		/// </summary>
		public virtual string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault,
			bool useCurrentCulture)
		{
			return null;
		}

		/// <summary>
		/// IsValueStringValid
		/// </summary>
		public virtual bool IsValueStringValid(
			string valSToValidate,
			out string reason)
		{
			// The string goes straight to IsValueValid, so in the base class only a null string
			// fails.
			return IsValueValid(valSToValidate, out reason);
		}

		/// <summary>
		/// IsValueValid
		/// </summary>
		public virtual bool IsValueValid(
			object valToValidate,
			out string reason)
		{
			// On success reason stays null; it is set only when the value is null.
			reason = null;
			if (valToValidate == null)
			{
				reason = GUILanguage.Instance.GetMessageString("msgValNull");
				return false;
			}

			return true;
		}
		#endregion
	}

	/// <summary>
	/// AttributeStringType
	/// </summary>
	public class AttributeStringType : AttributeType
	{
		/// <summary>
		/// This is the pixel width of the Edit button. The text box is made editW + 1 narrower so
		/// the button fits to its right.
		/// </summary>
		public const int editW = 44;
		protected int _Max;
		/// <summary>
		/// This public delegate is attached to each Edit button when the controls are built. A null
		/// value leaves the button with no click handler.
		/// </summary>
		public EventHandler EditTrigger;

		/// <summary>
		/// Max
		/// </summary>
		public int Max
		{
			get { return _Max; }
		}

		/// <summary>
		/// Default
		/// </summary>
		public string Default
		{
			get { return _SDefault; }
		}

		/// <summary>
		/// Type
		/// </summary>
		public override string Type { get { return "string"; } }

		/// <summary>
		/// AttributeStringType
		/// </summary>
		public AttributeStringType(string sMax, string sDefault)
			: base(null, sMax, sDefault)
		{
		}

		/// <summary>
		/// ParseStoreValues
		/// </summary>
		protected override void ParseStoreValues()
		{
			// _Max becomes -1 when no maximum string was given. HasMax is then false, so -1 is
			// never used as a length limit.
			if (_SMax.Length > 0)
			{
				_Max = Utilities.ParseIntFromXMLStoreFormat(_SMax);
			}
			else
			{
				_Max = -1;
			}

		}

		#region Ui routines
		/// <summary>
		/// HasMin
		/// </summary>
		public override bool HasMin
		{
			get { return false; }
		}

		/// <summary>
		/// GetAttributeEditControls
		/// </summary>
		public override Control[] GetAttributeEditControls(int left,
			int top,
			int maxwidth,
			int maxheight,
			int attributeIndex,
			int valueIndex,
			string currentType,
			object currentValue)
		{
			try
			{
				TextBox tb = new TextBox();
				tb.Name = "attrVal" + attributeIndex.ToString()
					+ "_" + valueIndex.ToString();
				tb.Location = new Point(left, top);
				// With left 10 and maxwidth 200, the box starts at x 10 and is 155 wide.
				tb.Size = new Size(maxwidth - editW - 1, maxheight);

				Button bt = new Button();
				bt.Name = frmFillShapeAttributes.ControlNameForAttrLayout(
					"bEdit", attributeIndex, valueIndex);
				if (EditTrigger != null)
				{
					// The handler is bound to the delegate EditTrigger holds at this moment.
					// Assigning EditTrigger later does not change buttons that were already built.
					bt.Click += new EventHandler(EditTrigger.Invoke);
				}
				// The Tag links the button to its text box, so the click handler can reach the box
				// it should edit.
				bt.Tag = tb;
				// Continuing the example: the button starts at x 167 and is 44 wide, and it sits 2
				// pixels lower than the box.
				bt.Location = new Point(left + maxwidth - editW + 1, top + 2);
				bt.Size = new Size(editW, maxheight);
				bt.Text = GUILanguage.Instance.GetMessageString("Edit");
				object tmp = GetAppropiateValue(currentType, currentValue, true);
				if (tmp != null)
				{
					tb.Text = tmp.ToString();
				}

				return new Control[] { tb, bt };
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}
		#endregion

		#region Value Operations
		public override object GetAppropiateValue(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			// A null value, or one stored under another type name, is replaced by the default only
			// when a default exists and getDefault is true; otherwise null is returned.
			if (curentValue == null ||
				currentType != Type)
			{
				if (HasDefault)
				{
					if (getDefault)
					{
						return _SDefault;
					}
				}
			}
			else if (curentValue != null &&
				currentType == Type)
			{
				string val = curentValue.ToString();
				// The text is cut to Max characters: with Max 5, "abcdefg" becomes "abcde". No
				// maximum leaves it whole.
				if (HasMax && val.Length > Max)
				{
					val = val.Substring(0, Max);
				}
				return val;
			}

			return null;
		}

		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault,
			bool useCurrentCulture)
		{
			// useCurrentCulture has no effect for strings.
			return GetValueString(currentType, curentValue, getDefault);
		}
		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			try
			{
				object obj = GetAppropiateValue(currentType, curentValue, getDefault);
				if (obj == null)
				{
					return null;
				}

				return obj.ToString();
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// IsValueValid
		/// </summary>
		public override bool IsValueValid(object valToValidate, out string reason)
		{
			try
			{
				reason = null;
				if (!base.IsValueValid(valToValidate, out reason))
				{
					return false;
				}

				// Only an actual string passes. Any other type fails with reason left null.
				if (valToValidate.GetType() != typeof(string))
				{
					return false;
				}
				string sVal = (string)valToValidate;
				// The length limit applies only when a maximum was given; the reason text is
				// formatted with Max.
				if (HasMax && sVal.Length > Max)
				{
					reason = string.Format(
						GUILanguage.Instance.GetMessageString("msgLenAboveMax"),
						Max);
					return false;
				}

				return true;
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// IsValueStringValid
		/// </summary>
		public override bool IsValueStringValid(
			string valSToValidate,
			out string reason)
		{
			return IsValueValid(valSToValidate, out reason);
		}
		#endregion
	}

	/// <summary>
	/// AttributeNumberType
	/// </summary>
	public class AttributeNumberType : AttributeType
	{
		/// <summary>
		/// Each of these is -1 when its string was empty. Because HasMin, HasMax and HasDefault
		/// test the strings, -1 is a placeholder and never acts as a bound or default.
		/// </summary>
		protected decimal _Min;
		protected decimal _Max;
		protected decimal _Default;

		/// <summary>
		/// Min
		/// </summary>
		public decimal Min
		{
			get { return _Min; }
		}

		/// <summary>
		/// Max
		/// </summary>
		public decimal Max
		{
			get { return _Max; }
		}

		/// <summary>
		/// Default
		/// </summary>
		public decimal Default
		{
			get { return _Default; }
		}

		/// <summary>
		/// Type
		/// </summary>
		public override string Type { get { return "number"; } }

		/// <summary>
		/// AttributeNumberType
		/// </summary>
		public AttributeNumberType(string sMin, string sMax, string sDefault)
			: base(sMin, sMax, sDefault)
		{
		}

		/// <summary>
		/// ParseStoreValues
		/// </summary>
		protected override void ParseStoreValues()
		{
			if (_SMin.Length > 0)
			{
				_Min = Utilities.ParseDecimalFromXMLStoreFormat(_SMin);
			}
			else
			{
				_Min = -1;
			}
			if (_SMax.Length > 0)
			{
				_Max = Utilities.ParseDecimalFromXMLStoreFormat(_SMax);
			}
			else
			{
				_Max = -1;
			}

			// The default string is parsed with the same store-format routine as the bounds.
			if (_SDefault.Length > 0)
			{
				_Default = Utilities.ParseDecimalFromXMLStoreFormat(_SDefault);
			}
			else
			{
				_Default = -1;
			}
		}

		#region Value Operations
		/// <summary>
		/// GetAppropiateValue
		/// </summary>
		public override object GetAppropiateValue(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			// Defaulting works as in the string type; on a type mismatch the current value is
			// ignored even when it is non-null.
			if (curentValue == null ||
				currentType != Type)
			{
				if (HasDefault)
				{
					if (getDefault)
					{
						return Default;
					}
				}
			}
			else if (curentValue != null &&
				currentType == Type)
			{
				// The value's string form goes through the store-format parser, so both a decimal
				// and a stored string take the same path.
				decimal val = Utilities.ParseDecimalFromXMLStoreFormat(curentValue.ToString());
				// Clamping applies the maximum first and then the minimum. With bounds 0 and 100,
				// "150" gives 100 and "-3" gives 0. If Min were above Max, the result would end at
				// Min.
				if (HasMax && val > Max)
				{
					val = Max;
				}
				if (HasMin && val < Min)
				{
					val = Min;
				}
				return val;
			}

			return null;
		}

		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault,
			bool useCurrentCulture)
		{
			// useCurrentCulture has no effect; numbers are always written in store format.
			return GetValueString(currentType, curentValue, getDefault);
		}
		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			try
			{
				object obj = GetAppropiateValue(currentType, curentValue, getDefault);
				if (obj == null)
				{
					return null;
				}

				// The clamped or default decimal is written in store format, not display format.
				return Utilities.ConvertDecimalToXMLStoreFormat((decimal)obj);
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// IsValueValid
		/// </summary>
		public override bool IsValueValid(object valToValidate, out string reason)
		{
			try
			{
				if (!base.IsValueValid(valToValidate, out reason))
				{
					return false;
				}

				// Only a boxed decimal passes. An int or a double fails here with reason left
				// null.
				if (valToValidate.GetType() != typeof(decimal))
				{
					return false;
				}
				decimal val = (decimal)valToValidate;
				// A value below the minimum fails before the maximum is checked; each message is
				// formatted with the bound it broke.
				if (HasMin && val < Min)
				{
					reason = string.Format(
						GUILanguage.Instance.GetMessageString("msgValueBellowMin"),
						Min);
					return false;
				}
				if (HasMax && val > Max)
				{
					reason = string.Format(
						GUILanguage.Instance.GetMessageString("msgValueAboveMax"),
						Max);
					return false;
				}

				return true;
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// IsValueStringValid
		/// </summary>
		public override bool IsValueStringValid(string valSToValidate, out string reason)
		{
			reason = null;
			if (valSToValidate == null
				|| valSToValidate.Length == 0)
			{
				reason = GUILanguage.Instance.GetMessageString("msgValNull");
				return false;
			}

			try
			{
				// Decimal.Parse reads the text with the current culture, unlike the store-format
				// parsing used elsewhere in this class. The catch turns any exception in the parse
				// or the validation into the invalid-number message.
				return IsValueValid(Decimal.Parse(valSToValidate), out reason);
			}
			catch
			{
				reason = GUILanguage.Instance.GetMessageString("msgInvalidFloat");
				return false;
			}
		}
		#endregion
	}

	/// <summary>
	/// AttributePercentType
	/// </summary>
	public class AttributePercentType : AttributeType
	{
		/// <summary>
		/// The percent type repeats the number type's parsing, clamping, store-format output and
		/// validation; only the Type name differs.
		/// </summary>
		protected decimal _Min;
		protected decimal _Max;
		protected decimal _Default;

		/// <summary>
		/// Min
		/// </summary>
		public decimal Min
		{
			get { return _Min; }
		}

		/// <summary>
		/// Max
		/// </summary>
		public decimal Max
		{
			get { return _Max; }
		}

		/// <summary>
		/// Default
		/// </summary>
		public decimal Default
		{
			get { return _Default; }
		}

		/// <summary>
		/// Type
		/// </summary>
		public override string Type { get { return "percent"; } }

		/// <summary>
		/// AttributePercentType
		/// </summary>
		public AttributePercentType(string sMin, string sMax, string sDefault)
			: base(sMin, sMax, sDefault)
		{
		}

		/// <summary>
		/// ParseStoreValues
		/// </summary>
		protected override void ParseStoreValues()
		{
			if (_SMin.Length > 0)
			{
				_Min = Utilities.ParseDecimalFromXMLStoreFormat(_SMin);
			}
			else
			{
				_Min = -1;
			}
			if (_SMax.Length > 0)
			{
				_Max = Utilities.ParseDecimalFromXMLStoreFormat(_SMax);
			}
			else
			{
				_Max = -1;
			}

			// As with numbers, -1 here is a placeholder when no default string was given.
			if (_SDefault.Length > 0)
			{
				_Default = Utilities.ParseDecimalFromXMLStoreFormat(_SDefault);
			}
			else
			{
				_Default = -1;
			}
		}

		#region Value Operations
		/// <summary>
		/// GetAppropiateValue
		/// </summary>
		public override object GetAppropiateValue(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			// The default is returned only when HasDefault and getDefault are both true; otherwise
			// null.
			if (curentValue == null ||
				currentType != Type)
			{
				if (HasDefault)
				{
					if (getDefault)
					{
						return Default;
					}
				}
			}
			else if (curentValue != null &&
				currentType == Type)
			{
				// The value is clamped as in the number type: with bounds 0 and 100, "120" gives
				// 100.
				decimal val = Utilities.ParseDecimalFromXMLStoreFormat(curentValue.ToString());
				if (HasMax && val > Max)
				{
					val = Max;
				}
				if (HasMin && val < Min)
				{
					val = Min;
				}
				return val;
			}

			return null;
		}

		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault,
			bool useCurrentCulture)
		{
			return GetValueString(currentType, curentValue, getDefault);
		}
		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			try
			{
				object obj = GetAppropiateValue(currentType, curentValue, getDefault);
				if (obj == null)
				{
					return null;
				}

				return Utilities.ConvertDecimalToXMLStoreFormat((decimal)obj);
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// IsValueValid
		/// </summary>
		public override bool IsValueValid(object valToValidate, out string reason)
		{
			try
			{
				if (!base.IsValueValid(valToValidate, out reason))
				{
					return false;
				}

				if (valToValidate.GetType() != typeof(decimal))
				{
					return false;
				}
				decimal val = (decimal)valToValidate;
				if (HasMin && val < Min)
				{
					reason = string.Format(
						GUILanguage.Instance.GetMessageString("msgValueBellowMin"),
						Min);
					return false;
				}
				if (HasMax && val > Max)
				{
					reason = string.Format(
						GUILanguage.Instance.GetMessageString("msgValueAboveMax"),
						Max);
					return false;
				}

				return true;
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// IsValueStringValid
		/// </summary>
		public override bool IsValueStringValid(string valSToValidate, out string reason)
		{
			reason = null;
			if (valSToValidate == null
				|| valSToValidate.Length == 0)
			{
				reason = GUILanguage.Instance.GetMessageString("msgValNull");
				return false;
			}

			try
			{
				// A string Decimal.Parse rejects gets the invalid-number reason; a parsed value is
				// then range-checked.
				return IsValueValid(Decimal.Parse(valSToValidate), out reason);
			}
			catch
			{
				reason = GUILanguage.Instance.GetMessageString("msgInvalidFloat");
				return false;
			}
		}
		#endregion
	}

	/// <summary>
	/// AttributeCalendarType
	/// </summary>
	public class AttributeCalendarType : AttributeType
	{
		/// <summary>
		/// Unlike the numeric types, missing calendar bounds are filled with the widest dates, so
		/// _Min and _Max always hold usable dates.
		/// </summary>
		protected DateTime _Min;
		protected DateTime _Max;
		protected DateTime _Default;

		/// <summary>
		/// Min
		/// </summary>
		public DateTime Min
		{
			get { return _Min; }
		}

		/// <summary>
		/// Max
		/// </summary>
		public DateTime Max
		{
			get { return _Max; }
		}

		/// <summary>
		/// Default
		/// </summary>
		public DateTime Default
		{
			get { return _Default; }
		}

		/// <summary>
		/// Type
		/// </summary>
		public override string Type { get { return "calendar"; } }

		/// <summary>
		/// AttributeCalendarType
		/// </summary>
		public AttributeCalendarType(string sMin, string sMax, string sDefault)
			: base(sMin, sMax, sDefault)
		{
			try
			{
				// ParseStoreValues already ran from the base constructor; this call parses the
				// strings again, inside the calendar's own error handling.
				ParseStoreValues();
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		#region Ui routines
		/// <summary>
		/// GetAttributeEditControls
		/// </summary>
		public override Control[] GetAttributeEditControls(int left,
			int top,
			int maxwidth,
			int maxheight,
			int attributeIndex,
			int valueIndex,
			string currentType,
			object currentValue)
		{
			try
			{
				// The vendor context supplies UseLocalizedDateTimeFormat, which decides how the
				// current value is parsed below.
				VendorContext vc = new VendorContext();

				DateTimePicker tb = new DateTimePicker();
				tb.Name = frmFillShapeAttributes.ControlNameForAttrLayout(
					"attrVal", attributeIndex, valueIndex);
				tb.Location = new Point(left, top);
				tb.Size = new Size(maxwidth, maxheight);

				tb.Format = DateTimePickerFormat.Custom;
				tb.CustomFormat = DateTimeWrapper.DateFormatShortUser;
				// DateTimePicker throws ArgumentOutOfRangeException for a MinDate or MaxDate
				// outside its supported range. A missing bound, which sits at the extreme DateTime
				// values, is therefore replaced by the picker's own limit.
				tb.MinDate = Min < DateTimePicker.MinimumDateTime ? DateTimePicker.MinimumDateTime : Min;
				tb.MaxDate = Max > DateTimePicker.MaximumDateTime ? DateTimePicker.MaximumDateTime : Max;
				tb.DropDown += new EventHandler(Utilities.vcDTP1_DropDown);
				// When localized formatting is on, the stored value is parsed as a
				// culture-formatted date; otherwise it is parsed from store format.
				object tmp = GetAppropiateValue(
					currentType, currentValue, true, vc.UseLocalizedDateTimeFormat);
				if (tmp != null)
				{
					// The calendar GetAppropiateValue returns either null or a DateTime, so this
					// cast matches what it returns.
					tb.Value = (DateTime)tmp;
				}

				return new Control[] { tb };
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}
		#endregion

		#region Conversion Routines
		/// <summary>
		/// ParseStoreValues
		/// </summary>
		protected override void ParseStoreValues()
		{
			try
			{
				if (_SMin.Length > 0)
				{
					_Min = Utilities.ParseDateTimeFromXMLStoreFormat(_SMin);
				}
				else
				{
					// The placeholder passes through the same internal-string and store-format
					// conversion as a stored bound.
					_Min = Utilities.ParseDateTimeFromXMLStoreFormat(
						DateTimeWrapper.DateTimeToInternalString(DateTime.MinValue));
				}
				if (_SMax.Length > 0)
				{
					_Max = Utilities.ParseDateTimeFromXMLStoreFormat(_SMax);
				}
				else
				{
					_Max = Utilities.ParseDateTimeFromXMLStoreFormat(
						DateTimeWrapper.DateTimeToInternalString(DateTime.MaxValue));
				}

				if (_SDefault.Length > 0)
				{
					_Default = Utilities.ParseDateTimeFromXMLStoreFormat(_SDefault);
				}
				else
				{
					// A missing default also becomes a DateTime.MinValue placeholder. HasDefault
					// is false in that case, so GetAppropiateValue never returns it.
					_Default = Utilities.ParseDateTimeFromXMLStoreFormat(
						DateTimeWrapper.DateTimeToInternalString(DateTime.MinValue));
				}
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// GetAppropiateValue
		/// </summary>
		public override object GetAppropiateValue(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			// The public three-argument form always parses the value from store format.
			return GetAppropiateValue(
				currentType,
				curentValue,
				getDefault,
				false);
		}

		/// <summary>
		/// GetAppropiateValue
		/// </summary>
		private object GetAppropiateValue(
			string currentType,
			object curentValue,
			bool getDefault,
			bool useCurrentCulture)
		{
			VendorContext vc = new VendorContext();

			if (curentValue == null ||
				currentType != Type)
			{
				if (HasDefault)
				{
					if (getDefault)
					{
						return Default;
					}
				}
			}
			else if (curentValue != null &&
				currentType == Type)
			{
				DateTime val;
				// The flag selects the parser: culture-formatted text or store-format text.
				if (useCurrentCulture)
				{
					val = Utilities.ParseDateTime(curentValue.ToString());
				}
				else
				{
					val = Utilities.ParseDateTimeFromXMLStoreFormat(curentValue.ToString());
				}
				// Clamping applies the maximum first and then the minimum, as in the numeric
				// types.
				if (HasMax && val > Max)
				{
					val = Max;
				}
				if (HasMin && val < Min)
				{
					val = Min;
				}
				return val;
			}

			return null;
		}

		/// <summary>
		/// IsValueValid
		/// </summary>
		public override bool IsValueValid(object valToValidate, out string reason)
		{
			try
			{
				if (!base.IsValueValid(valToValidate, out reason))
				{
					return false;
				}

				// Only a boxed DateTime passes. Out-of-range dates fail with reason left null,
				// unlike the numeric types, which give a message.
				if (valToValidate.GetType() != typeof(DateTime))
				{
					return false;
				}
				DateTime cal = (DateTime)valToValidate;
				if (HasMin && cal < Min)
				{
					return false;
				}
				if (HasMax && cal > Max)
				{
					return false;
				}

				return true;
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// IsValueStringValid
		/// </summary>
		public override bool IsValueStringValid(string valSToValidate, out string reason)
		{
			reason = null;
			if (valSToValidate == null
				|| valSToValidate.Length == 0)
			{
				reason = GUILanguage.Instance.GetMessageString("msgValNull");
				return false;
			}

			try
			{
				// DateTime.Parse reads the text with the current culture; an unparsable string
				// returns false with no reason.
				return IsValueValid(DateTime.Parse(valSToValidate), out reason);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			// The three-argument form always writes store format.
			return GetValueString(currentType, curentValue, getDefault, false);
		}
		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault,
			bool useCurrentCulture)
		{
			VendorContext vc = new VendorContext();

			object obj = GetAppropiateValue(
				currentType,
				curentValue,
				getDefault,
				useCurrentCulture);
			if (obj == null)
			{
				return null;
			}

			string result;
			// The short localized date is used only when the caller asks for the current culture
			// and the vendor context also enables it. The date is then re-parsed from
			// obj.ToString(), which round-trips it through the current culture.
			if (useCurrentCulture && vc.UseLocalizedDateTimeFormat)
			{
				result = DateTime.Parse(obj.ToString()).ToShortDateString();
			}
			else
			{
				result = Utilities.ConvertDateTimeToXMLStoreFormat((DateTime)obj);
			}
			return result;
		}
		#endregion

		#region UI helpers
		/// <summary>
		/// GetRangeString
		/// </summary>
		public override string GetRangeString()
		{
			string range = string.Empty;
			// The raw bound strings are re-parsed from the internal format and shown in the user's
			// date format, not taken from _Min and _Max.
			if (HasMin)
			{
				range = DateTimeWrapper.DateTimeToUserString(
					DateTimeWrapper.ParseDateFromInternal(_SMin))
					+ " - ";
				if (HasMax)
				{
					range += DateTimeWrapper.DateTimeToUserString(
						DateTimeWrapper.ParseDateFromInternal(_SMax));
				}
			}
			else if (HasMax)
			{
				range = " - "
					+ DateTimeWrapper.DateTimeToUserString(
						DateTimeWrapper.ParseDateFromInternal(_SMax));
			}

			return range;
		}
		#endregion
	}

	/// <summary>
	/// AttributeBooleanType
	/// </summary>
	public class AttributeBooleanType : AttributeType
	{
		/// <summary>
		/// This stays false when no default string is given.
		/// </summary>
		protected bool _Default;

		/// <summary>
		/// Default
		/// </summary>
		public bool Default
		{
			get { return _Default; }
		}

		/// <summary>
		/// Type
		/// </summary>
		public override string Type { get { return "boolean"; } }

		/// <summary>
		/// AttributeBooleanType
		/// </summary>
		public AttributeBooleanType(string sDefault)
			: base(null, null, sDefault)
		{
			// The boolean type does not override ParseStoreValues, so its constructor parses the
			// default here, after the base constructor has finished.
			if (_SDefault.Length > 0)
			{
				_Default = Utilities.ParseBoolFromXMLStoreFormat(_SDefault);
			}
		}

		#region Ui routines
		/// <summary>
		/// HasMin
		/// </summary>
		public override bool HasMin
		{
			get { return false; }
		}

		/// <summary>
		/// HasMax
		/// </summary>
		public override bool HasMax
		{
			get { return false; }
		}

		/// <summary>
		/// GetAttributeEditControls
		/// </summary>
		public override Control[] GetAttributeEditControls(int left,
			int top,
			int maxwidth,
			int maxheight,
			int attributeIndex,
			int valueIndex,
			string currentType,
			object currentValue)
		{
			try
			{
				ComboBox tb = new ComboBox();
				// A DropDownList restricts the choice to the two rows of GetBooleanSource.
				tb.DropDownStyle = ComboBoxStyle.DropDownList;
				tb.Name = "attrVal" + attributeIndex.ToString()
					+ "_" + valueIndex.ToString();
				tb.Location = new Point(left, top);
				tb.Size = new Size(maxwidth, maxheight);
				// Users see the localized text in the "value" column, while SelectedValue uses the
				// lowercase "name" column.
				tb.DisplayMember = "value";
				tb.ValueMember = "name";
				tb.DataSource = GetBooleanSource();
				if (tb.Items.Count > 0)
				{
					// The first row, "false", is preselected so the box is never blank when no
					// value or default applies.
					tb.SelectedIndex = 0;
				}
				object tmp = GetAppropiateValue(currentType, currentValue, true);
				if (tmp != null)
				{
					// The value is lowercased to match the name column: a default of true yields
					// "True", which becomes "true".
					tb.SelectedValue = tmp.ToString().ToLower();
				}

				return new Control[] { tb };
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}

		/// <summary>
		/// GetBooleanSource
		/// </summary>
		public DataTable GetBooleanSource()
		{
			try
			{
				DataTable dTable = new DataTable("BooleanDataSource");
				dTable.Columns.Add("name");
				dTable.Columns.Add("value");

				DataRow row = dTable.NewRow();
				// bool.ToString gives "False" and "True"; lowercasing makes the key column "false"
				// and "true".
				row[0] = false.ToString().ToLower();
				row[1] = GUILanguage.Instance.GetMessageString("false");
				dTable.Rows.Add(row);
				row = dTable.NewRow();
				row[0] = true.ToString().ToLower();
				row[1] = GUILanguage.Instance.GetMessageString("true");
				dTable.Rows.Add(row);

				return dTable;
			}
			catch (VelteviaException ex)
			{
				ex.TraceError();
				throw ex;
			}
			catch (Exception ex)
			{
				VelteviaException velteviaEx = new VelteviaException(ex);
				velteviaEx.ProcessError();
				throw velteviaEx;
			}
		}
		#endregion

		#region Value Operations
		/// <summary>
		/// GetAppropiateValue
		/// </summary>
		public override object GetAppropiateValue(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			if (curentValue == null ||
				currentType != Type)
			{
				if (HasDefault)
				{
					if (getDefault)
					{
						// This returns "True" or "False" in capitalised form; the edit control
						// lowercases it before selecting a row.
						return Default.ToString();
					}
				}
			}
			else if (curentValue != null &&
				currentType == Type)
			{
				// A matching value is returned as its string without checking that it reads as a
				// boolean.
				return curentValue.ToString();
			}

			return null;
		}

		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault,
			bool useCurrentCulture)
		{
			return GetValueString(currentType, curentValue, getDefault);
		}
		/// <summary>
		/// GetValueString
		/// </summary>
		public override string GetValueString(
			string currentType,
			object curentValue,
			bool getDefault)
		{
			object obj = GetAppropiateValue(currentType, curentValue, getDefault);
			if (obj == null)
			{
				return null;
			}

			return obj.ToString();
		}

		/// <summary>
		/// IsValueValid
		/// </summary>
		public override bool IsValueValid(object valToValidate, out string reason)
		{
			if (!base.IsValueValid(valToValidate, out reason))
			{
				return false;
			}

			// Only a boxed bool passes. Any other type fails with reason left null.
			if (valToValidate.GetType() != typeof(bool))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// IsValueStringValid
		/// </summary>
		public override bool IsValueStringValid(string valSToValidate, out string reason)
		{
			reason = null;
			if (valSToValidate == null
				|| valSToValidate.Length == 0)
			{
				reason = GUILanguage.Instance.GetMessageString("msgValNull");
				return false;
			}

			try
			{
				// Boolean.Parse accepts "true" or "false" in any letter case. Any other text fails
				// with no reason.
				return IsValueValid(Boolean.Parse(valSToValidate), out reason);
			}
			catch
			{
				return false;
			}
		}
		#endregion
	}
}
