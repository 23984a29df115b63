/*
 * Supplies fixed identifier strings for several process-modelling notations, one class per
 * notation, each derived from Constants. Each class overrides Initialize to assign literals, in
 * GUID form, to protected fields and exposes them through read-only static properties. Some of
 * those fields are declared in the class as static and some are inherited. The constructors only
 * chain to base(), so every static field declared here keeps its default of null until an
 * Initialize override has run on some instance. After that, any caller reading the static getters
 * sees the assigned value. Several literals repeat within or across classes, so a match on
 * identifier alone may not tell two element kinds apart.
 */
using System;

namespace TelveBex.Engine.Context
{
    /// <summary>
    /// Identifier set whose extra fields cover service and user tasks, notes, event-based and
    /// data-based XOR gateways, and five kinds of flow. The start, end, task, pool, lane and other
    /// gateway values go into inherited fields.
    /// </summary>
    public class TibcoStudioConstants: Constants
    {
        #region Vendor Version
        /// <summary>
        /// A const, unlike every other value in this file, so it is fixed at compile time and
        /// readable without any instance or call to Initialize.
        /// </summary>
        protected const string _VENDOR_VERSION = "1.2.0.0";
        #endregion
        
        #region Tasks
        /// <summary>
        /// Static, so one value is shared by every TibcoStudioConstants instance and by all static
        /// readers. It stays null until Initialize runs.
        /// </summary>
        protected static string _TASK_SERVICE_ID;
        protected static string _TASK_USER_ID;
        #endregion
        
        #region Artifacts, Auxilary Structures
        /// <summary>
        /// Initialize gives this the same literal as _ANNOTATION_ID, so a note and an annotation
        /// carry one identifier in this class.
        /// </summary>
        protected static string _NOTE_ID;
        #endregion

        #region Gateways and Connector Rules

        /// <summary>
        /// One declaration statement for seven static string fields. All of them are null until
        /// Initialize assigns them, and each has a matching getter below.
        /// </summary>
        protected static string
            _XOR_EVENT_BASED_ID,
            _XOR_DATA_BASED_ID,
            _UNCONTROLLED_FLOW_ID,
            _CONDITIONAL_FLOW_ID,
            _DEFAULT_FLOW_ID,
            _EXCEPTION_FLOW_ID,
            _EXCEPTION_FLOW_TIMER_ID;

        /// <summary>
        /// The only getter in this file that is never null, because it returns the const instead of
        /// an Initialize-assigned field.
        /// </summary>
        public static string VENDOR_VERSION
        {
            get
            {
                return _VENDOR_VERSION;
            }
        }

        /// <summary>
        /// Returns null if no TibcoStudioConstants instance has had Initialize run yet.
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

        /// <summary>
        /// Returns the same string as the inherited annotation identifier once Initialize has run.
        /// </summary>
        public static string NOTE_ID
        {
            get
            {
                return _NOTE_ID;
            }
        }

        /// <summary>
        /// Like the other getters in this region, it reads a static field, so the value does not
        /// depend on which instance, if any, the caller holds.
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
        /// The body is empty, so this type adds nothing at construction time. Every value it
        /// defines comes from the Initialize override below.
        /// </summary>
        public TibcoStudioConstants()
            : base()
        {

        }

