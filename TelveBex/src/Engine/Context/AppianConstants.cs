/*
 * Assigns GUID strings when Constants.InitConstants("Appian") calls Initialize. It writes six
 * shared base fields (start, end, sub-process, OR, AND, complex) and its own IDs, and each of its
 * own IDs is exposed through a read-only static property. Base fields not assigned here, including
 * _TASK_ID, _POOL_ID, _LANE_ID, _ASSOCIATION_ID and _ANNOTATION_ID, keep the value an earlier
 * vendor left, or null. Its own properties return null until Initialize has run, and they keep
 * their values after another vendor is initialised.
 */
using System.Windows.Forms;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex;

namespace TelveBex.Engine.Context
{
	/// <summary>
	/// Shares the base class's static fields with every other vendor subclass, so its Initialize
	/// overwrites the same slots as AdobeConstants and XPDL2Constants.
	/// </summary>
	public class AppianConstants : Constants
	{
		/// <summary>
		/// These IDs belong to this class only. Every one of them is assigned in Initialize, though
		/// in a different order from this list.
		/// </summary>
		protected static string _ADD_GROUP_ADMINS_ID;
		protected static string _ADD_ATTACHMENT_ID;
		protected static string _ADD_GROUP_MEMBERS_ID;
		protected static string _ADD_USER_ID;
		protected static string _CREATE_FOLDER_ID;
		protected static string _CREATE_FORUM_ID;
		protected static string _CREATE_PAGE_ID;
		protected static string _CREATE_TEAM_ID;
		protected static string _DATABASE_ACCESS_ID;
		protected static string _NEW_VERSION_ID;
		protected static string _OTHER_CUSTOM_NODES_ID;
		protected static string _POST_MESSAGE_ID;
		protected static string _SEND_ALERT_ID;
		protected static string _START_TOPIC_ID;
		protected static string _UPLOAD_DOCUMENT_ID;
		protected static string _USER_INPUT_TASK_ID;
		protected static string _WEB_SERVICES_ID;
		protected static string _XOR_ID;
		protected static string _SEND_MESSAGE_ID;
		protected static string _RECIEVE_MESSAGE_ID;
		protected static string _TIMER_ID;
		protected static string _RULE_ID;
		protected static string _SCRIPT_TASK_ID;
		protected static string _CREATE_KC_ID;
		protected static string _KC_SECURITY_ID;
		protected static string _PROCESS_SECURITY_ID;
		protected static string _CREATE_DEPARTMENT_ID;
	

		#region Constants
		/// <summary>
		/// Each accessor below only returns its field: there is no setter and no lazy
		/// initialisation. Reading any of them before InitConstants("Appian") yields null.
		/// </summary>
		public static string ADD_GROUP_ADMINS_ID
		{
			get
			{
				return _ADD_GROUP_ADMINS_ID;
			}
		}

		public static string ADD_ATTACHMENT_ID
		{
			get
			{
				return _ADD_ATTACHMENT_ID;
			}
		}

		public static string ADD_GROUP_MEMBERS_ID
		{
			get
			{
				return _ADD_GROUP_MEMBERS_ID;
			}
		}

		public static string ADD_USER_ID
		{
			get
			{
				return _ADD_USER_ID;
			}
		}

		public static string CREATE_FOLDER_ID
		{
			get
			{
				return _CREATE_FOLDER_ID;
			}
		}

		public static string CREATE_FORUM_ID
		{
			get
			{
				return _CREATE_FORUM_ID;
			}
		}

		public static string CREATE_PAGE_ID
		{
			get
			{
				return _CREATE_PAGE_ID;
			}
		}

		public static string CREATE_TEAM_ID
		{
			get
			{
				return _CREATE_TEAM_ID;
			}
		}

		public static string DATABASE_ACCESS_ID
		{
			get
			{
				return _DATABASE_ACCESS_ID;
			}
		}

		public static string NEW_VERSION_ID
		{
			get
			{
				return _NEW_VERSION_ID;
			}
		}

		public static string OTHER_CUSTOM_NODES_ID
		{
			get
			{
				return _OTHER_CUSTOM_NODES_ID;
			}
		}

		public static string POST_MESSAGE_ID
		{
			get
			{
				return _POST_MESSAGE_ID;
			}
		}

		public static string SEND_ALERT_ID
		{
			get
			{
				return _SEND_ALERT_ID;
			}
		}

		public static string START_TOPIC_ID
		{
			get
			{
				return _START_TOPIC_ID;
			}
		}

		public static string UPLOAD_DOCUMENT_ID
		{
			get
			{
				return _UPLOAD_DOCUMENT_ID;
			}
		}

		public static string USER_INPUT_TASK_ID
		{
			get
			{
				return _USER_INPUT_TASK_ID;
			}
		}

		public static string WEB_SERVICES_ID
		{
			get
			{
				return _WEB_SERVICES_ID;
			}
		}

		/// <summary>
		/// This class has a single XOR ID, while AdobeConstants keeps separate event-based and
		/// data-based ones. Code that serves both vendors cannot read one property for both.
		/// </summary>
		public static string XOR_ID
		{
			get
			{
				return _XOR_ID;
			}
		}

		public static string SEND_MESSAGE_ID
		{
			get
			{
				return _SEND_MESSAGE_ID;
			}
		}

