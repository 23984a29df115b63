/*
 * Stores modelling metadata as hidden custom-property rows on Visio shapes and on the document
 * sheet, and converts those rows to and from DataTables used by editing dialogs. Each row name
 * starts with a prefix for its kind (shape attribute, process attribute, data field, formal
 * parameter, parameter), followed by an escaped id; multi-valued attributes add an underscore and
 * a value index. Process attributes, data fields and parameters keep a whole record as XML in one
 * string cell, through the nested IXmlSerializable classes. An instance is bound to one edited
 * shape, an edit type and a process id, and its target id must be resolved (ResolveTarget,
 * ResolveMapping or IsShapeTargetValid) before the attribute reads, because those look up
 * definitions for that target. CreateDSDataFields, CreateDSFormalParameters and CreateDSParameters
 * return accepted tables, so the matching Update methods write back only rows the caller added,
 * modified or deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Reflection;
using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;
using System.Xml;
using TelveBex.Utility;
using TelveBex.Engine.Context;
using TelveBex.Utility.Language;
using TelveBex.Engine.Structure;
using TelveBex.Partner.Shapes;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace TelveBex.Engine.Attributes
{
    /// <summary>
    /// Instance state is the edited shape, the edit type, the process ids and the resolved
    /// TargetID, set by the constructor and the resolve methods. Most static members work on
    /// whatever shape is passed in and share only the row-name prefixes and formats declared below.
    /// </summary>
    public class AttributesHelper
    {
        /// <summary>
        /// Name of the table returned by GetUserDefinedCustomProperties. The UCP_ constants below
        /// are also used as column names in the attribute, data-field, parameter and
        /// process-attribute tables built here, so renaming one changes every table and every row
        /// filter that uses it.
        /// </summary>
        public const string TABLE_USER_CP = "UserDefinedCustomProperties";
        public const string UCP_ID = "Id";
        public const string UCP_NAME = "Name";
        public const string UCP_TYPE = "Type";
        public const string UCP_TYPE_ID = "TypeId";
        public const string UCP_VALUE = "Value";

        /// <summary>
        /// Suffix of the row that records which schema target an object maps to. On shapes it is
        /// stored as ZAttr_TargetID. On the document sheet it is ZPAttr_TargetID for process edits
        /// and ZAttr_TargetID for other edits, as chosen in ResolveTarget.
        /// </summary>
        public const string PropTargetID = "TargetID";
        /// <summary>
        /// Total number of attribute and parameter lines a tooltip may show. SetShapeTooltip gives
        /// each of the two classes half of it, 4 and 4, and lets one class borrow the slots the
        /// other leaves unused.
        /// </summary>
        public const int MAXDISPLAYINTOOLTIP = 8;
        /// <summary>
        /// Full cell name used with CellExists and CellsU to reach an existing row: 'Prop.', then
        /// the prefix, then the name, e.g. Prop.ZAttr_Cost_0.
        /// </summary>
        private static string FPropFull = "Prop.{0}{1}";
        /// <summary>
        /// Row name without the 'Prop.' section part, used when AddNamedRow creates a row, e.g.
        /// ZAttr_Cost_0. It must carry the same prefix as the full form, or a created row could not
        /// be found again by name.
        /// </summary>
        private static string FProp = "{0}{1}";
        /// <summary>
        /// ProcessID value that marks a data field as belonging to the package rather than to one
        /// process. CreateDSDataFieldsPackageAndProcess gives such rows scope 1.
        /// </summary>
        public const string PACKAGE_DATAFIELD_ID = "-1";

        /// <summary>
        /// Suffixes of the BPMN name and description rows on shapes. The pruning against target
        /// definitions skips them, and the tooltip shows them first. The same texts are also the
        /// attribute names on the root element of serialized process attributes.
        /// </summary>
        public const string PropBPMNName = "BPMNName";
        public const string PropBPMNDescription = "BPMNDescription";

        /// <summary>
        /// Row-name prefixes that mark this code's rows in the custom-property section: shape
        /// attributes, process attributes on the document sheet, data fields, formal parameters and
        /// activity parameters. ZDField_ and ZFParam_ must keep the same length, because
        /// CreateDSFormalParameters strips the formal-parameter prefix using the data-field
        /// prefix's length.
        /// </summary>
        public const string ZPropPrefix = "ZAttr_";
        public const string ZPropProcessPrefix = "ZPAttr_";
        public const string ZDataFieldPrefix = "ZDField_";
        public const string ZFormalParamPrefix = "ZFParam_";
        public const string ZParamPrefix = "ZParam_";
        /// <summary>
        /// Merge type given to new data-field rows. GetDefaultMergeType returns it for every type
        /// except array attachments and workflow groups.
        /// </summary>
        private const string DATAFIELD_DEFAULT_MERGETYPE = "override";
        /// <summary>
        /// Separator between a type and its value in the strings built by FormatParameterValue and
        /// split by GetParamExType and GetParamValue, e.g. 'string|abc'.
        /// </summary>
        public const string PARAMSEP = "|";
        /// <summary>
        /// Prefix that turns a simple type name into its array form, e.g. 'string' becomes
        /// 'arraystring'. TypeIsArray tests for it and SimpleType removes it.
        /// </summary>
        public const string ArrayPrefix = "array";

        #region Properties
        Visio.Shape _EditedShape;
        public Visio.Shape EditedShape
        {
            get { return _EditedShape; }
            set { _EditedShape = value; }
        }
        /// <summary>
        /// Schema target id the edited shape maps to. ResolveTarget, ResolveMapping and
        /// IsShapeTargetValid fill it; the attribute-table reads and the tab-visibility checks read
        /// it. It stays null until one of those methods runs.
        /// </summary>
        public string TargetID;

        /// <summary>
        /// Decides where data lives. Process edits read serialized process attributes from the
        /// document sheet, activity edits use the shape's own rows, and ResolveTarget falls back to
        /// vendor default targets only for process and file edits.
        /// </summary>
        AttributeEditType _EditType;
        public AttributeEditType EditType
        {
            get { return _EditType; }
            set { _EditType = value; }
        }
        /// <summary>
        /// Process whose data fields, formal parameters and process attributes are read and
        /// written. Fields are matched through DFData.ProcessID, and the process-attribute row
        /// through its label.
        /// </summary>
        string _ProcessID = string.Empty;
        public string ProcessID
        {
            get { return _ProcessID; }
            set { _ProcessID = value; }
        }
        /// <summary>
        /// Replacement process id. When it is set and differs from ProcessID,
        /// UpdateProcessAttributes labels the process row with it, and SwitchProcessIdFields moves
        /// field ownership to it.
        /// </summary>
        string _NewProcessID = string.Empty;
        public string NewProcessID
        {
            get { return _NewProcessID; }
            set { _NewProcessID = value; }
        }
        /// <summary>
        /// Supplies CurrentVendor, which the tab-visibility checks compare against fixed vendor
        /// names.
        /// </summary>
        ExportContext VelteviaContext = new ExportContext();
        /// <summary>
        /// Supplies the default process and file target ids used by ResolveTarget, and the flag
        /// that decides whether data fields carry an initial value.
        /// </summary>
        VendorContext VendorContext = new VendorContext();
        /// <summary>
        /// Unescaped id of the document-sheet row that holds this process's serialized attributes.
        /// Every call to GetProcessAttributesString sets it, to null when no row matches.
        /// UpdateProcessAttributes reuses it, so a save lands on the row that was read.
        /// </summary>
        string _ProcessPropId = null;
        #endregion

        /// <summary>
        /// Only stores the arguments. No Visio or schema access happens until a resolve or read
        /// method is called.
        /// </summary>
        public AttributesHelper(Visio.Shape editedShape, AttributeEditType editType, string processID)
        {
            _EditedShape = editedShape;
            _EditType = editType;
            _ProcessID = processID;
        }

        #region Object resolution and location
        /// <summary>
        /// Checks the target stored on the document sheet against the schema document. Returns
        /// false when the stored target is valid or has been replaced by the vendor default.
        /// Returns true when a target is stored but the schema is not loaded, when the user
        /// declines the reset, or when no usable default exists; TargetID then keeps what was read.
        /// IsShapeTargetValid negates this result.
        /// </summary>
        public bool ResolveTarget(bool showWarnings)
        {
            try
            {
                // The prefix follows the edit type: ZPAttr_TargetID for process edits,
                // ZAttr_TargetID for file and activity edits.
                TargetID = GetVelteviaPropertyValue(_EditedShape.Document.DocumentSheet, (_EditType == AttributeEditType.Process ? PropType.ProcessAttribute : PropType.Attribute),
                    PropTargetID);

                bool invalidTarget = false;
                // A missing target row counts as invalid, so the default target is tried without
                // asking the user.
                if (TargetID == null)
                {
                    invalidTarget = true;
                }
                else
                {
                    // Without a loaded schema document the stored id cannot be checked, so it is
                    // kept unchanged.
                    if (CreateMenu.Global.DataShapesDoc == null)
                        return true;

                    if (CreateMenu.Global.DataShapesDoc.GetShapeNode(TargetID) == null)
                    {
                        // With warnings on, the user may refuse the reset; answering No returns
                        // true with the unknown id still in TargetID. With warnings off, the reset
                        // goes ahead silently.
                        if (showWarnings && MessageBox.Show(string.Format(GUILanguage.Instance.GetMessageString("msgTargetEmptyChanged")),
                                GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                            return true;
                        invalidTarget = true;
                    }
                }

                if (invalidTarget)
                {
                    // Only process and file edits have a vendor default. An activity edit keeps
                    // the empty id and ends in the invalid-default branch below.
                    string defaultTargetId = "";
                    if (_EditType == AttributeEditType.Process)
                        defaultTargetId = VendorContext.ProcessInformationID;
                    else if (_EditType == AttributeEditType.File)
                        defaultTargetId = VendorContext.FileInformationID;

                    bool defaultIsInvalid = false;

                    // The default can be used only when it is non-empty and the schema document
                    // contains a node for it.
                    if (defaultTargetId.Length == 0)
                        defaultIsInvalid = true;
                    else if (CreateMenu.Global.DataShapesDoc.GetShapeNode(defaultTargetId) == null)
                        defaultIsInvalid = true;

                    if (defaultIsInvalid)
                    {
                        if(showWarnings)
                            MessageBox.Show(GUILanguage.Instance.GetMessageString("msgTargetEmptyInvalid"), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"),
                                MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // Returning here leaves TargetID unchanged, still holding the missing or
                        // unknown id.
                        return true;
                    }

                    // The edited shape's ZAttr_ rows were filled for the previous target, so they
                    // are removed before the default target id is written to the document sheet.
                    DeleteShapeCurrentVelteviaProperties(_EditedShape);
                    TargetID = defaultTargetId;
                    // 1033 is written to the row's LangID cell, as in every other call to
                    // SetCustomProperty in this code.
                    AttributesHelper.SetCustomProperty(_EditedShape.Document.DocumentSheet, PropTargetID, "", (_EditType == AttributeEditType.Process ? PropType.ProcessAttribute : PropType.Attribute), "string", TargetID, "1033");
                }
                // Reached when TargetID names a node the schema contains, either as read or after
                // the default was applied.
                return false;
            }
            catch (VelteviaException velteviaException)
            {
                // Known errors are traced and rethrown. Any other exception is wrapped, processed
                // and rethrown, so callers see only VelteviaException. Most methods below repeat
                // this pattern.
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Returns true when GetShapeTransformNode did resolve a node, and false when no mapping
        /// was found or an error occurred.
        /// </summary>
        public bool GetMapping(Visio.Shape oShape, out string targetID, out string mappedID)
        {
            bool success = false;
            // Both out values start as null, so every early exit below hands null back to the
            // caller.
            mappedID = null;
            targetID = null;
            try
            {
                Structure.Structure structure = null;
                Layout layout;

                // Without the global context there is no mapping data to consult.
                if (CreateMenu.Global == null)
                    return false;

                // When mapping data is absent, the global's mapping-initialized state is reset and
                // no mapping is reported.
                if (CreateMenu.Global.DataMapping == null)
                {
                    CreateMenu.Global.ResetDataMappingInitialized();
                    return false;
                }

                // Builds an XML description of this one shape, with CollectShapeAttributes
                // switched off. ShapeBase then matches that description against the mapping.
                structure = new Structure.Structure();
                structure.CollectShapeAttributes = false;
                layout = new Layout(oShape.Application);

                XmlElement node = null;

                // OneD is 0 for two-dimensional shapes, which are described as nodes.
                // One-dimensional shapes such as connectors are described as edges.
                if (oShape.OneD == 0)
                {
                    node = structure.createNodeElement();
                    structure.collectVisioNodeAtributes(node, oShape, layout);
                }
                else
                {
                    node = structure.createEdge();
                    structure.collectVisioEdgeAttributes(node, oShape, layout);
                }
                // A shape that holds its target (an imported one) takes a mapping to that target.
                structure.setNodeMappedId(node, GetVelteviaPropertyValue(oShape, PropType.Attribute, PropTargetID));

                ShapeBase shapeBase = new ShapeBase(structure);
                // GetShapeTransformNode fills mappedID first and targetID second. GetMapping
                // declares its out parameters in the opposite order, so its first out argument
                // receives the target id.
                if (shapeBase.GetShapeTransformNode(node, out mappedID, out targetID))
                {
                    success = true;
                }
            }
            catch (Exception exception)
            {
                // Failures are traced but not rethrown, so a caller cannot tell an error apart
                // from an unmapped shape.
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.TraceError();
                success = false;
            }
            return success;
        }
        /// <returns> True if the user tried to remap the current shape, but has no map on Map File</returns>
        public bool ResolveMapping()
        {
            try
            {
                // The shape's current target is read first; null means the shape has never been
                // mapped.
                TargetID = GetVelteviaPropertyValue(_EditedShape, PropType.Attribute, PropTargetID);
                string transformedTargetID = null;
                string mappedID = null;
                // A false result from GetMapping means no map was found, and this is reported back
                // to the caller as a failed remap.
                if (!GetMapping(_EditedShape, out transformedTargetID, out mappedID))
                return true;

                // An empty or '0' target from the mapping means no schema object is mapped to this
                // shape; the user is told and true is returned.
                if (transformedTargetID == null || transformedTargetID.Length == 0 || transformedTargetID == "0")
                {
                    MessageBox.Show(GUILanguage.Instance.GetMessageString("msgNoMapCouldSelect"),
                        GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                    return true;
                }

                // When the mapping names a different target than the stored one, the user is asked
                // before the change. On Yes the new id is written, and every shape from the same
                // master that maps to it is re-targeted.
                if (TargetID != null && transformedTargetID != TargetID)
                {
                    if (MessageBox.Show(GUILanguage.Instance.GetMessageString("msgYesMapNoTargetShapeFound"),
                        GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                        return true;
                    // SetCustomProperty finds the existing TargetID row by name and overwrites it,
                    // so no second row is created.
                    TargetID = transformedTargetID;
                    SetCustomProperty(_EditedShape, PropTargetID, "", PropType.Attribute, "string", TargetID, "1033");

                    RemapAllShapesLikeTheCurrentOne(_EditedShape, TargetID);
                }
                else if (TargetID == null)
                {
                    // A shape mapped for the first time gets its target written without a prompt,
                    // and similar shapes are updated the same way.
                    TargetID = transformedTargetID;
                    SetCustomProperty(_EditedShape, PropTargetID, "", PropType.Attribute, "string", TargetID, "1033");

                    RemapAllShapesLikeTheCurrentOne(_EditedShape, TargetID);
                }
            }
            
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            // Reached when the target was set or already matched the mapping.
            return false;
        }
        
        /// <summary>
        /// Returns how many shapes from the current shape's master were re-targeted. Each one whose
        /// mapping resolves to sTargetID loses its ZAttr_ rows and gets sTargetID written, so
        /// values from an earlier target do not stay. A shape without a master name returns 0. If
        /// the list includes the current shape, its other attribute rows are removed too.
        /// </summary>
        private int RemapAllShapesLikeTheCurrentOne(Visio.Shape oCurrentShape, string sTargetID)
        {
            // Without a master name there is no group of similar shapes to look up.
            if (oCurrentShape.Master == null || oCurrentShape.Master.NameU == null || oCurrentShape.Master.NameU.Length == 0)
                return 0;

            ArrayList oListShapes = Structure.Structure.GetShapesListByMasterName(oCurrentShape.Document, oCurrentShape.Master.NameU);
            int iResult = 0;
           

            try
            {
                foreach (Visio.Shape oShape in oListShapes)
                {
                    string oldTargetID, transformedTargetID;

                    // The first out value is the mapped target id; a shape whose mapping fails
                    // leaves it null and is skipped below.
                    GetMapping(oShape, out oldTargetID, out transformedTargetID);

                    // Only shapes whose mapping points at the requested target are reset; all
                    // others stay untouched.
                    if (oldTargetID != null && oldTargetID.Length > 0 && oldTargetID.Equals(sTargetID))
                    {
                        DeleteShapeCurrentVelteviaProperties(oShape);
                        SetCustomProperty(oShape, PropTargetID, "", PropType.Attribute, "string", sTargetID, "1033");
                        iResult++;
                    }
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return iResult;
        }
        /// <summary>
        /// Activity edits are checked against the mapping through CheckTarget. Process and file
        /// edits go through ResolveTarget without prompts, where false means valid, hence the
        /// negation. Both branches refresh TargetID.
        /// </summary>
        public bool IsShapeTargetValid()
        {
            try
            {
                if (_EditType == AttributeEditType.Activity)
                {
                    TargetID = GetVelteviaPropertyValue(_EditedShape, PropType.Attribute, PropTargetID);
                    return CheckTarget(TargetID, false);
                }
                return !ResolveTarget(false);
            }

            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        #endregion

        #region Static Methods to manipule veltevia properties

        /// <summary>
        /// Returns true only if all of these hold: the id is non-empty, mapping and schema are
        /// loaded, the mapping for the edited shape succeeds and yields the same id, and the schema
        /// still holds that node. With warnings on, a deleted node brings up a Yes/No prompt, but
        /// either answer still returns false.
        /// </summary>
        public bool CheckTarget(string TargetId, bool showwarnings)
        {
            bool valid = true;

            try
            {
                string mappedId = null;

                if (TargetId == null || TargetId.Length == 0)
                    return false;

                if (CreateMenu.Global.DataMapping == null || CreateMenu.Global.DataShapesDoc == null)
                    return false;

                string tagetId = null;
                // The first out argument receives the target id from the mapping, so mappedId
                // holds the mapped target that is compared next.
                if (!GetMapping(_EditedShape, out mappedId, out tagetId))
                    return false;

                if (TargetId != mappedId)
                    return false;

                // The schema lookup comes last, because a mapping can still name a target the
                // schema document no longer contains.
                XmlNode node = CreateMenu.Global.DataShapesDoc.GetShapeNode(TargetId);

                if (node == null)
                {
                    valid = false;
                    if (showwarnings && MessageBox.Show(GUILanguage.Instance.GetMessageString("msgYesMapTargetShapeDeleted"), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                        return valid;
                }
                return valid;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Creates or updates one hidden custom-property row and sets its label, type and value
        /// according to propType. Returns 0 for a blank name, 2 when a Visio call fails (the error
        /// is processed, not thrown) and -1 otherwise. An unknown propType still creates the row
        /// and sets its label, but leaves type and value untouched.
        /// </summary>
        public static int SetCustomProperty(Visio.Shape shape, string propName, string propDisplayName, PropType type, string propType, object propValue, string LCID)
        {
            // A blank or whitespace name writes nothing and leaves the shape untouched.
            if (propName == null || propName.Trim().Length == 0)
                return 0;

            short rowAdded = -1;
            int resultOperation = -1;

            try
            {
                rowAdded = -1;
                // CellExists returns -1, Visio's true, when the row already exists. The existing
                // row is then reused, so repeated writes overwrite it instead of adding duplicates
                // with the same name.
                if (shape.get_CellExists(FormatPropName(type, propName), 1) == -1)
                {
                    Cell cell = shape.get_CellsU(FormatPropName(type, propName));
                    rowAdded = cell.Row;
                }
                else
                {
                    // A new row gets the short name without 'Prop.' and starts with an empty
                    // format, prompt and sort key, the given language id, and a label from the
                    // display name.
                    rowAdded = shape.AddNamedRow((short)VisSectionIndices.visSectionProp, FormatPropNameShort(type, propName), (short)VisRowTags.visTagDefault);
                    shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsLabel).FormulaU = AttributesHelper.StringToFormulaForString(propDisplayName);
                    shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsFormat).FormulaU = string.Empty;
                    shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsLangID).FormulaU = LCID;
                    shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsPrompt).FormulaU = string.Empty;
                    shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsSortKey).FormulaU = string.Empty;
                    // Invisible set to 1 keeps the row out of the Shape Data window, so users do
                    // not edit these rows directly.
                    shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsInvis).FormulaU = "1";
                }
                if (rowAdded != -1)
                {
                    // The label is written again here so that an existing row also picks up a
                    // changed display name.
                    shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsLabel).FormulaU = AttributesHelper.StringToFormulaForString(propDisplayName);
                    #region Type switch
                    switch (propType)
                    {
                        case "string":
                            // Type code 0 is string. The value is stored as a quoted literal
                            // through StringToFormulaForString, so it is not evaluated as a
                            // formula: a"b becomes "a""b".
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsType).FormulaU = "0";
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsValue).FormulaU = AttributesHelper.StringToFormulaForString(propValue.ToString());
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsCalendar).FormulaU = string.Empty;
                            break;
                        // 'integer', 'float' and 'number' all use type code 2. The value text goes
                        // in unquoted as a formula, so it must be valid formula syntax, e.g. 12.5.
                        case "integer":
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsType).FormulaU = "2";
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsValue).FormulaU = propValue.ToString();
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsCalendar).FormulaU = string.Empty;
                            break;
                        // Type code 3 is boolean. 'true' and 'false' in any letter case become 1
                        // and 0; any other text is written unchanged as the formula.
                        case "boolean":
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsType).FormulaU = "3";
                            string boolValStr = propValue.ToString().ToLower();
                            if (boolValStr == "false")
                                boolValStr = "0";
                            else if (boolValStr == "true")
                                boolValStr = "1";
                            if (boolValStr != null)
                            {
                                shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsValue).FormulaU = boolValStr.ToString();
                                shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsCalendar).FormulaU = string.Empty;
                            }
                            break;
                        case "float":
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsType).FormulaU = "2";
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsValue).FormulaU = propValue.ToString();
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsCalendar).FormulaU = string.Empty;
                            break;
                        case "number":
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsType).FormulaU = "2";
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsValue).FormulaU = propValue.ToString();
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsCalendar).FormulaU = string.Empty;
                            break;
                        // Type code 5 is calendar. The value is placed inside
                        // DATEVALUE("...",1033) and the calendar cell is set to 0, so propValue
                        // must be a date text that this formula accepts under language 1033.
                        case "calendar":
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsType).FormulaU = "5";
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsValue).FormulaU = "DATEVALUE(\"" + propValue + "\",1033)";
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsCalendar).FormulaU = "0";
                            break;
                        // Percent values use type code 6; GetVelteviaPropertyValue reads code 6
                        // back as an invariant-culture number.
                        case "percent":
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsType).FormulaU = "6";
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsValue).FormulaU = propValue.ToString();
                            shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowAdded, (short)VisCellIndices.visCustPropsCalendar).FormulaU = string.Empty;
                            break;
                    }
                    #endregion
                }
            }
            catch (Exception exception)
            {
                // 2 signals a Visio failure. Cells set before the failing call stay on the shape.
                resultOperation = 2;
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
            }
            return resultOperation;
        }

        /// <summary>
        /// Returns an empty string when the name is acceptable, otherwise a localized message: 'too
        /// big' over 31 characters, or 'invalid' when blank or not matching the pattern. A null
        /// name throws the wrapped exception.
        /// </summary>
        public static string ValidateDataFieldName(string name)
        {
            try
            {
                // The length check runs before trimming, so a name of 32 spaces is reported as too
                // long rather than invalid.
                if (name.Length > 31)
                {
                    return GUILanguage.Instance.GetMessageString("msgErrNameTooBig");
                }

                // A name of 31 or fewer spaces is reported as invalid.
                if (name.Trim().Length == 0)
                {
                    return GUILanguage.Instance.GetMessageString("msgErrInvalidName");
                }

                // One letter, then up to 30 letters, digits or underscores, ignoring case.
                // 'Order_Id' passes; '1st', 'my-field' and names containing spaces fail.
                string pattern = "^[a-z]{1}[a-z0-9_]{0,30}$";
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);

                if (!regex.IsMatch(name))
                {
                    return GUILanguage.Instance.GetMessageString("msgErrInvalidName");
                }

                return string.Empty;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }

        /// <summary>
        /// Turns text into a Visio string-formula literal, quotes included: He said "hi" becomes
        /// "He said ""hi""". A null input throws.
        /// </summary>
        public static string StringToFormulaForString(String input)
        {
            string result = "";
            //aspas precisam ser duplicadas
            result = input.Replace("\"", "\"\"");
            result = "\"" + result + "\"";
            return result;

        }

        /// <summary>
        /// Lists the shape's ZAttr_ rows as Name, Type and Value, with the prefix removed from
        /// Name. Only type codes 0, 2 and 5 are translated, to string, float and calendar; rows of
        /// other types are added with empty Type and Value.
        /// </summary>
        public static DataTable GetShapeCurrentVelteviaProperties(Visio.Shape shape)
        {
            DataTable dtResult = new DataTable("ShapeVelteviaProperties");
            dtResult.Columns.Add(UCP_NAME);
            dtResult.Columns.Add(UCP_TYPE);
            dtResult.Columns.Add(UCP_VALUE);

            try
            {
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = 1; lTmpRow < propCount; lTmpRow++)
                {
                    string propName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (propName.StartsWith(ZPropPrefix))
                    {
                        propName = propName.Substring(ZPropPrefix.Length);
                        DataRow dr = dtResult.NewRow();
                        dr[0] = propName;

                        string propType = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsType).FormulaU;
                        // The type code is compared as the formula text of the type cell, so '0',
                        // '2' and '5' must be written exactly as SetCustomProperty writes them.
                        switch (propType)
                        {
                            case "0":
                                dr[1] = "string";
                                dr[2] = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsValue).get_ResultStr((short)VisUnitCodes.visUnitsString);
                                break;
                            case "2":
                                dr[1] = "float";
                                dr[2] = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsValue).get_Result((short)VisUnitCodes.visNumber).ToString();
                                break;
                            case "5":
                                dr[1] = "calendar";
                                dr[2] = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsValue).get_ResultStr((short)VisUnitCodes.visDate);
                                break;
                        }

                        dtResult.Rows.Add(dr);
                    }
                }
                // Accepting the rows makes the table start with no pending changes.
                dtResult.AcceptChanges();
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return dtResult;
        }

        /// <summary>
        /// Rebuilds the edited shape's tooltip for the current edit type, replacing any existing
        /// comment.
        /// </summary>
        public void SetShapeTooltip()
        {
            SetShapeTooltip(_EditedShape, true,_EditType);
        }
        /// <summary>
        /// Deletes the shape's data-field and parameter rows, walking from the last row down so
        /// that a deletion does not shift rows not yet visited. The result follows the last event
        /// in the walk: true after a deletion, false after a row that failed, and false when
        /// nothing matched.
        /// </summary>
        public static bool ClearDataFieldAttributes(Visio.Shape shape)
        {
            bool success = false;
            try
            {
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                // An error on one row is swallowed, so the remaining rows are still examined.
                for (short lTmpRow = (short)(propCount - 1); lTmpRow >= 0; lTmpRow--)
                {
                    try
                    {
                        string propName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                        if (propName.StartsWith(ZDataFieldPrefix) || propName.StartsWith(ZParamPrefix))
                        {
                            shape.DeleteRow((short)VisSectionIndices.visSectionProp, lTmpRow);
                            success = true;
                        }
                    }
                    catch
                    {
                        success = false;
                    }
                }
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.TraceError();
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Writes a summary of the shape's attributes and parameters into its Comment cell, which
        /// Visio shows as the tooltip. With overwrite false, a non-empty comment is kept. Only
        /// activity edits produce a summary; other edit types leave the comment as it is.
        /// </summary>
        public static void SetShapeTooltip(Visio.Shape shape, bool overwrite, AttributeEditType typeAttr)
        {
            try
            {
                // The Comment cell sits in the object section's Miscellaneous row.
                Visio.Cell comment =shape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowMisc, (short)VisCellIndices.visComment) ;

                string auxComment = comment.get_ResultStr((short)VisUnitCodes.visUnitsString);
                if (!overwrite && auxComment != null && auxComment.Length > 0)
                    return;


                if (typeAttr == AttributeEditType.Activity)
                {
                    
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                StringBuilder sbComment = new StringBuilder();

                // The list is created only when a matching row is found, so a shape without
                // attributes or parameters keeps its current comment.
                ArrayList sortedList = null;

                int attrCount = 0;
                int paramCount= 0;
                // Each matching row becomes a DictionaryEntry. Its key is the display line with a
                // class digit in front (0 for BPMN name and description, 1 for attributes, 3 for
                // parameters); its value is the grouping id that separates one attribute or
                // parameter from the next.
                for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
                {
                    string attrName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZPropPrefix))
                    {
                        attrName = attrName.Substring(ZPropPrefix.Length);
                        // The target row is bookkeeping and is never displayed.
                        if (attrName.Equals(PropTargetID))
                            continue;

                        if (sortedList == null)
                            sortedList = new ArrayList(propCount);

                        // BPMN name and description get class 0, so they sort ahead of everything
                        // else and do not count against the line budget.
                        if (attrName.Equals(PropBPMNName) || attrName.Equals(PropBPMNDescription))
                        {
                            sortedList.Add(new DictionaryEntry(FormatPropForTooltip(shape, lTmpRow, attrName, 0), attrName));
                            continue;
                        }

                        // All values of one attribute share its attribute id as grouping value, so
                        // its indices are printed together without blank lines between them.
                        sortedList.Add(new DictionaryEntry(FormatPropForTooltip(shape, lTmpRow, attrName, 1), AttributesHelper.GetAttributeIdFromPropName(attrName)));
                        attrCount++;
                    }
                    else if (attrName.StartsWith(ZParamPrefix))
                    {
                        if (sortedList == null)
                            sortedList = new ArrayList(propCount);

                        attrName = attrName.Substring(ZParamPrefix.Length);
                        sortedList.Add(new DictionaryEntry(FormatPropForTooltip(shape, lTmpRow, attrName, 3), attrName));
                        paramCount++;
                    }
                }

                if (sortedList != null)
                {
                    // Sorting by key text puts class 0 first, then attributes, then parameters.
                    // Within a class, lines are ordered by their text, which begins with the
                    // property label.
                    sortedList.Sort(new CompareAttrNames());
                    // Each class may use half the budget. If one class needs fewer lines and the
                    // other has more than its half, the other borrows the spare slots. Example: 2
                    // attributes and 7 parameters give 2 and 4, then parameters gain min(7-4, 4-2)
                    // = 2, for 6 lines and a total of 8.
                    int maxToUseAtr = Math.Min(MAXDISPLAYINTOOLTIP/2, attrCount);
                    int maxToUsePrm = Math.Min(MAXDISPLAYINTOOLTIP / 2, paramCount);
                    if (maxToUseAtr < (MAXDISPLAYINTOOLTIP / 2) && paramCount > (MAXDISPLAYINTOOLTIP / 2))
                    {
                        maxToUsePrm += Math.Min(paramCount - (MAXDISPLAYINTOOLTIP / 2), (MAXDISPLAYINTOOLTIP / 2) - maxToUseAtr);
                    }
                    else if (maxToUsePrm < (MAXDISPLAYINTOOLTIP / 2) && attrCount > (MAXDISPLAYINTOOLTIP / 2))
                    {
                        maxToUseAtr += Math.Min(attrCount - (MAXDISPLAYINTOOLTIP / 2), (MAXDISPLAYINTOOLTIP / 2) - maxToUsePrm);
                    }

                    // These flags make the '...' overflow marker appear only once per class.
                    bool wrotePts1 = false, wrotePts2 = false;
                    attrCount = maxToUseAtr;
                    paramCount = maxToUsePrm;

                    // Holds the class of the previous line. Starting at 0 means no separator comes
                    // before class 0 lines, while one comes before the first attribute or
                    // parameter line.
                    int classType = 0;

                    if (sortedList.Count > 0)
                    {
                        string lastValue = ((DictionaryEntry)sortedList[0]).Value.ToString();

                        foreach (DictionaryEntry de in sortedList)
                        {
                            string stag = de.Key.ToString();

                            // A new class starts with a dashed separator line. The grouping value
                            // is reset, so no blank line follows the separator.
                            if (classType != int.Parse(stag.Substring(0, 1)))
                            {
                                classType = int.Parse(stag.Substring(0, 1));
                                sbComment.Append("-------------------------" + Environment.NewLine);
                                lastValue = de.Value.ToString();
                            }

                            switch (classType)
                            {
                                // After a class's allowance is used up, its remaining lines are
                                // replaced by a single '...' line.
                                case 1:
                                    if (attrCount > 0)
                                        attrCount--;
                                    else
                                    {
                                        if (!wrotePts1)
                                        {
                                            sbComment.Append("..." + Environment.NewLine);
                                            wrotePts1 = true;
                                        }
                                        // continue skips the blank-line and text steps for lines
                                        // that are not shown.
                                        continue;
                                    }
                                    break;

                                case 3:
                                    if (paramCount > 0)
                                        paramCount--;
                                    else
                                    {
                                        if (!wrotePts2)
                                        {
                                            sbComment.Append("..." + Environment.NewLine);
                                            wrotePts2 = true;
                                        }
                                        continue;
                                    }
                                    break;

                                // Class 0 lines have no allowance and are always written.
                                default:
                                    break;

                            }


                            // A blank line separates different attributes or parameters within a
                            // class; values of the same attribute stay on consecutive lines.
                            if (lastValue != de.Value.ToString())
                            {
                                lastValue = de.Value.ToString();
                                sbComment.Append(Environment.NewLine);
                            }


                            // The class digit used for sorting is dropped before the line is
                            // written.
                            sbComment.Append(stag.Substring(1));
                            sbComment.Append(Environment.NewLine);
                        }


                        sortedList.Clear();

                        // The text is stored as a quoted formula, so quotes and line breaks reach
                        // the Comment cell literally.
                        comment.FormulaU= (StringToFormulaForString(sbComment.ToString()));

                    }
                }
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }

        /// <summary>
        /// Builds one tooltip line with the class digit in front: '{class}{label} {index} :
        /// {value}'. For class 1 the index is the 1-based value index from the row name, so label
        /// Cost on row Cost_0 with value 12 gives '1Cost 1 : 12'. Other classes leave the index
        /// empty. For class 3 the stored parameter XML is decoded and only its Value is shown.
        /// </summary>
        private static string FormatPropForTooltip(Visio.Shape shape, short propIndex, string propname, int propType)
        {
            string propValue = GetVelteviaPropertyValue(shape, propIndex);
            string propValueIndex = string.Empty;
            // A missing value shows as empty text after the colon.
            if (propValue == null)
                propValue = string.Empty;

            try
            {
                string propLabel = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, propIndex, (short)VisCellIndices.visCustPropsLabel).get_ResultStr((short)VisUnitCodes.visUnitsString);
                if (propType == 1)
                {
                    // Index 0 is printed as 1. A row name without an index suffix prints no
                    // number.
                    int valindex = GetAttributeIndexPropName(propname);
                    if (valindex >= 0)
                    {
                        propValueIndex = (++valindex).ToString();
                    }
                }

                if (propType == 3)
                {
                    // Parameter rows hold ParamData XML; a record that yields no object shows an
                    // empty value.
                    ParamData paramdata = (ParamData)AttributesHelper.DeserializePropData(propValue, typeof(ParamData));
                    if (paramdata != null)
                    {
                        propValue = paramdata.Value;
                    }
                    else
                    {
                        propValue = string.Empty;
                    }
                }
                
                return string.Format("{0}{1} {2} : {3}", propType, propLabel, propValueIndex, propValue);
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Removes every ZAttr_ row, including TargetID and the BPMN name and description rows. The
        /// backward walk keeps the numbers of rows not yet visited stable while rows are deleted.
        /// </summary>
        public static void DeleteShapeCurrentVelteviaProperties(Visio.Shape shape)
        {
            try
            {
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = (short)(propCount - 1); lTmpRow >= 0; lTmpRow--)
                {
                    string propName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (propName.StartsWith(ZPropPrefix))
                    {
                        shape.DeleteRow((short)VisSectionIndices.visSectionProp, lTmpRow);
                    }
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Deletes one row, found by prefix and name; does nothing when no such row exists.
        /// </summary>
        public static void DeleteCustomProperty(Visio.Shape shape, PropType propType, string propName)
        {
            try
            {
                // -1 means the cell, and so the row, exists.
                if (shape.get_CellExists(FormatPropName(propType, propName), 1) == -1)
                {
                    Cell cell = shape.get_CellsU(FormatPropName(propType, propName));
                    shape.DeleteRow((short)VisSectionIndices.visSectionProp, cell.Row);
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Builds the full cell name: Attribute with 'Cost_0' gives Prop.ZAttr_Cost_0. A type not
        /// listed gets no prefix, giving Prop.{name}.
        /// </summary>
        public static string FormatPropName(PropType type, string propname)
        {
            try
            {
                switch (type)
                {
                    case PropType.Attribute:
                        return string.Format(FPropFull, ZPropPrefix, propname);
                    case PropType.DataField:
                        return string.Format(FPropFull, ZDataFieldPrefix, propname);
                    case PropType.Parameter:
                        return string.Format(FPropFull, ZParamPrefix, propname);
                    case PropType.ProcessAttribute:
                        return string.Format(FPropFull, ZPropProcessPrefix, propname);
                    case PropType.FormalParameter:
                        return string.Format(FPropFull, ZFormalParamPrefix, propname);
                    default:
                        return string.Format(FPropFull, string.Empty, propname);
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Row name without 'Prop.', used only when creating rows. A type not listed returns the
        /// name unchanged; the prefixes must match FormatPropName for each type.
        /// </summary>
        public static string FormatPropNameShort(PropType type, string propname)
        {
            try
            {
                switch (type)
                {
                    case PropType.Attribute:
                        return string.Format(FProp, ZPropPrefix, propname);
                    case PropType.FormalParameter:
                        return string.Format(FProp, ZFormalParamPrefix, propname);
                    case PropType.Parameter:
                        return string.Format(FProp, ZParamPrefix, propname);
                    case PropType.DataField:
                        return string.Format(FProp, ZDataFieldPrefix, propname);
                    case PropType.ProcessAttribute:
                        return string.Format(FProp, ZPropProcessPrefix, propname);
                    default:
                        return propname;
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Returns the row's value as text, converted by the row-number overload, or null when the
        /// row does not exist. Callers such as the target checks treat null as 'never set'.
        /// </summary>
        public static string GetVelteviaPropertyValue(Visio.Shape shape, PropType type, string propName)
        {
            string result = null;
            try
            {
                if (shape.get_CellExists(FormatPropName(type, propName), 1) == -1)
                {
                    short s = shape.get_CellsU(FormatPropName(type, propName)).Row;
                    result = GetVelteviaPropertyValue(shape, s);
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return result;
        }
        /// <summary>
        /// Collects all values of one attribute from the shape's ZAttr_ rows in value-index order.
        /// A SortedList keyed by index does the ordering: rows Cost_2 and Cost_0 give [value 0,
        /// value 2]. A repeated index keeps the last row read, and a row without a suffix sorts
        /// first under key -1. When nothing matches, the result is an empty array.
        /// </summary>
        public object[] GetAttributeValues(Visio.Shape shape, string attrID)
        {
            try
            {
                SortedList sorted = new SortedList();
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
                {
                    string attrName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZPropPrefix))
                    {
                        attrName = attrName.Substring(ZPropPrefix.Length);
                        // A suffix after the last underscore that is not an integer makes
                        // GetAttributeIndexPropName throw, which aborts the whole read.
                        if (GetAttributeIdFromPropName(attrName) == attrID)
                            sorted[GetAttributeIndexPropName(attrName)] = GetVelteviaPropertyValue(shape, lTmpRow);
                    }
                }

                // Copying through the sorted keys puts the values in ascending index order.
                object[] values = new object[sorted.Count];
                int i = 0;
                foreach (object k in sorted.Keys)
                {
                    values[i++] = sorted[k];
                }

                return values;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Same walk and ordering as GetAttributeValues, but returns each value's type name, so the
        /// two arrays line up entry by entry; GetCurrentAttributes relies on that. Type code 2 is
        /// reported as 'number' and unknown codes as empty.
        /// </summary>
        public string[] GetAttributeTypes(Visio.Shape shape, string attrID)
        {
            try
            {
                SortedList sorted = new SortedList();
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
                {
                    string attrName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZPropPrefix))
                    {
                        attrName = attrName.Substring(ZPropPrefix.Length);
                        if (GetAttributeIdFromPropName(attrName) == attrID)
                        {
                            string strType = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsType).FormulaU;
                            string attrType = null;
                            switch (strType)
                            {
                                case "0":
                                    attrType = "string";
                                    break;
                                case "2":
                                    attrType = "number";
                                    break;
                                case "3":
                                    attrType = "boolean";
                                    break;
                                case "5":
                                    attrType = "calendar";
                                    break;
                                case "6":
                                    attrType = "percent";
                                    break;
                                default:
                                    attrType = string.Empty;
                                    break;
                            }
                            sorted[(GetAttributeIndexPropName(attrName))] = attrType;
                        }
                    }
                }

                string[] strValues = new string[sorted.Count];
                int i = 0;
                foreach (object k in sorted.Keys)
                {
                    strValues[i++] = sorted[k].ToString();
                }

                return strValues;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Type name of one named row, using the same code mapping as GetAttributeTypes. Returns
        /// null when the row does not exist and empty for an unknown code.
        /// </summary>
        public static string GetVelteviaPropertyType(Visio.Shape shape, PropType typep, string propName)
        {
            string result = null;
            try
            {
                if (shape.get_CellExists(FormatPropName(typep, propName), 1) == -1)
                {
                    short s = shape.get_CellsU(FormatPropName(typep, propName)).Row;
                    string strType = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, s, (short)VisCellIndices.visCustPropsType).FormulaU;
                    switch (strType)
                    {
                        case "0":
                            result = "string";
                            break;
                        case "2":
                            result = "number";
                            break;
                        case "3":
                            result = "boolean";
                            break;
                        case "5":
                            result = "calendar";
                            break;
                        case "6":
                            result = "percent";
                            break;
                        default:
                            result = string.Empty;
                            break;
                    }
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return result;
        }
        /// <summary>
        /// Reads a row's display label. An out-of-range row or any failure gives an empty string
        /// instead of an exception. Process-attribute and data-field rows keep the process id or
        /// the field name in this label.
        /// </summary>
        public static string GetVelteviaPropertyLabel(Visio.Shape shape, short rowIndex)
        {
            try
            {
                short maxrows = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                if (rowIndex < 0 || rowIndex >= maxrows)
                    return string.Empty;

                return shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsLabel).get_ResultStr((short)VisUnitCodes.visUnitsString);

            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                return string.Empty;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                return string.Empty;
            }
        }
        /// <summary>
        /// Converts one row's value to text according to its type code. 0 gives the string result;
        /// 2 and 6 give an invariant-culture number such as 12.5, or empty when the value formula
        /// is blank; 3 gives 'true' or 'false'; 5 gives the date text; any other code gives empty.
        /// A row number out of range returns null.
        /// </summary>
        public static string GetVelteviaPropertyValue(Visio.Shape shape, short rowIndex)
        {
            string result = null;
            try
            {
                short maxrows = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                if (rowIndex < 0 || rowIndex >= maxrows)
                    return null;

                string strType = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsType).FormulaU;
                switch (strType)
                {
                    case "0":
                        result = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsValue).get_ResultStr((short)VisUnitCodes.visUnitsString);
                        break;
                    case "2":
                        string val = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsValue).FormulaU;
                        // A blank number formula would read as 0; it is reported as empty instead,
                        // so 'unset' and 0 stay distinct.
                        if (val.Length == 0)
                        {
                            result = string.Empty;
                        }
                        else
                        {
                            result = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsValue).get_Result((short)VisUnitCodes.visNumber).ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    case "3":
                        result = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsValue).get_ResultStr((short)VisUnitCodes.visNumber);
                        // An empty boolean result stays empty instead of becoming false. Otherwise
                        // any nonzero number reads as true.
                        if (result.Length > 0)
                        {
                            float val2 = float.Parse(result);
                            if (val2 == 0)
                                result = "false";
                            else
                                result = "true";
                        }

                        break;
                    case "5":
                        result = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsValue).get_ResultStr((short)VisUnitCodes.visDate);
                        break;
                    case "6":
                        string percent = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsValue).FormulaU;
                        // Percent follows the same rule as number: a blank formula is reported as
                        // empty, not 0.
                        if (percent.Length == 0)
                        {
                            result = string.Empty;
                        }
                        else
                        {
                            result = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, rowIndex, (short)VisCellIndices.visCustPropsValue).get_Result((short)VisUnitCodes.visNumber).ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    default:
                        result = string.Empty;
                        break;
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return result;
        }
        /// <summary>
        /// Orders two stored values by their type. Empty values (null, DBNull, empty text) equal
        /// each other and come before non-empty ones. 'integer' truncates the parsed floats, so 3.7
        /// and 3.2 compare equal as 3; 'calendar' parses the date store format. Any other type,
        /// including boolean and number, returns -1 whatever the values, and text that cannot be
        /// parsed throws the wrapped exception.
        /// </summary>
        public static int ComapareValues(object val1, object val2, string type)
        {
            try
            {
                string str1 = string.Empty;
                if (val1 != null && val1 != DBNull.Value)
                    str1 = val1.ToString();

                string str2 = string.Empty;
                if (val2 != null && val2 != DBNull.Value)
                    str2 = val2.ToString();

                // Example: ('', '5', 'float') returns -1 and ('5', '', 'float') returns 1, before
                // any parsing.
                if (str1.Length == 0 && str2.Length == 0)
                    return 0;

                if (str2.Length == 0)
                    return 1;

                if (str1.Length == 0)
                    return -1;

                switch (type)
                {
                    case "string":
                        return str1.CompareTo(str2);

                    case "integer":
                        // Parsing through float lets integer text with decimals compare without an
                        // exception.
                        int int1 = (int)float.Parse(str1);
                        int int2 = (int)float.Parse(str2);
                        return int1.CompareTo(int2);

                    case "float":
                        float fval1 = float.Parse(str1);
                        float fval2 = float.Parse(str2);
                        return fval1.CompareTo(fval2);

                    case "calendar":
                        // Both sides must be in the date store format used when values are saved.
                        DateTime dt1 = Utilities.ParseDateTimeFromXMLStoreFormat(str1);
                        DateTime dt2 = Utilities.ParseDateTimeFromXMLStoreFormat(str2);
                        return dt1.CompareTo(dt2);

                    default:
                        return -1;
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Sorts tooltip entries by the text of their keys and puts nulls last; objects that are
        /// not entries are compared by their ToString text.
        /// </summary>
        private class CompareAttrNames : IComparer
        {
            public int Compare(object x, object y)
            {
                try
                {
                    // Two nulls are equal, and a single null sorts after any value.
                    if (x == null && y == null)
                        return 0;
                    if (x == null)
                        return 1;
                    if (y == null)
                        return -1;

                    if (x is DictionaryEntry && y is DictionaryEntry)
                        return string.Compare(((DictionaryEntry)x).Key.ToString(), ((DictionaryEntry)y).Key.ToString());

                    return string.Compare(x.ToString(), y.ToString());
                }
                catch (Exception exception)
                {
                    VelteviaException velteviaException = new VelteviaException(exception);
                    velteviaException.ProcessError();
                    throw velteviaException;
                }
            }
        }
        #endregion
        #region Attribute Management methods
        public void AddAttributesWithDefaults(Visio.Shape shape, DataTable availAttrs)
        {
            return;
        }
        /// <summary>
        /// Prunes the edited shape's attribute rows against the target's attribute definitions in
        /// the view. A row whose attribute id has no definition is deleted, and so is a row whose
        /// value index is at or beyond QuantityMax, where a negative QuantityMax means no limit.
        /// Example: QuantityMax 2 keeps Cost_0 and Cost_1 and deletes Cost_2.
        /// </summary>
        public void SynchronizeShapeAttrsToTargetAttrs(DataView viewTargetAttrs)
        {
            try
            {
                #region Iterate over current Shape properties in order to remove attributes tha doesn't exists on target
                short propCount = _EditedShape.get_RowCount((short)VisSectionIndices.visSectionProp);
                // The backward walk keeps row numbers valid while rows are deleted.
                for (short lTmpRow = (short)(propCount - 1); lTmpRow >= 0; lTmpRow--)
                {
                    string attrName = _EditedShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZPropPrefix))
                    {
                        attrName = attrName.Substring(ZPropPrefix.Length);
                        // The target and BPMN rows are not schema attributes and are never pruned.
                        if (attrName.Equals(PropTargetID) || attrName.Equals(PropBPMNName) || attrName.Equals(PropBPMNDescription))
                            continue;

                        // Filters the view on the unescaped attribute id; the view must expose Id
                        // and QuantityMax columns.
                        viewTargetAttrs.RowFilter = "Id='" + GetAttributeIdFromPropName(attrName) + "'";
                        if (viewTargetAttrs.Count == 0)
                        {
                            DeleteCustomProperty(_EditedShape, PropType.Attribute, attrName);
                        }
                        else
                        {
                            // QuantityMax must be an int column; a negative value switches off the
                            // upper limit.
                            int valCount = (int)viewTargetAttrs[0]["QuantityMax"];
                            int valIndex = GetAttributeIndexPropName(attrName);
                            if (valCount >= 0 && valIndex >= valCount)
                            {
                                DeleteCustomProperty(_EditedShape, PropType.Attribute, attrName);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            finally
            {
                // The filter is cleared even after a failure, because the caller's view is reused
                // and later reads expect all rows.
                viewTargetAttrs.RowFilter = string.Empty;
            }
        }


        /// <summary>
        /// Removes the value index: the text after the last underscore is dropped and the rest
        /// unescaped, so Cost_3 gives Cost. A name without an underscore is unescaped whole. Null
        /// or empty is returned as given.
        /// </summary>
        public static string GetAttributeIdFromPropName(string propName)
        {
            if (propName == null || propName.Length == 0)
                return propName;

            int ind = propName.LastIndexOf("_");
            if (ind != -1)
            {
                propName = propName.Substring(0, ind);
            }

            return Structure.DataShapes.UnEscapeId(propName);
        }
        /// <summary>
        /// Parses the value index after the last underscore, so Cost_3 gives 3. Returns -1 for
        /// null, empty, no underscore or a trailing underscore. Non-numeric text after the
        /// underscore throws FormatException.
        /// </summary>
        public static int GetAttributeIndexPropName(string propName)
        {
            if (propName == null || propName.Length == 0)
                return -1;

            int ind = propName.LastIndexOf("_");
            if (ind != -1 && ind + 1 < propName.Length)
            {
                return int.Parse(propName.Substring(ind + 1));
            }

            return -1;
        }
        /// <summary>
        /// Inverse of the two methods above: escaped id, underscore, index in plain decimal, so
        /// (Cost, 2) gives Cost_2.
        /// </summary>
        public static string ComputePropName(string attributeId, int valIndex)
        {
            return Structure.DataShapes.EscapeId(attributeId) + "_" + valIndex.ToString();
        }
        /// <summary>
        /// Like ComputePropName, but the index is formatted with the integer store format, and a
        /// negative index leaves the escaped id without a suffix.
        /// </summary>
        public static string GetPropNameFromAttributeId(string attrId, int index)
        {
            string ret = Structure.DataShapes.EscapeId(attrId);
            if (index >= 0)
            {
                ret += "_" + Utilities.ConvertIntToXMLStoreFormat(index);
            }
            return ret;
        }
        #endregion
        #region Combine / Uncombine mappings/schema attributes in a Veltevia attribute

        #region Process Attributes - Get / Set
        /// <summary>
        /// For process edits the name and description come from the serialized process attributes,
        /// read in light mode so the attribute list is not parsed; this also refreshes
        /// _ProcessPropId. When no process data is stored, the object is empty and both values are
        /// null. Other edits read the shape's own BPMN rows, giving null when a row is absent.
        /// </summary>
        public void GetBPMNDescriptionAttributes(out string BPMNName, out string BPMNDescription)
        {
            if (EditType == AttributeEditType.Process)
            {
                BPMNName = null;
                BPMNDescription = null;
                string processAttributes = GetProcessAttributesString(_EditedShape, ProcessID, out _ProcessPropId);
                XmlGroupAttributesData xmlGroupAttrData = (XmlGroupAttributesData)AttributesHelper.DeserializePropData(processAttributes, typeof(XmlGroupAttributesData), true);
                BPMNName = xmlGroupAttrData.BPMNName;
                BPMNDescription = xmlGroupAttrData.BPMNDescription;
            }
            else
            {
                BPMNName = GetVelteviaPropertyValue(_EditedShape, PropType.Attribute, PropBPMNName);
                BPMNDescription = GetVelteviaPropertyValue(_EditedShape, PropType.Attribute, PropBPMNDescription);
            }
        }
        /// <summary>
        /// Returns the originalId kept in the process data, or empty for edits that are not process
        /// edits. When nothing is stored the object is empty and the result can be null. Like every
        /// process read, it also refreshes _ProcessPropId.
        /// </summary>
        public string GetProcessOriginalId()
        {
            if (EditType != AttributeEditType.Process)
                return string.Empty;
            string processAttributes = GetProcessAttributesString(_EditedShape, ProcessID, out _ProcessPropId);
            XmlGroupAttributesData xmlGroupAttrData = (XmlGroupAttributesData)AttributesHelper.DeserializePropData(processAttributes, typeof(XmlGroupAttributesData),true);
            if (xmlGroupAttrData != null)
            {
                return xmlGroupAttrData.OriginalId;
            }
            return string.Empty;
        }

        /// <summary>
        /// Pruning runs before reading, so GetCurrentAttributes sees only the values the target
        /// still allows. Pruning deletes shape rows right away, so this read also changes the
        /// drawing.
        /// </summary>
        public DataTable GetShapeValidAttributesInternal(bool getForExport)
        {
            try
            {
                DataTable availAttrs = CreateMenu.Global.DataShapesDoc.GetAvailableAttributes(TargetID);

                // Compare Shape attributes to the attributes in the target
                SynchronizeShapeAttrsToTargetAttrs(availAttrs.DefaultView);

                DataTable dtAttrs = GetCurrentAttributes(availAttrs, getForExport);
                return dtAttrs;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Process edits take values from the document sheet's serialized process data; all other
        /// edits take them from the edited shape's own rows.
        /// </summary>
        public DataTable GetShapeValidAttributes(bool getForExport)
        {
            try
            {
                if (EditType == AttributeEditType.Process)
                {
                    return GetProcessValidAttributes(getForExport);
                }
                return GetShapeValidAttributesInternal(getForExport);
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Serializes the process data into one string row on the document sheet. The row id comes
        /// from _ProcessPropId when a read set it, otherwise from a lookup by process label, and
        /// otherwise from a new generated id on a first save.
        /// </summary>
        public void UpdateProcessAttributes(XmlGroupAttributesData procAttrData)
        {
            try
            {
                string serattrs = SerializePropData(procAttrData);
                if (_ProcessPropId == null)
                    _ProcessPropId = this.GetProcessAttributePropId(_EditedShape, ProcessID);

                // An empty lookup result means the process has no row yet, so a new id is
                // generated.
                if (_ProcessPropId == null || _ProcessPropId.Length == 0)
                    _ProcessPropId = DataFields.GenerateNewID();


                string newProcId = ProcessID;
                // While a rename is pending, the row is labelled with the new id, so later reads
                // under that id find it.
                if (NewProcessID != null && NewProcessID.Length > 0 && NewProcessID != ProcessID)
                {
                    newProcId = NewProcessID;
                }

                // The id is escaped for the row name; GetProcessAttributesString unescapes it when
                // reading back.
                AttributesHelper.SetCustomProperty(_EditedShape.Document.DocumentSheet, Structure.DataShapes.EscapeId(_ProcessPropId), newProcId, PropType.ProcessAttribute, "string", serattrs, "1033");
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Turns an edited attribute table (Id, Name, ValueIndex, Value, TypeId) into process data
        /// and saves it. The stored data is rebuilt only from this table, so values of rows left
        /// out because of errors are not carried over from before.
        /// </summary>
        public void UpdateProcessAttributes(DataTable currentAttrs, string BPMNName, string BPMNDescription)
        {
            string sortOld = currentAttrs.DefaultView.Sort;
            try
            {

                // Sorting by id, then value index, groups each attribute's values in order.
                currentAttrs.DefaultView.Sort = UCP_ID + " ASC, ValueIndex ASC";

                XmlGroupAttributesData xmlGroupAttrData = new XmlGroupAttributesData();
                xmlGroupAttrData.BPMNName = BPMNName;
                xmlGroupAttrData.BPMNDescription = BPMNDescription;

                #region Create list of Xml nodes
                // The original id is read from the stored data before that data is replaced. This
                // read also sets _ProcessPropId, which the save below uses.
                xmlGroupAttrData.OriginalId = GetProcessOriginalId();

                string curId = null;
                int errors = 0;
                foreach (DataRowView dr in currentAttrs.DefaultView)
                {
                    #region Check if row has errors
                    if (dr[UCP_ID].ToString() != curId)
                    {
                        curId = dr[UCP_ID].ToString();
                        errors = 0;
                    }

                    if (dr.Row.HasErrors)
                    {
                        errors++;
                        continue;
                    }
                    #endregion
                    // Each value keeps its table ValueIndex, so a skipped error row leaves a gap
                    // in the stored indices.
                    xmlGroupAttrData.SetAttribute(dr[UCP_ID].ToString(), dr[UCP_NAME].ToString(), (int)dr["ValueIndex"], dr[UCP_VALUE].ToString(), dr[UCP_TYPE_ID].ToString());
                }
                #endregion

                UpdateProcessAttributes(xmlGroupAttrData);
                // The table is accepted only after a save that succeeded; a failure before this
                // point leaves its changes pending.
                currentAttrs.AcceptChanges();
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            finally
            {
                // The previous sort is restored only when there was one; a view that was unsorted
                // keeps the Id and ValueIndex sort.
                if (sortOld.Length > 0)
                    currentAttrs.DefaultView.Sort = sortOld;
            }
        }

        /// <summary>
        /// Builds the editable table for process attributes, with one row per value: the
        /// definition's columns plus Value and ValueIndex. Per attribute the count is
        /// min(QuantityMax, max(stored, QuantityMin)), where a negative QuantityMax means no limit.
        /// Stored values fill the first rows and defaults fill the rest. Example: QuantityMin 2,
        /// QuantityMax 3 and one stored value give the stored row plus one default row; five stored
        /// values give three rows.
        /// </summary>
        private DataTable GetProcessValidAttributes(bool getForExport)
        {
            try
            {
                // Get all possible attribute definitions
                DataTable availAttrs = CreateMenu.Global.DataShapesDoc.GetAvailableAttributes(TargetID);

                // Get serialized attribute data and de-serialize it into a memorized dataset
                // caching it to memory dataset can increase performance doing all value convertions in the dataset memory
                // allows the user to freely canel or accept changes in the attribute table
                string processAttributes = GetProcessAttributesString(_EditedShape, ProcessID, out _ProcessPropId);
                // Full read, not light, so the attribute list is parsed. Empty stored text gives
                // an empty object, not null.
                XmlGroupAttributesData xmlGroupAttrData = (XmlGroupAttributesData)AttributesHelper.DeserializePropData(processAttributes, typeof(XmlGroupAttributesData));

                // Clone copies the definition columns without their rows; Value and ValueIndex are
                // then added for the editor.
                DataTable dtAttrs = availAttrs.Clone();
                dtAttrs.Columns.Add(UCP_VALUE);
                dtAttrs.Columns.Add("ValueIndex", typeof(int));

                foreach (DataRow declaredAttributeData in availAttrs.Rows)
                {
                    string currAttrId = declaredAttributeData[UCP_ID].ToString();
                    // Built from the declared type, minimum, maximum and default, it converts each
                    // stored value to the declared type.
                    AttributeType currAttrType = AttributeType.Create(declaredAttributeData[UCP_TYPE_ID].ToString(),
                        declaredAttributeData["Minimum"].ToString(),
                        declaredAttributeData["Maximum"].ToString(),
                        declaredAttributeData["Default"].ToString());

                    int valIndex = 0;
                    int currAttributeStoreCount = 0;
                    int valuesCountToBuildString = 0;
                    if (xmlGroupAttrData != null)
                    {
                        #region Get User Configured values
                        #region Setup Shape attribute for serialization ------------------------------
                        currAttributeStoreCount = xmlGroupAttrData.GetAttributeCount(currAttrId);
                        // Example: QuantityMax -1, QuantityMin 1 and 3 stored values give
                        // min(int.MaxValue, max(3, 1)) = 3.
                        valuesCountToBuildString = Math.Min(((int)declaredAttributeData["QuantityMax"] < 0 ? int.MaxValue : (int)declaredAttributeData["QuantityMax"]),
                            Math.Max(currAttributeStoreCount, (int)declaredAttributeData["QuantityMin"]));
                        // When stored data exists at least one row is produced, even for
                        // QuantityMin 0 with nothing stored.
                        if (valuesCountToBuildString <= 0) //Should not be here
                            valuesCountToBuildString = 1;

                        // Stored values beyond the count are not loaded into the table.
                        int valuesCountForSetAttribute = Math.Min(currAttributeStoreCount, valuesCountToBuildString);
                        if (valuesCountForSetAttribute > 0) //Should always be true
                        {
                            #region Ordered Rows in Schema for serialization
                            string attrStoreType = xmlGroupAttrData.GetAttributeType(currAttrId);
                            for (int attAttrInd = 0; attAttrInd < valuesCountForSetAttribute; attAttrInd++)
                            {
                                // GetValueString converts from the stored type to the declared
                                // type; its result can be null or empty.
                                string dataStoreStr = currAttrType.GetValueString(attrStoreType, xmlGroupAttrData.GetAttributeValue(currAttrId, attAttrInd), true);

                                // For export, empty values are skipped without using up a
                                // ValueIndex, so exported indices stay consecutive. For the
                                // editor, an empty row is kept.
                                if (getForExport)
                                {
                                    if (dataStoreStr == null || dataStoreStr.Length == 0)
                                        continue;
                                }
                                else
                                {
                                    if (dataStoreStr == null)
                                        dataStoreStr = string.Empty;
                                }
                                DataRow dr = dtAttrs.NewRow();
                                foreach (DataColumn dc in availAttrs.Columns)
                                {
                                    dr[dc.ColumnName] = declaredAttributeData[dc.ColumnName];
                                }
                                dr[UCP_VALUE] = dataStoreStr;
                                dr["ValueIndex"] = valIndex;
                                dtAttrs.Rows.Add(dr);
                                valIndex++;
                            }
                            #endregion
                        }
                        #endregion
                        #endregion
                    }
                    else //no XmlGroupAttributesData = Shape Created from Schema
                    {
                        // Without stored data the count is min(QuantityMax, QuantityMin), and
                        // unlike above it may be 0.
                        valuesCountToBuildString = Math.Min(((int)declaredAttributeData["QuantityMax"] < 0 ? int.MaxValue : (int)declaredAttributeData["QuantityMax"]),
                            Math.Max(0, (int)declaredAttributeData["QuantityMin"]));
                    }

                    // Set required values with default values
                    if (!getForExport || declaredAttributeData["Default"].ToString().Length != 0)
                    {
                        // For export, default rows are added only when the definition has a
                        // non-empty default. A negative difference, with more stored values than
                        // allowed, adds no rows.
                        int requiredValueCount = valuesCountToBuildString - currAttributeStoreCount;
                        for (int attNewAttrInd = 0; attNewAttrInd < requiredValueCount; attNewAttrInd++)
                        {
                            DataRow dr = dtAttrs.NewRow();
                            foreach (DataColumn dc in availAttrs.Columns)
                            {
                                dr[dc.ColumnName] = declaredAttributeData[dc.ColumnName];
                            }

                            dr[UCP_VALUE] = declaredAttributeData["Default"].ToString();


                            dr["ValueIndex"] = valIndex;
                            dtAttrs.Rows.Add(dr);
                            valIndex++;
                        }
                    }
                }


                return dtAttrs;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        
        /// <summary>
        /// Set original attribute into shape custom properties and create a memorized attribute set to manipulate
        /// with optmization without call visio api for each cell change
        /// </summary>
        private DataTable GetCurrentAttributes(DataTable availAttrDef, bool getForExport)
        {
            // Works like GetProcessValidAttributes, but reads values and their types from the
            // edited shape's ZAttr_ rows instead of the serialized process data.
            try
            {
                // Get serialized attribute data and de-serialize it into a memorized dataset
                // caching it to memory dataset can increase performance doing all value convertions in the dataset memory
                // allows the user to freely canel or accept changes in the attribute table

                DataTable dtAttrs = availAttrDef.Clone();
                dtAttrs.Columns.Add(UCP_VALUE);
                dtAttrs.Columns.Add("ValueIndex", typeof(int));

                foreach (DataRow declaredAttributeData in availAttrDef.Rows)
                {
                    string currAttrId = declaredAttributeData[UCP_ID].ToString();
                    int currAttributeStoreCount = 0; 
                    // Values and types come from two walks over the same rows and are matched by
                    // position.
                    object[] val = GetAttributeValues(_EditedShape, currAttrId);
                    string[] types = GetAttributeTypes(_EditedShape, currAttrId);

                    // A length mismatch between the two arrays aborts the build with an exception.
                    if (val != null && val.Length != types.Length)
                        throw new Exception("Invalid Shape custom props");

                    AttributeType currAttrType = AttributeType.Create(declaredAttributeData[UCP_TYPE_ID].ToString(),
                        declaredAttributeData["Minimum"].ToString(),
                        declaredAttributeData["Maximum"].ToString(),
                        declaredAttributeData["Default"].ToString());

                    int valIndex = 0;
                    if (val != null)
                    {
                        currAttributeStoreCount = val.Length;
                    }

                    // Same count rule as for process attributes, at least one: min(QuantityMax or
                    // unlimited, max(stored, QuantityMin)).
                    int valuesCountToBuildString = Math.Min(((int)declaredAttributeData["QuantityMax"] < 0 ? int.MaxValue : (int)declaredAttributeData["QuantityMax"]),
                        Math.Max(currAttributeStoreCount, (int)declaredAttributeData["QuantityMin"]));

                    if (valuesCountToBuildString <= 0) //Should not be here
                        valuesCountToBuildString = 1;

                    
                    #region Setup Shape attribute for serialization ------------------------------


                    if (val != null)
                    {
                        int valuesCountForSetAttribute = Math.Min(val.Length, valuesCountToBuildString);

                        #region Ordered Rows in Schema for serialization
                        for (int attAttrInd = 0; attAttrInd < valuesCountForSetAttribute; attAttrInd++)
                        {
                            // Each value's own stored type is passed in, so GetValueString can
                            // convert it to the declared type.
                            string dataStoreStr = currAttrType.GetValueString(types[attAttrInd], val[attAttrInd], true, true);
                            if (getForExport)
                            {
                                if (dataStoreStr == null || dataStoreStr.Length == 0)
                                    continue;
                            }
                            else
                            {
                                if (dataStoreStr == null)
                                    dataStoreStr = string.Empty;
                            }
                            DataRow dr = dtAttrs.NewRow();
                            foreach (DataColumn dc in availAttrDef.Columns)
                            {
                                dr[dc.ColumnName] = declaredAttributeData[dc.ColumnName];
                            }

                            dr[UCP_VALUE] = dataStoreStr;
                            dr["ValueIndex"] = valIndex;
                            dtAttrs.Rows.Add(dr);
                            valIndex++;
                        }
                        #endregion
                    }
                    #endregion

                    // Set required values with default values
                    if (!getForExport || declaredAttributeData["Default"].ToString().Length != 0)
                    {
                        // Missing values up to the count are filled with GetValueString's result
                        // for a null value under the declared type. When more values are stored
                        // than allowed, nothing is added.
                        int requiredValueCount = valuesCountToBuildString - val.Length;
                        for (int attAttrInd = 0; attAttrInd < requiredValueCount; attAttrInd++)
                        {
                            DataRow dr = dtAttrs.NewRow();
                            foreach (DataColumn dc in availAttrDef.Columns)
                            {
                                dr[dc.ColumnName] = declaredAttributeData[dc.ColumnName];
                            }

                            AttributeType.Create(declaredAttributeData[UCP_TYPE_ID].ToString(),
                            declaredAttributeData["Minimum"].ToString(),
                            declaredAttributeData["Maximum"].ToString(),
                            declaredAttributeData["Default"].ToString());

                            string dataStoreStr = currAttrType.GetValueString(declaredAttributeData[UCP_TYPE_ID].ToString(), null, true, true);

                            dr[UCP_VALUE] = dataStoreStr;
                            dr["ValueIndex"] = valIndex;
                            dtAttrs.Rows.Add(dr);
                            valIndex++;
                        }
                    }

                }

                return dtAttrs;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }

        /// <summary>
        /// Prunes the edited shape's rows against the definitions for the current TargetID. The
        /// view is first sorted by the table's second column.
        /// </summary>
        public void DoSynchronizeShapeAttrsToTargetAttrs()
        {
            try
            {
                DataTable targetAttrs = CreateMenu.Global.DataShapesDoc.GetAvailableAttributes(TargetID);
                targetAttrs.DefaultView.Sort = targetAttrs.Columns[1].ColumnName + " ASC";
                SynchronizeShapeAttrsToTargetAttrs(_EditedShape, targetAttrs.DefaultView);
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        
        /// <summary>
        /// Synchronize Shape Attributes and Target attributes
        /// 1. attribute does not exists on Shape - NOTHING TO DO
        /// 2. attribute in Shape and not on Target - MUST REMOVE ATTRIBUTE FROM THE SHAPE
        /// 3. attribute number of values in Shape greater than max attributes on Target - MUST REMOVE PROPERTIES WITH GREATER INDEX
        /// </summary>
        /// <param name="shape">Visio shape to analyze</param>
        /// <param name="viewTargetAttrs">Target attribute view available to the shape target mapping</param>
        private void SynchronizeShapeAttrsToTargetAttrs(Visio.Shape shape, DataView viewTargetAttrs)
        {
            try
            {
                #region Iterate over current Shape properties in order to remove attributes tha doesn't exists on target
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = (short)(propCount - 1); lTmpRow >= 0; lTmpRow--)
                {
                    string attrName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZPropPrefix))
                    {
                        attrName = attrName.Substring(ZPropPrefix.Length);
                        if (attrName.Equals(PropTargetID) || attrName.Equals(PropBPMNName) || attrName.Equals(PropBPMNDescription))
                            continue;
                        viewTargetAttrs.RowFilter = "Id='" + GetAttributeIdFromPropName(attrName) + "'";
                        if (viewTargetAttrs.Count == 0)
                        {
                            DeleteCustomProperty(shape, PropType.Attribute, attrName);
                        }
                        else
                        {
                            int valCount = (int)viewTargetAttrs[0]["QuantityMax"];
                            int valIndex = GetAttributeIndexPropName(attrName);
                            if (valCount >= 0 && valIndex >= valCount)
                            {
                                DeleteCustomProperty(shape, PropType.Attribute, attrName);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            finally
            {
                viewTargetAttrs.RowFilter = string.Empty;
            }
        }

        /// <summary>
        /// Finds the document-sheet row that holds this process's serialized attributes: a ZPAttr_
        /// row whose label equals processId. Returns its value and, through currentId, the
        /// unescaped id after the prefix. Returns empty text with a null id when no row matches.
        /// The scan runs from the last row, so if labels repeat, the highest-numbered row wins.
        /// </summary>
        private string GetProcessAttributesString(Visio.Shape shape, string processId, out string currentId)
        {
            try
            {
                currentId = null;
                // Both process-row lookups use the document sheet, whichever shape is being
                // edited.
                Visio.Shape docShape = shape.Document.DocumentSheet;

                short propCount = docShape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = (short)(propCount - 1); lTmpRow >= 0; lTmpRow--)
                {
                    string attrName = docShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZPropProcessPrefix))
                    {
                        // The process id is kept in the row label; the row name holds the row's
                        // own id.
                        string procVal = GetVelteviaPropertyLabel(docShape, lTmpRow);
                        if (processId == procVal)
                        {
                            attrName = attrName.Substring(ZPropProcessPrefix.Length);
                            currentId = Structure.DataShapes.UnEscapeId(attrName);
                            return GetVelteviaPropertyValue(docShape, lTmpRow);
                        }
                    }
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return string.Empty;
        }
        /// <summary>
        /// Same search as GetProcessAttributesString, but returns only the row id; empty when
        /// nothing matches, which makes UpdateProcessAttributes generate a new id.
        /// </summary>
        private string GetProcessAttributePropId(Visio.Shape shape, string processId)
        {
            try
            {
                Visio.Shape docShape = shape.Document.DocumentSheet;

                short propCount = docShape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = (short)(propCount - 1); lTmpRow >= 0; lTmpRow--)
                {
                    string attrName = docShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZPropProcessPrefix))
                    {
                        string procVal = GetVelteviaPropertyLabel(docShape, lTmpRow);
                        if (processId == procVal)
                        {
                            attrName = attrName.Substring(ZPropProcessPrefix.Length);
                            return Structure.DataShapes.UnEscapeId(attrName);
                        }
                    }
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Validate the attribute type with it's minimum and maximum declared in schema
        /// </summary>
        /// <param name="attrVal"></param>
        /// <param name="typeID"></param>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <returns></returns>
        public string ValidateAttributeValue(string attrVal, string typeID, string minimum, string maximum)
        {
            // Messages add up one per line, so several problems are reported together. An empty
            // result means valid; an empty value returns at once without any checks.
            string result = string.Empty;
            if (attrVal.Length == 0)
                return result;

            try
            {
                // A type id not listed here falls through without checks.
                switch (typeID)
                {
                    // For strings the bounds limit the length: minimum 3 rejects 'ab' and maximum
                    // 5 rejects 'abcdef'.
                    case "string":
                        if (minimum.Length > 0)
                        {
                            // Bounds are stored in the store format and parsed with the matching
                            // helper, while the value itself is parsed with the current culture.
                            int min = Utilities.ParseIntFromXMLStoreFormat(minimum);
                            if (min > attrVal.Length)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgLenBellowMin"), min) + Environment.NewLine;
                        }
                        if (maximum.Length > 0)
                        {
                            int max = Utilities.ParseIntFromXMLStoreFormat(maximum);
                            if (max < attrVal.Length)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgLenAboveMax"), max) + Environment.NewLine;
                        }
                        break;

                    // A failed parse leaves 0, which is still checked against the bounds: 'abc'
                    // with minimum 5 reports the invalid integer and the below-minimum message.
                    case "integer":
                        int ival = 0;
                        try
                        {
                            ival = int.Parse(attrVal);
                        }
                        catch
                        {
                            result += GUILanguage.Instance.GetMessageString("msgInvalidInt") + Environment.NewLine;
                        }
                        if (minimum.Length > 0)
                        {
                            int min = Utilities.ParseIntFromXMLStoreFormat(minimum);
                            if (min > ival)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueBellowMin"), min) + Environment.NewLine;
                        }
                        if (maximum.Length > 0)
                        {
                            int max = Utilities.ParseIntFromXMLStoreFormat(maximum);
                            if (max < ival)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueAboveMax"), max) + Environment.NewLine;
                        }
                        break;

                    // Same pattern for float: an unparsable value counts as 0 for the range
                    // checks.
                    case "float":
                        float fval = 0;
                        try
                        {
                            fval = float.Parse(attrVal);
                        }
                        catch
                        {
                            result += GUILanguage.Instance.GetMessageString("msgInvalidFloat") + Environment.NewLine;
                        }
                        if (minimum.Length > 0)
                        {
                            float min = Utilities.ParseFloatFromXMLStoreFormat(minimum);
                            if (min > fval)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueBellowMin"), min) + Environment.NewLine;
                        }
                        if (maximum.Length > 0)
                        {
                            float max = Utilities.ParseFloatFromXMLStoreFormat(maximum);
                            if (max < fval)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueAboveMax"), max) + Environment.NewLine;
                        }
                        break;

                    // Percent and number are both checked as decimals, with the same fallback to
                    // 0.
                    case "percent":
                    case "number":
                        decimal dval = 0;
                        try
                        {
                            dval = decimal.Parse(attrVal);
                        }
                        catch
                        {
                            result += GUILanguage.Instance.GetMessageString("msgInvalidNumber") + Environment.NewLine;
                        }
                        if (minimum.Length > 0)
                        {
                            decimal min = Utilities.ParseDecimalFromXMLStoreFormat(minimum);
                            if (min > dval)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueBellowMin"), min) + Environment.NewLine;
                        }
                        if (maximum.Length > 0)
                        {
                            decimal max = Utilities.ParseDecimalFromXMLStoreFormat(maximum);
                            if (max < dval)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueAboveMax"), max) + Environment.NewLine;
                        }
                        break;

                    // A failed date parse leaves DateTime.MinValue, which then also fails any
                    // minimum bound.
                    case "calendar":
                        DateTime dateVal = DateTime.MinValue;
                        try
                        {
                            dateVal = DateTime.Parse(attrVal);
                        }
                        catch
                        {
                            result += GUILanguage.Instance.GetMessageString("msgInvalidCalendar") + Environment.NewLine;
                        }
                        if (minimum.Length > 0)
                        {
                            DateTime min = Utilities.ParseDateTimeFromXMLStoreFormat(minimum);
                            if (min > dateVal)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueBellowMin"), min) + Environment.NewLine;
                        }
                        if (maximum.Length > 0)
                        {
                            DateTime max = Utilities.ParseDateTimeFromXMLStoreFormat(maximum);
                            if (max < dateVal)
                                result += string.Format(GUILanguage.Instance.GetMessageString("msgValueAboveMax"), max) + Environment.NewLine;
                        }
                        break;

                    // bool.Parse accepts only true or false text in any letter case, so '1' and
                    // 'yes' are reported invalid.
                    case "boolean":
                        try
                        {
                            bool.Parse(attrVal);
                        }
                        catch (Exception)
                        {
                            result += GUILanguage.Instance.GetMessageString("msgInvalidBoolean") + Environment.NewLine;
                        }

                        break;
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return result;
        }

        /// <summary>
        /// Converts a value to the stored text for its type. Null gives empty. Calendar values,
        /// whether a DateTime or parsable text, go through the date store format, and empty
        /// calendar text throws because DateTime.Parse fails. Integer, float, percent and number
        /// are parsed and reformatted; other types and empty text pass through unchanged.
        /// </summary>
        public static string GetValueInStoreFormat(string type, object atvalue)
        {
            try
            {
                if (atvalue == null)
                    return string.Empty;

                if (type == "calendar")
                {
                    if (atvalue is DateTime)
                        return Utilities.ConvertDateTimeToXMLStoreFormat((DateTime)atvalue);

                    return Utilities.ConvertDateTimeToXMLStoreFormat(DateTime.Parse(atvalue.ToString()));
                }

                string atvalueType = string.Empty;
                string atvalueText = atvalue.ToString();

                // For non-calendar types, empty text stays empty instead of failing to parse.
                if (atvalueText.Length > 0)
                {
                    if (type == "integer")
                    {
                        int val = int.Parse(atvalueText);
                        atvalueType = Utilities.ConvertIntToXMLStoreFormat(val);
                    }
                    else if (type == "float")
                    {
                        float val = float.Parse(atvalueText);
                        atvalueType = Utilities.ConvertFloatToXMLStoreFormat(val);
                    }
                    else if ((type == "percent") || (type == "number"))
                    {
                        decimal val = decimal.Parse(atvalueText);
                        atvalueType = Utilities.ConvertDecimalToXMLStoreFormat(val);
                    }
                    else
                    {
                        atvalueType = atvalueText;
                    }
                }
                return atvalueType;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }

        /// <summary>
        /// Writes value index 0 with no date conversion.
        /// </summary>
        public static bool SetAttribute(Visio.Shape shape, string attrName, string attrValue, string importTargetId)
        {
            try
            {
                return SetAttribute(shape, attrName, attrValue, importTargetId, 0, string.Empty);
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }

        }
        /// <summary>
        /// Sets one attribute value on a shape, looking the attribute up by name under the given
        /// target. Returns false when the schema lacks the target or the attribute, or when any
        /// step fails, since errors are processed rather than thrown. When the shape had no target
        /// or another one, its ZAttr_ rows are cleared and the new target written first, so values
        /// from the old target are dropped.
        /// </summary>
        public static bool SetAttribute(Visio.Shape shape, string attrName, string attrValue, string importTargetId, int iValueIndex, string dateFormat)
        {
            try
            {
                string registredTargetId = GetVelteviaPropertyValue(shape, PropType.Attribute, PropTargetID);
                // The target must exist in the schema; otherwise nothing on the shape changes.
                if (CreateMenu.Global.DataShapesDoc.GetShapeNode(importTargetId) == null)
                {
                    return false;
                }

                if (registredTargetId == null || (registredTargetId != null && importTargetId != registredTargetId))
                {
                    DeleteShapeCurrentVelteviaProperties(shape);
                    AttributesHelper.SetCustomProperty(shape, PropTargetID, "", PropType.Attribute, "string", importTargetId, "1033");
                    registredTargetId = GetVelteviaPropertyValue(shape, PropType.Attribute, PropTargetID);
                    if (registredTargetId == null)
                    {
                        AttributesHelper.SetCustomProperty(shape, PropTargetID, "", PropType.Attribute, "string", importTargetId, "1033");
                    }
                }
                // The attribute is looked up by name under the target; its id, type and display
                // name all come from the schema node.
                XmlNode attrNode = CreateMenu.Global.DataShapesDoc.GetAttributeNodeByName(importTargetId, attrName);
                if (attrNode == null)
                {
                    return false;
                }

                string attrId = XmlHelper.getAttributeValue(attrNode, "id", string.Empty);
                string attrDisplayName = CreateMenu.Global.DataShapesDoc.GetAttributeNameCL(attrId);

                string sType = XmlHelper.getAttributeValue(attrNode, "typeId", string.Empty);
                switch (sType)
                {
                    case "boolean":
                        // Booleans become 0 for 'false' in any letter case and 1 for any other
                        // text, empty included.
                        attrValue = attrValue.ToLower().Equals("false") ? "0" : "1";
                        break;

                    case "calendar":
                        // Dates in another format are parsed and rewritten as M/d/yyyy, the form
                        // the calendar branch of SetCustomProperty passes to DATEVALUE under
                        // language 1033. If parsing fails, the text is kept unchanged.
                        if (dateFormat.Length > 0 && !dateFormat.Equals("M/d/yyyy"))
                        {
                            try
                            {
                                DateTime dtAttr = DateTimeWrapper.ParseDateFromUser(attrValue, dateFormat);
                                attrValue = DateTimeWrapper.DateTimeToInternalString(dtAttr, "M/d/yyyy");
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                }

                // ComputePropName escapes the id, so the row name carries the escape applied
                // once.
                attrId = AttributesHelper.ComputePropName(attrId, iValueIndex);
                // The schema type id selects the cell type; with index 1 the row is named ZAttr_
                // plus the escaped id and '_1'.
                AttributesHelper.SetCustomProperty(shape, attrId, attrDisplayName, PropType.Attribute, XmlHelper.getAttributeValue(attrNode, "typeId", string.Empty), attrValue, "1033");
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                return false;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds or replaces one value in in-memory process data, looking the attribute up by name.
        /// Nothing is written to Visio until the group is saved. Returns false when the attribute
        /// is not found or a lookup fails.
        /// </summary>
        public static bool SetProcessAttribute(XmlGroupAttributesData groupAttributes, string attrName, string attrValue, int iValueIndex, string importTargetId)
        {
            try
            {
                XmlNode attrNode = CreateMenu.Global.DataShapesDoc.GetAttributeNodeByName(importTargetId, attrName);
                if (attrNode == null)
                {
                    return false;
                }

                string attrId = XmlHelper.getAttributeValue(attrNode, "id", string.Empty);
                string attrDisplayName = CreateMenu.Global.DataShapesDoc.GetAttributeNameCL(attrId);

                string sType = XmlHelper.getAttributeValue(attrNode, "typeId", string.Empty);

                groupAttributes.SetAttribute(attrId, attrDisplayName, iValueIndex, attrValue, sType);
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                return false;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                return false;
            }
            return true;
        }
        #endregion

        #region Data Fields and Formal Parameter Support

        /// <summary>
        /// Adds array variants to the localized type list. Each type except workflowGroup gets an
        /// extra row named 'array' plus its name, with ' array' appended to its display value.
        /// workflowGroup is renamed to its array form only. Example: rows string and workflowGroup
        /// become string, arrayworkflowGroup and arraystring.
        /// </summary>
        public static DataTable CreateDSDataFieldTypes()
        {
            try
            {
                DataTable dtTypes = GUILanguage.Instance.GetListSource("listDataFieldTypes");
                // The count is taken before the loop, so the appended rows are not visited again.
                int len = dtTypes.Rows.Count;
                for (int i = 0; i < len; i++)
                {
                    DataRow dr = dtTypes.Rows[i];
                    if ("workflowGroup" == dr["name"].ToString())
                    {
                        dr["name"] = AttributesHelper.ArrayPrefix + dr["name"].ToString();
                    }
                    else
                    {
                        DataRow drArray = dtTypes.NewRow();
                        drArray["name"] = AttributesHelper.ArrayPrefix + dr["name"].ToString();
                        drArray["value"] = dr["value"].ToString() + " array";
                        dtTypes.Rows.Add(drArray);
                    }
                }
                dtTypes.AcceptChanges();
                return dtTypes;
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Builds the editable data-field table for ProcessID from the document sheet's ZDField_
        /// rows, each holding DFData XML. Fields owned by another process or by the package are
        /// skipped. The table is accepted at the end, so UpdateDSDataFields writes only the rows
        /// the user changes.
        /// </summary>
        public DataTable CreateDSDataFields()
        {
            DataTable dt = new DataTable("DataFields");
            DataColumn dc = null;
            dt.Columns.Add("ID");
            dc = dt.Columns.Add(UCP_NAME);
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("Description");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeID");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeName");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("IsArray", typeof(bool));
            dc.DefaultValue = false;

            dc = dt.Columns.Add("ExTypeId");
            dc.DefaultValue = string.Empty;

            dc = dt.Columns.Add("InitialValue");
            // InitialValue defaults to empty only when the vendor uses initial values. Otherwise
            // new rows hold DBNull, which UpdateDSDataFields passes on as null.
            if (VendorContext.UseDataFieldInitialValue)
                dc.DefaultValue = string.Empty;

            dc = dt.Columns.Add("MergeType");
            
            // New rows default to the override merge type.
            dc.DefaultValue =DATAFIELD_DEFAULT_MERGETYPE;
            

            Visio.Shape docShape = _EditedShape.Document.DocumentSheet;

            short propCount = docShape.get_RowCount((short)VisSectionIndices.visSectionProp);
            for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
            {
                string attrName = docShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                if (attrName.StartsWith(ZDataFieldPrefix))
                {
                    string sData = GetVelteviaPropertyValue(docShape, lTmpRow);
                    // Malformed XML does not throw here: the record returned holds whatever was
                    // read, and empty text gives a record with an empty ProcessID, which matches
                    // no process.
                    DFData dfData = (DFData)AttributesHelper.DeserializePropData(sData, typeof(DFData));
                    if (dfData.ProcessID == _ProcessID)
                    {
                        attrName = attrName.Substring(ZDataFieldPrefix.Length);
                        DataRow dr = dt.NewRow();
                        // ID is the unescaped row suffix and Name is the row label; ExTypeId puts
                        // the array prefix in front of array types.
                        dr["ID"] = Structure.DataShapes.UnEscapeId(attrName);
                        dr[UCP_NAME] = GetVelteviaPropertyLabel(docShape, lTmpRow);
                        dr["TypeID"] = dfData.Type;
                        dr["IsArray"] = dfData.IsArray;
                        if (dfData.IsArray)
                        {
                            dr["ExTypeId"] = AttributesHelper.ArrayPrefix + dfData.Type;
                        }
                        else
                        {
                            dr["ExTypeId"] = dfData.Type;
                        }
                        dr["Description"] = dfData.Description;
                        dr["MergeType"] = dfData.MergeType;
                        dr["TypeName"] = GUILanguage.Instance.GetString(dfData.Type, "listDataFieldTypes");
                        if (VendorContext.UseDataFieldInitialValue)
                            dr["InitialValue"] = dfData.InitialValue;

                        dt.Rows.Add(dr);
                    }
                }
            }
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Display text for scope codes 0 (process data field), 1 (package data field) and 2
        /// (formal parameter); any other code gives empty.
        /// </summary>
        private string GetScopeText(int scope)
        {
            if (scope == 0)
                return "Data Field";

            if (scope == 1)
                return "Package Data Field";

            if (scope == 2)
                return "Formal Parameter";

            return string.Empty;
        }

        /// <summary>
        /// Like CreateDSDataFields, but also includes package fields (ProcessID -1) and tags each
        /// row with Scope 0 or 1 and its display text. SynchronizeParametersToTheirRefs resolves
        /// data-field references against this table.
        /// </summary>
        public DataTable CreateDSDataFieldsPackageAndProcess()
        {
            DataTable dt = new DataTable("DataFields");
            DataColumn dc = null;
            dt.Columns.Add("ID");
            dc = dt.Columns.Add(UCP_NAME);
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("Description");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeID");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeName");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("IsArray", typeof(bool));
            dc.DefaultValue = false;

            dc = dt.Columns.Add("ExTypeId");
            dc.DefaultValue = string.Empty;

            dc = dt.Columns.Add("InitialValue");
            if (VendorContext.UseDataFieldInitialValue)
                dc.DefaultValue = string.Empty;

            dc = dt.Columns.Add("MergeType");
            dc.DefaultValue =DATAFIELD_DEFAULT_MERGETYPE;
            

            dc = dt.Columns.Add("Scope", typeof(int));
            dc.DefaultValue = 0;
            dc = dt.Columns.Add("ScopeString");
            dc.DefaultValue = string.Empty;

            Visio.Shape docShape = _EditedShape.Document.DocumentSheet;

            short propCount = docShape.get_RowCount((short)VisSectionIndices.visSectionProp);
            for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
            {
                string attrName = docShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                if (attrName.StartsWith(ZDataFieldPrefix))
                {
                    int scopeType = -1;
                    string sData = GetVelteviaPropertyValue(docShape, lTmpRow);
                    DFData dfData = (DFData)AttributesHelper.DeserializePropData(sData, typeof(DFData));
                    // Process ownership is tested first; a field whose ProcessID matches neither
                    // the process nor the package marker keeps scope -1 and is left out.
                    if (dfData.ProcessID == _ProcessID)
                    {
                        scopeType = 0;
                    }
                    else if (dfData.ProcessID == AttributesHelper.PACKAGE_DATAFIELD_ID)
                    {
                        scopeType = 1;
                    }

                    if (scopeType >= 0)
                    {
                        attrName = attrName.Substring(ZDataFieldPrefix.Length);
                        DataRow dr = dt.NewRow();
                        dr["ID"] = Structure.DataShapes.UnEscapeId(attrName);
                        dr[UCP_NAME] = GetVelteviaPropertyLabel(docShape, lTmpRow);
                        dr["TypeID"] = dfData.Type;
                        dr["IsArray"] = dfData.IsArray;
                        if (dfData.IsArray)
                        {
                            dr["ExTypeId"] = AttributesHelper.ArrayPrefix + dfData.Type;
                        }
                        else
                        {
                            dr["ExTypeId"] = dfData.Type;
                        }
                        dr["Description"] = dfData.Description;
                        dr["MergeType"] = dfData.MergeType;
                        dr["TypeName"] = GUILanguage.Instance.GetString(dfData.Type, "listDataFieldTypes");
                        if (VendorContext.UseDataFieldInitialValue)
                            dr["InitialValue"] = dfData.InitialValue;

                        dr["Scope"] = scopeType;
                        dr["ScopeString"] = GetScopeText(scopeType);

                        dt.Rows.Add(dr);
                    }
                }
            }
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Builds the formal-parameter table for ProcessID from ZFParam_ rows. The XML format is
        /// the same DFData as for data fields, but the table has no MergeType column.
        /// </summary>
        public DataTable CreateDSFormalParameters()
        {
            DataTable dt = new DataTable("FormalParameters");
            DataColumn dc = null;
            dt.Columns.Add("ID");
            dc = dt.Columns.Add(UCP_NAME);
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("Description");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeID");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeName");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("IsArray", typeof(bool));
            dc.DefaultValue = false;

            dc = dt.Columns.Add("ExTypeId");
            dc.DefaultValue = string.Empty;

            dc = dt.Columns.Add("InitialValue");
            if (VendorContext.UseDataFieldInitialValue)
                dc.DefaultValue = string.Empty;

            Visio.Shape docShape = _EditedShape.Document.DocumentSheet;

            short propCount = docShape.get_RowCount((short)VisSectionIndices.visSectionProp);
            for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
            {
                string attrName = docShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                if (attrName.StartsWith(ZFormalParamPrefix))
                {
                    string sData = GetVelteviaPropertyValue(docShape, lTmpRow);
                    DFData dfData = (DFData)AttributesHelper.DeserializePropData(sData, typeof(DFData));
                    if (dfData.ProcessID == _ProcessID)
                    {
                        // The prefix is stripped using ZDataFieldPrefix's length; this works only
                        // while both prefixes are eight characters long.
                        attrName = attrName.Substring(ZDataFieldPrefix.Length);
                        DataRow dr = dt.NewRow();
                        dr["ID"] = Structure.DataShapes.UnEscapeId(attrName);
                        dr[UCP_NAME] = GetVelteviaPropertyLabel(docShape, lTmpRow);
                        dr["TypeID"] = dfData.Type;
                        dr["IsArray"] = dfData.IsArray;
                        if (dfData.IsArray)
                        {
                            dr["ExTypeId"] = AttributesHelper.ArrayPrefix + dfData.Type;
                        }
                        else
                        {
                            dr["ExTypeId"] = dfData.Type;
                        }
                        dr["Description"] = dfData.Description;
                        dr["TypeName"] = GUILanguage.Instance.GetString(dfData.Type, "listDataFieldTypes");
                        if (VendorContext.UseDataFieldInitialValue)
                            dr["InitialValue"] = dfData.InitialValue;

                        dt.Rows.Add(dr);
                    }
                }
            }
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Writes only added or modified rows.
        /// </summary>
        public bool UpdateDSDataFields(DataTable tableDF)
        {
            return UpdateDSDataFields(tableDF, false);
        }
        /// <summary>
        /// Pushes table edits to the document sheet. Added or modified rows, or every row when
        /// bForceUpdate is set, are rewritten in place by id. Deleted rows remove the row named by
        /// their original ID. Rows with errors are skipped. Each written field is stamped with the
        /// current ProcessID, and AcceptChanges then clears the pending state of all rows, skipped
        /// ones included.
        /// </summary>
        public bool UpdateDSDataFields(DataTable tableDF, bool bForceUpdate)
        {
            bool success = true;
            try
            {
                Visio.Shape docShape = _EditedShape.Document.DocumentSheet;
                foreach (DataRow dr in tableDF.Rows)
                {
                    if (dr.HasErrors)
                        continue;

                    if (dr.RowState == DataRowState.Added || dr.RowState == DataRowState.Modified || bForceUpdate)
                    {
                        // A DBNull initial value is passed as null, and DFData stores it as empty
                        // text.
                        InternalAppendDataFieldDefinition(docShape, dr["ID"].ToString(), dr[UCP_NAME].ToString(), dr[UCP_TYPE_ID].ToString(), (bool)dr["IsArray"], dr["Description"].ToString(), (dr["InitialValue"]== DBNull.Value? null : dr["InitialValue"].ToString()), dr["MergeType"].ToString());
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        // The current values of a deleted row cannot be read, so the original
                        // version supplies its ID.
                        DeleteCustomProperty(docShape, PropType.DataField, DataShapes.EscapeId(dr["ID", DataRowVersion.Original].ToString()));
                    }
                }
                tableDF.AcceptChanges();
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return success;
        }
        /// <summary>
        /// Same as UpdateDSDataFields for formal parameters, without the force option.
        /// </summary>
        public bool UpdateDSFormalParameters(DataTable tableDF)
        {
            bool success = true;
            try
            {
                Visio.Shape docShape = _EditedShape.Document.DocumentSheet;
                foreach (DataRow dr in tableDF.Rows)
                {
                    if (dr.HasErrors)
                        continue;

                    if (dr.RowState == DataRowState.Added || dr.RowState == DataRowState.Modified)
                    {
                        InternalAppendFormalParameterDefinition(docShape, dr["ID"].ToString(), dr[UCP_NAME].ToString(), dr[UCP_TYPE_ID].ToString(), (bool)dr["IsArray"], dr["Description"].ToString(), (dr["InitialValue"] == DBNull.Value ? null : dr["InitialValue"].ToString()));
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        DeleteCustomProperty(docShape, PropType.FormalParameter, DataShapes.EscapeId(dr["ID", DataRowVersion.Original].ToString()));
                    }
                }
                tableDF.AcceptChanges();
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return success;
        }
        /// <summary>
        /// Moves data fields and formal parameters from ProcessID to NewProcessID by rewriting each
        /// row's serialized DFData; rows of other processes are serialized again unchanged. Does
        /// nothing unless NewProcessID is set and differs. Only the value cell is written, so each
        /// row's type and label stay as they were.
        /// </summary>
        public void SwitchProcessIdFields()
        {
            if (NewProcessID == null || NewProcessID.Length == 0 || NewProcessID == ProcessID)
                return;

            Visio.Shape docShape = _EditedShape.Document.DocumentSheet;

            short propCount = docShape.get_RowCount((short)VisSectionIndices.visSectionProp);
            for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
            {
                string attrName = docShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                if (attrName.StartsWith(ZDataFieldPrefix) || attrName.StartsWith(ZFormalParamPrefix))
                {
                    string sData = GetVelteviaPropertyValue(docShape, lTmpRow);
                    DFData dfData = (DFData)AttributesHelper.DeserializePropData(sData, typeof(DFData));
                    if (dfData.ProcessID == _ProcessID)
                    {
                        dfData.ProcessID = NewProcessID;
                    }

                    sData = SerializePropData(dfData);
                    // The new XML is written as a quoted string formula, like other string rows.
                    docShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsValue).FormulaU = StringToFormulaForString(sData);
                }
            }
        }
        /// <summary>
        /// Serializes a data field owned by ProcessID and writes it as a string row named by the
        /// escaped id; an existing row with the same id is overwritten.
        /// </summary>
        private void InternalAppendDataFieldDefinition(Visio.Shape shape, string id, string name, string type, bool isArray, string desc, string iniValue, string mergeType)
        {
            try
            {
                DFData dfData = new DFData();
                dfData.Type = type;
                dfData.IsArray = isArray;
                dfData.Description = desc;
                dfData.InitialValue = iniValue;
                // Ownership is always the current ProcessID, which is how renaming restamps fields
                // after ProcessID is switched.
                dfData.ProcessID = _ProcessID;
                dfData.MergeType = mergeType;

                string sData = SerializePropData(dfData);

                AttributesHelper.SetCustomProperty(shape, Structure.DataShapes.EscapeId(id), name, PropType.DataField, "string", sData, "1033");
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Same as the data-field writer for formal parameters, without a merge type.
        /// </summary>
        private void InternalAppendFormalParameterDefinition(Visio.Shape shape, string id, string name, string type, bool isArray, string desc, string iniValue)
        {
            try
            {
                DFData dfData = new DFData();
                dfData.Type = type;
                dfData.IsArray = isArray;
                dfData.Description = desc;
                dfData.InitialValue = iniValue;
                dfData.ProcessID = _ProcessID;

                string sData = SerializePropData(dfData);

                AttributesHelper.SetCustomProperty(shape, Structure.DataShapes.EscapeId(id), name, PropType.FormalParameter, "string", sData, "1033");
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Adds a formal parameter on the document sheet with no initial value.
        /// </summary>
        public void AppendFormalParameters(string id, string name, string type, bool isArray, string desc)
        {
            try
            {
                Visio.Shape docShape = _EditedShape.Document.DocumentSheet;
                InternalAppendFormalParameterDefinition(docShape, id, name, type, isArray, desc, null);
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Adds a data field on the document sheet owned by ProcessID; a workflowGroup type is
        /// stored as an array whatever isArray says.
        /// </summary>
        public void AppendDataFieldDefinition(string id, string name, string type, bool isArray, string desc, string iniValue, string mergeType)
        {
            try
            {
                if (type == "workflowGroup")
                {
                    isArray = true;
                }
                Visio.Shape docShape = _EditedShape.Document.DocumentSheet;
                InternalAppendDataFieldDefinition(docShape, id, name, type, isArray, desc,iniValue,mergeType);
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }

        /// <summary>
        /// AppendNoDup for array attachments and for workflow groups; override for everything else,
        /// including single attachments.
        /// </summary>
        public static string GetDefaultMergeType(string typeDf, bool isArray)
        {
            switch (typeDf)
            {
                case "attachment":
                    if(isArray)
                    {
                        return "AppendNoDup";
                    }
                    else
                    {
                        return DATAFIELD_DEFAULT_MERGETYPE;
                    }
                default:
                    return DATAFIELD_DEFAULT_MERGETYPE;
                case "workflowGroup":
                    return "AppendNoDup";
            }
        }

        /// <summary>
        /// Stores the parameter at index 0.
        /// </summary>
        public void SetParameter(string id, string name, string type, bool isArray, string value, string description, string direction, string refId, int scope)
        {
            SetParameter(id, name, type, isArray, value, description, direction, refId, scope, 0);
        }
        /// <summary>
        /// Serializes a parameter into a ZParam_ row on the edited shape, not the document sheet,
        /// overwriting any row with the same escaped id. SynchronizeParametersToTheirRefs looks up
        /// scope 2 among formal parameters and any other scope among data fields, using RefId as
        /// the referenced ID.
        /// </summary>
        private void SetParameter(string id, string name, string type, bool isArray, string value, string description, string direction, string refId, int scope, int index)
        {
            try
            {
                if (type == "workflowGroup")
                {
                    isArray = true;
                }
                ParamData paramData = new ParamData();
                paramData.Type = type;
                paramData.IsArray = isArray;
                paramData.Description = description;
                paramData.Value = value;
                paramData.Direction = direction;
                paramData.RefId = refId;
                paramData.Scope = scope;
                paramData.Index = index;

                AttributesHelper.SetCustomProperty(_EditedShape, Structure.DataShapes.EscapeId(id), name, PropType.Parameter, "string", SerializePropData(paramData), "1033");
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
        }
        /// <summary>
        /// Builds the parameter table from the edited shape's ZParam_ rows, showing an empty
        /// Direction as IN. The ShapeDescription column exists only for export and is not filled
        /// here.
        /// </summary>
        public DataTable CreateDSParameters(bool forExport)
        {
            DataTable dt = new DataTable("Parameters");
            DataColumn dc = null;
            dt.Columns.Add("ID");
            dc = dt.Columns.Add(UCP_NAME);
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("Description");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeID");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("TypeName");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("IsArray", typeof(bool));
            dc.DefaultValue = false;

            dc = dt.Columns.Add("ExTypeId");
            dc.DefaultValue = string.Empty;


            dc = dt.Columns.Add(UCP_VALUE);
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("Direction");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("RefId");
            dc.DefaultValue = string.Empty;
            dc = dt.Columns.Add("Scope", typeof(int));
            dc.DefaultValue = 0;
            dc = dt.Columns.Add("Index", typeof(int));
            dc.DefaultValue = 0;

            // The export-only column is added before any rows, so every row gets its default empty
            // value.
            if (forExport)
            {
                dc = dt.Columns.Add("ShapeDescription");
                dc.DefaultValue = string.Empty;
            }

            try
            {
                short propCount = _EditedShape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
                {
                    string attrName = _EditedShape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (attrName.StartsWith(ZParamPrefix))
                    {
                        attrName = attrName.Substring(ZParamPrefix.Length);
                        string sData = GetVelteviaPropertyValue(_EditedShape, lTmpRow);
                        // A record that cannot be built is skipped; a record that fails partway
                        // keeps the fields read before the failure.
                        ParamData paramData = (ParamData)AttributesHelper.DeserializePropData(sData, typeof(ParamData));
                        if (paramData != null)
                        {
                            DataRow dr = dt.NewRow();
                            dr["ID"] = Structure.DataShapes.UnEscapeId(attrName);
                            dr[UCP_NAME] = GetVelteviaPropertyLabel(_EditedShape, lTmpRow);
                            dr["Description"] = paramData.Description;

                            dr["IsArray"] = paramData.IsArray;
                            dr[UCP_TYPE_ID] = paramData.Type;
                            dr[UCP_VALUE] = paramData.Value;
                            dr["RefId"] = paramData.RefId;
                            dr["Scope"] = paramData.Scope;
                            dr["Index"] = paramData.Index;
                            if (paramData.IsArray)
                            {
                                dr["ExTypeId"] = AttributesHelper.ArrayPrefix + dr[UCP_TYPE_ID];
                            }
                            else
                            {
                                dr["ExTypeId"] = paramData.Type;
                            }
                            dr["TypeName"] = GUILanguage.Instance.GetString(paramData.Type, "listDataFieldTypes");
                            // The default is applied to the decoded record and then copied, so
                            // older rows without a direction show IN.
                            if (paramData.Direction.Length == 0)
                                paramData.Direction = "IN";

                            dr["Direction"] = paramData.Direction;
                            dt.Rows.Add(dr);
                        }
                    }
                }
                dt.AcceptChanges();
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return dt;
        }
        /// <summary>
        /// Writes added or modified parameters and deletes removed ones by their original id.
        /// Unlike the data-field update, failures return false instead of throwing.
        /// </summary>
        public bool UpdateDSParameters(DataTable parameters)
        {
            try
            {
                foreach (DataRow dr in parameters.Rows)
                {
                    if (dr.HasErrors)
                        continue;

                    if (dr.RowState == DataRowState.Modified || dr.RowState == DataRowState.Added)
                    {
                        // Scope and Index are written as the row holds them.
                        SetParameter(dr["ID"].ToString(), dr[UCP_NAME].ToString(), dr["TypeID"].ToString(), (bool)dr["IsArray"], dr[UCP_VALUE].ToString(), dr["Description"].ToString(),
                            dr["Direction"].ToString(), dr["RefId"].ToString(), (int)dr["Scope"], (int)dr["Index"]);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        // The original version supplies the id, because a deleted row's current
                        // values cannot be read.
                        DeleteCustomProperty(_EditedShape, PropType.Parameter, DataShapes.EscapeId(dr["ID", DataRowVersion.Original].ToString()));
                    }
                }
                parameters.AcceptChanges();
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                return false;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Brings each parameter in line with the item its RefId points to. Name, description,
        /// array flag and type are copied from the referenced formal parameter (scope 2) or data
        /// field (any other scope, process or package). Parameters whose reference no longer exists
        /// are deleted; scope-2 parameters stay untouched when the vendor has no formal parameters.
        /// </summary>
        public void SynchronizeParametersToTheirRefs()
        {
            DataTable availDataFields = this.CreateDSDataFieldsPackageAndProcess();
            DataTable formalParameters = null;
            if (VendorHasFormalParameters())
            {
                formalParameters = this.CreateDSFormalParameters();
            }
            DataTable existingParams = this.CreateDSParameters(false);
            // The loop runs backwards, so Delete calls do not disturb the positions still to be
            // visited.
            for (int i = existingParams.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = existingParams.Rows[i];
                int scope = (int)dr["Scope"];
                // Scope 2 parameters reference formal parameters, all other scopes reference data
                // fields.
                if (scope == 2)
                {
                    if (formalParameters != null)
                    {
                        formalParameters.DefaultView.RowFilter = "ID='" + dr["RefId"].ToString() + "'";
                        if (formalParameters.DefaultView.Count > 0)
                        {
                            DataRowView drvRef = formalParameters.DefaultView[0];
                            if (dr[UCP_NAME].ToString() != drvRef[UCP_NAME].ToString())
                                dr[UCP_NAME] = drvRef[UCP_NAME];
                            if (dr["Description"].ToString() != drvRef["Description"].ToString())
                                dr["Description"] = drvRef["Description"];
                            if ((bool)dr["IsArray"] != (bool)drvRef["IsArray"])
                                dr["IsArray"] = drvRef["IsArray"];
                            if (dr[UCP_TYPE_ID].ToString() != drvRef[UCP_TYPE_ID].ToString())
                                dr[UCP_TYPE_ID] = drvRef[UCP_TYPE_ID];
                        }
                        else
                        {
                            dr.Delete();
                        }
                    }
                }
                else
                {
                    // Only differing values are assigned, so parameters with nothing to change
                    // stay unmodified and are not rewritten when saved.
                    availDataFields.DefaultView.RowFilter = "ID='" + dr["RefId"].ToString() + "'";
                    if (availDataFields.DefaultView.Count > 0)
                    {
                        DataRowView drvRef = availDataFields.DefaultView[0];
                        if (dr[UCP_NAME].ToString() != drvRef[UCP_NAME].ToString())
                            dr[UCP_NAME] = drvRef[UCP_NAME];
                        if (dr["Description"].ToString() != drvRef["Description"].ToString())
                            dr["Description"] = drvRef["Description"];
                        if ((bool)dr["IsArray"] != (bool)drvRef["IsArray"])
                            dr["IsArray"] = drvRef["IsArray"];
                        if (dr[UCP_TYPE_ID].ToString() != drvRef[UCP_TYPE_ID].ToString())
                            dr[UCP_TYPE_ID] = drvRef[UCP_TYPE_ID];
                    }
                    else
                    {
                        dr.Delete();
                    }
                }
            }

            // One save writes the modified parameters and removes the deleted ones; its false
            // result on failure is not checked here.
            this.UpdateDSParameters(existingParams);
        }

        /// <summary>
        /// Renames the process: all current data is read under the old ProcessID, then saved under
        /// the new one. The attribute save reuses the old row id set by GetProcessOriginalId and
        /// relabels that row with the new id. ProcessID is switched before the forced data-field
        /// update, so every field is restamped and overwritten in place under its own ID.
        /// </summary>
        public void UpdateProcessDataWithNewProcessId(string sNewProcessId)
        {
            //Get previous Information
            #region Generate BPMN data tables and properties
            string BPMNName;
            string BPMNDescription;

            // These reads must come before NewProcessID or ProcessID changes, because they find
            // rows by the old id.
            this.GetBPMNDescriptionAttributes(out BPMNName, out BPMNDescription);

            DataTable CurrentAttributes = this.GetShapeValidAttributes(false);

            DataTable ws_attrsDefinition = this.CreateDSDataFields();
            #endregion

            // An empty new id labels the row (blank_pool), while the BPMN name below takes the
            // raw, possibly empty, value.
            NewProcessID = sNewProcessId.Length != 0 ? sNewProcessId : "(blank_pool)";
            BPMNName = sNewProcessId;

            this.UpdateProcessAttributes(CurrentAttributes, BPMNName, BPMNDescription);
            // Switching here makes the field writes below stamp the new id.
            ProcessID = NewProcessID;
            // Forced, because the freshly read rows have no pending changes and would otherwise be
            // skipped.
            this.UpdateDSDataFields(ws_attrsDefinition,true);

        }
        /// <summary>
        /// Returns the type part before the first separator: 'string|abc' gives 'string'. Text
        /// without a separator, or null, gives empty.
        /// </summary>
        public static string GetParamExType(string valText)
        {
            try
            {
                return valText.Substring(0, valText.IndexOf(AttributesHelper.PARAMSEP));
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the text after the first separator: 'string|a|b' gives 'a|b'. Without a
        /// separator IndexOf is -1 and the whole text is returned; null gives empty.
        /// </summary>
        public static string GetParamValue(string valText)
        {
            try
            {
                return valText.Substring(valText.IndexOf(AttributesHelper.PARAMSEP) + AttributesHelper.PARAMSEP.Length);
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 'arraystring' gives true; null gives false.
        /// </summary>
        public static bool TypeIsArray(string typeText)
        {
            try
            {
                return typeText.StartsWith(AttributesHelper.ArrayPrefix);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 'arraystring' gives 'string', other text is returned unchanged, and null gives empty.
        /// </summary>
        public static string SimpleType(string typeText)
        {
            try
            {
                if (typeText.StartsWith(AttributesHelper.ArrayPrefix))
                {
                    return typeText.Substring(AttributesHelper.ArrayPrefix.Length);
                }
                return typeText;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Inverse of GetParamExType and GetParamValue: ('string', 'abc') gives 'string|abc'.
        /// </summary>
        public static string FormatParameterValue(string type, string values)
        {
            return string.Format("{0}{1}{2}", type, AttributesHelper.PARAMSEP, values);
        }

        #endregion
        #region non-veltevia Custom properties

        /// <summary>
        /// Lists custom-property rows that IsVelteviaProperty does not recognize: row name as Id,
        /// label as Name, numeric type code with its name, and the value as display text. Only the
        /// three prefixes tested there are excluded; any other row, whatever its name, is listed.
        /// </summary>
        public static DataTable GetUserDefinedCustomProperties(Visio.Shape shape)
        {
            DataTable dt = new DataTable(AttributesHelper.TABLE_USER_CP);
            dt.Columns.Add(AttributesHelper.UCP_ID);
            dt.Columns.Add(AttributesHelper.UCP_NAME);
            DataColumn dc = dt.Columns.Add(AttributesHelper.UCP_TYPE_ID, typeof(int));
            dc.DefaultValue = 0;
            dt.Columns.Add(AttributesHelper.UCP_TYPE);
            dc = dt.Columns.Add(AttributesHelper.UCP_VALUE);
            dc.DefaultValue = string.Empty;

            try
            {
                short propCount = shape.get_RowCount((short)VisSectionIndices.visSectionProp);
                for (short lTmpRow = 0; lTmpRow < propCount; lTmpRow++)
                {
                    string propName = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).RowNameU;
                    if (!IsVelteviaProperty(propName))
                    {
                        DataRow dr = dt.NewRow();
                        dr[AttributesHelper.UCP_ID] = propName;
                        dr[AttributesHelper.UCP_NAME] = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsLabel).get_ResultStr((short)VisUnitCodes.visUnitsString);
                        // The type cell is read as an integer result, and that code picks both the
                        // type name and the value formatting.
                        int ucpType = shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsType).get_ResultInt((short)VisUnitCodes.visNumber, 0);
                        dr[AttributesHelper.UCP_TYPE_ID] = ucpType;
                        dr[AttributesHelper.UCP_TYPE] = GetStringForPredefinedPropertyType(ucpType);
                        dr[AttributesHelper.UCP_VALUE] = AttributesHelper.GetResultStringForProperty(shape.get_CellsSRC((short)VisSectionIndices.visSectionProp, lTmpRow, (short)VisCellIndices.visCustPropsValue), ucpType);
                        dt.Rows.Add(dr);
                    }
                }
                dt.AcceptChanges();
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return dt;
        }

        /// <summary>
        /// Names for Visio's shape-data type codes 0 to 7; any other code gives empty.
        /// </summary>
        public static string GetStringForPredefinedPropertyType(int type)
        {
            switch(type)
            {
                case 0:
                    return "String";
                case 1:
                    return "Fixed List";
                case 2:
                    return "Number";
                case 3:
                    return "Bool";
                case 4:
                    return "Variable List";
                case 5:
                    return "Date";
                case 6:
                    return "Durration";
                case 7:
                    return "Currency";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Formats a value cell by its type code. Text and list types give empty when the internal
        /// result is 0, otherwise the string result. Number, date, duration and currency use their
        /// unit codes. Booleans give True for any nonzero number and False otherwise.
        /// </summary>
        public static string GetResultStringForProperty(Visio.Cell cell,int type)
        {
            switch(type)
            {
                case 0:
                case 1:
                case 4:
                    if (cell.ResultIU == 0)
                        return string.Empty;
                    return cell.get_ResultStr((short)VisUnitCodes.visUnitsString);
                case 2:
                    return cell.get_ResultStr((short)VisUnitCodes.visNumber);
                case 3:
                    double val = cell.get_Result((short)VisUnitCodes.visNumber);
                    if (val != 0)
                        return bool.TrueString;
                    return bool.FalseString;
                case 5:
                    return cell.get_ResultStr((short)VisUnitCodes.visDate);
                case 6:
                    return cell.get_ResultStr((short)VisUnitCodes.visDurationUnits);
                case 7:
                    return cell.get_ResultStr((short)VisUnitCodes.visCurrency);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// True for attribute, parameter and formal-parameter rows.
        /// </summary>
        static bool IsVelteviaProperty(string name)
        {
            if (name.StartsWith(ZPropPrefix) || name.StartsWith(ZParamPrefix) || name.StartsWith(ZFormalParamPrefix))
            {
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Derives a base display name. A name containing 'sheet' in any letter case, on a shape
        /// that has a master, is replaced by the master's name; then everything from the first dot
        /// on is cut. Example: Sheet.5 from master Task gives Task, and Process.12 gives Process.
        /// Null gives empty.
        /// </summary>
        public static string GetShapeName(Visio.Shape shape)
        {
            try
            {
                if (shape == null)
                    return string.Empty;


                string sShapeName = shape.Name;
                if (sShapeName.ToLower().IndexOf("sheet") != -1 && shape.Master != null)
                {
                    sShapeName = shape.Master.Name;
                }
                int iPos = sShapeName.IndexOf(".");
                if (iPos != -1)
                {
                    sShapeName = sShapeName.Substring(0, iPos);
                }

                return sShapeName;
            }
            catch (Exception exception)
            {
                VelteviaException velteviaException = new VelteviaException(exception);
                velteviaException.ProcessError();
                throw velteviaException;
            }
        }
        /// <summary>
        /// A null shape, null text or any failure reading the text gives empty.
        /// </summary>
        public static string EscapeShapeText(Visio.Shape shape)
        {
            try
            {
                if (shape == null || shape.Text == null)
                    return string.Empty;

                return EscapeShapeText(shape.Text);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Keeps letters, digits and punctuation, turns each run of whitespace into one space and
        /// drops other characters such as symbols. A dropped character ends the whitespace run, so
        /// 'a\r\n\tb + c' becomes 'a b', two spaces, 'c'.
        /// </summary>
        public static string EscapeShapeText(string rawText)
        {
            string retVal = string.Empty;
            bool whiteSpacePrevChar = false;
            try
            {
                foreach (char c in rawText)
                {
                    if (char.IsLetterOrDigit(c) || char.IsPunctuation(c))
                    {
                        retVal += c;
                        whiteSpacePrevChar = false;
                    }
                    else if (char.IsWhiteSpace(c))
                    {
                        if (!whiteSpacePrevChar)
                            retVal += " ";
                        whiteSpacePrevChar = true;
                    }
                    else
                    {
                        // Resetting the flag here lets the whitespace after a dropped symbol add
                        // another space.
                        whiteSpacePrevChar = false;
                    }
                }
            }
            catch (VelteviaException velteviaException)
            {
                velteviaException.TraceError();
                throw velteviaException;
            }
            catch (Exception ex)
            {
                VelteviaException ex1 = new VelteviaException(ex);
                ex1.ProcessError();
                throw ex1;
            }
            return retVal;
        }

        #region Control what tabs are to displayed depending on shape edit type
        /// <summary>
        /// True hides the parameters tab. Only activity edits can show it. For three named vendors
        /// it is shown only when TargetID is in that vendor's list; any other vendor shows it for
        /// every target. The first two vendor names are compared ignoring case, the third exactly.
        /// </summary>
        public bool ShouldNotDisplayParameters()
        {
            bool disableParameters = true;

            if (EditType == AttributeEditType.Activity)
            {
                if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
                {
                    disableParameters = true;
                    if (TargetID == Constants.TASK_ID
                        || TargetID == Constants.START_EVENT_ID
                        || TargetID == FileNetBPMNConstants.EVENT_START_LINK_ID
                        || TargetID == FileNetBPMNConstants.EVENT_START_MESSAGE_ID
                        || TargetID == FileNetBPMNConstants.EVENT_START_MULTIPLE_ID
                          || TargetID == FileNetBPMNConstants.EVENT_START_RULE_ID
                        || TargetID == FileNetBPMNConstants.EVENT_START_TIMER_ID
                        || TargetID == FileNetBPMNConstants.COLAPSED_SUBPROCESS_ID
                        || TargetID == FileNetBPMNConstants.EXPANDED_SUBPROCESS_ID
                        || TargetID == FileNetBPMNConstants.TRANSACTION_ID
                        )
                    {
                        disableParameters = false;
                    }
                }

                else if (VelteviaContext.CurrentVendor.ToLower() == "tibco studio" || VelteviaContext.CurrentVendor.ToLower() == "tibcostudio")
                {
                    disableParameters = true;
                    if (TargetID == Constants.TASK_ID || TargetID == TibcoStudioConstants.TASK_SERVICE_ID
                        || TargetID == TibcoStudioConstants.TASK_USER_ID
                        || TargetID == Constants.SUB_PROCESS_ID)
                    {
                        disableParameters = false;
                    }
                }
                else if (VelteviaContext.CurrentVendor.Equals("XPDL"))
                {
                    disableParameters = true;
                    if (TargetID == Constants.TASK_ID || TargetID == BPMNConstants.COLAPSED_SUBPROCESS_ID || TargetID == BPMNConstants.EXPANDED_SUBPROCESS_ID)
                    {
                        disableParameters = false;
                    }
                }
                else
                {
                    // An unrecognized vendor shows parameters for every activity target.
                    disableParameters = false;
                }
            }
            return disableParameters;

        }
        /// <summary>
        /// Hidden for activity edits, and for file edits unless the vendor matches one of the three
        /// names tested here, compared exactly. Shown for process edits.
        /// </summary>
        public bool ShouldNotDisplayDataFields()
        {
            if (EditType == AttributeEditType.Activity)
                return true;
            if (EditType == AttributeEditType.File && VelteviaContext.CurrentVendor != "Tibco Studio" && VelteviaContext.CurrentVendor != "TibcoStudio" && VelteviaContext.CurrentVendor != "XPDL")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True for the same three vendor names, compared exactly.
        /// </summary>
        public bool VendorHasPackageDataFields()
        {
            if (VelteviaContext.CurrentVendor == "Tibco Studio" || VelteviaContext.CurrentVendor == "TibcoStudio" || VelteviaContext.CurrentVendor == "XPDL")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decides whether SynchronizeParametersToTheirRefs loads formal parameters; true for the
        /// same three vendor names.
        /// </summary>
        public bool VendorHasFormalParameters()
        {
            if (VelteviaContext.CurrentVendor == "Tibco Studio" || VelteviaContext.CurrentVendor == "TibcoStudio" || VelteviaContext.CurrentVendor == "XPDL")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shown only for process edits of the three listed vendors; hidden for activity and file
        /// edits.
        /// </summary>
        public bool ShouldNotDisplayFormalParameters()
        {
            if (EditType == AttributeEditType.Activity)
                return true;
            if (EditType == AttributeEditType.File)
                return true;

            if (EditType == AttributeEditType.Process && VelteviaContext.CurrentVendor != "Tibco Studio" && VelteviaContext.CurrentVendor != "TibcoStudio" && VelteviaContext.CurrentVendor != "XPDL")
            {
                return true;
            }
            return false;
        }
        public bool ShouldNotDisplayGeneral()
        {
            return false;
        }
        public bool ShouldNotDisplayAdvanced()
        {
            return false;
        }
        /// <summary>
        /// Extended attributes can be added dynamically for every vendor except the one compared
        /// here ignoring case.
        /// </summary>
        public bool CheckAllowDynamicAddExtendedAttributes()
        {
            if (VelteviaContext.CurrentVendor.ToLower() == "filenet")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True for the two spellings of one vendor name, compared exactly.
        /// </summary>
        public bool ParameterIsSynchronizedToItsReferences()
        {
            if (VelteviaContext.CurrentVendor == "Tibco Studio" || VelteviaContext.CurrentVendor == "TibcoStudio")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True for the three listed vendor names.
        /// </summary>
        public bool NotInitialValueForFormalParameters()
        {
            if (VelteviaContext.CurrentVendor == "Tibco Studio" || VelteviaContext.CurrentVendor == "TibcoStudio" || VelteviaContext.CurrentVendor == "XPDL")
            {
                return true;
            }
            return false;
        }
        #endregion
        #region XML Serialization Support
        /// <summary>
        /// Full read, not light.
        /// </summary>
        public static object DeserializePropData(string text, Type t)
        {
            return DeserializePropData(text, t, false);
        }
        /// <summary>
        /// Creates an instance through the type's public parameterless constructor and fills it
        /// from the XML text. Empty text returns the new default instance, and a type without such
        /// a constructor returns null. Parse errors are swallowed, so callers may get a partly
        /// filled object. lightRead reaches only types implementing IXmlSerializableEx and tells
        /// them to stop after the root attributes.
        /// </summary>
        public static object DeserializePropData(string text, Type t,bool lightRead)
        {
            StringReader sr = null;
            Object serializeObject = null;
            try
            {
                ConstructorInfo ci = t.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.HasThis, new Type[0], null);
                if (ci != null)
                    serializeObject = ci.Invoke(new object[0]);

                if (serializeObject != null && text.Length > 0)
                {
                    sr = new StringReader(text);
                    XmlTextReader xtr = new XmlTextReader(sr);
                    // A null XmlResolver keeps the reader from fetching external resources named
                    // in the stored text.
                    xtr.XmlResolver = null;
                    if (serializeObject is IXmlSerializableEx)
                    {
                        ((IXmlSerializableEx)serializeObject).OnlyGeneralAttributesRead = lightRead;
                    }
                    ((IXmlSerializable)serializeObject).ReadXml(xtr);
                }
            }
            catch (Exception) { }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
            return serializeObject;
        }
        /// <summary>
        /// Writes the object's XML, with an XML declaration in front, into a string. An object that
        /// is not IXmlSerializable gives empty text. A failure while writing is swallowed, and
        /// whatever text was already produced is returned.
        /// </summary>
        public static string SerializePropData(object xmlData)
        {
            StringWriter sw = null;
            try
            {
                IXmlSerializable xz = xmlData as IXmlSerializable;
                if (xz == null)
                    return string.Empty;

                sw = new StringWriter();
                XmlTextWriter xtw = new XmlTextWriter(sw);
                xtw.WriteStartDocument();
                xz.WriteXml(xtw);
                xtw.WriteEndDocument();
                xtw.Flush();
            }
            catch (Exception ) { }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
            // A StringWriter keeps its text after Close, so reading it here still works.
            if (sw != null)
                return sw.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Adds a switch that lets ReadXml stop after the root attributes; among the classes here,
        /// only XmlGroupAttributesData implements it.
        /// </summary>
        interface IXmlSerializableEx : IXmlSerializable
        {
            bool OnlyGeneralAttributesRead { get; set; }
        }


        #region XML Seriaalizable class to work with data fields
        /// <summary>
        /// Data-field or formal-parameter definition, stored as XML in one row value, e.g.
        /// &lt;dfield processId="P1" type="string" isArray="False"
        /// mergeType="override"&gt;&lt;initialValue&gt;x&lt;/initialValue&gt;&lt;/dfield&gt;. The
        /// string setters turn null into empty, so WriteXml can test Length without null checks.
        /// </summary>
        public class DFData : IXmlSerializable
        {
            protected string _ProcessID;
            protected string _type;
            protected bool _isArray;
            protected string _description;
            protected string _InitialValue;
            protected string _MergeType;

            public DFData()
            {
                _type = string.Empty;
                _description = string.Empty;
                _isArray = false;
                // All string fields start empty, so a fresh DFData writes only isArray.
                this.MergeType = string.Empty;
                _InitialValue = string.Empty;
                _ProcessID = string.Empty;
            }
            public string ProcessID
            {
                get { return _ProcessID; }
                set { if (value != null) _ProcessID = value; else _ProcessID = string.Empty; }
            }
            public string Type
            {
                get { return _type; }
                set { if (value != null) _type = value; else _type = string.Empty; }
            }
            public bool IsArray
            {
                get { return _isArray; }
                set { _isArray = value; }
            }
            public string Description
            {
                get { return _description; }
                set { if (value != null) _description = value; else _description = string.Empty; }
            }
            public string InitialValue
            {
                get { return _InitialValue; }
                set { if (value != null) _InitialValue = value; else _InitialValue = string.Empty; }
            }
            public string MergeType
            {
                get
                {
                    return _MergeType;
                }
                set
                {
                    if (value != null)
                        _MergeType = value;
                    else
                        _MergeType = string.Empty;
                }
            }
            /// <summary>
            /// Empty string properties are left out; isArray is always written, as True or False.
            /// </summary>
            public void WriteXml(XmlWriter writer)
            {
                writer.WriteStartElement("dfield");
                if (ProcessID.Length > 0)
                    writer.WriteAttributeString("processId", ProcessID);
                if (Type.Length > 0)
                    writer.WriteAttributeString("type", Type);
                writer.WriteAttributeString("isArray", IsArray.ToString(CultureInfo.InvariantCulture));
                if (Description.Length > 0)
                    writer.WriteAttributeString("desc", Description);

                if (MergeType.Length>0)
                {
                    writer.WriteAttributeString("mergeType", MergeType);
                }

                if (InitialValue.Length > 0)
                    writer.WriteElementString("initialValue", InitialValue);
                writer.WriteEndElement();
            }

            public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

            /// <summary>
            /// Reads the root attributes, then scans child elements for initialValue. An invalid
            /// isArray becomes false, and unknown attributes and elements are ignored. A root
            /// element not named dfield leaves all defaults in place.
            /// </summary>
            public void ReadXml(System.Xml.XmlReader reader)
            {
                XmlNodeType nType = reader.MoveToContent();
                if (nType == XmlNodeType.Element && reader.Name == "dfield") // DataType first element name in xml
                {
                    while (reader.MoveToNextAttribute())
                    {
                        switch (reader.Name)
                        {
                            case "processId":
                                ProcessID = reader.Value;
                                break;
                            case "type":
                                this.Type = reader.Value;
                                break;
                            case "isArray":
                                try
                                {
                                    this.IsArray = bool.Parse(reader.Value);
                                }
                                catch
                                {
                                    this.IsArray = false;
                                }
                                break;
                            case "desc":
                                this.Description = reader.Value;
                                break;
                            case "mergeType":
                                this.MergeType = reader.Value;
                                break;
                        }
                    }
                    // This loop below is used to read value of nested elements (<EL>value</EL>)
                    while (reader.ReadState == System.Xml.ReadState.Interactive)
                    {
                        // Moves forward to the next element; the outer loop ends when the reader
                        // runs out of input.
                        while (reader.ReadState == System.Xml.ReadState.Interactive && reader.NodeType != XmlNodeType.Element)
                            reader.Read();
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "initialValue":
                                    this.InitialValue = reader.ReadString();
                                    break;
                            }
                        }
                        reader.Read();
                    }
                }
            }
        }
        #endregion
        #region XML Seriaalizable class to work with formal parameters
        /// <summary>
        /// Activity parameter stored as XML: &lt;param type isArray desc direction refId scope
        /// index&gt;&lt;value&gt;&lt;![CDATA[...]]&gt;&lt;/value&gt;&lt;/param&gt;. The value is
        /// written as CDATA, so text that looks like markup comes back unchanged.
        /// </summary>
        public class ParamData : IXmlSerializable
        {
            protected string _type;
            protected bool _isArray;
            protected string _description;
            protected string _value;
            protected string _Direction;
            protected string _RefId;
            private int _Scope;
            private int _Index;

            public ParamData()
            {
                _type = string.Empty;
                _description = string.Empty;
                _value = string.Empty;
                _isArray = false;
                this.Direction = string.Empty;
                
            }
            public string Type
            {
                get { return _type; }
                set { if (value != null) _type = value; else _type = string.Empty; }
            }
            public bool IsArray
            {
                get { return _isArray; }
                set { _isArray = value; }
            }
            public string Description
            {
                get { return _description; }
                set { if (value != null) _description = value; else _description = string.Empty; }
            }
            public string Value
            {
                get { return _value; }
                set { if (value != null) _value = value; else _value = string.Empty; }
            }
            public string Direction
            {
                get { return _Direction; }
                set { if (value != null) _Direction = value; else _Direction = string.Empty; }
            }
            public string RefId
            {
                get { return _RefId; }
                set { if (value != null) _RefId = value; else _RefId = string.Empty; }
            }
            public int  Scope
            {
                get { return _Scope; }
                set { _Scope = value  ; }
            }

            public int Index
            {
                get
                {
                    return _Index;
                }
                set
                {
                    _Index = value;
                }
            }
            public void WriteXml(XmlWriter writer)
            {
                writer.WriteStartElement("param");
                if (Type.Length > 0)
                    writer.WriteAttributeString("type", Type);
                writer.WriteAttributeString("isArray", IsArray.ToString(CultureInfo.InvariantCulture));
                if (Description.Length > 0)
                    writer.WriteAttributeString("desc", Description);
                if (Direction.Length > 0)
                    writer.WriteAttributeString("direction", Direction);
                if (RefId.Length > 0)
                    writer.WriteAttributeString("refId", RefId);
                // Scope and index are always written, as decimal text.
                writer.WriteAttributeString("scope",Scope.ToString());
                writer.WriteAttributeString("index", Index.ToString());
                if (Value.Length > 0)
                {
                    writer.WriteStartElement("value");
                    writer.WriteCData(this.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

            /// <summary>
            /// Reads the attributes, then the value element. Scope and index are parsed with
            /// int.Parse, so non-numeric text throws; DeserializePropData swallows that, and the
            /// rest of the record stays unread.
            /// </summary>
            public void ReadXml(System.Xml.XmlReader reader)
            {
                XmlNodeType nType = reader.MoveToContent();
                if (nType == XmlNodeType.Element && reader.Name == "param") // DataType first element name in xml
                {
                    while (reader.MoveToNextAttribute())
                    {
                        switch (reader.Name)
                        {
                            case "type":
                                this.Type = reader.Value;
                                break;
                            case "isArray":
                                try
                                {
                                    this.IsArray = bool.Parse(reader.Value);
                                }
                                catch
                                {
                                    this.IsArray = false;
                                }
                                break;
                            case "desc":
                                this.Description = reader.Value;
                                break;
                            case "direction":
                                this.Direction = reader.Value;
                                break;
                            case "refId":
                                this.RefId = reader.Value;
                                break;
                            case "scope":
                                if (reader.Value.Length > 0)
                                {
                                    this.Scope = int.Parse(reader.Value);
                                }
                                break;
                            case "index":
                                if (reader.Value.Length > 0)
                                {
                                    this.Index = int.Parse(reader.Value);
                                }
                                break;
                        }
                    }
                    // This loop below is used to read value of nested elements (<EL>value</EL>)
                    while (reader.ReadState == System.Xml.ReadState.Interactive)
                    {
                        while (reader.ReadState == System.Xml.ReadState.Interactive && reader.NodeType != XmlNodeType.Element)
                            reader.Read();
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "value":
                                    // The element's own Value is empty. After one Read the reader
                                    // is on the CDATA node, and only a CDATA child is taken as the
                                    // value, as WriteXml writes it.
                                    this.Value = reader.Value;
                                    reader.Read();
                                    if (reader.NodeType == XmlNodeType.CDATA)
                                    {
                                        this.Value = reader.Value;
                                    }
                                    break;
                            }
                        }
                        reader.Read();
                    }
                }
            }
        }
        #endregion
        #region XML Seriaalizable class to work with attributes, used to store process level attributes
        /// <summary>
        /// Process-level attribute values, held in a DataTable (Id, Name, Index, Value, Type) and
        /// stored as &lt;attrs BPMNName BPMNDescription originalId&gt;&lt;attr id name
        /// type&gt;&lt;i index&gt;CDATA&lt;/i&gt;...&lt;/attr&gt;&lt;/attrs&gt;. The table is
        /// created by the first SetAttribute or a full read; until then the lookups give empty,
        /// zero or null.
        /// </summary>
        public class XmlGroupAttributesData : IXmlSerializableEx
        {
            protected bool _OnlyGeneralAttributesRead;
            protected string _BPMNDescription;
            protected string _BPMNName;
            protected string _OriginalId;
            private DataTable _AttrsList;
            public XmlGroupAttributesData()
            {
                _AttrsList =null;
                OnlyGeneralAttributesRead = false;
            }

            public bool OnlyGeneralAttributesRead
            {
                get { return _OnlyGeneralAttributesRead; }
                set { _OnlyGeneralAttributesRead = value; }
            }
            public string BPMNDescription
            {
                get { return _BPMNDescription; }
                set { if (value != null) _BPMNDescription = value; else _BPMNDescription = string.Empty; }
            }
            public string BPMNName
            {
                get { return _BPMNName; }
                set { if (value != null) _BPMNName = value; else _BPMNName = string.Empty; }

            }
            public string OriginalId
            {
                get { return _OriginalId; }
                set { if (value != null) _OriginalId = value; else _OriginalId = string.Empty; }
            }
            /// <summary>
            /// Inserts or updates by (id, index). An existing pair gets only its value replaced and
            /// keeps the name and type it was first given.
            /// </summary>
            public void SetAttribute(string attrId, string attrName, int index, string avalue, string type)
            {
                if (_AttrsList == null)
                    this.InitTable();

                // The filter text is built from the id, so ids are matched as exact strings.
                DataRow[] vals = _AttrsList.Select("Id='" +attrId + "' AND Index=" + index);
                if (vals.Length > 0)
                {
                    vals[0][AttributesHelper.UCP_VALUE] = avalue;
                    return;
                }
                DataRow dr = _AttrsList.NewRow();
                dr[AttributesHelper.UCP_ID] = attrId;
                dr[AttributesHelper.UCP_NAME] = attrName;
                dr["Index"] = index;
                dr[AttributesHelper.UCP_TYPE] = type;
                dr[AttributesHelper.UCP_VALUE] = avalue;
                _AttrsList.Rows.Add(dr);
            }
            void InitTable()
            {
                _AttrsList = new DataTable();
                _AttrsList.Columns.Add(AttributesHelper.UCP_ID);
                _AttrsList.Columns.Add(AttributesHelper.UCP_NAME);
                _AttrsList.Columns.Add("Index", typeof(int));
                _AttrsList.Columns.Add(AttributesHelper.UCP_VALUE);
                _AttrsList.Columns.Add(AttributesHelper.UCP_TYPE);
            }
            /// <summary>
            /// Value stored at the given index, or empty.
            /// </summary>
            public string GetAttributeValue(string id,int index)
            {
                if (_AttrsList != null)
                {
                    DataRow[] vals =_AttrsList.Select("Id='" + id + "' AND Index=" + index);
                    if (vals.Length > 0)
                    {
                        return vals[0][AttributesHelper.UCP_VALUE].ToString();
                    }
                }
                return string.Empty;
            }
            /// <summary>
            /// Type of the first row found for the id, or empty.
            /// </summary>
            public string GetAttributeType(string id)
            {
                if (_AttrsList != null)
                {
                    DataRow[] vals = _AttrsList.Select("Id='" + id + "'");
                    if (vals.Length > 0)
                    {
                        return vals[0][AttributesHelper.UCP_TYPE].ToString();
                    }
                }
                return string.Empty;
            }
            /// <summary>
            /// Value with the lowest index for the id, or empty.
            /// </summary>
            public string GetAttributeValue(string id)
            {
                if (_AttrsList != null)
                {
                    DataRow[] vals = _AttrsList.Select("Id='" + id + "'", "Index ASC");
                    if (vals.Length > 0)
                    {
                        return vals[0][AttributesHelper.UCP_VALUE].ToString();
                    }
                }
                return string.Empty;
            }

            /// <summary>
            /// All rows for the id, in table order; null before the table exists.
            /// </summary>
            public DataRow[] GetAttributeVals(string attId)
            {
                if (_AttrsList != null)
                {
                    return _AttrsList.Select("Id='" + attId + "'");
                }
                return null;
            }
            /// <summary>
            /// Number of stored values for the id, counted with DataTable.Compute; 0 before the
            /// table exists.
            /// </summary>
            public int GetAttributeCount(string attId)
            {
                if (_AttrsList != null)
                {
                    object oCount = _AttrsList.Compute("COUNT(Id)", "Id='" + attId + "'");
                    if (oCount != null && oCount != DBNull.Value)
                        return (int)oCount;
                }
                return 0;
            }

            /// <summary>
            /// Groups values by attribute. The view is sorted by id, then index; an attr element
            /// opens each time the id changes, closing the previous one, and the last is closed
            /// after the loop. Example: rows (A,0), (A,1), (B,0) give two attr elements with two
            /// and one i children.
            /// </summary>
            public void WriteXml(XmlWriter writer)
            {
                writer.WriteStartElement("attrs");

                writer.WriteAttributeString(PropBPMNName, this.BPMNName);
                writer.WriteAttributeString(PropBPMNDescription, this.BPMNDescription);
                writer.WriteAttributeString("originalId", this.OriginalId);

                if (this._AttrsList != null)
                {
                    _AttrsList.DefaultView.Sort = AttributesHelper.UCP_ID + " ASC, Index ASC";
                    string currid = string.Empty;
                    string currname = string.Empty;
                    string currtype = string.Empty;
                    // Set once the first attr element is open, so each later id change first
                    // closes the previous element.
                    bool firstElement = false; 
                    if (_AttrsList.DefaultView.Count > 0)
                    {

                        foreach (DataRowView drv in _AttrsList.DefaultView)
                        {
                            if (currid != drv[AttributesHelper.UCP_ID].ToString())
                            {
                                if (!firstElement)
                                {
                                    firstElement = true;
                                }
                                else
                                {
                                    writer.WriteEndElement();
                                }
                                currid = drv[AttributesHelper.UCP_ID].ToString();
                                currname = drv[AttributesHelper.UCP_NAME].ToString();
                                currtype = drv[AttributesHelper.UCP_TYPE].ToString();
                                writer.WriteStartElement("attr");
                                writer.WriteAttributeString("id", currid);
                                writer.WriteAttributeString("name", currname);
                                writer.WriteAttributeString("type", currtype);
                            }
                            writer.WriteStartElement("i");
                            writer.WriteAttributeString("index", drv["Index"].ToString());
                            writer.WriteCData(drv[AttributesHelper.UCP_VALUE].ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }

            public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

            /// <summary>
            /// Reads the root attributes first. In light mode it returns before creating the table,
            /// so only BPMN name, description and original id are available. Otherwise each attr
            /// element with a non-empty id adds its i children through SetAttribute, and a missing
            /// or invalid index becomes 0.
            /// </summary>
            public void ReadXml(System.Xml.XmlReader reader)
            {
                XmlNodeType nType = reader.MoveToContent();
                if (nType == XmlNodeType.Element && reader.Name == "attrs") // DataType first element name in xml
                {
                    while (reader.MoveToNextAttribute())
                    {
                        switch (reader.Name)
                        {
                            case AttributesHelper.PropBPMNName:
                                BPMNName = reader.Value;
                                break;
                            case AttributesHelper.PropBPMNDescription:
                                BPMNDescription = reader.Value;
                                break;
                            case "originalId":
                                OriginalId = reader.Value;
                                break;
                        }
                    }

                    // Moves back from the last attribute to the root element, so reading can
                    // continue into its children.
                    reader.MoveToElement();
                    if (this.OnlyGeneralAttributesRead)
                        return;
                    // A full read starts from a new table, dropping values set before the read.
                    this.InitTable();
                    // This loop below is used to read value of nested elements (<EL>value</EL>)
                    while (reader.ReadState == System.Xml.ReadState.Interactive)
                    {
                        while (reader.ReadState == System.Xml.ReadState.Interactive && reader.NodeType != XmlNodeType.Element)
                            reader.Read();
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "attr":
                                    string id=string.Empty;
                                    string type=string.Empty;
                                    string name=string.Empty;
                                    while (reader.MoveToNextAttribute())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "id":
                                                id = reader.Value;
                                                break;
                                            case "name":
                                                name = reader.Value;
                                                break;

                                            case "type":
                                                type = reader.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    // An attr without an id is skipped by reading past its start
                                    // tag; the outer loop then meets its i children and ignores
                                    // them.
                                    if (id.Length == 0)
                                    {
                                        reader.Read();
                                        continue;
                                    }
                                    reader.MoveToElement();
                                    reader.Read();
                                    while (reader.ReadState == System.Xml.ReadState.Interactive)
                                    {
                                        // The inner loop stops at the closing attr tag.
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "attr")
                                            break;
                                        if (reader.Name == "i")
                                        {
                                            int index = 0;

                                            while (reader.MoveToNextAttribute())
                                            {
                                                if (reader.Name == "index")
                                                {
                                                    try
                                                    {
                                                        index = int.Parse(reader.Value);
                                                    }
                                                    catch { }
                                                }
                                            }
                                            reader.MoveToElement();

                                            // As in ParamData, only a CDATA child replaces the
                                            // element's empty value.
                                            string val = reader.Value;
                                            reader.Read();
                                            if (reader.NodeType == XmlNodeType.CDATA)
                                            {
                                                val = reader.Value;
                                            }
                                            this.SetAttribute(id, name, index, val, type);
                                            reader.Read();
                                        }

                                        reader.Read();
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        reader.Read();
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
