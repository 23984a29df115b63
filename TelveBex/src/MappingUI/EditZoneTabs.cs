namespace TelveBex.MappingUI
{
	/// <summary>
	/// The edit zones of the mapping form, numbered as tabControl1_SelectedIndexChanged sets
	/// EditType: 1 text, 2 shape, 3 attribute definition, 4 attribute mapping, 5 data field,
	/// 6 document definition.
	/// </summary>
	public enum EditZoneTabs { TextMapping = 1, ShapeMapping, AttributeMap, Attribute_mapping, Data_Fields, Document_Definition };
}
