/*
 * Row types laid out for CSVWriter: one class per kind of element, each a set of plain get/set
 * properties over private fields. The DisplayOrder indexes set the column order that
 * GetOrderedFieldList reads, and each class carries a class-level DisplayName label. No property
 * has FieldDisplayNameAttribute, FieldIgnoredAttribute or FieldNullValueAttribute. Header titles
 * are therefore the property names, and a null string is written as an empty field. The subclasses
 * of Parameter and CustomAttribute add no properties and differ from their bases only in that
 * label.
 */
using System;
using System.ComponentModel;

namespace TelveBex.Partner.Export
{
    /// <summary>
    /// Public properties inherited from BaseShape are columns too, placed by their own attributes
    /// unless marked FieldIgnoredAttribute. This class's own indexes start at 2.
    /// </summary>
    [DisplayName("Processes")]
    class Process : BaseShape
    {
        /// <summary>
        /// Assigning false matches the bool default, so IsActivitySet is written as "False", quoted
        /// because it is not a string, until it is set.
        /// </summary>
        public Process() {
            _IsActivitySet = false;
        }

        private String _AccessLevel;
        [DisplayOrder(2)]
        public String AccessLevel {
            get { return _AccessLevel; }
            set { _AccessLevel = value; }
        }

        private String _ProcessType;
        [DisplayOrder(3)]
        public String ProcessType {
            get { return _ProcessType; }
            set { _ProcessType = value; }
        }

        private String _Status;
        [DisplayOrder(4)]
        public String Status {
            get { return _Status; }
            set { _Status = value;}
        }

        private DateTime _Created;
        /// <summary>
        /// DateTime is a value type and never null, so an unset Created is written as
        /// DateTime.MinValue. The default converter formats it as day, month and four-digit year
        /// digits with no separators, and the result is always quoted.
        /// </summary>
        [DisplayOrder(5)]
        public DateTime Created {
            get { return _Created; }
            set { _Created = value; }
        }

        private String _Description;
        /// <summary>
        /// A null Description gives an empty field. Text with spaces, commas or line breaks is
        /// quoted, and inner quotes are doubled, so say "hi" becomes "say ""hi""".
        /// </summary>
        [DisplayOrder(6)]
        public String Description {
            get { return _Description; }
            set { _Description = value; }
        }

        private String _PackageId;
        [DisplayOrder(7)]
        public String PackageId {
            get { return _PackageId; }
            set { _PackageId = value; }
        }

        private bool _IsActivitySet;
        /// <summary>
        /// Booleans go through the default boolean converter, which gives True or False, and are
        /// always quoted because they are not strings.
        /// </summary>
        [DisplayOrder(8)]
        public bool IsActivitySet {
            get { return _IsActivitySet; }
            set { _IsActivitySet = value; }
        }

        private String _ParentProcessId;
        [DisplayOrder(9)]
        public String ParentProcessId {
            get { return _ParentProcessId; }
            set { _ParentProcessId = value; }
        }
    }

    /// <summary>
    /// BaseShape columns plus ProcessId and BoundaryVisible at indexes 2 and 3.
    /// </summary>
    [DisplayName("Pools")]
    class Pool : BaseShape
    {
        public Pool() {
            // As in Process, the explicit false equals the default, so a new Pool exports
            // BoundaryVisible as "False".
            _BoundaryVisible = false;
        }

        private String _ProcessId;
        [DisplayOrder(2)]
        public String ProcessId {
            get { return _ProcessId; }
            set { _ProcessId = value; }
        }

        private bool _BoundaryVisible;
        [DisplayOrder(3)]
        public bool BoundaryVisible {
            get { return _BoundaryVisible; }
            set { _BoundaryVisible = value; }
        }
    }

    /// <summary>
    /// Adds only PoolId at index 2 to the inherited columns.
    /// </summary>
    [DisplayName("Lanes")]
    class Lane : BaseShape
    {
        public Lane() {
        }

        private String _PoolId;
        [DisplayOrder(2)]
        public String PoolId {
            get { return _PoolId; }
            set { _PoolId = value; }
        }        
    }

