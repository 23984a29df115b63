using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.MappingUI;
using TelveBex.Partner.Import;
using TelveBex.Reporting.HTML;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Shapes
{
    /// <summary>
    /// Maps the nodes and connections of a process through a mapping file (TextMapping and
    /// ShapeMapping sections of Shape elements). On export each element gets the target shape of
    /// the mapping that matches its Visio shape, colour, font and text; on import each element
    /// gets the Visio shape and stencil of a mapping of its target shape. The vendor classes
    /// derive from it.
    /// </summary>
    public class ShapeBase
    {
        #region Private Members

        private const string LANG_DEFAULT = "1033";

        // Attributes of the Shape elements of a mapping file, as the mapping form writes them.
        private const string MAP_ID = "id";
        private const string MAP_VISIO_NAME = "VisioName";
        private const string MAP_STENCIL = "Stencil";
        private const string MAP_TARGET_ID = "TargetShapeID";
        private const string MAP_SHAPE_COLOR = "ShapeColor";
        private const string MAP_REGEX = "RegEx";
        private const string MAP_REGEX_OPTIONS = "RegExOptions";
        private const string MAP_FONT_NAME = "FontName";
        private const string MAP_FONT_STYLE = "FontStyle";
        private const string MAP_FONT_SIZE = "FontSize";
        private const string MAP_FONT_COLOR = "FontColor";
        private const string MAP_SHOULD_EXPORT = "ShouldExport";
        private const string MAP_SHOULD_APPLY = "ShouldApply";
        private const string MAP_IS_REFERENCE = "IsReference";
        private const string MAP_IS_ACTIVITY = "IsActivity";
        private const string MAP_OUTPUT_DEFAULT = "OutputDefault";
        private const string MAP_INPUT_DEFAULT = "InputVisioDefualt";
        private const string MAP_USED_AS_DEFAULT = "UsedAsDefault";

        /// <summary>
        /// Texts of the shapes being edited, keyed by page and shape ID, kept from the start of a
        /// text edit until its end.
        /// </summary>
        private static Hashtable _htShapeOldText = new Hashtable();

        private DataMapping _ImportMapping = null;
        private EditType _EditType = EditType.Export;
        private bool _CreateValidationMappingReport = false;
        private HtmlValidationShapeReport _ValidationMappingReport = null;

        /// <summary>
        /// Set when the user chose "use defaults" in the mapping choice dialog: later choices in
        /// the same run take the default mapping without asking.
        /// </summary>
        private bool _UseDefaults = false;

        #endregion

        #region Protected Members

        protected Structure structure;
        protected VendorContext VendorContext = new VendorContext();

        #endregion

        #region Constructors

        public ShapeBase(Structure structure)
        {
            this.structure = structure;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The mapping read on import. Export uses the current vendor's mapping.
        /// </summary>
        public DataMapping ImportMapping
        {
            get { return _ImportMapping; }
            set { _ImportMapping = value; }
        }

        /// <summary>
        /// Export maps drawing shapes to target shapes; Import maps target shapes to drawing
        /// shapes.
        /// </summary>
        public EditType EditType
        {
            get { return _EditType; }
            set { _EditType = value; }
        }

        /// <summary>
        /// When set, preProcess records every mapping it finds in ValidationMappingReport and
        /// returns false if an element has no mapping.
        /// </summary>
        public bool CreateValidationMappingReport
        {
            get { return _CreateValidationMappingReport; }
            set { _CreateValidationMappingReport = value; }
        }

        public HtmlValidationShapeReport ValidationMappingReport
        {
            get { return _ValidationMappingReport; }
            set { _ValidationMappingReport = value; }
        }

        #endregion

        #region Export

        /// <summary>
        /// Maps every node and connection of the process that has no target yet. An element
        /// without a mapping is not exported and is reported as unknown, unless unknown shapes
        /// are converted to the vendor's activity. Returns false when no mapping file could be
        /// loaded, and also, for a validation report, when an element has no mapping.
        /// </summary>
        public virtual bool preProcess(XmlElement processElement)
        {
            bool bAllMapped = true;

            try
            {
                if (_CreateValidationMappingReport && _ValidationMappingReport == null)
                {
                    _ValidationMappingReport = new HtmlValidationShapeReport();
                }

                DataMapping mapping = CreateMenu.Global.DataMapping;
                if (mapping == null)
                {
                    // The next access tries to load the mapping again.
                    CreateMenu.Global.ResetDataMappingInitialized();
                    if (structure.exportReport != null)
                    {
                        structure.exportReport.MappingFileIsMissing = true;
                    }
                    return false;
                }

                foreach (XmlElement nodeElement in structure.getNodes(processElement))
                {
                    if (!mapOutputElement(nodeElement, false, mapping))
                    {
                        bAllMapped = false;
                    }
                }

                foreach (XmlElement edgeElement in structure.getEdgesList(processElement))
                {
                    if (!mapOutputElement(edgeElement, true, mapping))
                    {
                        bAllMapped = false;
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }

            return (!_CreateValidationMappingReport || bAllMapped);
        }

        /// <summary>
        /// Replaces the splits and joins of the process by the mapped split and join shapes.
        /// </summary>
        public virtual void transformSplits(XmlElement processElement, Structure structure, string splitMappedName, string joinMappedName)
        {
            structure.transformSplits(processElement, splitMappedName, joinMappedName);
        }

        /// <summary>
        /// A vendor without a join shape cannot merge several connections into one step, so
        /// transformSplits leaves such merges as they are. When the process may be replaced, such
        /// a step (an activity that is no split or join) with more than one incoming connection is
        /// repeated once for each further incoming connection: each copy takes one of them and a
        /// copy of every outgoing connection, and is numbered by its node count.
        /// </summary>
        public virtual void multiplicateInputStatusNodes(XmlElement processElement, Structure structure)
        {
            try
            {
                if (!VendorContext.CK_ExportReplaceProcess.BooleanValue || VendorContext.JoinNodeID.Length > 0)
                {
                    return;
                }

                // The node list is copied first, because copies are added to the process.
                ArrayList nodes = new ArrayList();
                foreach (XmlElement nodeElement in structure.getNodes(processElement, true))
                {
                    nodes.Add(nodeElement);
                }

                foreach (XmlElement nodeElement in nodes)
                {
                    if (!structure.getNodeIsActivity(nodeElement) || structure.getNodeIsJoinSplit(nodeElement))
                    {
                        continue;
                    }

                    ArrayList inputEdges = new ArrayList();
                    ArrayList outputEdges = new ArrayList();
                    foreach (XmlElement edgeElement in structure.getEdges(nodeElement, true))
                    {
                        if (structure.isOutputEdge(nodeElement, edgeElement))
                        {
                            outputEdges.Add(edgeElement);
                        }
                        else
                        {
                            inputEdges.Add(edgeElement);
                        }
                    }

                    // The first incoming connection stays with the node itself.
                    for (int i = 1; i < inputEdges.Count; i++)
                    {
                        XmlElement inputEdge = (XmlElement)inputEdges[i];
                        XmlElement copyNode = structure.createAndAddNodeElement(processElement, nodeElement);
                        structure.setNodeCount(copyNode, i);

                        XmlElement newInput = structure.createEdge(inputEdge);
                        structure.setEdgeToNodeID(newInput, structure.getNodeID(copyNode));
                        structure.addEdgeElement(processElement, newInput);
                        structure.removeEdge(inputEdge);

                        foreach (XmlElement outputEdge in outputEdges)
                        {
                            XmlElement newOutput = structure.createEdge(outputEdge);
                            structure.setEdgeFromNodeID(newOutput, structure.getNodeID(copyNode));
                            structure.addEdgeElement(processElement, newOutput);
                        }

                        if (structure.exportReport != null)
                        {
                            structure.exportReport.AddNodeAdded(structure.getNodeName(copyNode), structure.getNodeUniqueName(copyNode),
                                enumMessageSeverity.Warning, GUILanguage.Instance.GetMessageString("msgNodeInputCopy"));
                            structure.exportReport.TotalShapes += 1;
                            structure.exportReport.TotalShapesFixed += 1;
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }

        /// <summary>
        /// Completes the mapping of the elements added to the process after preProcess: an
        /// exported element that has a target but no target name gets the name of its target
        /// shape.
        /// </summary>
        public virtual bool postProcess(XmlElement processElement)
        {
            try
            {
                ArrayList elements = new ArrayList();
                foreach (XmlElement nodeElement in structure.getNodes(processElement, true))
                {
                    elements.Add(nodeElement);
                }
                foreach (XmlElement edgeElement in structure.getEdgesList(processElement, true))
                {
                    elements.Add(edgeElement);
                }

                foreach (XmlElement element in elements)
                {
                    string mappedId = structure.getNodeMappedId(element);
                    if (mappedId.Length > 0 && structure.getNodeMappedName(element).Length == 0)
                    {
                        structure.setNodeMappedName(element, CreateMenu.Global.DataShapesDoc.GetShapeName(mappedId, LANG_DEFAULT));
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }

            return true;
        }

        /// <summary>
        /// Maps one exported element. Returns false when no mapping gives it a target.
        /// </summary>
        private bool mapOutputElement(XmlElement element, bool isEdge, DataMapping mapping)
        {
            // A target set before (while the shapes were read, or on an element the export added
            // itself) is kept; it is looked up again only for the validation report.
            if (structure.getNodeMappedId(element).Length > 0 && _ValidationMappingReport == null)
            {
                return true;
            }

            bool bMapColor, bMapPattern, bMapFont, bTextMapping;
            XmlNode mapNode = findOutputMapping(element, isEdge, mapping, out bMapColor, out bMapPattern, out bMapFont, out bTextMapping);

            if (mapNode != null)
            {
                string targetID = XmlHelper.getAttributeValue(mapNode, MAP_TARGET_ID, string.Empty);

                if (structure.getNodeMappedId(element).Length == 0)
                {
                    applyOutputMapping(element, isEdge, mapNode, targetID);
                }

                if (_ValidationMappingReport != null)
                {
                    string sTargetName = (targetID.Length > 0) ? CreateMenu.Global.DataShapesDoc.GetShapeName(targetID, LANG_DEFAULT) : string.Empty;
                    if (bTextMapping)
                    {
                        _ValidationMappingReport.AddTextMapping(structure.getNodePage(element), structure.getNodeName(element),
                            structure.getNodeOriginalName(element), sTargetName);
                    }
                    else
                    {
                        _ValidationMappingReport.AddShapeMapping(structure.getNodePage(element), structure.getNodeName(element),
                            structure.getNodeOriginalName(element), sTargetName, bMapColor, bMapPattern, bMapFont);
                    }
                }
                return true;
            }

            if (structure.getNodeMappedId(element).Length > 0)
            {
                return true;
            }

            HtmlExportReport exportReport = structure.exportReport;

            if (!isEdge && VendorContext.CK_ExportUnknownToTask.BooleanValue && VendorContext.ActivityNodeID.Length > 0)
            {
                // Unknown shapes become the vendor's activity.
                applyOutputTarget(element, VendorContext.ActivityNodeID, true, false, true);
                if (exportReport != null)
                {
                    exportReport.TotalShapesFixed++;
                    exportReport.AddUnknown(structure.getNodeShape(element), structure.getNodeOriginalName(element),
                        GUILanguage.Instance.GetMessageString("msgExpConvertUnknown"));
                }
                return true;
            }

            structure.setNodeShouldExport(element, false);
            if (exportReport != null)
            {
                if (isEdge)
                {
                    exportReport.TotalConnectionsFailed++;
                }
                else
                {
                    exportReport.TotalShapesFailed++;
                }
                exportReport.AddUnknown(structure.getNodeShape(element), structure.getNodeOriginalName(element),
                    enumMessageSeverity.Error, GUILanguage.Instance.GetMessageString("msgMapNotFound"));
            }
            return false;
        }

        /// <summary>
        /// Gives the element the target of the mapping, in the same way as the shapes are mapped
        /// while they are read from the drawing.
        /// </summary>
        private void applyOutputMapping(XmlElement element, bool isEdge, XmlNode mapNode, string targetID)
        {
            bool bExport = XmlHelper.getAttributeValue(mapNode, MAP_SHOULD_EXPORT, false) || XmlHelper.getAttributeValue(mapNode, MAP_SHOULD_APPLY, false);
            bool bReference = !isEdge && XmlHelper.getAttributeValue(mapNode, MAP_IS_REFERENCE, false);
            bool bActivity = !isEdge && XmlHelper.getAttributeValue(mapNode, MAP_IS_ACTIVITY, true);

            applyOutputTarget(element, targetID, bExport, bReference, bActivity);
        }

        private void applyOutputTarget(XmlElement element, string targetID, bool bExport, bool bReference, bool bActivity)
        {
            XmlNode shapeNode = (targetID.Length > 0) ? CreateMenu.Global.DataShapesDoc.GetShapeNode(targetID) : null;

            structure.setNodeMappedId(element, targetID);
            structure.setNodeMappedName(element, XmlHelper.getAttributeValue(shapeNode, "name", ""));
            // Only a mapping to a named target shape is exported.
            structure.setNodeShouldExport(element, bExport && structure.getNodeMappedName(element).Length > 0);
            structure.setNodeIsReference(element, bReference);
            structure.setNodeIsActivity(element, bActivity);
            structure.setNodeIsJoinSplit(element, XmlHelper.getAttributeValue(shapeNode, "AllowMIMO", false));
        }

        #endregion

        #region Import

        /// <summary>
        /// Gives each node and connection of an imported process the Visio shape and stencil of a
        /// mapping of its target shape. Elements for which the file named a master and stencil
        /// keep them.
        /// </summary>
        public virtual void preInputProcess(XmlElement processElement, FileImportBase importer)
        {
            try
            {
                ArrayList elements = new ArrayList();
                foreach (XmlElement nodeElement in structure.getNodes(processElement))
                {
                    elements.Add(nodeElement);
                }
                foreach (XmlElement edgeElement in structure.getEdgesList(processElement))
                {
                    elements.Add(edgeElement);
                }

                foreach (XmlElement element in elements)
                {
                    if (structure.getNodeStencil(element).Length > 0 && structure.getNodeShape(element).Length > 0)
                    {
                        continue;
                    }

                    XmlNode mapNode = findInputMapping(element, _ImportMapping);
                    if (mapNode != null)
                    {
                        string sVisioName = XmlHelper.getAttributeValue(mapNode, MAP_VISIO_NAME, string.Empty);
                        string sStencil = XmlHelper.getAttributeValue(mapNode, MAP_STENCIL, string.Empty);
                        if (sVisioName.Length > 0 && sStencil.Length > 0)
                        {
                            structure.setNodeShape(element, sVisioName);
                            structure.setNodeStencil(element, sStencil);
                        }
                    }
                }
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }

        #endregion

        #region Mapping Lookup

        /// <summary>
        /// Finds the mapping of an element in the current vendor's mapping. See the overload.
        /// </summary>
        public bool GetShapeTransformNode(XmlElement nodeElement, out string mappingID, out string targetID)
        {
            return GetShapeTransformNode(nodeElement, out mappingID, out targetID, CreateMenu.Global.DataMapping);
        }

        /// <summary>
        /// Finds the mapping of an element: on export by its Visio shape, colour, font and text,
        /// on import by its target shape. mappingID is the id of the mapping found and targetID
        /// its target shape. Returns false when there is none.
        /// </summary>
        public bool GetShapeTransformNode(XmlElement nodeElement, out string mappingID, out string targetID, DataMapping mapping)
        {
            mappingID = string.Empty;
            targetID = string.Empty;

            try
            {
                XmlNode mapNode;
                if (_EditType == EditType.Import)
                {
                    mapNode = findInputMapping(nodeElement, mapping);
                }
                else
                {
                    bool bMapColor, bMapPattern, bMapFont, bTextMapping;
                    mapNode = findOutputMapping(nodeElement, nodeElement.Name.Equals("edge"), mapping,
                        out bMapColor, out bMapPattern, out bMapFont, out bTextMapping);
                }

                if (mapNode == null)
                {
                    return false;
                }

                mappingID = XmlHelper.getAttributeValue(mapNode, MAP_ID, string.Empty);
                targetID = XmlHelper.getAttributeValue(mapNode, MAP_TARGET_ID, string.Empty);
                return true;
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                VelteviaException err = new VelteviaException(ex);
                err.ProcessError();
                throw err;
            }
        }

        /// <summary>
        /// A text mapping whose pattern matches the text of a node comes first. Otherwise the
        /// shape mappings of the element's Visio shape are matched on colour, font and pattern,
        /// and the most specific ones are kept; when none matches, the default mapping of the
        /// shape's colour and font is used. The flags tell which criteria the mapping found had.
        /// </summary>
        private XmlNode findOutputMapping(XmlElement element, bool isEdge, DataMapping mapping,
            out bool bMapColor, out bool bMapPattern, out bool bMapFont, out bool bTextMapping)
        {
            bMapColor = bMapPattern = bMapFont = bTextMapping = false;

            if (mapping == null)
            {
                return null;
            }

            string sText = structure.getNodeOriginalName(element);

            if (!isEdge && VendorContext.EnableTextMapping)
            {
                ArrayList textCandidates = new ArrayList();
                XmlNodeList textMappings = mapping.GetTextMappings();
                if (textMappings != null)
                {
                    foreach (XmlNode textNode in textMappings)
                    {
                        RegExHelper textRegex = getRegExHelper(textNode);
                        if (XmlHelper.getAttributeValue(textNode, MAP_SHOULD_APPLY, false)
                            && textRegex.regexObj != null && textRegex.regexObj.IsMatch(sText))
                        {
                            textCandidates.Add(textNode);
                        }
                    }
                }

                if (textCandidates.Count > 0)
                {
                    bTextMapping = true;
                    return chooseMapping(textCandidates, MAP_OUTPUT_DEFAULT, sText, (int)EditTypes.editTexts);
                }
            }

            string sVisioName = Utilities.remove_VisioIDNumber_from_ShapeName(structure.getNodeShape(element));
            if (sVisioName.Length == 0)
            {
                return null;
            }

            XmlNodeList shapeMappings = mapping.GetShapeMappings(sVisioName);
            if (shapeMappings == null)
            {
                return null;
            }

            ArrayList candidates = new ArrayList();
            ArrayList defaults = new ArrayList();
            int iBestCount = -1;
            foreach (XmlNode mapNode in shapeMappings)
            {
                bool bHasColor, bHasFont, bHasPattern;
                if (!matchColor(element, mapNode, out bHasColor) || !matchFont(element, mapNode, out bHasFont))
                {
                    continue;
                }

                RegExHelper shapeRegex = getRegExHelper(mapNode);
                bHasPattern = (shapeRegex.regexObj != null);
                if (bHasPattern && !shapeRegex.regexObj.IsMatch(sText))
                {
                    // A mapping of the same colour and font whose pattern does not match is still
                    // the fallback when it is the default one.
                    if (XmlHelper.getAttributeValue(mapNode, MAP_OUTPUT_DEFAULT, false))
                    {
                        defaults.Add(mapNode);
                    }
                    continue;
                }

                int iCount = (bHasColor ? 1 : 0) + (bHasFont ? 1 : 0) + (bHasPattern ? 1 : 0);
                if (iCount > iBestCount)
                {
                    candidates.Clear();
                    iBestCount = iCount;
                }
                if (iCount == iBestCount)
                {
                    candidates.Add(mapNode);
                }
            }

            if (candidates.Count == 0)
            {
                candidates = defaults;
            }

            // An element that has its target already takes a mapping to that target.
            candidates = narrowCandidates(candidates, MAP_TARGET_ID, structure.getNodeMappedId(element));
            XmlNode chosen = chooseMapping(candidates, MAP_OUTPUT_DEFAULT, sText, (int)EditTypes.editShapes);
            if (chosen != null)
            {
                bool bHas;
                bMapColor = matchColor(element, chosen, out bHas) && bHas;
                bMapFont = matchFont(element, chosen, out bHas) && bHas;
                RegExHelper chosenRegex = getRegExHelper(chosen);
                bMapPattern = chosenRegex.regexObj != null && chosenRegex.regexObj.IsMatch(sText);
            }
            return chosen;
        }

        /// <summary>
        /// The shape mappings whose target is the element's target shape.
        /// </summary>
        private XmlNode findInputMapping(XmlElement element, DataMapping mapping)
        {
            // An importer that names the target shape only gives its id through the shapes file.
            string sTargetID = structure.getNodeMappedId(element);
            if (sTargetID.Length == 0 && structure.getNodeMappedName(element).Length > 0)
            {
                sTargetID = CreateMenu.Global.DataShapesDoc.GetShapeIDCL(structure.getNodeMappedName(element));
            }
            if (mapping == null || sTargetID.Length == 0)
            {
                return null;
            }

            XmlNodeList targetMappings = mapping.GetTargetMappings(sTargetID);
            if (targetMappings == null)
            {
                return null;
            }

            ArrayList candidates = new ArrayList();
            foreach (XmlNode mapNode in targetMappings)
            {
                candidates.Add(mapNode);
            }
            // An element that has its Visio shape already takes a mapping to that shape.
            candidates = narrowCandidates(candidates, MAP_VISIO_NAME, structure.getNodeShape(element));
            return chooseMapping(candidates, MAP_INPUT_DEFAULT, structure.getNodeOriginalName(element), (int)EditTypes.editShapes);
        }

        /// <summary>
        /// The candidates whose attribute has the given value, or all of them when none has.
        /// </summary>
        private static ArrayList narrowCandidates(ArrayList candidates, string attribute, string value)
        {
            if (value.Length == 0)
            {
                return candidates;
            }

            ArrayList narrowed = new ArrayList();
            foreach (XmlNode mapNode in candidates)
            {
                if (value.Equals(XmlHelper.getAttributeValue(mapNode, attribute, string.Empty)))
                {
                    narrowed.Add(mapNode);
                }
            }
            return (narrowed.Count > 0) ? narrowed : candidates;
        }

        /// <summary>
        /// Picks one of several mappings. One the user marked as default before is taken. With
        /// the "use mapping defaults" option the default one of the mapping file is taken;
        /// otherwise the user chooses, and may mark the choice as default or take the defaults
        /// from then on. Without a choice the default or the first one is taken.
        /// </summary>
        private XmlNode chooseMapping(ArrayList candidates, string defaultAttribute, string shapeText, int loadType)
        {
            if (candidates.Count == 0)
            {
                return null;
            }
            if (candidates.Count == 1)
            {
                return (XmlNode)candidates[0];
            }

            XmlNode defaultNode = null;
            foreach (XmlNode mapNode in candidates)
            {
                if (XmlHelper.getAttributeValue(mapNode, MAP_USED_AS_DEFAULT, false))
                {
                    return mapNode;
                }
                if (defaultNode == null && XmlHelper.getAttributeValue(mapNode, defaultAttribute, false))
                {
                    defaultNode = mapNode;
                }
            }

            bool bUseDefaults = _UseDefaults || ((_EditType == EditType.Import) ?
                VendorContext.CK_ImportUseMappingDefaults.BooleanValue : VendorContext.CK_ExportUseMappingDefaults.BooleanValue);

            if (defaultNode != null && bUseDefaults)
            {
                return defaultNode;
            }

            if (!_UseDefaults)
            {
                frmDefaultMapping defmapfrm = new frmDefaultMapping(_EditType != EditType.Import);
                defmapfrm.EdiType = _EditType;
                defmapfrm.TargetShapes = CreateMenu.Global.DataShapesDoc;
                defmapfrm.LoadType = loadType;
                defmapfrm.VisioShapes = candidates;
                defmapfrm.ShapeText = shapeText;
                defmapfrm.ShowUseDefaults(true);
                defmapfrm.ShowDialog();

                _UseDefaults = defmapfrm.UseDefaults;
                if (defmapfrm.CurrentRow >= 0 && defmapfrm.CurrentRow < candidates.Count)
                {
                    XmlNode chosen = (XmlNode)candidates[defmapfrm.CurrentRow];
                    if (defmapfrm.UseAsDefault)
                    {
                        XmlHelper.setAttributeValue(chosen, MAP_USED_AS_DEFAULT, true);
                    }
                    return chosen;
                }
            }

            return (defaultNode != null) ? defaultNode : (XmlNode)candidates[0];
        }

        /// <summary>
        /// A mapping without a colour matches every element. The colour is stored as an ARGB
        /// number; 0 means none.
        /// </summary>
        private bool matchColor(XmlElement element, XmlNode mapNode, out bool bHasColor)
        {
            int iColor = XmlHelper.getAttributeValue(mapNode, MAP_SHAPE_COLOR, 0);
            bHasColor = (iColor != 0);
            return !bHasColor || structure.getNodeFillForeground(element).ToArgb() == iColor;
        }

        /// <summary>
        /// A mapping without a font name matches every element. Otherwise the font name and each
        /// of style, size and colour that the mapping gives must be the element's.
        /// </summary>
        private bool matchFont(XmlElement element, XmlNode mapNode, out bool bHasFont)
        {
            string sFontName = XmlHelper.getAttributeValue(mapNode, MAP_FONT_NAME, string.Empty);
            bHasFont = (sFontName.Length > 0);
            if (!bHasFont)
            {
                return true;
            }

            if (!sFontName.Equals(structure.getNodeFontName(element), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string sFontStyle = XmlHelper.getAttributeValue(mapNode, MAP_FONT_STYLE, string.Empty);
            if (sFontStyle.Length > 0 && structure.fromFontToVisioStyle(sFontStyle) != structure.fromFontToVisioStyle(structure.getNodeFontStyle(element)))
            {
                return false;
            }

            double dMapSize = XmlHelper.getAttributeValue(mapNode, MAP_FONT_SIZE, 0d);
            if (dMapSize > 0)
            {
                double dSize;
                if (!Double.TryParse(structure.getNodeFontSize(element), out dSize) || Math.Round(dSize) != Math.Round(dMapSize))
                {
                    return false;
                }
            }

            string sFontColor = XmlHelper.getAttributeValue(mapNode, MAP_FONT_COLOR, string.Empty);
            return sFontColor.Length == 0 || sFontColor.Equals(structure.getNodeFontColor(element), StringComparison.OrdinalIgnoreCase);
        }

        private static RegExHelper getRegExHelper(XmlNode mapNode)
        {
            string sPattern = XmlHelper.getAttributeValue(mapNode, MAP_REGEX, string.Empty);
            if (sPattern.Length == 0)
            {
                return new RegExHelper(mapNode);
            }
            return new RegExHelper(mapNode, new Regex(sPattern, (RegexOptions)XmlHelper.getAttributeValue(mapNode, MAP_REGEX_OPTIONS, 0)));
        }

        #endregion

        #region Connections

        /// <summary>
        /// A link is horizontal when its ends are further apart across than up and down.
        /// </summary>
        public static bool HorizontalLink(int fromX, int fromY, int toX, int toY)
        {
            return Math.Abs(toX - fromX) > Math.Abs(toY - fromY);
        }

        /// <summary>
        /// Compares the top-left corners of the connection's two nodes.
        /// </summary>
        public static bool HorizontalLink(XmlElement edgeElement, Structure structure)
        {
            XmlElement fromNode = structure.getEdgeFromNode(edgeElement);
            XmlElement toNode = structure.getEdgeToNode(edgeElement);
            return HorizontalLink(structure.getNodeXPixelCornerPos(fromNode), structure.getNodeYPixelCornerPos(fromNode),
                structure.getNodeXPixelCornerPos(toNode), structure.getNodeYPixelCornerPos(toNode));
        }

        #endregion

        #region Shape Text Cache

        private static string getShapeCacheKey(Microsoft.Office.Interop.Visio.Shape shape)
        {
            return shape.ContainingPage.ID.ToString() + "/" + shape.ID.ToString();
        }

        /// <summary>
        /// Keeps the text of a shape whose text is about to be edited.
        /// </summary>
        public static void StoreShapeOldTextInCache(Microsoft.Office.Interop.Visio.Shape shape)
        {
            _htShapeOldText[getShapeCacheKey(shape)] = IDSheetShapes.GetShapeText(shape);
        }

        /// <summary>
        /// Returns the text kept for the shape and forgets it, or null when none was kept.
        /// </summary>
        public static string RetriveShapeOldTextFromCache(Microsoft.Office.Interop.Visio.Shape shape)
        {
            string sKey = getShapeCacheKey(shape);
            string sOldText = (string)_htShapeOldText[sKey];
            _htShapeOldText.Remove(sKey);
            return sOldText;
        }

        #endregion
    }
}
