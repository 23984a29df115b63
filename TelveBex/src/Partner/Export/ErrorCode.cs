namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Numbers of the entries in the Errors source that the exporters report when the output
	/// file cannot be opened or written.
	/// </summary>
	public sealed class ErrorCode
	{
		public const int ErrorOpenOutFile = 61;
		public const int ErrorOpenOutAuth = 62;
		public const int ErrorWriteOutFile = 63;

		private ErrorCode()
		{
		}
	}
}
