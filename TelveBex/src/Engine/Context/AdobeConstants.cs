/*
 * Fills the shared shape-ID fields of Constants, and a long set of its own static fields, with
 * fixed GUID strings when Constants.InitConstants("Adobe") calls Initialize, and exposes each one
 * as a read-only static property. The constructor does nothing, so creating an instance directly
 * assigns no field; the values come only from that InitConstants call. Every property except
 * VENDOR_VERSION reads a static field, so it returns null until Initialize has run. Afterwards it
 * keeps returning the same string even if InitConstants later selects another vendor, because
 * nothing here clears these fields. The base-class fields written here are replaced by the next
 * vendor's Initialize only where that vendor assigns them.
 */
using System.Windows.Forms;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex;

namespace TelveBex.Engine.Context
{
	/// <summary>
	/// Derives from Constants so that its Initialize override can write the protected static fields
	/// declared there. Those fields are one storage shared by every vendor class, not a copy per
	/// subclass.
	/// </summary>
	public class AdobeConstants : Constants
	{
		/// <summary>
		/// A compile-time constant, unlike every field below: it has its value before any
		/// InitConstants call, and Initialize never touches it.
		/// </summary>
		protected const string _VENDOR_VERSION = "1.2.0.0";
		/// <summary>
		/// These IDs belong to AdobeConstants alone and are each assigned once in Initialize. Being
		/// static, they belong to the type, not to the short-lived instance that InitConstants
		/// creates and then drops.
		/// </summary>
		protected static string _TASK_SERVICE_ID;
		protected static string _TASK_USER_ID;
		protected static string _NOTE_ID;
		protected static string _XOR_EVENT_BASED_ID;
		protected static string _XOR_DATA_BASED_ID;
		protected static string _UNCONTROLLED_FLOW_ID;
		protected static string _CONDITIONAL_FLOW_ID;
		protected static string _DEFAULT_FLOW_ID;
		protected static string _EXCEPTION_FLOW_ID;
		protected static string _EXCEPTION_FLOW_TIMER_ID;
		protected static string _CHAINED_PROCESS_ID;
		protected static string _DECISION_POINT_ID;
		protected static string _SCRIPT_ID;
		protected static string _SETVALUE_ID;
		protected static string _USER_ID;
		protected static string _STALL_ID;
		protected static string _WAIT_POINT_ID;
		protected static string _BARCODE_CONTENT_EXPLORER_ID;
		protected static string _BARCODE_COUNT_EXPLORER_ID;
		protected static string _BARCODE_DATA_PREPARATION_ID;
		protected static string _BARCODE_DECODER_AGENT_ID;
		protected static string _BARCODE_DELIMITED_TO_XML_FORMATTER_ID;
		protected static string _BARCODE_DIMENSION_EXPLORER_ID;
		protected static string _BARCODE_FILE_DROP_ID;
		protected static string _BARCODE_FILE_GRAB_ID;
		protected static string _BARCODE_LOCATION_EXPLORER_ID;
		protected static string _BARCODE_STATUS_EXPLORER_ID;
		protected static string _BARCODE_SYMBOLOGY_EXPLORER_ID;
		protected static string _ADDSIGNATUREFIELD_ID;
		protected static string _CERTIFY_ID;
		protected static string _ENCRYPT_FOR_RECIPIENTS_ID;
		protected static string _ENCRYPT_WITH_PASSWORD_ID;
		protected static string _ENCRYPTFORRECIPIENTSBINARY_ID;
		protected static string _REMOVE_ENCRYPTIONS_FROM_DOCUMENT_ID;
		protected static string _SIGN_ID;
		protected static string _VERIFY_ID;
		protected static string _FORM_SERVER_RENDER_FORM_ID;
		protected static string _FORM_SERVER_SUBMIT_FORM_ID;
		protected static string _CONVERTPDF_ID;
		protected static string _CREATEPDF_ID;
		protected static string _CREATEPDFFROMURL_ID;
		protected static string _APPLY_POLICY_TO_DOCUMENT_ID;
		protected static string _COPY_POLICY_ID;
		protected static string _REVOKE_LICENSE_ID;
		protected static string _UPDATE_POLICY_ID;
		protected static string _READER_EXTENSIONS_ID;
		protected static string _EJB_INVOKER_ID;
		protected static string _EMAIL_WITH_ATTACHMENTS_ID;
		protected static string _EMAILRECEIVER_ID;
		protected static string _FTP_ID;
		protected static string _LDAP_SEARCH_ID;
		protected static string _QUEUE_RECEIVER_ID;
		protected static string _QUEUE_SENDER_ID;
		protected static string _SQL_ID;
		protected static string _TOPIC_PUBLISHER_ID;
		protected static string _WEBSERVICE_ID;

