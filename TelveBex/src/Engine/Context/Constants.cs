/*
 * Holds fixed UI and mapping constants plus shape-ID strings that depend on a vendor chosen at run
 * time by InitConstants. That method maps a vendor name to a subclass, creates an instance and
 * calls its Initialize override. The override writes GUID strings into the protected static fields
 * declared here; the instance is then dropped and only the static values remain. The public static
 * properties read those fields, so each one is null until some vendor assigns it, and then holds
 * the value from the last vendor that did.
 */
using System;
using System.Windows.Forms;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex;

using TelveBex.Engine.Context;

namespace TelveBex.Engine.Context
{
	/// <summary>
	/// Serves both as the base whose protected statics all vendor classes write and as the fallback
	/// vendor. A plain Constants instance has an empty Initialize and changes nothing.
	/// </summary>
	public class Constants
	{
		#region Member Variables
		public const String DEFAULT_PROCESS_ID = "(default_process)";
		public const String BLANK_POOL = "(blank_pool)";
		public const String CUSTOM_PROP_OLD_TEXT = "customProp_OldText";

		/// <summary>
		/// In .NET custom format strings, M and d print month and day without leading zeros and
		/// yyyy prints four year digits. The / is replaced by the current culture's date separator
		/// unless an invariant culture is passed.
		/// </summary>
		public const string DEFAULT_DATE_TIME_FORMAT = "M/d/yyyy";

		/// <summary>
		/// Master names of the pool and lane shapes, one for each orientation.
		/// </summary>
		public const String SHAPE_POOL_HORIZONTAL = "Pool (Horizontal)";
		public const String SHAPE_POOL_VERTICAL = "Pool (Vertical)";
		public const String SHAPE_LANE_HORIZONTAL = "Lane (Horizontal)";
		public const String SHAPE_LANE_VERTICAL = "Lane (Vertical)";

		/// <summary>
		/// Codes the mapping window refills its lists and resets its grids with, as its literal
		/// calls use them: 1 the target shapes and the text grid, 2 the Visio shapes and the shape
		/// grid, 3 the attributes; and the state of a zone with no edit pending.
		/// </summary>
		public const int EDIT_TYPE_TEXT = 2;
		public const int EDIT_TYPE_SHAPE = 1;
		public const int SECTION_TYPE_ATTRIBUTES = 3;
		public const int SAVE_STATE = 0;

		/// <summary>
		/// Which mapping the mapping window edits.
		/// </summary>
		public enum MapMode { Import, Export };

		/// <summary>
		/// There is one storage slot per field for the whole program, shared by every subclass.
		/// Each field is null until some subclass's Initialize assigns it.
		/// </summary>
		protected static string _START_EVENT_ID;
		protected static string _END_EVENT_ID;
		protected static string _TASK_ID;
		protected static string _OR_ID;
		protected static string _AND_ID;
		protected static string _SUB_PROCESS_ID;
		protected static string _COMPLEX_ID;
		/// <summary>
		/// AdobeConstants, AppianConstants and XPDL2Constants never write _CONDITION_ID,
		/// _MESSAGE_FLOW_ID, _OFF_PAGE_CONNECTOR_ID, _COMPENSATION_ASSOCIATION_ID,
		/// _EVENT_INTERMEDIATE_COMPENSATION_ID or _CONNECTOR_ID. With those vendors, these
		/// properties keep any earlier vendor's value, or null.
		/// </summary>
		protected static string _CONDITION_ID;
		protected static string _ASSOCIATION_ID;
		protected static string _MESSAGE_FLOW_ID;
		protected static string _ANNOTATION_ID;
		protected static string _OFF_PAGE_CONNECTOR_ID;
		protected static string _POOL_ID;
		protected static string _LANE_ID;
		protected static string _COMPENSATION_ASSOCIATION_ID;
		protected static string _EVENT_INTERMEDIATE_COMPENSATION_ID;
		protected static string _CONNECTOR_ID;

