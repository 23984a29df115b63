using System;

namespace TelveBex.AttributesUI
{
	/// <summary>
	/// Bit flags for the edit state of a Visio item.
	/// </summary>
	[Flags]
	public enum VisioItemState { Unchanged = 0, Modified = 1 };
}