		#region Constants
		/// <summary>
		/// Returns the constant directly, so this is the only property in the class that gives a
		/// non-null value before InitConstants("Adobe") has run.
		/// </summary>
		public static string VENDOR_VERSION
		{
			get
			{
				return _VENDOR_VERSION;
			}
		}

		/// <summary>
		/// Like every property below, this returns the static field as it stands, with no
		/// computation or check. It is null until Initialize has assigned it.
		/// </summary>
		public static string TASK_SERVICE_ID
		{
			get
			{
				return _TASK_SERVICE_ID;
			}
		}

		public static string TASK_USER_ID
		{
			get
			{
				return _TASK_USER_ID;
			}
		}

		public static string NOTE_ID
		{
			get
			{
				return _NOTE_ID;
			}
		}

		/// <summary>
		/// The base class has no XOR field, so these two IDs can be read only through
		/// AdobeConstants and not through a Constants property.
		/// </summary>
		public static string XOR_EVENT_BASED_ID
		{
			get
			{
				return _XOR_EVENT_BASED_ID;
			}
		}

		public static string XOR_DATA_BASED_ID
		{
			get
			{
				return _XOR_DATA_BASED_ID;
			}
		}

		/// <summary>
		/// These flow and exception-flow IDs exist only on this class. After another vendor is
		/// initialised they still return the strings set here if "Adobe" was initialised earlier,
		/// and null if it never was.
		/// </summary>
		public static string UNCONTROLLED_FLOW_ID
		{
			get
			{
				return _UNCONTROLLED_FLOW_ID;
			}
		}

		public static string CONDITIONAL_FLOW_ID
		{
			get
			{
				return _CONDITIONAL_FLOW_ID;
			}
		}

		public static string DEFAULT_FLOW_ID
		{
			get
			{
				return _DEFAULT_FLOW_ID;
			}
		}

		public static string EXCEPTION_FLOW_ID
		{
			get
			{
				return _EXCEPTION_FLOW_ID;
			}
		}

		public static string EXCEPTION_FLOW_TIMER_ID
		{
			get
			{
				return _EXCEPTION_FLOW_TIMER_ID;
			}
		}
		#endregion

		/// <summary>
		/// Does no setup. Constants.InitConstants calls Initialize on the new instance right after
		/// constructing it, and that call is what sets the values.
		/// </summary>
		public AdobeConstants()
		{
			
		}