        /// <summary>
        /// Writes inherited fields and this class's own static fields. Every call assigns the same
        /// literals, so running it again for a second instance leaves the values unchanged.
        /// </summary>
        protected override void Initialize()
        {
            // These start and end event literals are the same ones that TibcoConstants.Initialize
            // assigns. The two classes therefore agree on these identifiers.
            _START_EVENT_ID = "3c147c86-2bc7-4f61-9dce-a4aa977ee5ec";
            _END_EVENT_ID = "3c773995-0b94-4ae2-918c-be85213c8d41";            

            // The generic task and its service and user variants get three distinct identifiers.
            _TASK_ID = "2e891a2b-53ff-4ee9-b579-d553ab6d7386";
            _TASK_SERVICE_ID = "668e746a-a455-49d5-ab3f-67efd6672249";
            _TASK_USER_ID = "be42e48b-0070-4c47-b64a-d771a703b1b6";

            _SUB_PROCESS_ID = "ce113f8f-730e-4df2-9f55-b7019e430959";

            // Same literal as _ANNOTATION_ID below and as the annotation value in TibcoConstants.
            _NOTE_ID = "3bd28133-024b-42a9-96ae-e7cb4ea4e7ce";

            _POOL_ID = "7d19e9e3-3a52-481d-99e6-cea3937d4ce7";
            _LANE_ID = "abda8e5d-a287-4fd1-856d-b7b8ca47abe8";

            // Only the two XOR gateway kinds have fields declared in this class. The OR, AND and
            // complex gateways use inherited fields.
            _XOR_EVENT_BASED_ID = "0e8f4491-71d5-42f3-aeb4-8b4237614ea5";
            _XOR_DATA_BASED_ID = "58a295b7-5f87-4f6a-8f76-ff364e9f1d70";
            _OR_ID = "e9fa3e17-faad-4062-a037-1c0cbcd90a5c";
            _AND_ID = "3a16f823-11d2-4432-8e9f-3211765d6fef";
            _COMPLEX_ID = "d73a52ec-74a6-42b6-ab41-c5720f2e8443";

            // All five flow kinds get distinct literals.
            _UNCONTROLLED_FLOW_ID = "a75810f2-1d36-49d8-bb99-fece2ec8414e";
            _CONDITIONAL_FLOW_ID = "6a0471ee-8d58-473a-b723-8aad49c50ab8";
            _DEFAULT_FLOW_ID = "64f415e2-657d-43fb-a53c-ace680932403";
            _EXCEPTION_FLOW_ID = "4e94995e-f999-4a36-b349-5fb20820f0de";
            _EXCEPTION_FLOW_TIMER_ID = "2ce91631-5068-4bc8-a5ea-ceabc4cfcb46";

            _ASSOCIATION_ID = "82f2e976-bb6a-466b-8f49-664915cd0cf6";
            // Duplicates _NOTE_ID on purpose or not, so code that maps an identifier back to an
            // element kind will find both.
            _ANNOTATION_ID = "3bd28133-024b-42a9-96ae-e7cb4ea4e7ce";
        }
    }

    /// <summary>
    /// Identifier set made of step-type fields plus a few inherited ones: condition, start event,
    /// end event and annotation. It has no pool, lane, task or flow values of its own.
    /// </summary>
    public class TibcoConstants : Constants
    {
        #region Tasks
        /// <summary>
        /// Static fields, null until Initialize runs on some TibcoConstants instance, then shared
        /// by all readers.
        /// </summary>
        protected static string _EIS_REPORT_ID;
        protected static string _SCRIPT_OBJECT_ID;
        protected static string _COMPLEX_ROUTER_ID;
        protected static string _DYNAMIC_SUBPROCEDURE_CALL_ID;
        protected static string _EAI_STEP_ID;
        protected static string _EVENT_STEP_ID;
        protected static string _GRAFT_STEP_ID;
        protected static string _STEP_OBJECT_ID;
        protected static string _SUBPROCEDURE_CALL_ID;
        protected static string _TRANSACTION_CONTROL_STEP_ID;
        protected static string _WAIT_STEP_ID;
        #endregion

        /// <summary>
        /// Adding missed element to enviroment constants, initializing with presets
        /// </summary>
        public TibcoConstants()
            : base()
        {
        }

        /// <summary>
        /// Assigns each of the eleven static fields declared in this class, and also writes the
        /// inherited condition, start, end and annotation fields. Repeated calls write the same
        /// values.
        /// </summary>
        protected override void Initialize()
        {
            _EIS_REPORT_ID = "68ae77bf-b443-4960-8b31-1589403371cd";
            _SCRIPT_OBJECT_ID = "72a5cf45-7701-44c2-9ce5-92a9d4c86449";
            _COMPLEX_ROUTER_ID = "25532d0e-2513-41b8-ab13-66e1f6080103";
            // Inherited field, so this class declares no getter for it.
            _CONDITION_ID = "24309b35-cc0a-46f9-b90d-205d496e92e6";
            _DYNAMIC_SUBPROCEDURE_CALL_ID = "73a32509-c79a-43b2-a952-1087b8dc5e52";
            _EAI_STEP_ID = "76e39b8a-b6a5-4295-ae83-a377c2ea6ddf";
            _EVENT_STEP_ID = "cfd5d795-e5ea-4f37-a9e5-cd41bcd9037f";
            _GRAFT_STEP_ID = "fcf71129-6e92-41ea-a4f9-3e590e51d31f";
            // Same start and end literals as TibcoStudioConstants.Initialize.
            _START_EVENT_ID = "3c147c86-2bc7-4f61-9dce-a4aa977ee5ec";
            _END_EVENT_ID = "3c773995-0b94-4ae2-918c-be85213c8d41";
            _STEP_OBJECT_ID = "8b75a3e9-3506-435a-b324-89c5cba44b6b";
            _SUBPROCEDURE_CALL_ID = "b9ffe791-c0f0-4959-a1f9-7dc7601b39fb";
            _TRANSACTION_CONTROL_STEP_ID = "d4a2f51e-86c9-46c0-b154-353ac635cd2e";
            _WAIT_STEP_ID = "c0596d27-5176-4a2d-bc7d-d36b70cfcc17";
            // Same literal that TibcoStudioConstants uses for both its note and its annotation.
            _ANNOTATION_ID = "3bd28133-024b-42a9-96ae-e7cb4ea4e7ce";
        }

