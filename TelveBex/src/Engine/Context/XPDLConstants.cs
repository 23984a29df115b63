/*
 * Holds, as string constants only, the XPDL 2.0 element names, attribute names and attribute
 * values, plus the internal structure attribute and extended data names under which read values
 * are stored. Every member is a const, so its text is copied into each assembly that uses it, and
 * a change takes effect there only after that assembly is rebuilt. Several constants carry the
 * same text under different prefixes, so a comparison by value cannot tell them apart. Others
 * differ only in case, which matters because XML names are case sensitive.
 */
namespace TelveBex.Engine.Context
{
    /// <summary>
    /// XPDL 2.0 element and attribute names that the import of XPDL based process files reads,
    /// together with the structure attributes and extended data names the values are kept under.
    /// </summary>
    public class XPDLConstants
    {
        /// <summary>
        /// Package, process and activity elements.
        /// </summary>
        public const string XPDL_ELM_WORKFLOWPROCESSES = "WorkflowProcesses";
        public const string XPDL_ELM_WORKFLOWPROCESS = "WorkflowProcess";
        /// <summary>
        /// Each plural name is the XPDL container of the singular one next to it: Activities holds
        /// Activity elements and Transitions holds Transition elements.
        /// </summary>
        public const string XPDL_ELM_ACTIVITIES = "Activities";
        public const string XPDL_ELM_ACTIVITY = "Activity";
        public const string XPDL_ELM_TRANSITIONS = "Transitions";
        public const string XPDL_ELM_TRANSITION = "Transition";
        public const string XPDL_ELM_ARTIFACT = "Artifact";
        public const string XPDL_ELM_ASSOCIATIONS = "Associations";
        public const string XPDL_ELM_ASSOCIATION = "Association";
        public const string XPDL_ELM_MESSAGEFLOWS = "MessageFlows";
        public const string XPDL_ELM_MESSAGEFLOW = "MessageFlow";
        public const string XPDL_ELM_DATAOBJECT = "DataObject";
        public const string XPDL_ELM_DOCUMENTATION = "Documentation";
        public const string XPDL_ELM_SPLIT = "Split";
        public const string XPDL_ELM_JOIN = "Join";
        /// <summary>
        /// These are the capitalized child element names of an XPDL assignment. The lower-case
        /// target and expression in XPDL_ATT_ASSIG_TARGET and XPDL_ATT_ASSIG_EXPRESSION are the
        /// internal names, and an exact comparison does not treat the two spellings as equal.
        /// </summary>
        public const string XPDL_ELM_ASSIG_TARGET = "Target";
        public const string XPDL_ELM_ASSIG_EXPRESSION = "Expression";
        public const string ELE_POOLS = "Pools";
        public const string ELE_POOL = "Pool";
        public const string ELE_LANES = "Lanes";
        public const string ELE_LANE = "Lane";
        /// <summary>
        /// Implementation is also the text of ATT_IMPL and XPDL_ATT_IMPLEMENTATION, so the same
        /// name stands for both the element and the attribute.
        /// </summary>
        public const string ELE_IMPL = "Implementation";
        public const string ELE_TASK = "Task";
        public const string ELE_SUBFLOW = "SubFlow";
        public const string ELE_ROUTE = "Route";
        /// <summary>
        /// Has the same text as XPDL_ELM_TRANSITION, so either constant matches a Transition
        /// element.
        /// </summary>
        public const string ELE_TRAN = "Transition";
        /// <summary>
        /// In XPDL a TransitionRestriction holds the Split and Join elements named above.
        /// </summary>
        public const string ELE_TRAN_RESTRICTIONS = "TransitionRestrictions";
        public const string ELE_TRAN_RESTRICTION = "TransitionRestriction";
        public const string ELE_CONDITION = "Condition";
        public const string ELE_ASSIGNMENTS = "Assignments";
        public const string ELE_ASSIGNMENT = "Assignment";
        public const string ACTUAL_PARMS = "ActualParameters";
        public const string ACTUAL_PARM = "ActualParameter";

        /// <summary>
        /// Package header elements, also the names of the package's extended data.
        /// </summary>
        public const string XPDL_ELM_PACKAGE_CREATIONDATE = "Created";
        public const string XPDL_ELM_PACKAGE_VERSION = "Version";
        public const string XPDL_ELM_PACKAGE_AUTHOR = "Author";