		/// <summary>
		/// Writes base-class fields through the Constants. prefix and this class's own fields
		/// without it. Each line writes a different static field, so the order of the assignments
		/// has no effect. Base fields left out here, such as _CONDITION_ID, _MESSAGE_FLOW_ID and
		/// _CONNECTOR_ID, keep whatever an earlier vendor wrote, or stay null.
		/// </summary>
		protected override void Initialize()
		{
			// Start, end, task, sub-process, pool, lane, OR, AND, complex and association get the
			// same strings here as in XPDL2Constants.Initialize. Running either Initialize after
			// the other therefore leaves those ten base fields unchanged.
			Constants._START_EVENT_ID = "3c147c86-2bc7-4f61-9dce-a4aa977ee5ec";
			Constants._END_EVENT_ID = "3c773995-0b94-4ae2-918c-be85213c8d41";
			Constants._TASK_ID = "2e891a2b-53ff-4ee9-b579-d553ab6d7386";
			// The task-service and task-user IDs are separate fields with strings that differ from
			// the base _TASK_ID. A value equal to TASK_SERVICE_ID does not match TASK_ID.
			_TASK_SERVICE_ID ="668e746a-a455-49d5-ab3f-67efd6672249";
			_TASK_USER_ID = "be42e48b-0070-4c47-b64a-d771a703b1b6";
			Constants._SUB_PROCESS_ID = "ce113f8f-730e-4df2-9f55-b7019e430959";
			_NOTE_ID = "3bd28133-024b-42a9-96ae-e7cb4ea4e7ce";
			Constants._POOL_ID = "7d19e9e3-3a52-481d-99e6-cea3937d4ce7";
			Constants._LANE_ID = "abda8e5d-a287-4fd1-856d-b7b8ca47abe8";
			_XOR_EVENT_BASED_ID = "0e8f4491-71d5-42f3-aeb4-8b4237614ea5";
			_XOR_DATA_BASED_ID = "58a295b7-5f87-4f6a-8f76-ff364e9f1d70";
			Constants._OR_ID = "e9fa3e17-faad-4062-a037-1c0cbcd90a5c";
			Constants._AND_ID = "3a16f823-11d2-4432-8e9f-3211765d6fef";
			Constants._COMPLEX_ID = "d73a52ec-74a6-42b6-ab41-c5720f2e8443";
			_UNCONTROLLED_FLOW_ID = "a75810f2-1d36-49d8-bb99-fece2ec8414e";
			_CONDITIONAL_FLOW_ID = "6a0471ee-8d58-473a-b723-8aad49c50ab8";
			_DEFAULT_FLOW_ID = "64f415e2-657d-43fb-a53c-ace680932403";
			_EXCEPTION_FLOW_ID = "4e94995e-f999-4a36-b349-5fb20820f0de";
			_EXCEPTION_FLOW_TIMER_ID = "2ce91631-5068-4bc8-a5ea-ceabc4cfcb46";
			Constants._ASSOCIATION_ID = "82f2e976-bb6a-466b-8f49-664915cd0cf6";
			// Gets the same string as _NOTE_ID above. While this vendor is active, a value
			// compared against NOTE_ID and against ANNOTATION_ID gives the same result, so the two
			// cannot be told apart by value.
			Constants._ANNOTATION_ID = "3bd28133-024b-42a9-96ae-e7cb4ea4e7ce";
			// From here to the end of the method only this class's own fields are assigned. Each
			// has a matching property in the second Constants region below.
			_CHAINED_PROCESS_ID = "81da8b95-7275-4f06-a4fc-ecc3527cd03e";
			_DECISION_POINT_ID = "891b3890-04f1-43eb-ab24-20d12d599b38";
			_SCRIPT_ID = "78a152d7-6617-48a1-b8f0-8a9196b5b073";
			_SETVALUE_ID = "2f5083d1-37b5-4602-b211-aaf093dfb78c";
			_USER_ID = "accc4049-e127-410e-8712-ea2325ec6fbb";
			_STALL_ID = "4536c553-9795-4a4b-b2de-609182650a98";
			_WAIT_POINT_ID = "149689a9-9148-4592-a13b-102807bc1d40";
			_BARCODE_CONTENT_EXPLORER_ID = "57ae278c-735e-44c4-88fd-9a0073f1d725";
			_BARCODE_COUNT_EXPLORER_ID = "ff33a17b-218a-4005-987f-2a96ca47c6e3";
			_BARCODE_DATA_PREPARATION_ID = "49ae3126-bced-4f23-a8e7-32b6c41c822f";
			_BARCODE_DECODER_AGENT_ID = "84b2f5a8-d239-49be-b2fc-d69f1e7f1a1f";
			_BARCODE_DELIMITED_TO_XML_FORMATTER_ID = "0d8dc067-a54b-4e2f-ae04-3c06bba3c7d5";
			_BARCODE_DIMENSION_EXPLORER_ID = "79199a70-32aa-4155-9ab5-d1e08a2a644e";
			_BARCODE_FILE_DROP_ID = "39851d24-e607-45cc-acdd-99044725464e";
			_BARCODE_FILE_GRAB_ID = "665fd1df-d641-4f23-99b5-c7724b3eb949";
			_BARCODE_LOCATION_EXPLORER_ID = "07acc509-f03d-46ad-91ae-f1dd7ec66b29";
			_BARCODE_STATUS_EXPLORER_ID = "904d9e7b-2638-4da8-a6d4-e745a43a3171";
			_BARCODE_SYMBOLOGY_EXPLORER_ID = "c6ccf65c-e697-427b-851d-3f88009a2226";
			_ADDSIGNATUREFIELD_ID = "48e0e68e-9c6d-482a-83f9-af14f6651202";
			_CERTIFY_ID = "01ea2fe0-9b69-4fbb-8d38-d5d1d3a0f2a7";
			_ENCRYPT_FOR_RECIPIENTS_ID = "49488178-dd14-4698-bf26-45effe77469b";
			_ENCRYPT_WITH_PASSWORD_ID = "65ad6306-94c4-4657-b14c-9b9e170dd215";
			_ENCRYPTFORRECIPIENTSBINARY_ID = "aa69c930-a57d-47c5-8d5d-704a8caf4b10";
			_REMOVE_ENCRYPTIONS_FROM_DOCUMENT_ID = "cce39d98-a62f-4ca1-b4b5-d8cb46113e46";
			_SIGN_ID = "db60202a-676c-4f45-be68-717622e98c2f";
			_VERIFY_ID = "2a9081e3-3612-4f42-94a0-f9a4d4f1b70c";
			_FORM_SERVER_RENDER_FORM_ID = "028bb7b7-7a9c-4204-be9b-764ac1c5536b";
			_FORM_SERVER_SUBMIT_FORM_ID = "a248943f-bb18-4dd7-aa0e-0f5835704a4c";
			_CONVERTPDF_ID = "8f2c122f-e4f8-4826-8dc8-99bcf27f7104";
			_CREATEPDF_ID = "edf992e6-babf-4c2f-b110-f58de1a24f47";
			_CREATEPDFFROMURL_ID = "af05407f-e0d7-459d-84a9-01c017fa25e3";
			_APPLY_POLICY_TO_DOCUMENT_ID = "18ff5a72-4448-4dd6-8744-a642486f6b82";
			_COPY_POLICY_ID = "94740f58-3152-493c-938e-403c8a808f26";
			_REVOKE_LICENSE_ID = "9f6e2271-7627-4b5d-bc0d-c18571add94c";
			_UPDATE_POLICY_ID = "9cf7f589-8b3c-4c63-8201-4dbbfd671a84";
			_READER_EXTENSIONS_ID = "0b1783d9-2727-4926-987c-e94e213ffcc5";
			_EJB_INVOKER_ID = "b3d4f136-ae7d-4bf8-a972-9262bb69395a";
			_EMAIL_WITH_ATTACHMENTS_ID = "1b1b9c65-20f7-40aa-bc92-55d150a49ac1";
			_EMAILRECEIVER_ID = "8682ac71-8624-491d-b024-94de5c57d542";
			_FTP_ID = "6a01f154-3b57-487c-a478-c6a95dc31395";
			_LDAP_SEARCH_ID = "7ec762d6-8640-4103-aaa4-85452b24512e";
			_QUEUE_RECEIVER_ID = "f4d3042d-1786-41d5-9ddd-994be3191a63";
			_QUEUE_SENDER_ID = "1fd1c4fe-7141-4a35-a3de-25777d640442";
			_SQL_ID = "cf226aa9-0a33-43b3-8503-2c3c5d82a21a";
			_TOPIC_PUBLISHER_ID = "e3606cc1-7a8b-41b6-862e-3feb13503439";
			_WEBSERVICE_ID = "3a17cfeb-981d-4f4c-bc14-0e79477777aa";
		}

