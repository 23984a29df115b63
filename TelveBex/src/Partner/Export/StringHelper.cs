/*
 * Contains a static string helper that strips leading whitespace and any whitespace right after a
 * leading + or - sign. Trailing and inner text is kept, so "  - 12 " becomes "-12 ".
 */
using System;
using System.Text;

namespace TelveBex.Partner.Export
{
	internal sealed class StringHelper
	{
		/// <summary>
		/// A private constructor stops instances, so the class is used only through its static
		/// method.
		/// </summary>
		private StringHelper()
		{
		}

		/// <summary>
		/// Removes leading blanks and any blanks that follow a leading sign
		/// </summary>
		public static string RemoveBlanks(string source)
		{
			// Null and empty input are returned unchanged.
			if (source == null || source.Length == 0)
				return source;

			StringBuilder result = new StringBuilder(source.Length);
			int index = 0;

			while (index < source.Length && char.IsWhiteSpace(source[index]))
				index++;

			if (index < source.Length && (source[index] == '+' || source[index] == '-'))
			{
				result.Append(source[index]);
				index++;
				while (index < source.Length && char.IsWhiteSpace(source[index]))
					index++;
			}

			if (index < source.Length)
				result.Append(source.Substring(index));

			return result.ToString();
		}
	}
}
