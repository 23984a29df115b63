/*
 * Holds the shape identifiers and XPDL names for one process-notation template, as a subclass of
 * Constants. Shape identifiers live in protected static string fields that the overridden
 * Initialize fills with fixed GUID strings, writing both the fields declared here and fields
 * inherited from the base. Static properties read those fields back, under two sets of names that
 * reach many of the same fields. Element, attribute and shape-name texts are compile-time const
 * strings that need no setup. Identifier properties give usable values only after Initialize has
 * run on some instance, while the const names can be read at any time.
 */
namespace TelveBex.Engine.Context
{
    /// <summary>
    /// Shape identifiers for the standard process notation template. The backing fields are static,
    /// so the values belong to the type and are shared by every instance. Until Initialize has run,
    /// each getter returns null, because that is a static string's default value.
    /// </summary>
    public class FileNetBPMNConstants:Constants
    {
        /// <summary>
        /// These fields are protected as well as static, so any class derived from this one can
        /// also assign them. Such a write changes the value seen through every property that reads
        /// the field, in every part of the program at once.
        /// </summary>
        protected static string _EVENT_START_RULE_ID;
        protected static string _EVENT_START_LINK_ID;
        protected static string _EVENT_START_MULTIPLE_ID;
        protected static string _EVENT_START_TIMER_ID;
        protected static string _EVENT_START_MESSAGE_ID;
        protected static string _EVENT_INTERMEDIATE_ID;
        protected static string _EVENT_INTERMEDIATE_MESSAGE_ID;
        protected static string _EVENT_INTERMEDIATE_CANCEL_ID;
        protected static string _EVENT_INTERMEDIATE_TIMER_ID;
        protected static string _EVENT_INTERMEDIATE_ERROR_ID;
        protected static string _EVENT_INTERMEDIATE_RULE_ID;
        protected static string _EVENT_INTERMEDIATE_LINK_ID;
        protected static string _EVENT_INTERMEDIATE_MULTIPLE_ID;
        protected static string _EVENT_END_MESSAGE_ID;
        protected static string _EVENT_END_ERROR_ID;
        protected static string _EVENT_END_CANCEL_ID;
        protected static string _EVENT_END_COMPENSATION_ID;
        protected static string _EVENT_END_LINK_ID;
        protected static string _EVENT_END_MULTIPLE_ID;
        protected static string _EVENT_END_TERMINATE_ID;
        /// <summary>
        /// Join and split of the same gateway kind get separate identifiers. Code that matches a
        /// gateway by ID has to test both values to catch either direction.
        /// </summary>
        protected static string _GATEWAY_AND_JOIN_ID;
        protected static string _GATEWAY_AND_SPLIT_ID;
        protected static string _GATEWAY_COMPLEX_JOIN_ID;
        protected static string _GATEWAY_COMPLEX_SPLIT_ID;
        protected static string _GATEWAY_OR_JOIN_ID;
        protected static string _GATEWAY_OR_SPLIT_ID;
        protected static string _GATEWAY_XOR_JOIN_ID;
        protected static string _GATEWAY_XOR_SPLIT_ID;
        protected static string _GATEWAY_XOR_DATA_BASED_ID;
        protected static string _GATEWAY_XOR_EVENT_BASED_ID;
        protected static string _TRANSITION_EXCEPTION_FLOW_ID;
        protected static string _TRANSITION_DEFAULT_FLOW_ID;
        protected static string _TRANSITION_CONDITIONAL_FLOW_ID;
        protected static string _ARTIFACT_ANNOTATION_ID;
        protected static string _ARTIFACT_DATAOBJECT_ID;
        protected static string _ARTIFACT_GROUP_ID;
        /// <summary>
        /// _EXPANDED_SUBPROCESS_ID and _TRANSACTION_ID are read only by properties in the first
        /// group. No import name below reaches them, while SUBPROCESS_ID reads the collapsed field.
        /// </summary>
        protected static string _EXPANDED_SUBPROCESS_ID;
        protected static string _COLAPSED_SUBPROCESS_ID;
        protected static string _TRANSACTION_ID;
        /// <summary>
        /// Unlike the fields above it, this one has no property in the first group.
        /// TRANSITION_PLAIN_ID among the import names is its only reader in this class.
        /// </summary>
        protected static string _TRANSITION_PLAIN_ID;