		#region Constants
		/// <summary>
		/// Same pattern as the first region: each property hands back its static field unchanged
		/// and has no setter. Outside subclasses, the values can change only by running Initialize
		/// again through InitConstants.
		/// </summary>
		public static string CHAINED_PROCESS_ID
		{
			get
			{
				return _CHAINED_PROCESS_ID;
			}
		}

		public static string DECISION_POINT_ID
		{
			get
			{
				return _DECISION_POINT_ID;
			}
		}

		public static string SCRIPT_ID
		{
			get
			{
				return _SCRIPT_ID;
			}
		}

		public static string SETVALUE_ID
		{
			get
			{
				return _SETVALUE_ID;
			}
		}

		public static string USER_ID
		{
			get
			{
				return _USER_ID;
			}
		}

		public static string STALL_ID
		{
			get
			{
				return _STALL_ID;
			}
		}

		public static string WAIT_POINT_ID
		{
			get
			{
				return _WAIT_POINT_ID;
			}
		}

		public static string BARCODE_CONTENT_EXPLORER_ID
		{
			get
			{
				return _BARCODE_CONTENT_EXPLORER_ID;
			}
		}

		public static string BARCODE_COUNT_EXPLORER_ID
		{
			get
			{
				return _BARCODE_COUNT_EXPLORER_ID;
			}
		}

		public static string BARCODE_DATA_PREPARATION_ID
		{
			get
			{
				return _BARCODE_DATA_PREPARATION_ID;
			}
		}

		public static string BARCODE_DECODER_AGENT_ID
		{
			get
			{
				return _BARCODE_DECODER_AGENT_ID;
			}
		}

		public static string BARCODE_DELIMITED_TO_XML_FORMATTER_ID
		{
			get
			{
				return _BARCODE_DELIMITED_TO_XML_FORMATTER_ID;
			}
		}

		public static string BARCODE_DIMENSION_EXPLORER_ID
		{
			get
			{
				return _BARCODE_DIMENSION_EXPLORER_ID;
			}
		}

		public static string BARCODE_FILE_DROP_ID
		{
			get
			{
				return _BARCODE_FILE_DROP_ID;
			}
		}

		public static string BARCODE_FILE_GRAB_ID
		{
			get
			{
				return _BARCODE_FILE_GRAB_ID;
			}
		}

