/*
 * Defines IDSheetShape_SpecialMaster, giving every special master an explicit number from 0 to 92
 * with no gaps, so reordering the lines keeps each code. Members are grouped by name prefix, and
 * within a group the variants follow fixed offsets from the group's first value.
 */
namespace TelveBex.Partner.Shapes
{
	public enum IDSheetShape_SpecialMaster
	{
		None = 0, //no master specified
		/// <summary>
		/// Values 1 to 6 are the start variants.
		/// </summary>
		ZBPMN_Start = 1,
		ZBPMN_Start_Message = 2,
		ZBPMN_Start_Timer = 3,
		ZBPMN_Start_Rule = 4,
		ZBPMN_Start_Link = 5,
		ZBPMN_Start_Multiple = 6,
		/// <summary>
		/// Values 7 to 15 are the intermediate variants.
		/// </summary>
		ZBPMN_Intermediate = 7,
		ZBPMN_Intermediate_Message = 8,
		ZBPMN_Intermediate_Timer = 9,
		ZBPMN_Intermediate_Error = 10,
		ZBPMN_Intermediate_Cancel = 11,
		ZBPMN_Intermediate_Compensation = 12,
		ZBPMN_Intermediate_Rule = 13,
		ZBPMN_Intermediate_Link = 14,
		ZBPMN_Intermediate_Multiple = 15,
		/// <summary>
		/// Values 16 to 23 are the end variants.
		/// </summary>
		ZBPMN_End = 16,
		ZBPMN_End_Message = 17,
		ZBPMN_End_Error = 18,
		ZBPMN_End_Cancel = 19,
		ZBPMN_End_Compensation = 20,
		ZBPMN_End_Link = 21,
		ZBPMN_End_Multiple = 22,
		ZBPMN_End_Terminate = 23,
		/// <summary>
		/// Task variants add 1 for Compensation, 2 for Looping and 4 for Multiple: 24 + 4 + 1 = 29
		/// is Multiple_Compensation.
		/// </summary>
		ZBPMN_Task = 24,
		ZBPMN_Task_Compensation = 25,
		ZBPMN_Task_Looping = 26,
		ZBPMN_Task_Looping_Compensation = 27,
		ZBPMN_Task_Multiple = 28,
		ZBPMN_Task_Multiple_Compensation = 29,
		/// <summary>
		/// The twelve collapsed variants add 1 for Ad_Hoc, 2 for Compensation, 4 for Looping and 8
		/// for Multiple: 30 + 4 + 2 = 36 is Looping_Compensation.
		/// </summary>
		ZBPMN_Collapsed_Sub_Process = 30,
		ZBPMN_Collapsed_Sub_Process_Ad_Hoc = 31,
		ZBPMN_Collapsed_Sub_Process_Compensation = 32,
		ZBPMN_Collapsed_Sub_Process_Ad_Hoc_Compensation = 33,
		ZBPMN_Collapsed_Sub_Process_Looping = 34,
		ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc = 35,
		ZBPMN_Collapsed_Sub_Process_Looping_Compensation = 36,
		ZBPMN_Collapsed_Sub_Process_Looping_Ad_Hoc_Compensation = 37,
		ZBPMN_Collapsed_Sub_Process_Multiple = 38,
		ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc = 39,
		ZBPMN_Collapsed_Sub_Process_Multiple_Compensation = 40,
		ZBPMN_Collapsed_Sub_Process_Multiple_Ad_Hoc_Compensation = 41,
		/// <summary>
		/// Expanded sub processes repeat the collapsed pattern from 42, so 42 + 8 + 1 = 51 is
		/// Multiple_Ad_Hoc.
		/// </summary>
		ZBPMN_Expanded_Sub_Process = 42,
		ZBPMN_Expanded_Sub_Process_Ad_Hoc = 43,
		ZBPMN_Expanded_Sub_Process_Compensation = 44,
		ZBPMN_Expanded_Sub_Process_Ad_Hoc_Compensation = 45,
		ZBPMN_Expanded_Sub_Process_Looping = 46,
		ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc = 47,
		ZBPMN_Expanded_Sub_Process_Looping_Compensation = 48,
		ZBPMN_Expanded_Sub_Process_Looping_Ad_Hoc_Compensation = 49,
		ZBPMN_Expanded_Sub_Process_Multiple = 50,
		ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc = 51,
		ZBPMN_Expanded_Sub_Process_Multiple_Compensation = 52,
		ZBPMN_Expanded_Sub_Process_Multiple_Ad_Hoc_Compensation = 53,
		/// <summary>
		/// Transactions repeat the same pattern from 54, ending at 65.
		/// </summary>
		ZBPMN_Transaction = 54,
		ZBPMN_Transaction_Ad_Hoc = 55,
		ZBPMN_Transaction_Compensation = 56,
		ZBPMN_Transaction_Ad_Hoc_Compensation = 57,
		ZBPMN_Transaction_Looping = 58,
		ZBPMN_Transaction_Looping_Ad_Hoc = 59,
		ZBPMN_Transaction_Looping_Compensation = 60,
		ZBPMN_Transaction_Looping_Ad_Hoc_Compensation = 61,
		ZBPMN_Transaction_Multiple = 62,
		ZBPMN_Transaction_Multiple_Ad_Hoc = 63,
		ZBPMN_Transaction_Multiple_Compensation = 64,
		ZBPMN_Transaction_Multiple_Ad_Hoc_Compensation = 65,
		/// <summary>
		/// Values 66 to 70 are the exclusive, inclusive, parallel and complex kinds.
		/// </summary>
		ZBPMN_Exclusive_XOR_Data_Based = 66,
		ZBPMN_Exclusive_XOR_Event_Based = 67,
		ZBPMN_Inclusive_OR = 68,
		ZBPMN_Parallel_AND = 69,
		ZBPMN_Complex = 70,
		/// <summary>
		/// Values 71 to 78 are the flow and association kinds.
		/// </summary>
		ZBPMN_Normal_Flow = 71,
		ZBPMN_Uncontrolled_Flow = 72,
		ZBPMN_Conditional_Flow = 73,
		ZBPMN_Default_Flow = 74,
		ZBPMN_Exception_Flow = 75,
		ZBPMN_Compensation_Association = 76,
		ZBPMN_Message_Flow = 77,
		ZBPMN_Association = 78,
		/// <summary>
		/// Values 79 to 82 are pools and lanes, each vertical or horizontal.
		/// </summary>
		ZBPMN_Pool_Vertical = 79,
		ZBPMN_Pool_Horizontal = 80,
		ZBPMN_Lane_Vertical = 81,
		ZBPMN_Lane_Horizontal = 82,
		ZBPMN_Data_Object = 83,
		ZBPMN_Process_Break = 84,
		ZBPMN_Off_Page_Connector = 85,
		ZBPMN_Group = 86,
		ZBPMN_Text_Annotation = 87,
		/// <summary>
		/// The CFFS values 88 to 92 follow the ZBPMN values directly.
		/// </summary>
		CFFS_HorizontalHolder = 88,
		CFFS_VerticalHolder = 89,
		CFFS_FunctionalBand = 90,
		CFFS_SeparatorHorizontal = 91,
		CFFS_SeparatorVertical = 92,
	}
}