		#endregion

		#region Constants
		public static string START_EVENT_ID
		{
			get
			{
				return _START_EVENT_ID;
			}
		}

		public static string END_EVENT_ID
		{
			get
			{
				return _END_EVENT_ID;
			}
		}

		public static string TASK_ID
		{
			get
			{
				return _TASK_ID;
			}
		}

		public static string OR_ID
		{
			get
			{
				return _OR_ID;
			}
		}

		public static string AND_ID
		{
			get
			{
				return _AND_ID;
			}
		}

		public static string SUB_PROCESS_ID
		{
			get
			{
				return _SUB_PROCESS_ID;
			}
		}

		public static string COMPLEX_ID
		{
			get
			{
				return _COMPLEX_ID;
			}
		}

		public static string CONDITION_ID
		{
			get
			{
				return _CONDITION_ID;
			}
		}

		public static string ASSOCIATION_ID
		{
			get
			{
				return _ASSOCIATION_ID;
			}
		}

		public static string MESSAGE_FLOW_ID
		{
			get
			{
				return _MESSAGE_FLOW_ID;
			}
		}
		public static string ANNOTATION_ID
		{
			get
			{
				return _ANNOTATION_ID;
			}
		}

		public static string OFF_PAGE_CONNECTOR_ID
		{
			get
			{
				return _OFF_PAGE_CONNECTOR_ID;
			}
		}

		public static string POOL_ID
		{
			get
			{
				return _POOL_ID;
			}
		}
		
		public static string LANE_ID
		{
			get
			{
				return _LANE_ID;
			}
		}

		public static string COMPENSATION_ASSOCIATION_ID
		{
			get
			{
				return _COMPENSATION_ASSOCIATION_ID;
			}
		}

		public static string EVENT_INTERMEDIATE_COMPENSATION_ID
		{
			get
			{
				return _EVENT_INTERMEDIATE_COMPENSATION_ID;
			}
		}

		public static string CONNECTOR_ID
		{
			get
			{
				return _CONNECTOR_ID;
			}
		}
		#endregion
		#region Init Constants

		/// <summary>
		/// vendorName is matched exactly and case-sensitively, and several names share a class:
		/// "TibcoStudio" and "Tibco Studio" both pick TibcoStudioConstants. "FileNet",
		/// "FileNetBPMN" and "XPDL" all pick FileNetBPMNConstants. Any other name, null included,
		/// falls to the default branch, whose empty Initialize leaves every field as it was. Fields
		/// are overwritten, never cleared, so a second call layers the new vendor over the first.
		/// </summary>
		public static void InitConstants(string vendorName)
		{
			Constants constants = null;
			switch (vendorName) 
			{ 
				case "Appian":
					constants = new AppianConstants();
					break;
				case "Fujitsu":
					constants = new FujitsuConstants();
					break;
				case "Tibco":
					constants = new TibcoConstants();
					break;
				case "TibcoStudio":
				case "Tibco Studio":
					constants = new TibcoStudioConstants();
					break;
				case "Adobe":
					constants = new AdobeConstants();
					break;
				case "BPMN":
					constants = new BPMNConstants();
					break;
				case "FileNet":
				case "FileNetBPMN":
					constants = new FileNetBPMNConstants();
					break;
				case "XPDL":
					constants = new FileNetBPMNConstants();
					break;
				case "ALVERO":
					constants = new ALVEROConstants();
					break;
				default:
					constants = new Constants();
				break;
			}
			if (constants != null)
				constants.Initialize();
		}
		#endregion
		/// <summary>
		/// Protected, so outside the class hierarchy instances come only from InitConstants. An
		/// instance holds no state of its own.
		/// </summary>
		protected Constants()
		{
		}

		/// <summary>
		/// Each vendor class overrides this to assign its IDs. The default branch of InitConstants
		/// runs this base version, which is why an unrecognised vendor name changes no field.
		/// </summary>
		protected virtual void Initialize()
		{
		}

	}
}