    /// <summary>
    /// The widest column set here, indexes 2 through 23. The font, page and Original* values are
    /// strings, so no numeric converter runs on them. They are written exactly as stored and stay
    /// unquoted when they hold no whitespace, quote or delimiter, whereas a numeric property would
    /// always be quoted.
    /// </summary>
    [DisplayName("Activities")]
    class Activity : BaseShape
    {
        public Activity() {
        }

        private String _Text;
        [DisplayOrder(2)]
        public String Text {
            get { return _Text; }
            set { _Text = value; }
        }

        private String _Description;
        [DisplayOrder(3)]
        public String Description {
            get { return _Description; }
            set { _Description = value; }
        }

        private String _Performer;
        [DisplayOrder(4)]
        public String Performer {
            get { return _Performer; }
            set { _Performer = value; }
        }

        private String _Event;
        [DisplayOrder(5)]
        public String Event {
            get { return _Event; }
            set { _Event = value; }
        }

        private String _Trigger;
        [DisplayOrder(6)]
        public String Trigger {
            get { return _Trigger; }
            set { _Trigger = value; }
        }

        private String _Result;
        [DisplayOrder(7)]
        public String Result {
            get { return _Result; }
            set { _Result = value; }
        }

        private String _ProcessId;
        [DisplayOrder(8)]
        public String ProcessId {
            get { return _ProcessId; }
            set { _ProcessId = value; }
        }

        /// <summary>
        /// ToolId, MappedName and the four Visio name columns sit at 9 to 14 here and in the same
        /// order at 8 to 13 in Transition.
        /// </summary>
        private String _ToolId;
        [DisplayOrder(9)]
        public String ToolId {
            get { return _ToolId; }
            set { _ToolId = value; }
        }
        
        private String _MappedName;
        [DisplayOrder(10)]
        public String MappedName {
            get { return _MappedName; }
            set { _MappedName = value; }
        }

        private String _VisioStencilName;
        [DisplayOrder(11)]
        public String VisioStencilName {
            get { return _VisioStencilName; }
            set { _VisioStencilName = value; }
        }

        private String _VisioUniversalMasterName;
        [DisplayOrder(12)]
        public String VisioUniversalMasterName {
            get { return _VisioUniversalMasterName; }
            set { _VisioUniversalMasterName = value; }
        }

        private String _VisioMasterName;
        [DisplayOrder(13)]
        public String VisioMasterName {
            get { return _VisioMasterName; }
            set { _VisioMasterName = value; }
        }

        private String _VisioMasterUniqueID;
        [DisplayOrder(14)]
        public String VisioMasterUniqueID {
            get { return _VisioMasterUniqueID; }
            set { _VisioMasterUniqueID = value; }
        }

        private String _FontName;
        /// <summary>
        /// A font name containing a space is quoted by NeedsQuoting's whitespace rule; one without
        /// whitespace is written bare.
        /// </summary>
        [DisplayOrder(15)]
        public String FontName {
            get { return _FontName; }
            set { _FontName = value; }
        }
        
        private String _FontStyle;
        [DisplayOrder(16)]
        public String FontStyle {
            get { return _FontStyle; }
            set { _FontStyle = value; }
        }

        private String _FontSize;
        [DisplayOrder(17)]
        public String FontSize {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
        
        private String _FontColor;
        [DisplayOrder(18)]
        public String FontColor {
            get { return _FontColor; }
            set { _FontColor = value; }
        }

        private String _Page;
        [DisplayOrder(19)]
        public String Page {
            get { return _Page; }
            set { _Page = value; }
        }

        /// <summary>
        /// The four Original* strings are the last columns, at 20 to 23.
        /// </summary>
        private String _OriginalX;
        [DisplayOrder(20)]
        public String OriginalX {
            get { return _OriginalX; }
            set { _OriginalX = value; }
        }

        private String _OriginalY;
        [DisplayOrder(21)]
        public String OriginalY {
            get { return _OriginalY; }
            set { _OriginalY = value; }
        }

        private String _OriginalWidth;
        [DisplayOrder(22)]
        public String OriginalWidth {
            get { return _OriginalWidth; }
            set { _OriginalWidth = value; }
        }

        private String _OriginalHeight;
        [DisplayOrder(23)]
        public String OriginalHeight {
            get { return _OriginalHeight; }
            set { _OriginalHeight = value; }
        }
    }