		public static string BARCODE_LOCATION_EXPLORER_ID
		{
			get
			{
				return _BARCODE_LOCATION_EXPLORER_ID;
			}
		}

		public static string BARCODE_STATUS_EXPLORER_ID
		{
			get
			{
				return _BARCODE_STATUS_EXPLORER_ID;
			}
		}

		public static string BARCODE_SYMBOLOGY_EXPLORER_ID
		{
			get
			{
				return _BARCODE_SYMBOLOGY_EXPLORER_ID;
			}
		}

		public static string ADDSIGNATUREFIELD_ID
		{
			get
			{
				return _ADDSIGNATUREFIELD_ID;
			}
		}

		public static string CERTIFY_ID
		{
			get
			{
				return _CERTIFY_ID;
			}
		}

		public static string ENCRYPT_FOR_RECIPIENTS_ID
		{
			get
			{
				return _ENCRYPT_FOR_RECIPIENTS_ID;
			}
		}

		public static string ENCRYPT_WITH_PASSWORD_ID
		{
			get
			{
				return _ENCRYPT_WITH_PASSWORD_ID;
			}
		}

		public static string ENCRYPTFORRECIPIENTSBINARY_ID
		{
			get
			{
				return _ENCRYPTFORRECIPIENTSBINARY_ID;
			}
		}

		public static string REMOVE_ENCRYPTIONS_FROM_DOCUMENT_ID
		{
			get
			{
				return _REMOVE_ENCRYPTIONS_FROM_DOCUMENT_ID;
			}
		}

		public static string SIGN_ID
		{
			get
			{
				return _SIGN_ID;
			}
		}

		public static string VERIFY_ID
		{
			get
			{
				return _VERIFY_ID;
			}
		}

		public static string FORM_SERVER_RENDER_FORM_ID
		{
			get
			{
				return _FORM_SERVER_RENDER_FORM_ID;
			}
		}

		public static string FORM_SERVER_SUBMIT_FORM_ID
		{
			get
			{
				return _FORM_SERVER_SUBMIT_FORM_ID;
			}
		}

		public static string CONVERTPDF_ID
		{
			get
			{
				return _CONVERTPDF_ID;
			}
		}

		public static string CREATEPDF_ID
		{
			get
			{
				return _CREATEPDF_ID;
			}
		}

		public static string CREATEPDFFROMURL_ID
		{
			get
			{
				return _CREATEPDFFROMURL_ID;
			}
		}

		public static string APPLY_POLICY_TO_DOCUMENT_ID
		{
			get
			{
				return _APPLY_POLICY_TO_DOCUMENT_ID;
			}
		}

		public static string COPY_POLICY_ID
		{
			get
			{
				return _COPY_POLICY_ID;
			}
		}

		public static string REVOKE_LICENSE_ID
		{
			get
			{
				return _REVOKE_LICENSE_ID;
			}
		}

		public static string UPDATE_POLICY_ID
		{
			get
			{
				return _UPDATE_POLICY_ID;
			}
		}

		public static string READER_EXTENSIONS_ID
		{
			get
			{
				return _READER_EXTENSIONS_ID;
			}
		}

		public static string EJB_INVOKER_ID
		{
			get
			{
				return _EJB_INVOKER_ID;
			}
		}

		public static string EMAIL_WITH_ATTACHMENTS_ID
		{
			get
			{
				return _EMAIL_WITH_ATTACHMENTS_ID;
			}
		}

		public static string EMAILRECEIVER_ID
		{
			get
			{
				return _EMAILRECEIVER_ID;
			}
		}

		public static string FTP_ID
		{
			get
			{
				return _FTP_ID;
			}
		}

		public static string LDAP_SEARCH_ID
		{
			get
			{
				return _LDAP_SEARCH_ID;
			}
		}

		public static string QUEUE_RECEIVER_ID
		{
			get
			{
				return _QUEUE_RECEIVER_ID;
			}
		}

		public static string QUEUE_SENDER_ID
		{
			get
			{
				return _QUEUE_SENDER_ID;
			}
		}

		public static string SQL_ID
		{
			get
			{
				return _SQL_ID;
			}
		}

		public static string TOPIC_PUBLISHER_ID
		{
			get
			{
				return _TOPIC_PUBLISHER_ID;
			}
		}

		/// <summary>
		/// A new ID for this vendor needs three parts: a field at the top, an assignment in
		/// Initialize and a property like this one. Without the assignment the property returns
		/// null.
		/// </summary>
		public static string WEBSERVICE_ID
		{
			get
			{
				return _WEBSERVICE_ID;
			}
		}

		#endregion
	}
}