		public static string RECIEVE_MESSAGE_ID
		{
			get
			{
				return _RECIEVE_MESSAGE_ID;
			}
		}

		public static string TIMER_ID
		{
			get
			{
				return _TIMER_ID;
			}
		}

		public static string RULE_ID
		{
			get
			{
				return _RULE_ID;
			}
		}

		public static string SCRIPT_TASK_ID
		{
			get
			{
				return _SCRIPT_TASK_ID;
			}
		}

		public static string CREATE_KC_ID
		{
			get
			{
				return _CREATE_KC_ID;
			}
		}

		public static string KC_SECURITY_ID
		{
			get
			{
				return _KC_SECURITY_ID;
			}
		}

		public static string PROCESS_SECURITY_ID
		{
			get
			{
				return _PROCESS_SECURITY_ID;
			}
		}

		public static string CREATE_DEPARTMENT_ID
		{
			get
			{
				return _CREATE_DEPARTMENT_ID;
			}
		}
	
		
		#endregion

		/// <summary>
		/// Sets nothing. The values appear only once InitConstants calls Initialize on the new
		/// instance.
		/// </summary>
		public AppianConstants()
		{
		}

		/// <summary>
		/// Each line writes a different static field, so the order has no effect. Every base string
		/// assigned here differs from the one AdobeConstants writes to the same field, so
		/// START_EVENT_ID, for example, changes value when switching from one vendor to the other.
		/// </summary>
		protected override void Initialize()
		{
			// Example: InitConstants("Adobe") followed by InitConstants("Appian") leaves AND_ID at
			// this class's string. TASK_ID and POOL_ID still hold the strings AdobeConstants
			// wrote, because this method never assigns them.
			Constants._AND_ID = "4538cb91-95fe-4984-a3e7-d57d470bdd4b";
			_ADD_ATTACHMENT_ID = "8e41c272-3c6f-498f-b0e9-60f70ae0b905";
			_ADD_GROUP_ADMINS_ID = "698bb1f2-a078-46c2-a0fa-285e88c0a5a8";
			_ADD_GROUP_MEMBERS_ID = "9cd45432-fe7f-4e99-a3a5-55ea86f7ad5b";
			_ADD_USER_ID = "bb882d60-5989-48de-8e66-0574fa8b7248";
			Constants._COMPLEX_ID = "5ad531a0-e45f-4792-9245-a03b485d4fa4";
			_CREATE_DEPARTMENT_ID = "9a04ed2c-e3fd-4eae-bcdf-65441a70f625";
			_CREATE_FOLDER_ID = "2621d1c4-317d-4793-9679-7c839dc8c3b9";
			_CREATE_FORUM_ID = "a68273f6-6603-4cc5-97b9-df7c01098c3b";
			_CREATE_PAGE_ID = "16ba48a8-c780-47ed-9294-b0220873c909";
			_CREATE_TEAM_ID = "2f7c4e42-f304-43ac-81f7-6702d3d044c0";
			_DATABASE_ACCESS_ID = "e9093c5c-51ff-4057-8ca8-60469a40cedb";
			Constants._END_EVENT_ID = "5748bd9e-2e87-41b3-bd10-fdf26c79939a";
			_NEW_VERSION_ID = "2f06b7b8-d118-4d34-8fbe-ea09a77bcb51";
			Constants._OR_ID = "4e433732-7799-4161-88bd-50bbffbf369f";
			_OTHER_CUSTOM_NODES_ID = "188bdce4-0344-4aed-bbb7-b16bfbbef451";
			_POST_MESSAGE_ID = "a1e3ba52-cc75-40ac-bcd2-bd08fed705be";
			_SEND_ALERT_ID = "52a3cc3f-53ab-495e-ba64-3b66a90f31a4";
			Constants._START_EVENT_ID = "7f0d6835-c143-4cb9-8d0e-35e7e4b7111c";
			_START_TOPIC_ID = "11688a37-408a-4a19-a56a-f9ebf1252744";
			Constants._SUB_PROCESS_ID = "97b75df0-121a-4bf3-9484-3ef28b55da44";
			_UPLOAD_DOCUMENT_ID = "22361354-bbf7-4b74-831b-a15dd82c6bdf";
			_USER_INPUT_TASK_ID = "a3b3d913-92a8-490b-a1ad-edb47c2f3a8a";
			_WEB_SERVICES_ID = "444697d6-b721-44f3-99fe-274253dd0db7";
			_XOR_ID = "8aaff68b-56b5-4ba9-bedb-e749d72b7e5e";
			_SEND_MESSAGE_ID = "4ec1f0a4-e245-4f8a-a9f7-e7d674aca72d";
			_RECIEVE_MESSAGE_ID = "a2652ef7-88a9-49b2-a17e-0e5123c2c5f0";
			_TIMER_ID = "80fb5033-21b5-4826-b42b-bbbee8fc0b16";
			_RULE_ID = "7ea19247-1e79-4c50-af64-834d147ebf29";
			_SCRIPT_TASK_ID = "de6f28f5-1816-40be-82df-8198ade3b15f";
			_CREATE_KC_ID = "7353bb83-5f15-462c-a515-92b225f34b84";
			_KC_SECURITY_ID = "7c49e648-9572-4996-8983-b60a7bcfdef7";
			_PROCESS_SECURITY_ID = "b4dee618-bc6a-40a7-af8c-102611731aa0";
		}

	}
}
