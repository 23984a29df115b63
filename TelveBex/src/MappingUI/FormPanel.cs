namespace TelveBex.MappingUI
{
	/// <summary>
	/// Panels of the mapping form, numbered like EditZoneTabs.
	/// </summary>
	public enum FormPanel { ATTRIBUTESMAPPING = 4 };
}