        /// <summary>
        /// Attributes of the XPDL elements.
        /// </summary>
        public const string ATT_ID = "Id";
        public const string ATT_NAME = "Name";
        public const string ATT_VALUE = "Value";
        public const string ATT_TYPE = "Type";
        public const string ATT_DESCRIPTION = "Description";
        public const string ATT_FROM = "From";
        public const string ATT_TO = "To";
        public const string ATT_IMPL = "Implementation";
        public const string ATT_GATEWAY_TYPE = "GatewayType";
        public const string ATT_STATUS = "Status";
        public const string ATT_STARTQUANTITY = "StartQuantity";
        public const string ATT_PERFORMER = "Performer";
        public const string ATT_PAGE = "Page";
        public const string ATT_WIDTH = "Width";
        public const string ATT_HEIGHT = "Height";
        public const string ATT_XCOORDINATE = "XCoordinate";
        public const string ATT_YCOORDINATE = "YCoordinate";
        public const string ATT_BORDERCOLOR = "BorderColor";
        public const string ATT_FILLCOLOR = "FillColor";
        public const string ATT_FONTCOLOR = "FontColor";
        public const string ATT_FONTSIZE = "FontSize";
        public const string ATT_FONTSTYLE = "FontStyle";
        public const string ATT_FONTNAME = "FontName";
        /// <summary>
        /// Value, Implementation, Status, StartQuantity, Performer, Width, Height, XCoordinate and
        /// YCoordinate appear under both the ATT_ and XPDL_ATT_ prefixes with identical text, so
        /// either constant names the same attribute.
        /// </summary>
        public const string XPDL_ATT_VALUE = "Value";
        public const string XPDL_ATT_TEXT = "Text";
        public const string XPDL_ATT_SOURCE = "Source";
        public const string XPDL_ATT_TARGET = "Target";
        /// <summary>
        /// The values of this attribute are the three XPDL_ARTTYPE_ constants below.
        /// </summary>
        public const string XPDL_ATT_ARTIFACT_TYPE = "ArtifactType";
        public const string XPDL_ATT_ASSOCIATION_DIRECTION = "AssociationDirection";
        public const string XPDL_ATT_STARTACTIVITY = "StartActivity";
        public const string XPDL_ATT_IMPLEMENTATION = "Implementation";
        public const string XPDL_ATT_STATUS = "Status";
        public const string XPDL_ATT_STARTQUANTITY = "StartQuantity";
        public const string XPDL_ATT_PERFORMER = "Performer";
        public const string XPDL_ATT_QUANTITY = "Quantity";
        public const string XPDL_ATT_WIDTH = "Width";
        public const string XPDL_ATT_HEIGHT = "Height";
        public const string XPDL_ATT_X = "XCoordinate";
        public const string XPDL_ATT_Y = "YCoordinate";
        /// <summary>
        /// In XPDL 2.0, Coordinates is the element that carries XCoordinate and YCoordinate.
        /// </summary>
        public const string XPDL_ATT_COORDINATES = "Coordinates";

        /// <summary>
        /// Attribute values: artifact types, condition types, data field types (in lower case, as
        /// they are compared), the default direction of a data mapping and the true flag.
        /// </summary>
        public const string XPDL_ARTTYPE_DATAOBJECT = "DataObject";
        public const string XPDL_ARTTYPE_GROUP = "Group";
        /// <summary>
        /// The artifact type value is Annotation while the element name is TextAnnotation, so these
        /// two cannot stand in for each other. For Group, both texts are the same.
        /// </summary>
        public const string XPDL_ARTTYPE_ANNOTATION = "Annotation";
        public const string XPDL_ELM_GROUP = "Group";
        public const string XPDL_ELM_TEXT_ANNOTATION = "TextAnnotation";
        public const string XPDL_ELM_RESULT_NONE = "None";
        /// <summary>
        /// CONDITION, OTHERWISE and EXCEPTION are upper case, as XPDL writes the Type of a
        /// Condition element, whereas XPDL_ELM_RESULT_COND_ID is the mixed-case element name. A
        /// case-sensitive comparison of CONDITION with Condition is false.
        /// </summary>
        public const string XPDL_ELM_RESULT_CONDITION = "CONDITION";
        public const string XPDL_ELM_RESULT_OTHERWISE = "OTHERWISE";
        public const string XPDL_ELM_RESULT_EXCEP = "EXCEPTION";
        public const string XPDL_ELM_RESULT_COND_ID = "Condition";
        public const string TYPE_STRING = "string";
        /// <summary>
        /// int and integer are separate constants with different text, so a single equality test
        /// matches only one of the two spellings.
        /// </summary>
        public const string TYPE_INT = "int";
        public const string TYPE_INTEGER = "integer";
        public const string TYPE_BOOLEAN = "boolean";
        public const string TYPE_DATETIME = "datetime";
        public const string TYPE_TIME = "time";
        public const string TYPE_FLOAT = "float";
        public const string TYPE_XML = "xml";
        public const string TYPE_ATTACHMENT = "attachment";
        public const string DIRECTION_INPUT = "in";
        /// <summary>
        /// This is lower case, so it differs from bool.TrueString, which is True, in a
        /// case-sensitive comparison.
        /// </summary>
        public const string TRUE_TXT = "true";

        /// <summary>
        /// Names in the internal structure: node attributes, the BPMN types of pools, lanes and
        /// data objects, assignment attributes and the prefix of data fields without a name.
        /// </summary>
        public const string ATT_NODE_SHAPE = "shape";
        public const string ATT_SHAPE_MASTERNAME = "mastername";
        public const string ATT_SHAPE_UNIVERSALNAME = "universalname";
        public const string XPDL_ATT_STENCIL = "stencil";
        /// <summary>
        /// These are lower case and differ in text from ATT_FROM and ATT_TO, so an internal
        /// transition end and the XPDL attribute are never found under each other's name.
        /// </summary>
        public const string ATT_FROM_NODE = "fromnode";
        public const string ATT_TO_NODE = "tonode";
        public const string ATT_ACTIVITYSETID = "ActivitySetId";
        public const string ATT_VISIO_PAGE = "VisioPage";
        public const string XPDL_ELM_POOL = "Pool";
        public const string XPDL_ELM_LANE = "Lane";
        /// <summary>
        /// Contains a space, unlike the artifact type DataObject, so the two never compare equal.
        /// </summary>
        public const string XPDL_TXT_DATA_OBJECT = "Data Object";
        public const string XPDL_ATT_ASSIG_TARGET = "target";
        public const string XPDL_ATT_ASSIG_EXPRESSION = "expression";
        public const string PREFIX_BY_DATAFIELD = "DataField";
    }
}
