/*
 * Defines FieldType, telling a data field from a formal parameter.
 */
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Engine.Attributes
{
	public enum FieldType
	{
		DataField,
		FormalParameter
	}
}