        #region Accessors

        /// <summary>
        /// Every getter in this region returns its static field directly, so it yields null before
        /// Initialize has run.
        /// </summary>
        public static string EIS_REPORT_ID
        {
            get
            {
                return _EIS_REPORT_ID;
            }
        }

        public static string SCRIPT_OBJECT_ID
        {
            get
            {
                return _SCRIPT_OBJECT_ID;
            }
        }

        public static string COMPLEX_ROUTER_ID
        {
            get
            {
                return _COMPLEX_ROUTER_ID;
            }
        }

        public static string DYNAMIC_SUBPROCEDURE_CALL_ID
        {
            get
            {
                return _DYNAMIC_SUBPROCEDURE_CALL_ID;
            }
        }

        public static string EAI_STEP_ID
        {
            get
            {
                return _EAI_STEP_ID;
            }
        }

        public static string EVENT_STEP_ID
        {
            get
            {
                return _EVENT_STEP_ID;
            }
        }

        public static string GRAFT_STEP_ID
        {
            get
            {
                return _GRAFT_STEP_ID;
            }
        }

        public static string STEP_OBJECT_ID
        {
            get
            {
                return _STEP_OBJECT_ID;
            }
        }

        public static string SUBPROCEDURE_CALL_ID
        {
            get
            {
                return _SUBPROCEDURE_CALL_ID;
            }
        }

        public static string TRANSACTION_CONTROL_STEP_ID
        {
            get
            {
                return _TRANSACTION_CONTROL_STEP_ID;
            }
        }

        public static string WAIT_STEP_ID
        {
            get
            {
                return _WAIT_STEP_ID;
            }
        }

        #endregion
    }

    /// <summary>
    /// Identifier set whose extra fields cover voting, delay, chained and remote sub-processes, and
    /// custom email, database and web-service steps. Its start, end, task, condition, OR, AND,
    /// complex and sub-process values use literals different from both Tibco classes.
    /// </summary>
    public class FujitsuConstants : Constants
    {
        #region Tasks
        /// <summary>
        /// Static, so it is shared by all instances and null until Initialize assigns it.
        /// </summary>
        protected static string _VOTING_ID;
        protected static string _DELAY_ID;
        protected static string _CHAINED_PROCESS_ID;
        protected static string _REMOTE_SUB_PROCESS_ID;
        protected static string _EMAIL_CUSTOM_ID;
        protected static string _DB_CUSTOM_ID;
        protected static string _WEB_SERVICE_ID;
        #endregion

        /// <summary>
        /// Each getter in this class reads its static field with no check, so callers get null if
        /// Initialize has not run.
        /// </summary>
        public static string VOTING_ID
        {
            get
            {
                return _VOTING_ID;
            }
        }

        public static string DELAY_ID
        {
            get
            {
                return _DELAY_ID;
            }
        }

        public static string CHAINED_PROCESS_ID
        {
            get
            {
                return _CHAINED_PROCESS_ID;
            }
        }

        public static string REMOTE_SUB_PROCESS_ID
        {
            get
            {
                return _REMOTE_SUB_PROCESS_ID;
            }
        }

        public static string EMAIL_CUSTOM_ID
        {
            get
            {
                return _EMAIL_CUSTOM_ID;
            }
        }

        public static string DB_CUSTOM_ID
        {
            get
            {
                return _DB_CUSTOM_ID;
            }
        }

        public static string WEB_SERVICE_ID
        {
            get
            {
                return _WEB_SERVICE_ID;
            }
        }

        