        /// <summary>
        /// Sets nothing itself. The identifiers are filled only by Initialize.
        /// </summary>
        public FileNetBPMNConstants()
        { }

        /// <summary>
        /// Like every property below, this is read-only and returns whatever Initialize last stored
        /// in the matching static field.
        /// </summary>
        public static string EVENT_START_RULE_ID
        {
            // Because the property is static, it is read through the type name with no instance,
            // as in FileNetBPMNConstants.EVENT_START_RULE_ID. The value it yields is stored by the
            // instance method Initialize, so an instance must have been initialised before the
            // result is anything but null.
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
        public static string EVENT_START_MESSAGE_ID
        {
            get { return _EVENT_START_MESSAGE_ID; }
        }
        public static string EVENT_INTERMEDIATE_ID
        {
            get { return _EVENT_INTERMEDIATE_ID; }
        }
        public static string EVENT_INTERMEDIATE_MESSAGE_ID
        {
            get { return _EVENT_INTERMEDIATE_MESSAGE_ID; }
        }
        public static string EVENT_INTERMEDIATE_CANCEL_ID
        {
            // No import name below reads this intermediate cancel field. SHAPE_CANCEL reads the
            // end cancel field instead, and Initialize gives the two fields different values.
            get { return _EVENT_INTERMEDIATE_CANCEL_ID; }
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
        public static string EVENT_END_TERMINATE_ID
        {
            get { return _EVENT_END_TERMINATE_ID; }
        }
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
        public static string GATEWAY_XOR_DATA_BASED_ID
        {
            get { return _GATEWAY_XOR_DATA_BASED_ID; }
        }
        /// <summary>
        /// The data-based and event-based XOR fields are separate from the XOR split and join pair.
        /// GATEWAY_XORDATA_ID and GATEWAY_XORBASED_ID expose them under the import names.
        /// </summary>
        public static string GATEWAY_XOR_EVENT_BASED_ID
        {
            get { return _GATEWAY_XOR_EVENT_BASED_ID; }
        }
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
        public static string EXPANDED_SUBPROCESS_ID
        {
            get { return _EXPANDED_SUBPROCESS_ID; }
        }
        public static string COLAPSED_SUBPROCESS_ID
        {
            get { return _COLAPSED_SUBPROCESS_ID; }
        }
        public static string TRANSACTION_ID
        {
            get { return _TRANSACTION_ID; }
        }

        /// <summary>
        /// The names the import of process modeler files uses for the same identifiers. Each one
        /// returns the field of the shape it names, so it follows Initialize like the others.
        /// </summary>
        public static string START_PLAIN_ID
        {
            // A static getter can reach only static fields, so _START_EVENT_ID in the base class
            // must be static too. If another subclass of Constants also assigns it, both share
            // that one field, and whichever Initialize runs last decides what this returns.
            get { return _START_EVENT_ID; }
        }
        public static string START_LINK_ID
        {
            get { return _EVENT_START_LINK_ID; }
        }
        public static string START_MESSAGE_ID
        {
            get { return _EVENT_START_MESSAGE_ID; }
        }
        public static string START_MULTIPLE_ID
        {
            get { return _EVENT_START_MULTIPLE_ID; }
        }
        public static string START_RULE_ID
        {
            get { return _EVENT_START_RULE_ID; }
        }
        public static string START_TIMER_ID
        {
            get { return _EVENT_START_TIMER_ID; }
        }
        public static string INTERMEDIATE_NONE_ID
        {
            get { return _EVENT_INTERMEDIATE_ID; }
        }
        public static string INTERMEDIATE_COMPENSATION_ID
        {
            // Returns the inherited _EVENT_INTERMEDIATE_COMPENSATION_ID, which must therefore be
            // static. Initialize assigns it among the other intermediate events, so after that
            // call this getter is not null.
            get { return _EVENT_INTERMEDIATE_COMPENSATION_ID; }
        }
        public static string INTERMEDIATE_ERROR_ID
        {
            get { return _EVENT_INTERMEDIATE_ERROR_ID; }
        }
        public static string INTERMEDIATE_LINK_ID
        {
            get { return _EVENT_INTERMEDIATE_LINK_ID; }
        }
        public static string INTERMEDIATE_MESSAGE_ID
        {
            get { return _EVENT_INTERMEDIATE_MESSAGE_ID; }
        }
        public static string INTERMEDIATE_MULTIPLE_ID
        {
            get { return _EVENT_INTERMEDIATE_MULTIPLE_ID; }
        }
        public static string INTERMEDIATE_RULE_ID
        {
            get { return _EVENT_INTERMEDIATE_RULE_ID; }
        }
        public static string INTERMEDIATE_TIMER_ID
        {
            get { return _EVENT_INTERMEDIATE_TIMER_ID; }
        }
        public static string END_PLAIN_ID
        {
            // Like START_PLAIN_ID, this reads an inherited field, _END_EVENT_ID, which a static
            // getter can reach only if it is static. It is assigned in Initialize next to the
            // typed end events.
            get { return _END_EVENT_ID; }
        }
        public static string END_COMPEN_ID
        {
            get { return _EVENT_END_COMPENSATION_ID; }
        }
        public static string END_ERROR_ID
        {
            get { return _EVENT_END_ERROR_ID; }
        }
        public static string END_LINK_ID
        {
            get { return _EVENT_END_LINK_ID; }
        }
        public static string END_MESSAGES_ID
        {
            get { return _EVENT_END_MESSAGE_ID; }
        }
        public static string END_MULTIPLE_ID
        {
            get { return _EVENT_END_MULTIPLE_ID; }
        }
        public static string END_TERM_ID
        {
            get { return _EVENT_END_TERMINATE_ID; }
        }
        /// <summary>
        /// Reads the end cancel field, so SHAPE_CANCEL and EVENT_END_CANCEL_ID always return the
        /// same string. It does not match the intermediate cancel identifier.
        /// </summary>
        public static string SHAPE_CANCEL
        {
            get { return _EVENT_END_CANCEL_ID; }
        }
        /// <summary>
        /// Each split gateway maps to GATEWAY_AND_ID, GATEWAY_OR_ID, GATEWAY_XOR_ID or
        /// GATEWAY_COMPLEXDECISION_ID, and each join maps to the matching MERGE name. For example,
        /// GATEWAY_ORMERGE_ID returns _GATEWAY_OR_JOIN_ID.
        /// </summary>
        public static string GATEWAY_AND_ID
        {
            get { return _GATEWAY_AND_SPLIT_ID; }
        }
        public static string GATEWAY_ANDMERGE_ID
        {
            get { return _GATEWAY_AND_JOIN_ID; }
        }
        public static string GATEWAY_COMPLEXDECISION_ID
        {
            get { return _GATEWAY_COMPLEX_SPLIT_ID; }
        }
        public static string GATEWAY_COMPLEXMERGE_ID
        {
            get { return _GATEWAY_COMPLEX_JOIN_ID; }
        }
        public static string GATEWAY_OR_ID
        {
            get { return _GATEWAY_OR_SPLIT_ID; }
        }
        public static string GATEWAY_ORMERGE_ID
        {
            get { return _GATEWAY_OR_JOIN_ID; }
        }
        public static string GATEWAY_XOR_ID
        {
            get { return _GATEWAY_XOR_SPLIT_ID; }
        }
        public static string GATEWAY_XORMERGE_ID
        {
            get { return _GATEWAY_XOR_JOIN_ID; }
        }
        public static string GATEWAY_XORDATA_ID
        {
            get { return _GATEWAY_XOR_DATA_BASED_ID; }
        }
        /// <summary>
        /// Reads _GATEWAY_XOR_EVENT_BASED_ID, the counterpart of the data-based field that
        /// GATEWAY_XORDATA_ID reads.
        /// </summary>
        public static string GATEWAY_XORBASED_ID
        {
            get { return _GATEWAY_XOR_EVENT_BASED_ID; }
        }
        public static string TRANSITION_PLAIN_ID
        {
            get { return _TRANSITION_PLAIN_ID; }
        }
        /// <summary>
        /// There are import names for plain, conditional and default transitions only.
        /// _TRANSITION_EXCEPTION_FLOW_ID is reachable just through TRANSITION_EXCEPTION_FLOW_ID in
        /// the first group.
        /// </summary>
        public static string TRANSITION_CONDITION_ID
        {
            get { return _TRANSITION_CONDITIONAL_FLOW_ID; }
        }
        public static string TRANSITION_DEFAULT_ID
        {
            get { return _TRANSITION_DEFAULT_FLOW_ID; }
        }
        /// <summary>
        /// Reads the collapsed sub-process field, whose value Initialize makes equal to
        /// _SUB_PROCESS_ID. This name therefore also matches plain sub-process identifiers, but not
        /// the expanded one.
        /// </summary>
        public static string SUBPROCESS_ID
        {
            get { return _COLAPSED_SUBPROCESS_ID; }
        }
        public static string DATA_OBJECT_ID
        {
            get { return _ARTIFACT_DATAOBJECT_ID; }
        }
        public static string GROUP_ID
        {
            get { return _ARTIFACT_GROUP_ID; }
        }
        /// <summary>
        /// Reads _ARTIFACT_ANNOTATION_ID, which holds the same text as the inherited
        /// _ANNOTATION_ID. A comparison against this name therefore accepts either annotation.
        /// </summary>
        public static string TEXT_ANNOT_ID
        {
            get { return _ARTIFACT_ANNOTATION_ID; }
        }

        /// <summary>
        /// Mapped names and BPMN types of the shapes the import compares and sets.
        /// </summary>
        public const string ASSOCIATION_NAME = "Association";
        /// <summary>
        /// ASSOCIATION_NAME and BPMN_ASSOCIATION hold the same text, as do this constant and
        /// COMPENSATION_ASSOCIATION. A comparison against either member of a pair accepts the same
        /// input.
        /// </summary>
        public const string SHAPE_COMPNASSC_FNAME = "Compensation Association";
        public const string INTERMEDIATE_COMPENSATION_NAME = "Intermediate (Compensation)";
        public const string BPMN_ASSOCIATION = "Association";
        public const string COMPENSATION_ASSOCIATION = "Compensation Association";
        public const string BPMN_TXT_ANNOTATION = "Text Annotation";

        /// <summary>
        /// XPDL element and attribute names read from process modeler files. Most are also the names of
        /// the extended data the values are kept under and written back to.
        /// </summary>
        public const string KEY_ID = "Id";
        /// <summary>
        /// These are const, unlike the identifiers above. They are fixed at compile time, can be
        /// read before Initialize runs, and are copied into every assembly that uses them, so a
        /// changed value reaches other assemblies only when those are rebuilt.
        /// </summary>
        public const string KEY_NAME = "Name";
        public const string XPDL_ELM_ACTIVITYSETS = "ActivitySets";
        public const string XPDL_ELM_ACTIVITYSET = "ActivitySet";
        public const string XPDL_ATT_PROCREF = "ProcessRef";
        public const string XPDL_TOOL_FILENET = "FileNet";
        public const string PRO_ADHOC = "AdHoc";
        public const string PRO_ADHOCCOMPLETIONCONDITION = "AdHocCompletionCondition";
        public const string PRO_ADHOCORDERING = "AdHocOrdering";
        public const string PRO_ENABLEINSTANCECOMPENSATION = "EnableInstanceCompensation";
        public const string PRO_SUPRESSJOINFAILURE = "SuppressJoinFailure";
        public const string PRO_ISTRANSACTION = "IsATransaction";
        public const string REQUIRED_FOR_START = "RequiredForStart";
        public const string PRODUCE_AT_COMPLETION = "ProducedAtCompletion";
        public const string DF_ISARRAY = "IsArray";
        public const string DF_DESCRIPTION = "Description";
        public const string DF_DIRECTION = "Direction";
        public const string MODEL_ACTUAL = "Actual";
        public const string MODEL_PARAM = "Parameter";
        public const string MODEL_MESSAGE = "Message";
        public const string MODEL_INMESSAGE = "InMessage";
        public const string MODEL_OUTMESSAGE = "OutMessage";
        public const string MODEL_IMPLEMENTATION = "Implementation";
        public const string WEB_SERVICE_OPERATION = "WebServiceOperationName";
        public const string ATT_PARTNERLINKID = "PartnerLinkId";
        public const string ATT_ROLETYPE = "RoleType";
        public const string ATT_ACTSETID = "ActivitySetId";
        public const string ELE_EVENT = "Event";
        public const string ELE_STARTEVENT = "StartEvent";
        public const string ELE_INTERMEDIATEEVENT = "IntermediateEvent";
        public const string ELE_ENDEVENT = "EndEvent";
        public const string ELE_BLOCKACTIVITY = "BlockActivity";
        public const string ELE_TRANSACTION = "Transaction";
        public const string ELE_LOOP = "Loop";
        /// <summary>
        /// ELE_SCRIPT and TASKTYPE_SCRIPT below hold the same text. Code that has only the value
        /// cannot tell which of the two roles was meant.
        /// </summary>
        public const string ELE_SCRIPT = "Script";
        public const string ELE_MSG_IN = "MessageIn";
        public const string ELE_MSG_OUT = "MessageOut";
        public const string ELE_TASK_APPLICATION = "TaskApplication";
        public const string ELE_TASK_REF = "TaskReference";
        public const string ELE_TASK_SCRIPT = "TaskScript";
        public const string ELE_TASK_SERVICE = "TaskService";
        public const string ELE_TASK_RECEIVE = "TaskReceive";
        public const string ELE_TASK_SEND = "TaskSend";
        public const string ELE_TASK_USER = "TaskUser";
        public const string ELE_TSKI_INSTANTIATE = "Instantiate";
        public const string TASK_TYPE = "TaskType";
        /// <summary>
        /// The TASKTYPE_ and ELE_TASKTYPE_ values are short forms without the Task prefix that the
        /// ELE_TASK_ names carry. For example, ELE_TASK_USER is TaskUser while TASKTYPE_USER is
        /// User, so the two sets cannot be used in place of each other.
        /// </summary>
        public const string TASKTYPE_REFERENCE = "Reference";
        public const string TASKTYPE_SCRIPT = "Script";
        public const string TASKTYPE_SERVICE = "Service";
        public const string TASKTYPE_USER = "User";
        public const string ELE_TASKTYPE_RECEIVE = "Receive";
        public const string ELE_TASKTYPE_SEND = "Send";
        public const string TASKREF = "TaskRef";
        public const string TASK_PERFORMERS = "Performers";
        public const string PERFORMER = "Performer";
        public const string SUBFLOW_ID = "SubFlowId";
        /// <summary>
        /// TRIG is a prefix of TRIGS and of every TriggerResult, TriggerRule and TriggerTimer name.
        /// A prefix test such as StartsWith on it would accept all of them, while exact string
        /// equality keeps them apart.
        /// </summary>
        public const string TRIG = "Trigger";
        public const string TRIGS = "Triggers";
        public const string TRIG_RESULT_MSG = "TriggerResultMessage";
        public const string TRIG_RESULT_LINK = "TriggerResultLink";
        public const string TRIG_LINKID = "LinkId";
        public const string TRIG_RULE = "TriggerRule";
        public const string TRIG_RULENAME = "RuleName";
        public const string TRIG_TIMER = "TriggerTimer";
        public const string TRIG_TIMEDATE = "TimeDate";
        public const string TRIG_TIMECYCLE = "TimeCycle";
        /// <summary>
        /// END_RESULT is likewise a prefix of RESULT_COMPEN and RESULT_ERROR, so only an exact
        /// comparison picks out the Result element alone.
        /// </summary>
        public const string END_RESULT = "Result";
        public const string RESULT_COMPEN = "ResultCompensation";
        public const string RESULT_ERROR = "ResultError";
        public const string RESULT_ERROR_CODE = "ErrorCode";
        public const string INS_ACTION = "Action";
        public const string GATEWAY_XORTYPE = "XORType";
        /// <summary>
        /// Data is the only XORType value named here. Any other text found under XORType has no
        /// constant in this class to compare against.
        /// </summary>
        public const string GATEWAY_XORTYPE_DATA = "Data";
        public const string GATEWAY_MARKER = "MarkerVisible";
        public const string TRAN_ID = "TransactionId";
        public const string TRAN_PROTOCOL = "TransactionProtocol";
        public const string TRAN_METHOD = "TransactionMethod";
        /// <summary>
        /// In XPDL, LoopCondition, LoopCounter, LoopMaximum and TestTime belong with the standard
        /// loop kind. The MI_ names and ComplexMI_FlowCondition belong with the multi-instance
        /// kind.
        /// </summary>
        public const string LOOP_TYPE = "LoopType";
        public const string LOOP_STANDARD = "LoopStandard";
        public const string LOOP_MULTIINSTANCE = "LoopMultiInstance";
        public const string LOOP_CONDITION = "LoopCondition";
        public const string LOOP_COUNTER = "LoopCounter";
        public const string LOOP_MAXIMUM = "LoopMaximum";
        public const string LOOP_TESTTIME = "TestTime";
        public const string LOOP_MI_CONDITION = "MI_Condition";
        public const string LOOP_MI_ORDERING = "MI_Ordering";
        public const string LOOP_MI_FLOWCONDITION = "MI_FlowCondition";
        public const string COMPLEXLOOP_MI_FLOWCONDITION = "ComplexMI_FlowCondition";
        public const string TYPE_CONDITION = "ConditionType";
        public const string TYPE_CONDITION_EXPR = "ConditionExpression";

        /// <summary>
        /// Assigns both the fields declared here and inherited protected fields such as
        /// _ASSOCIATION_ID, _TASK_ID and _POOL_ID. Since the fields are static, running this again
        /// rewrites the same values.
        /// </summary>
        protected override void Initialize()
        {
            // shape IDs
            _ASSOCIATION_ID = "bd35ef94-fe93-4827-a27a-6d1a617b037f";
            // Every identifier is a lowercase GUID string. String equality in C# is ordinal and
            // case-sensitive, so a shape ID reported in upper case would not match unless the
            // caller normalises it.
            _MESSAGE_FLOW_ID = "4626ab00-4193-40c6-ad26-ce6e36acef2f";
            // This is the same value as _ARTIFACT_ANNOTATION_ID further down. A lookup by ID
            // therefore cannot tell a plain annotation from an artifact annotation, and a switch
            // over both constants would not compile as two separate cases.
            _ANNOTATION_ID = "d30e8d84-1589-40fc-b1fa-add59a0c974c";
            // Every one of the forty fields declared in this class is assigned in this method, as
            // are the three inherited fields the static getters read. So after one call, no
            // property of this class returns null. Only _COLAPSED_SUBPROCESS_ID is written more
            // than once.
            _START_EVENT_ID = "1b3aea5c-a7ee-4240-8259-d348b31878a5";
            _EVENT_START_RULE_ID = "f14c4fc4-c8d3-429a-8c59-0042c24d5039";
            _EVENT_START_LINK_ID = "f1bfb9b9-b684-4caf-bdd0-c62c75b4c7c8";
            _EVENT_START_MULTIPLE_ID = "ba80b977-9912-430e-8257-4e01394c26f7";
            _EVENT_START_TIMER_ID = "604f42d4-3a6f-4a45-9e1f-d05196adb038";
            _EVENT_START_MESSAGE_ID = "8c012578-67d0-45b7-9022-c3f9e7562d23";
            // No property in this class reads _TASK_ID, _ASSOCIATION_ID, _MESSAGE_FLOW_ID,
            // _ANNOTATION_ID, _SUB_PROCESS_ID, _POOL_ID, _LANE_ID, _OFF_PAGE_CONNECTOR_ID or
            // _COMPENSATION_ASSOCIATION_ID. Any reader of these values sits outside this class.
            _TASK_ID = "fdf662f9-1238-4245-8c54-052b16ece936";
            // This is the same value as _COLAPSED_SUBPROCESS_ID, so a sub-process shape and a
            // collapsed sub-process shape are indistinguishable by ID.
            _SUB_PROCESS_ID = "09aebcc0-23a7-4e3e-8d5a-26b8809f13a6";
            _EVENT_INTERMEDIATE_ID = "aaa25eec-8371-4c5f-a12f-c2a02ce9002e";
            _EVENT_INTERMEDIATE_MESSAGE_ID = "a0e671ca-9dc8-4853-84bb-6389a8d90300";
            // The intermediate cancel value differs from the end cancel value assigned below. A
            // lookup keyed on one will not find shapes of the other.
            _EVENT_INTERMEDIATE_CANCEL_ID = "7b1e833e-ec47-4022-aaa1-74ac104627a7";
            _EVENT_INTERMEDIATE_TIMER_ID = "c012fbfe-560f-4d28-bb82-26bc57b494f3";
            _EVENT_INTERMEDIATE_ERROR_ID = "e99ae644-e702-4c10-8a78-f2eceb1f6437";
            // There is no public property for this field in this class. It is an inherited field
            // assigned here, unlike the other intermediate events.
            _EVENT_INTERMEDIATE_COMPENSATION_ID = "8bbca96a-6894-4b13-881b-8cf2e1b4d3e6";
            _EVENT_INTERMEDIATE_RULE_ID = "6633038e-f39d-4b8b-a1fc-91444ffe10ab";
            _EVENT_INTERMEDIATE_LINK_ID = "ae1d4f0e-4396-4c22-9751-ca39a4b9c3c1";
            _EVENT_INTERMEDIATE_MULTIPLE_ID = "b817ffc4-a29b-43af-a0f2-2ad6676efad6";
            // Plain start, task, sub-process and end shapes go into inherited fields. The typed
            // variants around them use this class's own fields.
            _END_EVENT_ID = "234accb1-b1f1-495f-9fe0-0f4be39f949a";
            _EVENT_END_MESSAGE_ID = "af140318-d473-4303-a95e-4f6e441b2574";
            _EVENT_END_ERROR_ID = "62d2bac6-8342-4213-9df0-c73ad7a16ed4";
            // SHAPE_CANCEL and EVENT_END_CANCEL_ID both return this string, so changing it changes
            // both names together.
            _EVENT_END_CANCEL_ID = "a37e4aa0-5b05-4ec4-83c4-05520ff6959e";
            _EVENT_END_COMPENSATION_ID = "897d8a19-72c9-4d48-826d-8fb488e91ecb";
            _EVENT_END_LINK_ID = "cb0ad341-3a95-4faa-bf9b-2b1377af17d4";
            _EVENT_END_MULTIPLE_ID = "8be8a796-4ca3-4fd2-a9ad-858a814059e0";
            _EVENT_END_TERMINATE_ID = "40c89699-ec29-4ffe-a657-24bd4133ac45";
            // The ten gateway identifiers are kept in split and join pairs plus the two XOR
            // variants. Each pair needs both values kept distinct for the MERGE import names to
            // tell direction.
            _GATEWAY_AND_JOIN_ID = "6d4ef17a-dee4-476a-82e4-5feb4db68a07";
            _GATEWAY_AND_SPLIT_ID = "67e32d91-d262-4267-bfb5-0b1b3d274703";
            _GATEWAY_COMPLEX_JOIN_ID = "d35fe8cb-4a6c-4f1a-add3-52552e12a1f8";
            _GATEWAY_COMPLEX_SPLIT_ID = "d47c04db-8e4c-4f8c-8ced-f0c60bfaeba4";
            _GATEWAY_OR_JOIN_ID = "1c5bb5ef-4fbf-44f0-8490-b253c0ac9a3a";
            _GATEWAY_OR_SPLIT_ID = "bfadab20-3983-4adb-a14d-3c95ab7ba43a";
            _GATEWAY_XOR_JOIN_ID = "4acfa929-f119-4ae9-8739-6d8c340246d3";
            _GATEWAY_XOR_SPLIT_ID = "c60df53f-00a7-44ae-a88a-753f1ba11c7e";
            _GATEWAY_XOR_DATA_BASED_ID = "8cb4ce9a-a9b9-428f-9108-4a14aecf17de";
            _GATEWAY_XOR_EVENT_BASED_ID = "4e29fec1-471c-473c-be04-2be90f3cb2b9";
            // Only the first-group property EVENT_ID name TRANSITION_EXCEPTION_FLOW_ID returns
            // this value. No import name maps to it.
            _TRANSITION_EXCEPTION_FLOW_ID = "4cea0f3d-4ec3-48cc-82a7-62c5a9d87205";
            _TRANSITION_DEFAULT_FLOW_ID = "db0f5229-6b33-473f-ae90-3ad01164c744";
            _TRANSITION_CONDITIONAL_FLOW_ID = "38a25f6a-e2b9-4971-8af6-f0fa80024703";
            // This is the one field here read only through an import name, TRANSITION_PLAIN_ID.
            _TRANSITION_PLAIN_ID = "a445443e-5f20-4038-8eae-20c2504f560a";
            _ARTIFACT_GROUP_ID = "a417b02f-afe1-4d12-8b0e-bc733b108a03";
            _ARTIFACT_DATAOBJECT_ID = "916eb344-de70-4c4f-a089-b3989fc223fb";
            // This repeats the _ANNOTATION_ID value above. If one changes, the other must change
            // with it, or annotations will be recognised under only one name.
            _ARTIFACT_ANNOTATION_ID = "d30e8d84-1589-40fc-b1fa-add59a0c974c";
            // The expanded sub-process gets its own value, unlike the collapsed one. SUBPROCESS_ID
            // and the inherited _SUB_PROCESS_ID therefore do not match expanded shapes.
            _EXPANDED_SUBPROCESS_ID = "acf0a53f-0629-4f09-82b0-ec2cf5fb4202";
            // This repeats the _SUB_PROCESS_ID value and is assigned again at the end of this
            // method with the same string. Both lines must be kept in step if the value changes.
            _COLAPSED_SUBPROCESS_ID = "09aebcc0-23a7-4e3e-8d5a-26b8809f13a6";
            // Read only through TRANSACTION_ID. The ELE_TRANSACTION and PRO_ISTRANSACTION
            // constants are element and attribute names, not this identifier.
            _TRANSACTION_ID = "0417c6ed-1004-4575-a9f1-195d4d958067";
            // Pool, lane, off-page connector and compensation association are inherited fields.
            // They get this template's values only once this override has run.
            _POOL_ID = "ee2b41bf-5b07-49ed-822b-6937f45737cc";
            _LANE_ID = "3bc6d54b-7bcd-43ec-bc04-87a8178effb6";
            _OFF_PAGE_CONNECTOR_ID = "ce495b68-4913-4aa3-8abb-0deab731312c";
            _COMPENSATION_ASSOCIATION_ID = "d688a9e3-5b60-4c2a-841b-d394c0428045";
            // As the last write in the method, this line decides what SUBPROCESS_ID and
            // COLAPSED_SUBPROCESS_ID return, whatever the earlier assignment holds.
            _COLAPSED_SUBPROCESS_ID = "09aebcc0-23a7-4e3e-8d5a-26b8809f13a6";
        }
    }
}
