/*
 * Checks BPMN process data held as XML against rules read from a grammar file, and records
 * failures in an HTML validation report. For each process element, and for each nodes/node shape
 * inside it, the grammar gives a list of rule calls. Each call first has its parameters gathered
 * into a params element, with values pulled from the shape, its edges, its containers or its
 * process. The named rule's if/then/else actions are then evaluated over those values, using
 * structures and operators that pass their results along as strings. LoadTestData must run before
 * ProcessValidation, and the report builds up across calls.
 */
using System;
using System.Collections;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Validation.BPMN
{
    public class Validator
    {
		/// <summary>
		/// As an XPath step, "*" selects only the element children of a node, so text, whitespace
		/// and comment nodes are skipped wherever this constant is used.
		/// </summary>
		private const string XML_ALL_NODES              = "*";
		private const string XML_PARAMS                 = "params";
		private const string XML_PARAM                  = "param";
		private const string XML_VALUES                 = "values";
		private const string XML_VAL                    = "val";
		private const string XML_COLLECTION             = "collection";
		private const string XML_PARAM_LIST             = "paramList";
		private const string XML_IF                     = "if";
		private const string XML_THEN                   = "then";
		private const string XML_ELSE                   = "else";
		private const string XML_CONDITION              = "condition";
		private const string XML_CONTAINERS             = "containers";
		private const string XML_CONTAINER              = "container";
		private const string XML_RIGHT_VALUE            = "right_value";
		private const string XML_LEFT_VALUE             = "left_value";
		private const string XML_WHERE                  = "where";
		private const string XML_STRUCTURE              = "structure";
		private const string XML_REF                    = "ref";
		private const string XML_ERR_MSG                = "errMsg";
		private const string XML_IN_LIST                = "in_list";
		private const string ATTR_BPMN_TYPE             = "BPMNType";
        private const string ATTR_MAPPED_NAME           = "mappedname";
		private const string ATTR_MASTER_NAME           = "mastername";
		private const string ATTR_SHAPE                 = "shape";
        private const string ATTR_NAME                  = "name";
		private const string ATTR_TYPE                  = "type";
        private const string ATTR_SRC                   = "src";
		private const string ATTR_SRC_ATTR              = "src_attr";
		private const string ATTR_DIRECTION             = "direction";
        private const string ATTR_ID                    = "id";
        private const string ATT_TO_NODE                = "tonode";
		private const string ATT_FROM_NODE              = "fromnode";
		private const string ATT_TYPE        			= "type";
		private const string ATTR_BOOL_OPERATION        = "bool_operation";
		private const string ATTR_PARAM_ID		        = "paramId";
        private const string ATTR_ACTION			    = "action";
        private const string ATTR_ARRAY_INDEX	    	= "arrayIndex";
		private const string ATTR_PARAM_ATTR            = "paramAttr";
		private const string ATTR_TEXT                  = "text";
		private const string ATTR_STATUS         		= "status";
		private const string ATTR_UNIQUE                = "unique";
        private const string VAL_LIST                   = "list";
		private const string VAL_VAL				    = "val";
		private const string VAL_EDGE				    = "edge";
        private const string VAL_NODE				    = "node";
		private const string VAL_NODES				    = "nodes";
		private const string VAL_CONTAINER			    = "container";
		private const string VAL_PROCESS			    = "process";
		private const string VAL_MAPPEDNAME			    = "mappedname";
		private const string VAL_IN					    = "in";
		private const string VAL_OUT					= "out";
		private const string VAL_SRC_ATTR			    = "val_attr";
		private const string VAL_SRC_NODE			    = "val_node";
		private const string VAL_STRUCTURE			    = "structure";
		private const string VAL_AND				    = "and";
		private const string VAL_OR					    = "or";
		/// <summary>
		/// Splits one stored value into array parts in GetParamElement; with arrayIndex 1, the text
		/// "a~~~b~~~c" yields "b".
		/// </summary>
		private	const string VAL_SEPARATOR              = "~~~";
		/// <summary>
		/// Token in the "msgRuleFailed" message text that is replaced by the name of the failing
		/// rule.
		/// </summary>
		private	const string VAL_RULE_NAME              = "~rule_name~";
		private	const string VAL_VALUES              = "values";
        private const string PLACEHOLDER_VAL            = "~@Val~";
        private const string PLACEHOLDER_VAL1           = "~@Val1~";
        private const string PLACEHOLDER_VAL2           = "~@Val2~";
        private const string PLACEHOLDER_VAL3           = "~@Val3~";

        /// <summary>
        /// Shape type looked up in the grammar to find the rules that run once per process element
        /// rather than once per shape.
        /// </summary>
        private const string TYPE_PROCESS_LEVEL         = "ProcessLevel";

        /// <summary>
        /// Loaded once in the constructor; it supplies the rule list for each shape type and the
        /// rule definitions by name.
        /// </summary>
        private Grammar _oGrammar;
        /// <summary>
        /// Root whose process children are validated. It stays null until LoadTestData runs, and
        /// while it is null ProcessValidation checks nothing and returns true.
        /// </summary>
        private XmlElement _xeTestData;
		/// <summary>
		/// Used by the nodes source of BuildValueList to collect the node set for a shape; the two
		/// public validation methods create their own Structure for process names and extended-data
		/// names.
		/// </summary>
		private Engine.Structure.Structure _oStruct = null;
		private Hashtable _hShapes =  new Hashtable();

		/// <summary>
		/// One report is shared by every validation call on this instance. Nothing in this class
		/// resets its messages or counters, so a second run adds to the results of the first.
		/// </summary>
		private Reporting.HTML.HtmlValidationBPMNReport _oVldReport = new Reporting.HTML.HtmlValidationBPMNReport();
        
		/// <summary>
		/// Exposes the same report instance that the validation methods add their messages and
		/// counters to.
		/// </summary>
		public Reporting.HTML.HtmlValidationBPMNReport HTMLReport
        {
            get { return this._oVldReport; }
        }

        /// <summary>
        /// Loads the grammar from the given file. A failure is traced, or wrapped and processed,
        /// and then rethrown, so construction fails instead of producing a validator without a
        /// grammar.
        /// </summary>
        public Validator(string sGrammarFile)
		{
            try
            {
                _oGrammar = new Grammar(sGrammarFile);
				_oStruct = new Engine.Structure.Structure();
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
		}
		/// <summary>
		/// Only stores the reference. ProcessValidation reads the element later and expects process
		/// children, each holding nodes/node shapes.
		/// </summary>
		public void LoadTestData(XmlElement xeTestData)
        {
            _xeTestData = xeTestData;
        }

		/// <summary>
		/// Runs only the process-level rules, taking the process elements from xnProcesses instead
		/// of the loaded test data. The result is ANDed into the report's IsValid, so a pass never
		/// clears an earlier failure; a null argument returns true and leaves IsValid unchanged.
		/// Any exception stops the remaining processes and is traced or processed, and the method
		/// then returns false instead of letting the exception escape.
		/// </summary>
		public bool CheckProcessRules(XmlNode xnProcesses)
		{
			XmlElement xeRuleSettings, xeRuleCall;
			ShapeSettings oShapeGrammar;
			string sRuleName;
			bool bResult = true;
            Engine.Structure.Structure oStruct = new Engine.Structure.Structure();
            
            if (xnProcesses != null)
            {
                try
                {
                    foreach (XmlNode xnProcess in xnProcesses.SelectNodes(VAL_PROCESS))
                    {
                        // The grammar lookup is repeated for each process. When the grammar
                        // defines no ProcessLevel type, each process is passed over without a
                        // report entry.
                        if ((oShapeGrammar = this._oGrammar.GetShapeSettingsClassByType(TYPE_PROCESS_LEVEL)) != null)
                        {
                            string sProcessID = oStruct.getProcessName((XmlElement)xnProcess);
                            foreach (XmlNode xnRuleCall in ((XmlNode)oShapeGrammar.GetRulesSettingsList()).SelectNodes("rule"))
                            {
                                xeRuleCall = (XmlElement)xnRuleCall;
                                // The rule call element holds the parameter settings, and the
                                // named rule settings hold the if/then/else logic; ProcessRule
                                // needs both.
                                sRuleName = XmlHelper.getAttributeValue(xeRuleCall, ATTR_NAME, string.Empty);
                                xeRuleSettings = this._oGrammar.GetRuleSettingsByName(sRuleName);
                                if (!this.ProcessRule((XmlElement)xnProcess, xeRuleCall, xeRuleSettings))
                                {
                                    string sErrorMsg = string.Empty;
                                    // An errMsg child holds a message key that is translated. When
                                    // errMsg is missing or translates to an empty string, a
                                    // generic message is used instead, with the rule name put in
                                    // place of ~rule_name~.
                                    if (xeRuleCall.SelectSingleNode(XML_ERR_MSG) != null)
                                    {
                                        sErrorMsg = GUILanguage.Instance.GetMessageString(xeRuleCall.SelectSingleNode(XML_ERR_MSG).InnerText);
                                    }
                                    if (sErrorMsg.Length == 0)
                                    {
                                        sErrorMsg = GUILanguage.Instance.GetMessageString("msgRuleFailed").Replace(VAL_RULE_NAME, sRuleName);
                                    }
                                    // Process rule failures carry only the process id; the type
                                    // and display-id columns of the report stay empty.
                                    this._oVldReport.AddErrorMessage(Reporting.HTML.HtmlValidationBPMNReport.enumSections.ProcessRuleFailed, sProcessID, "", "", sErrorMsg, enumMessageSeverity.Error);
                                    this._oVldReport.ProcessRuleFailed++;
                                    bResult = false;
                                }
                            }
                        }
                    }
                }
                catch (VelteviaException e)
                {
                    e.TraceError();
                    bResult = false;
                }
                catch (Exception e)
                {
                    // Unexpected errors are wrapped with a translated error text and the exporter
                    // title, then processed, so they are reported rather than thrown to the
                    // caller.
                    VelteviaException error = new VelteviaException(e, GUILanguage.Instance.GetErrorString(21), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    error.ProcessError();
                    bResult = false;
                }
            }
            this._oVldReport.IsValid &= bResult;
            return bResult;
		}


		/// <summary>
		/// Validates every process in the loaded test data: optional process-level rules first,
		/// then the rules of each shape. Unlike CheckProcessRules, this method assigns IsValid
		/// outright, so calling it after CheckProcessRules replaces the earlier result. Each failed
		/// rule adds one report message and raises a counter, and evaluation continues so that
		/// later failures are listed too. An exception stops the run, leaves later processes and
		/// shapes unchecked, and returns false.
		/// </summary>
		public bool ProcessValidation(bool bCheckProcessRules)
		{
            XmlElement xeShape, xeRule, xeRuleSettings;
			ShapeSettings oGrammarRulesSettings;
			string sName, sType, sShape, sIdName, sMappedName, sOtherName, sRuleName;
			bool bResult = true;
            Engine.Structure.Structure oStruct = new Engine.Structure.Structure();
            
            if (this._xeTestData != null)
            {
                try
                {
                    foreach (XmlNode xnProcess in  this._xeTestData.SelectNodes(VAL_PROCESS))
                    {
                        // This block repeats the CheckProcessRules logic on the loaded data and
                        // reports into the same ProcessRuleFailed section.
                        if(bCheckProcessRules)
                        {
                            if ((oGrammarRulesSettings = this._oGrammar.GetShapeSettingsClassByType(TYPE_PROCESS_LEVEL)) != null)
                            {
                                string sProcessID = oStruct.getProcessName((XmlElement)xnProcess);
                                foreach (XmlNode xnRuleCall in ((XmlNode)oGrammarRulesSettings.GetRulesSettingsList()).SelectNodes("rule"))
                                {
                                    xeRule = (XmlElement)xnRuleCall;
                                    sRuleName = XmlHelper.getAttributeValue(xeRule, ATTR_NAME, string.Empty);
                                    xeRuleSettings = this._oGrammar.GetRuleSettingsByName(sRuleName);
                                    if (!this.ProcessRule((XmlElement)xnProcess, xeRule, xeRuleSettings))
                                    {
                                        string sErrorMsg = string.Empty;
                                        if (xeRule.SelectSingleNode(XML_ERR_MSG) != null)
                                        {
                                            sErrorMsg = GUILanguage.Instance.GetMessageString(xeRule.SelectSingleNode(XML_ERR_MSG).InnerText);
                                        }
                                        if (sErrorMsg.Length == 0)
                                        {
                                            sErrorMsg = GUILanguage.Instance.GetMessageString("msgRuleFailed").Replace(VAL_RULE_NAME, sRuleName);
                                        }
                                        this._oVldReport.AddErrorMessage(Reporting.HTML.HtmlValidationBPMNReport.enumSections.ProcessRuleFailed, sProcessID, "", "", sErrorMsg, enumMessageSeverity.Error);
                                        this._oVldReport.ProcessRuleFailed++;
                                        bResult = false;
                                    }
                                }
                            }
                        }
                        // Only shapes under the process's nodes/node are checked here; edges and
                        // containers are read later, as rule parameters.
                        foreach (XmlNode xnShape in xnProcess.SelectNodes(VAL_NODES  + "/" + VAL_NODE))
                        {
                            xeShape = (XmlElement)xnShape;

                            sType = XmlHelper.getAttributeValue(xeShape, ATTR_BPMN_TYPE, string.Empty);
                            sShape = XmlHelper.getAttributeValue(xeShape, ATTR_SHAPE, string.Empty);
                            sMappedName = XmlHelper.getAttributeValue(xeShape, ATTR_MAPPED_NAME, string.Empty);
                            sOtherName = XmlHelper.getAttributeValue(xeShape, ATTR_MASTER_NAME, string.Empty);
                            sName = XmlHelper.getAttributeValue(xeShape, ATTR_NAME, string.Empty);

                            // The display name falls back in this order: name, shape, mappedname,
                            // mastername. For example, name="" and shape="Task" show "Task".
                            if (sName.Length == 0) sName = sShape;
                            if (sName.Length == 0) sName = sMappedName;
                            if (sName.Length == 0) sName = sOtherName;
                            // The id shown in the report comes from the shape's extended data, or
                            // from its text attribute when that yields an empty string.
                            sIdName = oStruct.getExtendedDataBPMNName(xeShape);
                            if (sIdName.Length == 0)
                            {
                                sIdName = XmlHelper.getAttributeValue(xeShape, ATTR_TEXT, string.Empty);
                            }
                            
                            // The count is taken before the grammar check, so shapes whose type is
                            // unknown are included in NodesChecked.
                            this._oVldReport.NodesChecked++;
                            //Checking if in the Grammar file the type is defined
                            if ((oGrammarRulesSettings = this._oGrammar.GetShapeSettingsClassByType(sType)) == null)
                            {
                                // A type missing from the grammar fails the shape without running
                                // any rule, and continue moves on to the next shape.
                                this._oVldReport.AddErrorMessage(Reporting.HTML.HtmlValidationBPMNReport.enumSections.MissingType, sName, sType, sIdName,  GUILanguage.Instance.GetMessageString("msgNotABPMNObject"), enumMessageSeverity.Error);
                                bResult = false;
                                this._oVldReport.NodesNotInGrammar++;
                                continue;
                            }
                            // Every rule of the type runs even after one fails, so one shape can
                            // add several RuleFailed messages and raise NodesRuleFailed more than
                            // once.
                            foreach (XmlNode xnRuleCall in ((XmlNode)oGrammarRulesSettings.GetRulesSettingsList()).SelectNodes("rule"))
                            {
                                xeRule = (XmlElement)xnRuleCall;
                                sRuleName = XmlHelper.getAttributeValue(xeRule, ATTR_NAME, string.Empty);
                                xeRuleSettings = this._oGrammar.GetRuleSettingsByName(sRuleName);
                                if (!this.ProcessRule(xeShape, xeRule, xeRuleSettings))
                                {
                                    string sErrorMsg = string.Empty;
                                    if (xeRule.SelectSingleNode(XML_ERR_MSG) != null)
                                    {
                                        sErrorMsg = GUILanguage.Instance.GetMessageString(xeRule.SelectSingleNode(XML_ERR_MSG).InnerText);
                                    }
                                    if (sErrorMsg.Length == 0)
                                    {
                                        sErrorMsg = GUILanguage.Instance.GetMessageString("msgRuleFailed").Replace(VAL_RULE_NAME, sRuleName);
                                    }
									this._oVldReport.AddErrorMessage(Reporting.HTML.HtmlValidationBPMNReport.enumSections.RuleFailed, sName, sType, sIdName, sErrorMsg, enumMessageSeverity.Error);
                                    this._oVldReport.NodesRuleFailed++;
                                    bResult = false;
                                }
                            }
                       }
					}
                }
                catch (VelteviaException e)
                {
                    e.TraceError();
                    bResult = false;
                }
                catch (Exception e)
                {
                    VelteviaException error = new VelteviaException(e, GUILanguage.Instance.GetErrorString(21), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                    error.ProcessError();
                    bResult = false;
                }
            }
            this._oVldReport.IsValid = bResult;
            return bResult;
		}

        /// <summary>
        /// Evaluates one rule call for one shape or process. The call's params become a params
        /// element. When that element has collection children, the rule runs once per collection,
        /// using the shared top-level params plus that collection's own params, and every run must
        /// pass. For example, if the first of two runs passes and the second fails, the result is
        /// false. Without collections, the rule runs once on the params as built.
        /// </summary>
        private bool ProcessRule(XmlElement xeShape, XmlElement xeRuleCall, XmlElement xeRuleSettings)
        {
            XmlElement  xeRuleParams, xeProcessParams;
            bool bResult;
            
            try
            {
                xeProcessParams = this.CreateRuleCallParamList(xeShape, xeRuleCall, xeRuleSettings);
                bResult = true;
                if (xeProcessParams.SelectSingleNode(XML_COLLECTION) != null)
                {
					foreach (XmlNode xnCollection in xeProcessParams.SelectNodes(XML_COLLECTION))
                    {
                        // Each run gets a fresh params root in its own document. The params are
                        // copied in as markup text because nodes from another document cannot be
                        // appended directly.
                        xeRuleParams = this.XML_InitRootElement(XML_PARAMS);
                        foreach (XmlNode xnParam in xeProcessParams.SelectNodes(XML_PARAM))
                        {
                            // Top-level params are copied first and the collection's params after
                            // them, so a lookup by paramId that matches both finds the shared
                            // param first.
                            xeRuleParams.InnerXml +=  xnParam.OuterXml;
                        }
                        foreach (XmlNode xnParam in xnCollection.SelectNodes(XML_PARAM))
                        {
                            xeRuleParams.InnerXml +=  xnParam.OuterXml;
                        }
                        bResult &= this.ProcessExecuteRule(xeShape, xeRuleParams, xeRuleSettings);
                    }
                }
                else
                {
                    bResult = this.ProcessExecuteRule(xeShape, xeProcessParams, xeRuleSettings);
                }
            }
            catch (VelteviaException e)
            {
                // A VelteviaException was already processed where it first arose, so here it is
                // only traced and rethrown. Any other exception is wrapped and processed once at
                // this level; callers further up then see a VelteviaException and only trace it.
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return bResult;
        }

        /// <summary>
        /// Runs each element child of the rule settings as an action and ANDs the results. One
        /// false action makes the rule fail, and the later actions still run. Each action needs
        /// type="if"; any other type, or a missing one, throws.
        /// </summary>
        private bool ProcessExecuteRule(XmlElement xeShape, XmlElement xeRuleParams, XmlElement xeRuleSettings)
		
        {
            string sActionType;
            bool bResult = true;

			try
            {
                foreach (XmlNode xnAction in ((XmlNode)xeRuleSettings).SelectNodes(XML_ALL_NODES))
                {
                    sActionType = XmlHelper.getAttributeValue(xnAction, ATTR_TYPE, string.Empty);
                    switch (sActionType)
                    {
                        case XML_IF:
                            bResult &= this.ProcessIfAction((XmlElement)xnAction, xeRuleParams);
                            break;
                        default:
                            throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(23, null));
                    }
                }
            }
			catch (VelteviaException e)
			{
				e.TraceError();
                throw e;
			}
			catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
			return bResult;
        }

        /// <summary>
        /// Evaluates the if child of an action. Its condition children are combined into one
        /// boolean, which picks the then or the else child, and the result of that branch is
        /// returned in place of the condition result. A branch whose first element is a structure
        /// is evaluated as a boolean. A branch whose first element is if is treated as a new
        /// action, so if/then/else can nest to any depth.
        /// </summary>
        private bool ProcessIfAction(XmlElement xeAction, XmlElement xeParams)
        {
            XmlElement xeIf, xeNode;
            string sIfChildElemType, sType, sBoolOper;
            bool bResult = true, bConditionResult;
            
            try
            {
                xeIf = (XmlElement)((XmlNode)xeAction).SelectSingleNode(XML_IF);
                
                foreach (XmlNode xnCondition in xeIf.SelectNodes(XML_CONDITION))
                {
                    // Only "or", in any case, joins this condition to the running result with OR;
                    // "and", a missing attribute and any other value join it with AND.
                    sBoolOper = XmlHelper.getAttributeValue(xnCondition, ATTR_BOOL_OPERATION, string.Empty);
                    xeNode = this.XML_GetFirstChildElement((XmlElement)xnCondition);
                    // The first element child of a condition must be a structure; anything else
                    // throws.
                    sIfChildElemType = xeNode.LocalName;
                    switch (sIfChildElemType)
                    {
                        case XML_STRUCTURE:
                            // Boolean.Parse accepts "True" or "False" in any case. That covers
                            // both the bool.ToString output and the lowercase "false" from
                            // ProcessOperatorsExpr, while a number from count makes it throw.
                            bConditionResult = Boolean.Parse(ProcessStructure(xeNode, xeParams));
                            break;
                        default:
                            throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(24, null));
                    }
                    
                    switch (sBoolOper.ToLower())
                    {
                        case (VAL_AND):
                            bResult &= bConditionResult;
                            break;
                        case (VAL_OR):
                            bResult |= bConditionResult;
                            break;
                        default:
                            bResult &= bConditionResult;
                            break;
                    }
                }

                    // The combined conditions only choose the branch. For example, when the
                    // conditions give true and then holds a structure that yields "False", the
                    // action returns false.
                    sType = bResult ? XML_THEN : XML_ELSE;
                    xeNode = (XmlElement)((XmlNode)xeAction).SelectSingleNode(sType);
                    // The chosen branch must be present and contain an element child, because its
                    // first element is read without a null check.
                    sIfChildElemType = ((XmlNode)this.XML_GetFirstChildElement(xeNode)).LocalName.ToString();
                    switch (sIfChildElemType)
                    {
                        case XML_STRUCTURE:
                            // FirstChild is passed here, not the first element child, so the
                            // structure must be the very first node of the branch.
                            bResult = Boolean.Parse(ProcessStructure((XmlElement)((XmlNode)xeNode).FirstChild,
                                                                    xeParams));
                            break;
                        case XML_IF:
                            // The branch element is passed as the new action, so the recursive
                            // call selects the branch's if child and that if's own then and else
                            // siblings.
                            bResult = this.ProcessIfAction(xeNode, xeParams);
                            break;
                        default:
                            throw new System.ApplicationException(GUILanguage.Instance.GetMessageString("msgCondExpr"));
                    }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return bResult;
        }

        /// <summary>
        /// Returns the first element child of the parent, skipping text and comment nodes, or null
        /// when the parent has no element children.
        /// </summary>
        private XmlElement XML_GetFirstChildElement(XmlElement xeParent)
        {
            if (xeParent.SelectNodes(XML_ALL_NODES).Count > 0)
            {
				return (XmlElement)xeParent.SelectNodes(XML_ALL_NODES)[0];
            }
            return null;
        }

        /// <summary>
        /// Dispatches a structure element on its type attribute and returns the result as a string.
        /// val returns literal text, count returns a number, expression returns "True" or "False",
        /// and foreach returns either a boolean string or a values list as XML text. Callers decide
        /// how to read the string: as a boolean, as a value to compare, or as XML to load. Any
        /// other type throws.
        /// </summary>
        private string ProcessStructure(XmlElement xeStructure, XmlElement xeParams)
        {
            string sStructType, sRetVal = string.Empty;
            sStructType = XmlHelper.getAttributeValue(xeStructure, ATTR_TYPE, string.Empty);

            try
            {
                switch (sStructType)
                {
                    case ("foreach"):
                        sRetVal =  this.ProcessStructure_Foreach(xeStructure, xeParams);
                        break;
                    case (VAL_VAL):
                        sRetVal = this.ProcessStructure_Val(xeStructure);
                        break;
                    case ("expression"):
                        sRetVal = this.ProcessStructure_Expression(xeStructure, xeParams);
                        break;
                    case ("count"):
                        sRetVal = this.ProcessStructure_Count(xeStructure, xeParams);
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(25, null));
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return sRetVal;
        }

        /// <summary>
        /// Evaluates left_value, oper and right_value, which are children of the structure. The
        /// left side can be a param looked up in xeParams, an inline values element, or a nested
        /// structure that is evaluated first; the operator then compares its text with the right
        /// side. The oper type attribute must be "boolean", but this is checked only after the
        /// operator has run, so a wrong type still performs the comparison before throwing.
        /// </summary>
        private string ProcessStructure_Expression(XmlElement xeStructure, XmlElement xeParams)
        {
            XmlElement xeValueNode, xeValue, xeOperNode;
            string sRightValue, sLeftValueType, sOperatorType, sReturnValue;
            string sLeftValue = string.Empty;
            bool bHasRightValue;
            
            try
            {
                xeOperNode = (XmlElement)xeStructure.SelectSingleNode("oper");
                sOperatorType = XmlHelper.getAttributeValue(xeOperNode, ATTR_TYPE, string.Empty);

                // left_value is reached through the oper's parent, which is the structure itself;
                // the name of its first element child says what kind of left side it is.
                xeValueNode = (XmlElement)this.XML_GetFirstChildElement((XmlElement)xeOperNode
                                                            .ParentNode
                                                            .SelectSingleNode(XML_LEFT_VALUE));
                
                sLeftValueType = xeValueNode.Name;
                switch (sLeftValueType)
                {
                    case XML_PARAM:
                        xeValue = this.GetParamElement(xeParams, xeValueNode);
                        break;
                    case VAL_VALUES:
                        xeValue = xeValueNode;
                        break;
                    case XML_STRUCTURE:
                        sLeftValue = this.ProcessStructure(xeValueNode, xeParams);
                        xeValue = null;
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(26, null));
                }
                // A structure left side that yields an empty string stays empty, since xeValue is
                // null in that case.
                if (sLeftValue.Length == 0 && xeValue != null) sLeftValue = (this.XML_GetFirstChildElement(xeValue) == null) ? string.Empty : this.XML_GetFirstChildElement(xeValue).InnerText;
                // Left text from a param or values element is the InnerText of that element's
                // first element child. For a param this is the values element, whose text joins
                // all the vals, so a and b give "ab"; for inline values it is the first val only.
                sRightValue = this.ProcessOperatorGetRightElem(xeOperNode, xeParams, out bHasRightValue);
                // bNoLeftValue is false here, so an empty left text is still compared; for
                // example, Equal of "" and "" gives "True".
                sReturnValue = this.ProcessOperatorsExpr(sLeftValue, xeOperNode, sRightValue, xeParams, false);

                switch (sOperatorType)
                {
                    case ("boolean"):
                        return sReturnValue;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(27, null));
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }

        /// <summary>
        /// Counts the vals of a param named by a paramList element inside the collection child and
        /// returns the number as text. A param copy with no values child counts as "0". Only
        /// paramList is accepted; anything else throws.
        /// </summary>
        private string ProcessStructure_Count(XmlElement xeStructure, XmlElement xeParams)
        {
            XmlElement xeCollectionValue, xeParamVal;
            string sCollectionValueType;

            try 
            {
                xeCollectionValue = (XmlElement)xeStructure.SelectSingleNode(XML_COLLECTION);
                xeCollectionValue = this.XML_GetFirstChildElement(xeCollectionValue);
                sCollectionValueType = xeCollectionValue.Name;

                switch (sCollectionValueType)
                {
                    case XML_PARAM_LIST:
                        xeParamVal = GetParamElement(xeParams, xeCollectionValue);
						xeCollectionValue = xeParamVal.SelectSingleNode(VAL_VALUES) != null ? (XmlElement)xeParamVal.SelectSingleNode(VAL_VALUES) : null;
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(28, null));
                }
                int iCount = 0;
				if (xeCollectionValue != null)
				{
					foreach (XmlElement xeCollectionChild in xeCollectionValue.SelectNodes(XML_VAL))
					{
						iCount++;
					}
				}
                return iCount.ToString();
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }

        /// <summary>
        /// Returns the text of the structure's first element child; for example, a structure of
        /// type val holding &lt;val&gt;True&lt;/val&gt; gives "True". A structure with no element
        /// child throws.
        /// </summary>
        private string ProcessStructure_Val(XmlElement xeStructure)
        {
            try
            {
                return this.XML_GetFirstChildElement(xeStructure).InnerText;
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }
        
        /// <summary>
        /// Applies the oper to each element of a collection and folds the results. The collection
        /// can be a param, whose values element's vals are walked, an inline values child, or a
        /// nested structure whose XML string result is loaded back as a list. With a boolean oper,
        /// the per-item results are ANDed when action is empty or "and" and ORed otherwise. With an
        /// aritm oper and action "values", each item's result is gathered into a new values list,
        /// which is returned as XML text.
        /// </summary>
        private string ProcessStructure_Foreach(XmlElement xeStructure, XmlElement xeParams)
        {
            XmlElement xeCollection = (XmlElement)xeStructure.SelectSingleNode(XML_COLLECTION), xeCollectionValue;
            XmlElement xeOper = (XmlElement)xeStructure.SelectSingleNode("oper");

            string sCollectionValueType, sReturnValueType;
            string sOperatorTypeValue = XmlHelper.getAttributeValue(xeOper, ATTR_TYPE, string.Empty);
            string sActionValue = XmlHelper.getAttributeValue(xeStructure, ATTR_ACTION, string.Empty);
            string sRetVal;
            bool bHasRightValue;
            XmlDocument xdRetData;
            
            try
            {
                xeCollection = this.XML_GetFirstChildElement(xeCollection);
                sCollectionValueType = xeCollection.Name;

                switch (sCollectionValueType)
                {
                    case XML_PARAM_LIST:
                        // GetParamElement returns a param copy whose first element child is its
                        // values element, so the loop below walks the vals.
                        xeCollectionValue = this.XML_GetFirstChildElement(this.GetParamElement(xeParams, xeCollection));
                        break;
                    case VAL_VALUES:
                        // For an inline values child, its first element child is taken, and the
                        // loop then walks that element's own children.
                        xeCollectionValue = this.XML_GetFirstChildElement(xeCollection);
                        break;
                    case XML_STRUCTURE:
                        // A nested structure returns text. An empty result becomes an empty values
                        // root; anything else must be well-formed XML, such as
                        // "<values><val>1</val></values>" from an aritm list, and a plain "True"
                        // fails to load.
                        sRetVal = this.ProcessStructure(xeCollection, xeParams);
                        if (sRetVal.Length == 0)
                        {
                            xeCollectionValue = this.XML_InitRootElement(VAL_VALUES);
                        }
                        else
                        {
                            xdRetData = new XmlDocument();
                            xdRetData.LoadXml(sRetVal);
                            xeCollectionValue  = xdRetData.DocumentElement;
                        }
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(29, null));
                }

                string sRightValue;
                string sReturnValue = string.Empty;
                bool bperatorValue;
                // The fold starts from the identity of the chosen operation: true for AND, false
                // for OR. With action "or" and item results False then True, the value goes false,
                // false, true.
                if (sActionValue.Length == 0 || sActionValue == VAL_AND) 
                    bperatorValue = true; 
                else 
                    bperatorValue = false;

                foreach (XmlElement xeCollectionNode in xeCollectionValue.SelectNodes(XML_ALL_NODES))
                {
                    // Each item's InnerText is the left value. The right side is read again for
                    // each item and comes out the same each time, because xeParams is not changed
                    // here.
                    sRightValue = this.ProcessOperatorsExpr(xeCollectionNode.InnerText, xeOper, this.ProcessOperatorGetRightElem(xeOper, xeParams, out bHasRightValue), xeParams, false);
                    switch (sOperatorTypeValue)
                    {
                        case "boolean":
                            // The non-short-circuit & and | always evaluate both sides.
                            // Boolean.Parse throws if the operator returned a count, so CountIn
                            // makes a boolean foreach throw.
                            if (sActionValue.Length == 0 | sActionValue == VAL_AND)
                                bperatorValue = bperatorValue & Boolean.Parse(sRightValue);
                            else
                                bperatorValue = bperatorValue | Boolean.Parse(sRightValue);
                            break;
                        case "aritm":
                            // An aritm oper gathers results only when action is "values"; with any
                            // other action the items are evaluated and discarded, and the method
                            // returns an empty string.
                            if (sActionValue.Equals(VAL_VALUES))  
                                sReturnValue = XML_BuildXmlValueList(sReturnValue, sRightValue);
                            break;
                        default:
                            throw new System.ApplicationException(GUILanguage.Instance.GetMessageString("msgRetTypeOp"));
                    }
                }

                // An empty collection with a boolean oper is decided separately. With no right
                // value, or with neither right_value nor in_list, the result is true. Otherwise
                // the operator runs once with an empty left side and bNoLeftValue set, so Equal,
                // NotEqual, Less and Greater give false, while IN and NotIN test the empty string.
                // Either way, the fold's starting value is replaced.
                if (xeCollectionValue.SelectNodes(XML_ALL_NODES).Count == 0 && sOperatorTypeValue.Equals("boolean"))
                {
                    this.ProcessOperatorGetRightElem(xeOper, xeParams, out bHasRightValue);
                    if (!bHasRightValue)
                    {
                        bperatorValue = true;
                    }
                    else
                        bperatorValue = Boolean.Parse(this.ProcessOperatorsExpr(string.Empty, xeOper, this.ProcessOperatorGetRightElem(xeOper, xeParams, out bHasRightValue), xeParams, true));
                }
                switch (sOperatorTypeValue)
                {
                    case ("boolean"):
                        // bool.ToString gives "True" or "False", which callers turn back into a
                        // bool with Boolean.Parse.
                        sReturnValueType = bperatorValue.ToString();
                        break;
                    case ("aritm"):
                        sReturnValueType = sReturnValue;
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.GetMessageString("msgRetTypeOp"));
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }

            return sReturnValueType;
        }
        
        /// <summary>
        /// Reads the right_value sibling of the oper. A val child gives its text directly, and a
        /// param child gives the first val of its values. bHasRightValue reports whether a value
        /// was found, so a param with no vals gives "" and false. With no right_value at all, the
        /// returned text is empty and the flag is true only if an in_list sibling exists, since IN,
        /// NotIN and CountIn take their list from there.
        /// </summary>
        private string ProcessOperatorGetRightElem(XmlElement xeOper, XmlElement xeParams, out bool bHasRightValue)
        {
            XmlElement xeRightValue = (XmlElement)xeOper.ParentNode.SelectSingleNode(XML_RIGHT_VALUE);
            XmlElement xeRightValueType, xeValue;
            string sRightValElemType;
            string sRightValue = string.Empty;
            
            if (xeRightValue != null)
            {
                try
                {
                    xeRightValueType = this.XML_GetFirstChildElement((XmlElement)xeRightValue);
                    sRightValElemType = xeRightValueType.Name;
                    switch (sRightValElemType)
                    {
                        case VAL_VAL:
                            sRightValue = xeRightValueType.InnerText;
                            bHasRightValue = true;
                            break;
                        case XML_PARAM:
                            xeValue = this.GetParamElement(xeParams, xeRightValueType);
                            // FirstChild of the param copy is its values element, which has
                            // children only when at least one val was collected.
                            if (xeValue.FirstChild.HasChildNodes)
                            {
                                sRightValue = xeValue.FirstChild.FirstChild.InnerText;
                                bHasRightValue = true;
                            }
                            else
                            {
                                bHasRightValue = false;
                            }
                            break;
                        default:
                            throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(30, null));
                    }// End CASE
                }
                catch (VelteviaException e)
                {
                    e.TraceError();
                    throw e;
                }
                catch (Exception e)
                {
                    VelteviaException error = new VelteviaException(e);
                    error.ProcessError();
                    throw error;
                }
            }
            else
            {
                bHasRightValue = (xeOper.ParentNode.SelectSingleNode(XML_IN_LIST) != null);
            }
            return sRightValue;
        }

        /// <summary>
        /// Applies the operator named by the oper element's text; names are case-sensitive, and any
        /// other name throws. IN, NotIN and CountIn ignore sRightValue and read the in_list beside
        /// the oper, while Equal, NotEqual, Less and Greater compare the two strings. Results are
        /// text: "True" or "False" from bool.ToString, a number from CountIn, or a lowercase
        /// "false" when bNoLeftValue is set for the four comparisons.
        /// </summary>
        private string ProcessOperatorsExpr(string sLeftValue, XmlElement xeOperNode, string sRightValue, XmlElement xeParams, bool bNoLeftValue)
        {
            string sOperType = xeOperNode.InnerText;
            string sRetValue;

            try
            {
                switch (sOperType)
                {
                    case "IN":
                        sRetValue = this.ProcessOperator_IN(sLeftValue, xeOperNode, xeParams).ToString();
                        break;
                    case "NotIN":
                        sRetValue = this.ProcessOperator_NotIN(sLeftValue, xeOperNode, xeParams).ToString();
                        break;
                    case "CountIn":
                        sRetValue = this.ProcessOperator_CountIn(sLeftValue, xeOperNode, xeParams).ToString();
                        break;
                    case "NotEqual":
						sRetValue = bNoLeftValue ? "false" : this.ProcessOperator_NotEqual(sLeftValue, sRightValue).ToString();
                        break;
                    case "Equal":
						sRetValue = bNoLeftValue ? "false" : this.ProcessOperator_Equal(sLeftValue, sRightValue).ToString();
                        break;
                    case "Less":
						sRetValue = bNoLeftValue ? "false" : this.ProcessOperator_Less(sLeftValue, sRightValue).ToString();
                        break;
                    case "Greater":
						sRetValue = bNoLeftValue ? "false" : this.ProcessOperator_Greater(sLeftValue, sRightValue).ToString();
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(31, null));
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return sRetValue;
        }

        /// <summary>
        /// Compares both sides as 32-bit integers, so "3" and "10" give true where a string
        /// comparison would not. An empty, non-numeric or out-of-range side throws, and the
        /// exception is wrapped and rethrown.
        /// </summary>
        private bool ProcessOperator_Less(string sLeftValue, string sRightValue)
        {
            try
            {
                return Int32.Parse(sLeftValue) < Int32.Parse(sRightValue);
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }

        /// <summary>
        /// Uses the same integer parsing as ProcessOperator_Less with the comparison reversed, so
        /// "10" against "9" gives true.
        /// </summary>
        private bool ProcessOperator_Greater(string sLeftValue, string sRightValue)
        {
            try
            {
                return Int32.Parse(sLeftValue) > Int32.Parse(sRightValue);
            }
            catch (VelteviaException e)
            {
            	e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }       

        /// <summary>
        /// String inequality with != is ordinal and case-sensitive, so "Task" and "task" differ.
        /// </summary>
        private bool ProcessOperator_NotEqual(string sLeftValue, string sRightValue)
        {
               return sLeftValue != sRightValue;
        }

        /// <summary>
        /// Ordinal, case-sensitive equality, under which two empty strings count as equal.
        /// </summary>
        private bool ProcessOperator_Equal(string sLeftValue, string sRightValue)
        {
            return sLeftValue == sRightValue;
        }

        /// <summary>
        /// Plain negation of ProcessOperator_IN, so its empty-value rule is inverted as well: an
        /// empty value against an empty list gives false.
        /// </summary>
        private bool ProcessOperator_NotIN(string sCheckValue, XmlElement xeOperNode, XmlElement xeParams)
        {
            try
            {
                return !this.ProcessOperator_IN(sCheckValue, xeOperNode, xeParams);
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }

        /// <summary>
        /// Looks for sCheckValue among the element children of the list held in the in_list sibling
        /// of the oper, comparing each child's whole InnerText exactly. The list is either a
        /// paramList naming a param, whose values element is taken from the param copy, or an
        /// inline values element. An empty value against an empty list also counts as found. For
        /// example, "" IN an empty list is true, while "" IN a list of x and y is false.
        /// </summary>
        private bool ProcessOperator_IN(string sCheckValue, XmlElement xeOperNode, XmlElement xeParams)
        {
            XmlElement xeInList, xeList;
            string sListType;
            bool bRetVal;

            try
            {
                xeInList = (XmlElement)xeOperNode.ParentNode.SelectSingleNode(XML_IN_LIST);
                sListType = this.XML_GetFirstChildElement(xeInList).Name;
            
                switch (sListType)
                {
                    case (XML_PARAM_LIST):
                        xeList = this.XML_GetFirstChildElement(this.GetParamElement(xeParams, this.XML_GetFirstChildElement(xeInList)));
                        break;
                    case (VAL_VALUES):
                        xeList = this.XML_GetFirstChildElement(xeInList);
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(32, null));
                }

                bRetVal = false;
                foreach (XmlNode xnListNode in xeList.SelectNodes(XML_ALL_NODES))
                {
                    if (sCheckValue == xnListNode.InnerText) 
                    {
                        bRetVal = true;
                        break;
                    }
                }
                if ((sCheckValue.Length == 0) && (xeList.SelectNodes(XML_ALL_NODES).Count == 0)) bRetVal = true;
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return bRetVal;
        }

        /// <summary>
        /// Counts how many vals equal sCheckValue; for example, "a" against a, b, a gives 2. It
        /// reads values/val under a different element than IN does, namely the param copy for
        /// paramList or the in_list element itself for inline values, and both forms reach the same
        /// vals.
        /// </summary>
        private int ProcessOperator_CountIn(string sCheckValue, XmlElement xeOperNode, XmlElement xeParams)
        {
            XmlElement xeInList, xeList;
            string sListType;
            int iCount = 0;

            try
            {
                xeInList = (XmlElement)xeOperNode.ParentNode.SelectSingleNode(XML_IN_LIST);
                sListType = this.XML_GetFirstChildElement(xeInList).Name;
            
                switch (sListType)
                {
                    case (XML_PARAM_LIST):
                        xeList = this.GetParamElement(xeParams, this.XML_GetFirstChildElement(xeInList));
                        break;
                    case (VAL_VALUES):
                        xeList = xeInList;
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(32, null));
                }

                foreach (XmlNode xnListNode in  xeList.SelectNodes("./" + VAL_VALUES + "/" + VAL_VAL))
                {
                    if (sCheckValue == xnListNode.InnerText) 
                    {
                        iCount++;
                    }
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return iCount;
        }

        /// <summary>
        /// Builds the params element for one rule call on one shape. Each param directly under the
        /// call's params element adds a param with its collected values. A collection child is then
        /// expanded into one collection element per pass, each holding that collection's params. A
        /// call without params returns an empty params root.
        /// </summary>
        private XmlElement CreateRuleCallParamList(XmlElement xeShape, XmlElement xeRuleCall, XmlElement xeRuleSettings)
        {
            XmlElement xeParamsList = XML_InitRootElement(XML_PARAMS);
			if (xeRuleCall.SelectSingleNode(XML_PARAMS) != null)
            {
				XmlElement xeParamListElem;
				ArrayList alIds;
				bool bIsCollection = false, bSibling;
                string sId = string.Empty;

				try
                {
					bIsCollection = false;
					sId = string.Empty;
					bSibling = true;
                    xeParamListElem = (XmlElement)xeRuleCall.SelectSingleNode(XML_PARAMS);
                    foreach (XmlNode xnParamSettings in xeParamListElem.SelectNodes(XML_PARAM))
                    {
                        this.ParseParamInfo(xeShape, xeParamsList, xnParamSettings, bIsCollection, ref bSibling, ref sId, null);
                    }
					if (xeParamListElem.SelectSingleNode(XML_COLLECTION) != null)
					{
						XmlElement xeParamForEachParent;
						alIds = new ArrayList();
						bIsCollection = true;
						bSibling = true;
						sId = string.Empty;
						XmlNode xnForEach = xeParamListElem.SelectSingleNode(XML_COLLECTION);
						// The loop repeats while bSibling stays true, and only the edge source of
						// BuildValueList changes it. It becomes false when the shape has no
						// matching edges, or, with a src_ref, when the last edge has been taken or
						// skipped.
						while (bSibling)
						{
							// The collection element is appended before its params are parsed, so
							// a pass that finds no edges still leaves a collection whose params
							// have empty values, and ProcessRule runs the rule for that collection
							// too.
							xeParamForEachParent = XML_CreateElement(xeParamsList.OwnerDocument, XML_COLLECTION);
							xeParamsList.AppendChild(xeParamForEachParent);
							foreach (XmlNode xnParamSettings in xnForEach.SelectNodes(XML_PARAM))
							{
								this.ParseParamInfo(xeShape, xeParamForEachParent, xnParamSettings, bIsCollection, ref bSibling, ref sId, alIds);
							}
							// sId holds the last id chosen in this pass, and recording it makes
							// later passes skip edges that point to it. For example, with type val
							// and two edges whose src_ref values are t1 and t2, the first pass
							// takes t1 and leaves bSibling true. The second pass skips t1, takes
							// t2 at the last edge and clears bSibling, giving two collections.
							if (alIds.IndexOf(sId) == -1) alIds.Add(sId);
						}
					}
                }
                catch (VelteviaException e)
                {
                    e.TraceError();
                    throw e;
                }
                catch (Exception e)
                {
                    VelteviaException error = new VelteviaException(e);
                    error.ProcessError();
                    throw error;
                }

            }

            return xeParamsList;
        }

		/// <summary>
		/// Reads one param setting's attributes and hands them to BuildValueList. Only the types
		/// list and val are accepted, and other types throw. isArrayVal defaults to "false" and
		/// must otherwise parse as a boolean. bHasSibling, sId and arrIds pass straight through,
		/// for the collection expansion in CreateRuleCallParamList.
		/// </summary>
		private void ParseParamInfo(XmlElement xeShape, XmlElement xeParamParentElem, XmlNode xnParamSettings, bool bIsCollection, ref bool bHasSibling, ref string sId, ArrayList arrIds)
        {
            XmlElement xeWhere;
            string sParamType = XmlHelper.getAttributeValue(xnParamSettings, ATTR_TYPE, string.Empty);
            string sSrc = XmlHelper.getAttributeValue(xnParamSettings, ATTR_SRC, string.Empty);
            string sSrcAtt = XmlHelper.getAttributeValue(xnParamSettings, ATTR_SRC_ATTR, string.Empty);
            string sDirection = XmlHelper.getAttributeValue(xnParamSettings, ATTR_DIRECTION, string.Empty);
            string sParamID = XmlHelper.getAttributeValue(xnParamSettings, ATTR_PARAM_ID, string.Empty);
			string sSrcRef = XmlHelper.getAttributeValue(xnParamSettings, "src_ref", string.Empty);
            string sIsArrayVal = XmlHelper.getAttributeValue(xnParamSettings, "isArrayVal", string.Empty);
            if (sIsArrayVal.Length == 0)  sIsArrayVal = "false";
            
            try
            {
                xeWhere = (XmlElement)xnParamSettings.SelectSingleNode(XML_WHERE);
                switch (sParamType)
                {
                    case (VAL_LIST):
                    case (VAL_VAL):
                        BuildValueList( xeShape, xeParamParentElem, xeWhere, (XmlElement)xnParamSettings, sParamType, sSrc, sSrcAtt, sSrcRef, sDirection, sParamID, Boolean.Parse(sIsArrayVal), bIsCollection, ref bHasSibling, ref sId, arrIds);
                        break;
                    default:
                        throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(33, null));
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }

        /// <summary>
        /// Finds the param whose paramId attribute matches and returns that element itself rather
        /// than a copy, or null when none matches.
        /// </summary>
        private XmlElement GetParamElementByID(XmlElement xeParamsList, string sParamID)
        {
            XmlElement xeParamSetttingsElem;
            string sXpath;
            
            sXpath = (XML_PARAM + "[" + "@" + ATTR_PARAM_ID + "='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sParamID);               
                   
            try
            {
                xeParamSetttingsElem = (XmlElement)xeParamsList.SelectSingleNode(sXpath);
                return xeParamSetttingsElem;
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
        }

        /// <summary>
        /// Returns a copy of the param named by the settings' paramId, placed in a fresh document
        /// so that later changes to its text leave the params list untouched. When arrayIndex is
        /// set and is not "-1", each val is cut down to one part of its "~~~"-separated text. For
        /// example, index 1 turns "a~~~b~~~c" into "b", and index 5 turns it into "" because it is
        /// past the last part. The named param must exist in the list.
        /// </summary>
        private XmlElement GetParamElement(XmlElement xeParamsList, XmlElement xeParamSettings)
        {
            string sParamID = XmlHelper.getAttributeValue(xeParamSettings, ATTR_PARAM_ID, string.Empty);
            string sArrayIndex = XmlHelper.getAttributeValue(xeParamSettings, ATTR_ARRAY_INDEX, string.Empty);
            string sXpath;
            string[] asVals;
            XmlElement xeParamElem, xeRetElem;

            sXpath = (XML_PARAM + "[" + "@" + ATTR_PARAM_ID + "='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sParamID);
            xeParamElem = (XmlElement)xeParamsList.SelectSingleNode(sXpath);
            xeRetElem = this.XML_InitRootElement(XML_PARAM);
            xeRetElem.InnerXml = xeParamElem.InnerXml;

			try
            {
				if (sArrayIndex.Length > 0 && sArrayIndex != "-1")
				{
					// A non-numeric index throws here, before any val is changed.
					int.Parse(sArrayIndex);
					foreach (XmlNode xnChild in xeRetElem.SelectNodes(VAL_VALUES + "/" + VAL_VAL))
					{
						asVals = Regex.Split(xnChild.InnerText, VAL_SEPARATOR);
						xnChild.InnerText = (Int32.Parse(sArrayIndex) <= asVals.GetUpperBound(0)) ? asVals[Int32.Parse(sArrayIndex)] : string.Empty;
					}
				}
			}
			catch (VelteviaException e)
			{
				e.TraceError();
				throw e;
			}
			catch (Exception e)
			{
				VelteviaException error = new VelteviaException(e);
				error.ProcessError();
				throw error;
			}

			return xeRetElem;
		}

		/// <summary>
		/// Collects values from one source into the param with paramId under the given parent,
		/// creating the param and its values element if absent, so repeated calls with the same
		/// paramId add to one list. src selects where values come from: the shape's edges, the
		/// shape itself, the node set from the structure helper, the containers of referenced
		/// nodes, or the processes of referenced nodes. Each item found passes the optional where
		/// filter before its sSrcAttr attribute is added as a val. An unknown src adds nothing but
		/// still leaves an empty param.
		/// </summary>
		private void BuildValueList(XmlElement xeShape, XmlElement xeParamParentNode, XmlElement xeWhere, XmlElement xeParamSettings, 
								string sType, string sSrc, string sSrcAttr, string sSrcRef, string sDir, string sParamID, bool bIsArrayVal, bool bIsCollection, 
								ref bool bHasSibling, ref string sId, ArrayList arrIds)
        {
            XmlElement xeParam, xeValsElem, xeVal, xeRef;
            XmlNode xnShapeParent;
			
                string sXPath = "./" + XML_PARAM + "[@" + ATTR_PARAM_ID + "='" + sParamID + "']";
                if (xeParamParentNode.SelectSingleNode(sXPath) != null)
                {
                    xeParam = (XmlElement)xeParamParentNode.SelectSingleNode(sXPath);
                    xeValsElem = (XmlElement)xeParam.SelectSingleNode(VAL_VALUES);
                }
                else
                {
                    xeParam = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_PARAM);
                    xeParamParentNode.AppendChild(xeParam);
                    XmlHelper.setAttributeValue(xeParam, ATTR_PARAM_ID, sParamID);
                    xeValsElem = XML_CreateElement(xeParamParentNode.OwnerDocument, VAL_VALUES);
                    xeParam.AppendChild(xeValsElem);
                }
			string sShapeID = XmlHelper.getAttributeValue(xeShape, ATTR_ID, string.Empty);
            string sVal, sAttName, sValueID, sXPathShapes;
			// unique makes the edge source skip a value already in this param's list; the other
			// sources do not read it.
			bool bUnique = XmlHelper.getAttributeValue(xeParamSettings, ATTR_UNIQUE, false);

            switch (sSrc) 
            {
                case (VAL_EDGE):
                    if (sDir.Length > 0)
                    {
                        // direction "in" selects edges with isoutput False, and any other
                        // non-empty value selects isoutput True; an empty direction takes all of
                        // the shape's edges.
                        sAttName = sDir == VAL_IN ? "False" : "True";
                        sXPath = ("edges/edge[@isoutput='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sAttName);
                    } 
                    else 
                    {
                        sXPath = "edges/edge";
                    }
                    try
                    {
						ArrayList alIDs;
                        bool bWhereResult;
                        XmlNodeList xmlNodesList = xeShape.SelectNodes(sXPath);
                        // When no edge matches, bHasSibling goes false, which ends the collection
                        // expansion.
                        if (xmlNodesList.Count == 0) bHasSibling = false;
                        alIDs = new ArrayList();
                        for (int i = 0; i < xmlNodesList.Count; i++)
                        {
                            XmlNode xnEdge = xmlNodesList.Item(i);
                            sValueID = XmlHelper.getAttributeValue(xnEdge, ATTR_ID, string.Empty);
							sXPath = ("edges/edge[@id='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sValueID);
							// The shape lists its edges only by id. The attributes that are
							// filtered and read come from the edge with that id in the process's
							// own edges, two levels above the shape (node, nodes, process).
							xnShapeParent = xeShape.ParentNode.ParentNode.SelectSingleNode(sXPath);
							// With src_ref, each edge is identified by that attribute of the
							// process edge. Ids already used by earlier passes are skipped, and
							// the first unused one becomes sId. bHasSibling stays true while edges
							// remain after this one, and a skipped last edge clears it as well.
							if (sSrcRef.Length > 0)
							{
								string sIdRef = XmlHelper.getAttributeValue(xnShapeParent, sSrcRef, string.Empty);
								if (arrIds.IndexOf(sIdRef) > -1)
								{
									if (i == xmlNodesList.Count - 1) bHasSibling = false;
									continue;
								}
								sId = sIdRef;
								bHasSibling = i < xmlNodesList.Count - 1;
							}
                            // An edge id met twice in one call is added only once; the repeat is
                            // handled as if it had failed the where filter.
                            if (alIDs.Contains(sValueID)) 
                            {
                                bWhereResult = false;
                            }
                            else
                            {
                                alIDs.Add(sValueID);
                                if (xeWhere != null) 
                                {
                                    bWhereResult = this.ProcessParamWhere((XmlElement)xnShapeParent, xeWhere);
                                }
                                else bWhereResult = true;
                            }
                            if (bWhereResult)
                            {
                                sVal = XmlHelper.getAttributeValue(xnShapeParent, sSrcAttr, string.Empty);
								// With unique, the value is checked against the vals already in
								// this param's values, and a match skips it.
								if (!bUnique || xeParam.SelectSingleNode("./" + VAL_VALUES + "[" + VAL_VAL + " = " + Engine.Structure.Structure.toXPathLiteral(sVal) + "]") == null)
                                {
									xeVal = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_VAL);
									XmlHelper.setTextValue(xeVal, sVal);
									xeValsElem.AppendChild(xeVal);
									// Type val keeps only the first value that is actually added;
									// a skipped or filtered edge does not end the loop.
									if (sType == VAL_VAL) break;
								}
							}
                        }
                    }
                    catch (VelteviaException e)
                    {
                        e.TraceError();
                        throw e;
                    }
                    catch (Exception e)
                    {
                        VelteviaException error = new VelteviaException(e);
                        error.ProcessError();
                        throw error;
                    }
                    break;
                case (VAL_NODE):
                    try
                    {
                        // The node source adds at most one val, the attribute of the shape itself,
                        // and only when there is no where filter or the filter passes.
                        if (xeWhere != null) 
                        {
                            bool bWhereResult = this.ProcessParamWhere(xeShape, xeWhere);
                            if (bWhereResult)
                            {
                                sVal = XmlHelper.getAttributeValue(xeShape, sSrcAttr, string.Empty);
                                xeVal = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_VAL);
                                XmlHelper.setTextValue(xeVal, sVal);
                                xeValsElem.AppendChild(xeVal); 
                            }
                        }
                        else
                        {
                            sVal = XmlHelper.getAttributeValue(xeShape, sSrcAttr, string.Empty);
                            xeVal = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_VAL);
                            XmlHelper.setTextValue(xeVal, sVal);
                            xeValsElem.AppendChild(xeVal); 
                        }
                    }
                    catch (VelteviaException e)
                    {
                        e.TraceError();
                        throw e;
                    }
                    catch (Exception e)
                    {
                        VelteviaException error = new VelteviaException(e);
                        error.ProcessError();
                        throw error;
                    }
                    break;
                case (VAL_NODES):
                    try
                    {
						// The node set comes from the structure helper's getNodes for this shape,
						// and each node that passes the filter adds its attribute.
						XmlNodeList xnlAllNodes = this._oStruct.getNodes(xeShape, true);
						bool bWhereResult;
                        foreach(XmlNode xnThisNode in xnlAllNodes)
                        {
                            if (xeWhere != null) 
                            {
                                bWhereResult = this.ProcessParamWhere((XmlElement)xnThisNode, xeWhere);
                            }
                            else bWhereResult = true;
                            if (bWhereResult)
                            {
                                sVal = XmlHelper.getAttributeValue(xnThisNode, sSrcAttr, string.Empty);
                                xeVal = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_VAL);
                                XmlHelper.setTextValue(xeVal, sVal);
                                xeValsElem.AppendChild(xeVal); 
                            }
                        }
                    }
                    catch (VelteviaException e)
                    {
                        e.TraceError();
                        throw e;
                    }
                    catch (Exception e)
                    {
                        VelteviaException error = new VelteviaException(e);
                        error.ProcessError();
                        throw error;
                    }
                    break;
                case (VAL_CONTAINER):
                    try
                    {
                        // The ref child names the source of the node ids to follow. Inside a
                        // collection pass, sId picks the node with that id among the process nodes
                        // under the shape's great-grandparent; otherwise the current shape is the
                        // reference point.
                        xeRef = (XmlElement)xeParamSettings.SelectSingleNode(XML_REF);
                        XmlNode xncontainer;
                        XmlElement xeRefShape;
                        bool bWhereResult;
                        if (sId.Length > 0)
                        {
                            //Getting the container
                            sXPath = ("process/" + VAL_NODES+ "/node[@id='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sId);
                            xeRefShape = (XmlElement)xeShape.ParentNode.ParentNode.ParentNode.SelectSingleNode(sXPath);
                        }
                        else
                        {
                            xeRefShape = xeShape;
                        }
                        // Each id from the reference list is looked up among the nodes of all
                        // processes, and ids with no matching node are passed over.
                        XmlElement xeRefData = this.BuildReferenceValueList(xeRefShape, xeRef);
                        XmlElement xeProcessNode = (XmlElement)xeShape.ParentNode.ParentNode.ParentNode;
                        foreach (XmlNode xnValue in xeRefData.SelectNodes(XML_PARAM + "/" + VAL_VALUES + "/" + XML_VAL))
                        {
                            sValueID = xnValue.InnerText;

                            //Back to the original id and getting the container
                            sXPath = ("process/" + VAL_NODES + "/node[@id='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sValueID);
                            xnShapeParent = xeProcessNode.SelectSingleNode(sXPath);
                    
                            if (xnShapeParent != null)
                            {
                                sShapeID = XmlHelper.getAttributeValue(xnShapeParent, ATTR_ID, string.Empty);
                                sXPathShapes ="./" + XML_CONTAINERS + "/" + XML_CONTAINER + "[@" + ATTR_ID + "='" + sShapeID + "']";
                                // Suppose shape S has container C and the reference gives id R. If
                                // R is C, the value comes from node C itself. If R is another node
                                // whose containers are C2 and C3, the values come from C2 and C3.
                                if (xeShape.SelectSingleNode(sXPathShapes) == null)
                                {
                                    foreach (XmlNode xnContainerValue in xnShapeParent.SelectNodes(XML_CONTAINERS + "/" + XML_CONTAINER))
                                    {
                                        sValueID = XmlHelper.getAttributeValue(xnContainerValue, ATTR_ID, string.Empty);
                                        sXPath = ("process/" + VAL_NODES + "/node[@id='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sValueID);
                                        xncontainer = xeProcessNode.SelectSingleNode(sXPath);
                                        if (xeWhere != null) 
                                        {
                                            bWhereResult = this.ProcessParamWhere((XmlElement)xncontainer, xeWhere);
                                        }
                                        else bWhereResult = true;
                                        if (bWhereResult)
                                        {
                                            sVal = XmlHelper.getAttributeValue(xncontainer, sSrcAttr, string.Empty);
                                            xeVal = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_VAL);
                                            XmlHelper.setTextValue(xeVal, sVal);
                                            xeValsElem.AppendChild(xeVal); 
                                        }
                                    }
                                }
                                else
                                {
                                    if (xeWhere != null) 
                                    {
                                        bWhereResult = this.ProcessParamWhere((XmlElement)xnShapeParent, xeWhere);
                                    }
                                    else bWhereResult = true;
                                    if (bWhereResult)
                                    {
                                        sVal = XmlHelper.getAttributeValue(xnShapeParent, sSrcAttr, string.Empty);
                                        xeVal = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_VAL);
                                        XmlHelper.setTextValue(xeVal, sVal);
                                        xeValsElem.AppendChild(xeVal); 
                                    }
                                }
                            }
                            else
                            {
                                xnShapeParent = null;
                            }
                        }
                    }
                    catch (VelteviaException e)
                    {
                        e.TraceError();
                        throw e;
                    }
                    catch (Exception e)
                    {
                        VelteviaException error = new VelteviaException(e);
                        error.ProcessError();
                        throw error;
                    }
                    break;
                case (VAL_PROCESS):
                    try
                    {
                        // Each referenced node id is mapped to its process two levels above the
                        // node (node, nodes, process), and that process element is filtered and
                        // read.
                        xeRef = (XmlElement)xeParamSettings.SelectSingleNode(XML_REF);
                        XmlNode xnTargetShapeElem;
                        bool bWhereResult;
                        XmlElement xeRefData = this.BuildReferenceValueList(xeShape, xeRef);
                        XmlElement xeProcessNode = (XmlElement)xeShape.ParentNode.ParentNode.ParentNode;
                        foreach (XmlNode xnValue in xeRefData.SelectNodes(XML_PARAM + "/" + VAL_VALUES + "/" + XML_VAL))
                        {
                            sValueID = xnValue.InnerText;
                            sXPath = ("process/" + VAL_NODES + "/node[@id='" + PLACEHOLDER_VAL + "']").Replace(PLACEHOLDER_VAL, sValueID);
                            xnTargetShapeElem = xeProcessNode.SelectSingleNode(sXPath);
							xnTargetShapeElem = xnTargetShapeElem.ParentNode.ParentNode;
                            if (xeWhere != null) 
                            {
                                bWhereResult = this.ProcessParamWhere((XmlElement)xnTargetShapeElem, xeWhere);
                            }
                            else bWhereResult = true;
                            if (bWhereResult)
                            {
                                sVal = XmlHelper.getAttributeValue(xnTargetShapeElem, sSrcAttr, string.Empty);
                                xeVal = XML_CreateElement(xeParamParentNode.OwnerDocument, XML_VAL);
                                XmlHelper.setTextValue(xeVal, sVal);
                                xeValsElem.AppendChild(xeVal); 
                            }
                        }
                    }
                    catch (VelteviaException e)
                    {
                        e.TraceError();
                        throw e;
                    }
                    catch (Exception e)
                    {
                        VelteviaException error = new VelteviaException(e);
                        error.ProcessError();
                        throw error;
                    }
                    break;
            }
        }

		
        /// <summary>
        /// Collects the ids or values that a container or process param starts from, using the ref
        /// element's src and src_attr. A node source yields one val and any other source yields a
        /// list. No where filter, direction or src_ref applies, and the values are placed in a
        /// private params root under paramId "1" and read back as param/values/val.
        /// </summary>
        private XmlElement BuildReferenceValueList(XmlElement xeShape, XmlElement xeRef)
        {
			string sType, sValueID = string.Empty;
			bool bHasSibling = false;
            XmlElement xeParams;
            string sSource = XmlHelper.getAttributeValue(xeRef, ATTR_SRC, string.Empty);
            string sSourceAttr = XmlHelper.getAttributeValue(xeRef, ATTR_SRC_ATTR, string.Empty);

            switch (sSource)
            {
                case (VAL_NODE):
                    sType = VAL_VAL;
                    break;
                case (VAL_EDGE):
                    sType = VAL_LIST;
                    break;
                default:
                    sType = VAL_LIST;
                    break;
            }
            xeParams = this.XML_InitRootElement(XML_PARAMS);
            try
            {
                this.BuildValueList(xeShape, xeParams, null, xeRef, sType, sSource, sSourceAttr, "", "", "1", false, false, ref bHasSibling, ref sValueID, null);
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return xeParams;
        }

        /// <summary>
        /// Filters one object by a where element. The where element's first element child names the
        /// object attribute to test (paramAttr) and the param id to expose it under (paramId). A
        /// one-value params list is built from these, and the first element child of that same
        /// element is evaluated as a structure that must return a boolean. For example, paramAttr
        /// "BPMNType", paramId "t" and an object with BPMNType "Task" give a param t holding
        /// "Task", which an Equal expression against val "Task" turns into true.
        /// </summary>
        private bool ProcessParamWhere(XmlElement xeObject, XmlElement xeWhere)
        {
            XmlElement xeParamList;
            XmlElement xeWhereStructure = this.XML_GetFirstChildElement(xeWhere);
            bool bResult;
            
            string sParamAttType = XmlHelper.getAttributeValue(xeWhereStructure, ATTR_PARAM_ATTR, string.Empty);
            string sParamID = XmlHelper.getAttributeValue(xeWhereStructure, ATTR_PARAM_ID, string.Empty);
            string sParamValue = XmlHelper.getAttributeValue(xeObject, sParamAttType, string.Empty);
            xeParamList = this.XML_InitRootElement(XML_PARAMS);
            // The value is set as text after the markup is built, so characters such as < or &
            // in the attribute are kept as data.
            xeParamList.InnerXml = "<param paramId=\"" + sParamID + "\"><values>" + "<val></val></values></param>";
            xeParamList.SelectSingleNode(XML_PARAM + "/" + VAL_VALUES + "/" + XML_VAL).InnerText = sParamValue;
            try
            {
                bResult = Boolean.Parse(this.ProcessStructure(this.XML_GetFirstChildElement(xeWhereStructure), xeParamList));
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception e)
            {
                VelteviaException error = new VelteviaException(e);
                error.ProcessError();
                throw error;
            }
            return bResult;
        }
        
        /// <summary>
        /// Appends one val to a values list kept as XML text, reparsing the text on each call.
        /// Starting from "" and adding "3" and then "4" gives
        /// "&lt;values&gt;&lt;val&gt;3&lt;/val&gt;&lt;val&gt;4&lt;/val&gt;&lt;/values&gt;". The new
        /// value is set as inner text, so any markup characters in it are stored escaped.
        /// </summary>
        private string XML_BuildXmlValueList(string sValueList, string sNewValue)
        {
            XmlDocument xdTemp = new XmlDocument();
            XmlElement xeValueList, xeValue;
            
            if (sValueList.Length == 0)
            {
                xeValueList = this.XML_InitRootElement(XML_VALUES);
            }
            else
            {
                xdTemp.LoadXml(sValueList);
                xeValueList = xdTemp.DocumentElement;
            }
            xeValue = XML_CreateElement(xeValueList.OwnerDocument, XML_VAL);
            xeValue.InnerText = sNewValue;
            if (xeValue != null) xeValueList.AppendChild(xeValue);
            return xeValueList.OuterXml;
        }

		/// <summary>
		/// Each call creates a separate document holding only the empty root, so other code copies
		/// markup text or creates elements through OwnerDocument in order to add children to it.
		/// </summary>
		private XmlElement XML_InitRootElement(string sRootTag) 
		{
			XmlDocument xdTemp = new XmlDocument();
			xdTemp.LoadXml("<" + sRootTag + "/>");
			return xdTemp.DocumentElement;
		}

        /// <summary>
        /// Creates an unattached element owned by the given document, or by a new document when
        /// none is given; the caller must append it.
        /// </summary>
        private XmlElement XML_CreateElement(XmlDocument xdParent, string sTagName)
        {
            if (xdParent == null) xdParent = new XmlDocument();
            XmlElement xeTemp = xdParent.CreateElement(sTagName);
            return xeTemp;
        }

        /// <summary>
        /// Reads one value from a node, first moving to the first match of sPath when a path is
        /// given. "val_attr" returns the named attribute and "val_node" returns the node's text;
        /// any other type throws.
        /// </summary>
        private string GetValueFromXMLNode(XmlElement xeNode, string sValueType, string sPath, string sAttName)
        {
			string sRetValue = string.Empty;
			if (sPath.Length > 0)
			{
            	xeNode = (XmlElement)xeNode.SelectSingleNode(sPath);
			}
            switch (sValueType)
            {
                case VAL_SRC_ATTR:
                    sRetValue = XmlHelper.getAttributeValue(xeNode, sAttName, string.Empty);
                    break;
                case VAL_SRC_NODE:
                    sRetValue = XmlHelper.getTextValue((XmlNode)xeNode);
                    break;
                default:
                    throw new System.ApplicationException(GUILanguage.Instance.BuildErrorString(34, null));
            }
            return sRetValue;
		}

    }
}