        /// <summary>
        /// Adding missed element to enviroment constants, initializing with presets
        /// </summary>
        public FujitsuConstants()
            : base()
        {
        }

        /// <summary>
        /// Writes inherited core identifiers alongside this class's own static fields. Every call
        /// assigns identical literals.
        /// </summary>
        protected override void Initialize()
        {
            // These start and end literals differ from the ones the Tibco classes assign, so an
            // identifier match here cannot be confused with a Tibco start or end event.
            _START_EVENT_ID = "5a63bc4e-8f24-491e-918d-18b8a2ef3dc7";
            _END_EVENT_ID = "0f02fc04-e431-48d8-8dbb-ea6302d9d300";
            _TASK_ID = "ac4175a3-cbaa-4b12-9297-9eecaae69910";
            _VOTING_ID = "b2f08c21-c067-402e-9e5a-ad6fc7ef5210";
            _CONDITION_ID = "3b803303-3fbb-44b6-b22e-bdeab5b12ac5";
            _OR_ID = "af109cbd-8c3f-4ddc-a622-de62a844d79f";
            _AND_ID = "09044516-4bdc-4b28-b6e9-313569496156";
            _DELAY_ID = "11fa4fa6-5e14-419f-ba51-e2144f67f9dd";
            // Plain, chained and remote sub-processes each get their own literal.
            _SUB_PROCESS_ID = "4dfb1437-2dcc-4b29-b4b9-6cf65310b2f7";
            _CHAINED_PROCESS_ID = "6efec677-a8ff-46f0-9147-4ef63e9be060";
            _REMOTE_SUB_PROCESS_ID = "6930253a-5a5d-4177-beeb-c4446be8258a";
            _COMPLEX_ID = "71059d18-e3f3-4250-92e6-2dbb6a50c8d2";
            _EMAIL_CUSTOM_ID = "8d35c1e3-490f-43cb-ba6c-3ea6b9e82fd2";
            _DB_CUSTOM_ID = "4660eaa0-c268-40a6-a8b1-47bebf2f2d1f";
            _WEB_SERVICE_ID = "";
        }

    }


    /// <summary>
    /// Identifier set that splits events into start, intermediate and end variants, gateways into
    /// join and split forms, and adds transition, artifact and expanded or collapsed sub-process
    /// values. All are exposed through static getters.
    /// </summary>
    public class BPMNConstants : Constants
    {
        #region Events

        /// <summary>
        /// One declaration statement for the event-variant static fields, grouped by the inline
        /// comments into start, intermediate and end events. All are null until Initialize runs.
        /// </summary>
        protected static string
            _EVENT_START_MESSAGE_ID,
            _EVENT_START_RULE_ID,
            _EVENT_START_LINK_ID,
            _EVENT_START_MULTIPLE_ID,
            _EVENT_START_TIMER_ID,
            //Intermediate Events
            _EVENT_INTERMEDIATE_ID,
            _EVENT_INTERMEDIATE_MESSAGE_ID,
            _EVENT_INTERMEDIATE_TIMER_ID,
            _EVENT_INTERMEDIATE_ERROR_ID,
            _EVENT_INTERMEDIATE_RULE_ID,
            _EVENT_INTERMEDIATE_LINK_ID,
            _EVENT_INTERMEDIATE_MULTIPLE_ID,
            //End Events
            _EVENT_END_MESSAGE_ID,
            _EVENT_END_ERROR_ID,
            _EVENT_END_CANCEL_ID,
            _EVENT_END_COMPENSATION_ID,
            _EVENT_END_LINK_ID,
            _EVENT_END_MULTIPLE_ID;

        #endregion

        #region Gateways

        /// <summary>
        /// Join and split forms of each gateway are separate identifiers, plus a separate
        /// data-based XOR value.
        /// </summary>
        protected static string
            _GATEWAY_AND_JOIN_ID,
            _GATEWAY_AND_SPLIT_ID,
            _GATEWAY_COMPLEX_JOIN_ID,
            _GATEWAY_COMPLEX_SPLIT_ID,
            _GATEWAY_OR_JOIN_ID,
            _GATEWAY_OR_SPLIT_ID,
            _GATEWAY_XOR_JOIN_ID,
            _GATEWAY_XOR_SPLIT_ID,
            _GATEWAY_XOR_DATA_BASED_ID;

        #endregion

        #region Transitions

