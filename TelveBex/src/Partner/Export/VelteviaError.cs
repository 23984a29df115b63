namespace TelveBex.Partner.Export
{
	/// <summary>
	/// Numbers of the entries in the Errors source for a missing input object and a failed write.
	/// </summary>
	public sealed class VelteviaError
	{
		public const int ObjectDoesNotExist = 64;
		public const int ErrorWritingFile = ErrorCode.ErrorWriteOutFile;

		private VelteviaError()
		{
		}
	}
}
