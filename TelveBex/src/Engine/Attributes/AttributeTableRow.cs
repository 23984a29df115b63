using System;

namespace TelveBex.Engine.Attributes
{
	/// <summary>
	/// Implicit values count from 0 in order. Inserting a member renumbers every member after it.
	/// </summary>
	public enum PropType
	{
		Attribute,
		DataField,
		Parameter,
		ProcessAttribute,
		FormalParameter,
	};

	public enum AttributeEditType
	{
		Attribute,
		File,
		Process,
		// Other names of the shape level, used by the callers that edit one activity shape.
		Activity = Attribute,
		Shape = Attribute,
	}
}
