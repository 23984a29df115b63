namespace TelveBex.MappingUI
{
	/// <summary>
	/// Edit state of a mapping grid row: nothing pending, a new row being added, or the current
	/// row being edited. These are the 0, 1 and 2 that the save methods test.
	/// </summary>
	public enum FormState { NO_ACTION, ADDING, EDITING };
}