        /// <summary>
        /// Three transition kinds. Sequence and message connectors are handled through inherited
        /// fields set in Initialize.
        /// </summary>
        protected static string
            _TRANSITION_EXCEPTION_FLOW_ID,
            _TRANSITION_DEFAULT_FLOW_ID,
            _TRANSITION_CONDITIONAL_FLOW_ID;

        #endregion

        #region Artifacts

        /// <summary>
        /// The artifact annotation identifier is a field of this class, separate from the inherited
        /// _ANNOTATION_ID, which this Initialize leaves unassigned.
        /// </summary>
        protected static string
            _ARTIFACT_ANNOTATION_ID,
            _ARTIFACT_DATAOBJECT_ID,
            _ARTIFACT_GROUP_ID;

        #endregion

        #region Subprocesses

        /// <summary>
        /// Initialize gives _COLAPSED_SUBPROCESS_ID the same literal as the inherited
        /// _SUB_PROCESS_ID, while the expanded form gets its own.
        /// </summary>
        protected static string
            _EXPANDED_SUBPROCESS_ID,
            _COLAPSED_SUBPROCESS_ID;

        #endregion
        /// <summary>
        /// The body is empty, so no identifier is set here. All of them come from Initialize.
        /// </summary>
        public BPMNConstants()
            : base()
        {

        }

        #region Accessors for events

        /// <summary>
        /// Like every getter in this class, it returns the static field as is, null before
        /// Initialize.
        /// </summary>
        public static string EVENT_START_MESSAGE_ID
        {
            get { return _EVENT_START_MESSAGE_ID; }
        }

        public static string EVENT_START_RULE_ID
        {
            get { return _EVENT_START_RULE_ID; }
        }

        public static string EVENT_START_LINK_ID
        {
            get { return _EVENT_START_LINK_ID; }
        }

        public static string EVENT_START_MULTIPLE_ID
        {
            get { return _EVENT_START_MULTIPLE_ID; }
        }

        public static string EVENT_START_TIMER_ID
        {
            get { return _EVENT_START_TIMER_ID; }
        }

        public static string EVENT_INTERMEDIATE_ID
        {
            get { return _EVENT_INTERMEDIATE_ID; }
        }

        public static string EVENT_INTERMEDIATE_MESSAGE_ID
        {
            get { return _EVENT_INTERMEDIATE_MESSAGE_ID; }
        }

        public static string EVENT_INTERMEDIATE_TIMER_ID
        {
            get { return _EVENT_INTERMEDIATE_TIMER_ID; }
        }

        public static string EVENT_INTERMEDIATE_ERROR_ID
        {
            get { return _EVENT_INTERMEDIATE_ERROR_ID; }
        }

        public static string EVENT_INTERMEDIATE_RULE_ID
        {
            get { return _EVENT_INTERMEDIATE_RULE_ID; }
        }

        public static string EVENT_INTERMEDIATE_LINK_ID
        {
            get { return _EVENT_INTERMEDIATE_LINK_ID; }
        }

        public static string EVENT_INTERMEDIATE_MULTIPLE_ID
        {
            get { return _EVENT_INTERMEDIATE_MULTIPLE_ID; }
        }

        public static string EVENT_END_MESSAGE_ID
        {
            get { return _EVENT_END_MESSAGE_ID; }
        }

        public static string EVENT_END_ERROR_ID
        {
            get { return _EVENT_END_ERROR_ID; }
        }

        public static string EVENT_END_CANCEL_ID
        {
            get { return _EVENT_END_CANCEL_ID; }
        }

        public static string EVENT_END_COMPENSATION_ID
        {
            get { return _EVENT_END_COMPENSATION_ID; }
        }

        public static string EVENT_END_LINK_ID
        {
            get { return _EVENT_END_LINK_ID; }
        }

        public static string EVENT_END_MULTIPLE_ID
        {
            get { return _EVENT_END_MULTIPLE_ID; }
        }
        #endregion

        #region Accessors for Gateways

        /// <summary>
        /// Getters for gateways expose join and split values separately, so a caller must pick the
        /// variant that matches the element's direction.
        /// </summary>
        public static string GATEWAY_AND_JOIN_ID
        {
            get { return _GATEWAY_AND_JOIN_ID; }
        }

        public static string GATEWAY_AND_SPLIT_ID
        {
            get { return _GATEWAY_AND_SPLIT_ID; }
        }