    /// <summary>
    /// Mixes string columns with the boolean IsArray, which is written as a quoted True or False.
    /// </summary>
    [DisplayName("DataFields")]
    class DataField : BaseShape
    {
        public DataField() {
        }

        private String _Description;
        [DisplayOrder(2)]
        public String Description {
            get { return _Description; }
            set { _Description = value; }
        }

        private String _Type;
        [DisplayOrder(3)]
        public String Type {
            get { return _Type; }
            set { _Type = value;}
        }

        private bool _IsArray;
        [DisplayOrder(4)]
        public bool IsArray {
            get { return _IsArray; }
            set { _IsArray = value; }
        }

        private String _ProcessId;
        [DisplayOrder(5)]
        public String ProcessId {
            get { return _ProcessId; }
            set { _ProcessId = value; }
        }
    }

    /// <summary>
    /// Does not derive from BaseShape, so its six properties are its only columns. All six indexes
    /// are distinct and the position counter starts at 6, so no fallback keys are used. With
    /// default delimiters the header is Name,Description,Type,IsArray,IsActualParameter,ShapeId,
    /// and none of these titles needs quoting.
    /// </summary>
    [DisplayName("Parameters")]
    class Parameter
    {
        private String _Name;
        [DisplayOrder(2)]
        public String Name {
            get { return _Name; }
            set { _Name = value; }
        }

        private String _Description;
        [DisplayOrder(3)]
        public String Description {
            get { return _Description; }
            set { _Description = value; }
        }

        private String _Type;
        [DisplayOrder(4)]
        public String Type {
            get { return _Type; }
            set { _Type = value; }
        }

        private bool _IsArray;
        [DisplayOrder(5)]
        public bool IsArray {
            get { return _IsArray; }
            set { _IsArray = value; }
        }

        private bool _IsActualParameter;
        [DisplayOrder(6)]
        public bool IsActualParameter {
            get { return _IsActualParameter; }
            set { _IsActualParameter = value; }
        }

        private String _ShapeId;
        [DisplayOrder(7)]
        public String ShapeId {
            get { return _ShapeId; }
            set { _ShapeId = value; }
        }

        /// <summary>
        /// Leaves all four strings null and both booleans false, so an unfilled Parameter writes
        /// the row ,,,"False","False", with default settings.
        /// </summary>
        public Parameter() {
        }
    }

    /// <summary>
    /// Inherits Parameter's six properties with their DisplayOrder attributes, so its header and
    /// rows match Parameter's exactly; only the class-level label differs.
    /// </summary>
    [DisplayName("ActivityParameters")]
    class ActivityParameter : Parameter
    {
        public ActivityParameter() {
        }
    }

    /// <summary>
    /// Same columns as Parameter, under its own label.
    /// </summary>
    [DisplayName("TransitionParameters")]
    class TransitionParameter : Parameter
    {
        public TransitionParameter() {
        }
    }

    /// <summary>
    /// Shares Activity's tool, Visio name, font and page columns one index lower. It puts From, To
    /// and Quantity near the start and ends with StartX to EndY instead of the Original* columns.
    /// </summary>
    [DisplayName("Transitions")]
    class Transition : BaseShape
    {
        public Transition() {
        }

        private String _Text;
        [DisplayOrder(2)]
        public String Text {
            get { return _Text; }
            set { _Text = value; }
        }

        /// <summary>
        /// From and To are strings written as given, quoted only if they contain whitespace, the
        /// quote or a delimiter.
        /// </summary>
        private String _From;
        [DisplayOrder(3)]
        public String From {
            get { return _From; }
            set { _From = value; }
        }

        private String _To;
        [DisplayOrder(4)]
        public String To {
            get { return _To; }
            set { _To = value; }
        }

        /// <summary>
        /// Quantity is a string, so a value such as 3 is written bare, whereas an int property
        /// would be written as "3".
        /// </summary>
        private String _Quantity;
        [DisplayOrder(5)]
        public String Quantity {
            get { return _Quantity; }
            set { _Quantity = value; }
        }

        private String _Description;
        [DisplayOrder(6)]
        public String Description {
            get { return _Description; }
            set { _Description = value; }
        }

