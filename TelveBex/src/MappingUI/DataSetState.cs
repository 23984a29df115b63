namespace TelveBex.MappingUI
{
	/// <summary>
	/// Row state of an edited data set; dssInsert is FormState.ADDING.
	/// </summary>
	public enum DataSetState { dssInsert = 1 };
}
