using System;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Wird verwendet, um den Abbruch eines Exportvorgangs anzuzeigen.
	/// </summary>
	public class CancelException : ApplicationException
	{
		/// <summary>
		/// Parameterless, with no message; the exception type alone signals the cancellation.
		/// </summary>
		public CancelException()
		{
		} // CancelException
	} // CancelException
} // namespace TelveBex.Partner.Export