        private String _ProcessId;
        [DisplayOrder(7)]
        public String ProcessId {
            get { return _ProcessId; }
            set { _ProcessId = value; }
        }

        private String _ToolId;
        [DisplayOrder(8)]
        public String ToolId {
            get { return _ToolId; }
            set { _ToolId = value; }
        }

        private String _MappedName;
        [DisplayOrder(9)]
        public String MappedName {
            get { return _MappedName; }
            set { _MappedName = value; }
        }

        private String _VisioStencilName;
        [DisplayOrder(10)]
        public String VisioStencilName {
            get { return _VisioStencilName; }
            set { _VisioStencilName = value; }
        }

        private String _VisioUniversalMasterName;
        [DisplayOrder(11)]
        public String VisioUniversalMasterName {
            get { return _VisioUniversalMasterName; }
            set { _VisioUniversalMasterName = value; }
        }

        private String _VisioMasterName;
        [DisplayOrder(12)]
        public String VisioMasterName {
            get { return _VisioMasterName; }
            set { _VisioMasterName = value; }
        }

        private String _VisioMasterUniqueID;
        [DisplayOrder(13)]
        public String VisioMasterUniqueID {
            get { return _VisioMasterUniqueID; }
            set { _VisioMasterUniqueID = value; }
        }

        private String _FontName;
        [DisplayOrder(14)]
        public String FontName {
            get { return _FontName; }
            set { _FontName = value; }
        }

        private String _FontStyle;
        [DisplayOrder(15)]
        public String FontStyle {
            get { return _FontStyle; }
            set { _FontStyle = value; }
        }

        private String _FontSize;
        [DisplayOrder(16)]
        public String FontSize {
            get { return _FontSize; }
            set { _FontSize = value; }
        }

        private String _FontColor;
        [DisplayOrder(17)]
        public String FontColor {
            get { return _FontColor; }
            set { _FontColor = value; }
        }

        private String _Page;
        [DisplayOrder(18)]
        public String Page {
            get { return _Page; }
            set { _Page = value; }
        }

        /// <summary>
        /// The start and end values fill the last four columns, 19 to 22.
        /// </summary>
        private String _StartX;
        [DisplayOrder(19)]
        public String StartX {
            get { return _StartX; }
            set { _StartX = value; }
        }

        private String _StartY;
        [DisplayOrder(20)]
        public String StartY {
            get { return _StartY; }
            set { _StartY = value; }
        }

        private String _EndX;
        [DisplayOrder(21)]
        public String EndX {
            get { return _EndX; }
            set { _EndX = value; }
        }

        private String _EndY;
        [DisplayOrder(22)]
        public String EndY {
            get { return _EndY; }
            set { _EndY = value; }
        }
    }

    /// <summary>
    /// Three columns, Name, Value and ShapeId at 2 to 4, which gives the header Name,Value,ShapeId
    /// with default delimiters.
    /// </summary>
    [DisplayName("CustomAttributes")]
    class CustomAttribute
    {
        private String _Name;
        [DisplayOrder(2)]
        public String Name {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// A Value containing the field delimiter, such as a,b, is written quoted as "a,b" so it
        /// stays one field.
        /// </summary>
        private String _Value;
        [DisplayOrder(3)]
        public String Value {
            get { return _Value; }
            set { _Value = value; }
        }

        private String _ShapeId;
        [DisplayOrder(4)]
        public String ShapeId {
            get { return _ShapeId; }
            set { _ShapeId = value; }
        }

        /// <summary>
        /// An unfilled instance writes three empty fields, which is just two commas before the
        /// record delimiter.
        /// </summary>
        public CustomAttribute() {
        }
    }

    /// <summary>
    /// Same columns as CustomAttribute, under its own label.
    /// </summary>
    [DisplayName("ActivityAttributes")]
    class ActivityAttribute : CustomAttribute
    {
        public ActivityAttribute() {
        }
    }

    /// <summary>
    /// Same columns as CustomAttribute, under its own label.
    /// </summary>
    [DisplayName("TransitionAttributes")]
    class TransitionAttribute : CustomAttribute
    {
        public TransitionAttribute() {
        }
    }
}
