using System;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Thrown by a converter when a string cannot be converted to the field's type.
	/// </summary>
	public class ConvertException : ApplicationException
	{
		/// <summary>
		/// The message names the value and the target type.
		/// </summary>
		/// <param name="from">The string value that could not be converted.</param>
		/// <param name="destType">The type it was converted to.</param>
		public ConvertException(string from, Type destType)
			: this(from, destType, String.Empty)
		{
		} // ConvertException

		/// <summary>
		/// The extra information is appended to the message.
		/// </summary>
		/// <param name="from">The string value that could not be converted.</param>
		/// <param name="destType">The type it was converted to.</param>
		/// <param name="extraInfo">Why the conversion failed.</param>
		public ConvertException(string from, Type destType, string extraInfo)
			: base("Error converting '" + from + "' to type '" + destType + "'. " + extraInfo)
		{
		} // ConvertException
	} // ConvertException
} // namespace TelveBex.Partner.Export
