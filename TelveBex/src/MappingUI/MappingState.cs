namespace TelveBex.MappingUI
{
	/// <summary>
	/// The int values MappingShape.State holds for a shape taken from the sheet: New for one not
	/// yet in the mapping, Changed for one already mapped.
	/// </summary>
	public class MappingState
	{
		public const int New		= 1;
		public const int Changed	= 2;
	}
}
