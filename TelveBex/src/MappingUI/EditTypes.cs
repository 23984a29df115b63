namespace TelveBex.MappingUI
{
	/// <summary>
	/// The kinds of mapping being edited, numbered like the edit zones they belong to.
	/// </summary>
	public enum EditTypes { editTexts = 1, editShapes, editAttributes };
}