        public static string GATEWAY_COMPLEX_JOIN_ID
        {
            get { return _GATEWAY_COMPLEX_JOIN_ID; }
        }

        public static string GATEWAY_COMPLEX_SPLIT_ID
        {
            get { return _GATEWAY_COMPLEX_SPLIT_ID; }
        }

        public static string GATEWAY_OR_JOIN_ID
        {
            get { return _GATEWAY_OR_JOIN_ID; }
        }

        public static string GATEWAY_OR_SPLIT_ID
        {
            get { return _GATEWAY_OR_SPLIT_ID; }
        }

        public static string GATEWAY_XOR_JOIN_ID
        {
            get { return _GATEWAY_XOR_JOIN_ID; }
        }

        public static string GATEWAY_XOR_SPLIT_ID
        {
            get { return _GATEWAY_XOR_SPLIT_ID; }
        }

        /// <summary>
        /// Distinct from the XOR join and split identifiers.
        /// </summary>
        public static string GATEWAY_XOR_DATA_BASED_ID
        {
            get { return _GATEWAY_XOR_DATA_BASED_ID; }
        }
        #endregion

        #region Accessors for Transitions

        public static string TRANSITION_EXCEPTION_FLOW_ID
        {
            get { return _TRANSITION_EXCEPTION_FLOW_ID; }
        }

        public static string TRANSITION_DEFAULT_FLOW_ID
        {
            get { return _TRANSITION_DEFAULT_FLOW_ID; }
        }

        public static string TRANSITION_CONDITIONAL_FLOW_ID
        {
            get { return _TRANSITION_CONDITIONAL_FLOW_ID; }
        }

        #endregion

        #region Accessors for Artifacts

        /// <summary>
        /// Reads this class's own artifact field, not the inherited annotation field.
        /// </summary>
        public static string ARTIFACT_ANNOTATION_ID
        {
            get { return _ARTIFACT_ANNOTATION_ID; }
        }

        public static string ARTIFACT_DATAOBJECT_ID
        {
            get { return _ARTIFACT_DATAOBJECT_ID; }
        }

        public static string ARTIFACT_GROUP_ID
        {
            get { return _ARTIFACT_GROUP_ID; }
        }

        #endregion

        #region Accessors for Subprocesses

        public static string EXPANDED_SUBPROCESS_ID
        {
            get { return _EXPANDED_SUBPROCESS_ID; }
        }

        /// <summary>
        /// Returns the same string as the inherited sub-process identifier after Initialize has
        /// run.
        /// </summary>
        public static string COLAPSED_SUBPROCESS_ID
        {
            get { return _COLAPSED_SUBPROCESS_ID; }
        }

