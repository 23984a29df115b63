namespace TelveBex.Partner.SpecificUI
{
	/// <summary>
	/// State given to a shape before DataShapes.CommitShape, which edits the stored shape for
	/// state 3.
	/// </summary>
	public enum ALVERODataState
	{
		TO_UPDATE = 3,
	}
}
