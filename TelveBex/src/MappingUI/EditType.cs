/*
 * Defines EditType, telling an import edit from an export edit.
 */
namespace TelveBex.MappingUI
{
	public enum EditType { Import, Export };
}