        #endregion
        /// <summary>
        /// Assigns the inherited connector, event, task and sub-process fields as well as every
        /// static field declared in this class. Repeated calls rewrite identical literals.
        /// </summary>
        protected override void Initialize()
        {
            //Connectors
            _ASSOCIATION_ID = "bd35ef94-fe93-4827-a27a-6d1a617b037f";
            _MESSAGE_FLOW_ID = "4626ab00-4193-40c6-ad26-ce6e36acef2f";

            //Events
            _START_EVENT_ID = "1b3aea5c-a7ee-4240-8259-d348b31878a5";
            _EVENT_START_MESSAGE_ID = "8c012578-67d0-45b7-9022-c3f9e7562d23";
            _EVENT_START_RULE_ID = "f14c4fc4-c8d3-429a-8c59-0042c24d5039";
            _EVENT_START_LINK_ID = "f1bfb9b9-b684-4caf-bdd0-c62c75b4c7c8";
            _EVENT_START_MULTIPLE_ID = "ba80b977-9912-430e-8257-4e01394c26f7";
            _EVENT_START_TIMER_ID = "604f42d4-3a6f-4a45-9e1f-d05196adb038";

            //Activities
            _TASK_ID = "fdf662f9-1238-4245-8c54-052b16ece936";
            // Same literal as _COLAPSED_SUBPROCESS_ID, so looking up this value cannot distinguish
            // a generic sub-process from a collapsed one.
            _SUB_PROCESS_ID = "09aebcc0-23a7-4e3e-8d5a-26b8809f13a6";

            // Generic intermediate event identifier; the typed intermediate variants follow with
            // their own literals.
            _EVENT_INTERMEDIATE_ID = "aaa25eec-8371-4c5f-a12f-c2a02ce9002e";
            _EVENT_INTERMEDIATE_MESSAGE_ID = "a0e671ca-9dc8-4853-84bb-6389a8d90300";
            _EVENT_INTERMEDIATE_TIMER_ID = "c012fbfe-560f-4d28-bb82-26bc57b494f3";
            _EVENT_INTERMEDIATE_ERROR_ID = "e99ae644-e702-4c10-8a78-f2eceb1f6437";
            // Assigned to a field that is not declared in this class, so no getter here returns
            // it.
            _EVENT_INTERMEDIATE_COMPENSATION_ID = "8bbca96a-6894-4b13-881b-8cf2e1b4d3e6";
            _EVENT_INTERMEDIATE_RULE_ID = "6633038e-f39d-4b8b-a1fc-91444ffe10ab";
            _EVENT_INTERMEDIATE_LINK_ID = "ae1d4f0e-4396-4c22-9751-ca39a4b9c3c1";
            _EVENT_INTERMEDIATE_MULTIPLE_ID = "b817ffc4-a29b-43af-a0f2-2ad6676efad6";

            // Generic end event identifier, followed by the typed end variants with their own
            // literals.
            _END_EVENT_ID = "234accb1-b1f1-495f-9fe0-0f4be39f949a";
            _EVENT_END_MESSAGE_ID = "af140318-d473-4303-a95e-4f6e441b2574";
            _EVENT_END_ERROR_ID = "62d2bac6-8342-4213-9df0-c73ad7a16ed4";
            _EVENT_END_CANCEL_ID = "a37e4aa0-5b05-4ec4-83c4-05520ff6959e";
            _EVENT_END_COMPENSATION_ID = "897d8a19-72c9-4d48-826d-8fb488e91ecb";
            _EVENT_END_LINK_ID = "cb0ad341-3a95-4faa-bf9b-2b1377af17d4";
            _EVENT_END_MULTIPLE_ID = "8be8a796-4ca3-4fd2-a9ad-858a814059e0";

            //Gateways
            _GATEWAY_AND_JOIN_ID = "6d4ef17a-dee4-476a-82e4-5feb4db68a07";
            _GATEWAY_AND_SPLIT_ID = "67e32d91-d262-4267-bfb5-0b1b3d274703";
            _GATEWAY_COMPLEX_JOIN_ID = "d35fe8cb-4a6c-4f1a-add3-52552e12a1f8";
            _GATEWAY_COMPLEX_SPLIT_ID = "d47c04db-8e4c-4f8c-8ced-f0c60bfaeba4";
            _GATEWAY_OR_JOIN_ID = "1c5bb5ef-4fbf-44f0-8490-b253c0ac9a3a";
            _GATEWAY_OR_SPLIT_ID = "bfadab20-3983-4adb-a14d-3c95ab7ba43a";
            _GATEWAY_XOR_JOIN_ID = "4acfa929-f119-4ae9-8739-6d8c340246d3";
            _GATEWAY_XOR_SPLIT_ID = "c60df53f-00a7-44ae-a88a-753f1ba11c7e";
            _GATEWAY_XOR_DATA_BASED_ID = "8cb4ce9a-a9b9-428f-9108-4a14aecf17de";

            //Transitions
            _TRANSITION_EXCEPTION_FLOW_ID = "4cea0f3d-4ec3-48cc-82a7-62c5a9d87205";
            _TRANSITION_DEFAULT_FLOW_ID = "db0f5229-6b33-473f-ae90-3ad01164c744";
            _TRANSITION_CONDITIONAL_FLOW_ID = "38a25f6a-e2b9-4971-8af6-f0fa80024703";

            //Artifacts
            _ARTIFACT_GROUP_ID = "a417b02f-afe1-4d12-8b0e-bc733b108a03";
            _ARTIFACT_DATAOBJECT_ID = "916eb344-de70-4c4f-a089-b3989fc223fb";
            _ARTIFACT_ANNOTATION_ID = "d30e8d84-1589-40fc-b1fa-add59a0c974c";

            //Subprocesses
            _EXPANDED_SUBPROCESS_ID = "acf0a53f-0629-4f09-82b0-ec2cf5fb4202";
            // Duplicates _SUB_PROCESS_ID above.
            _COLAPSED_SUBPROCESS_ID = "09aebcc0-23a7-4e3e-8d5a-26b8809f13a6";
        }
    }
}
