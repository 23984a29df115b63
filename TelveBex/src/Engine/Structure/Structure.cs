/*
 * Keeps an XML tree rooted at a processes element and offers the methods that build and query it:
 * process elements, their subprocesses, and the extended child that holds data, dataField,
 * parameter, formalParameter, actualParameter and dataItems entries. A caller makes a process with
 * createProcessElement or copyProcessElement, which stamp a fresh GUID id and a context-issued
 * newid on it, then attaches it with addProcessElement. Lookups find processes by id, originalid,
 * name or newid through XPath or XmlHelper. Many extended-data getters take a create flag that is
 * passed down to XmlHelper, so one call either finds or builds both the extended element and the
 * matching child. The tree is written out through exportXML or saveXML, and several of these
 * methods catch errors, run VelteviaException.ProcessError and rethrow the wrapper.
 */
using System;
using System.Collections;
using System.Xml;
using TelveBex.Engine.Context;
using TelveBex.Engine.Attributes;

using TelveBex.Utility;

using TelveBex.Reporting.HTML;
using TelveBex.MappingUI;

namespace TelveBex.Engine.Structure
{
    public partial class Structure
    {
        /// <summary>
        /// Supplies GetUniqueID for the newid stamped on new process and subprocess elements, and
        /// the Debug flag that decides whether saveXML(string) writes anything.
        /// </summary>
        private ExportContext velteviaContext = new ExportContext();
        private VendorContext vendorContext = new VendorContext();
        /// <summary>
        /// The single tree that all instance accessors read and write. Its DocumentElement is the
        /// processes root created in the constructor, and process lookups, appends and removals all
        /// work against that root.
        /// </summary>
        private XmlDocument document = new XmlDocument();
        AttributesHelper _AttributesHelper;

        private bool masterNameU_instead_of_shapeName = true;

        public int MAXNAMELENGTH = 20;

        private bool _CollectShapeAttributes = true;

        private bool _ForMapping = false;

        private bool _bGenerateShapeText = true;

        protected bool _OnlyVisioData = false;

        private bool _LookForStencil = false;

        private bool _FilterAttributes = false;

        private bool _CreateValidationConnectionReport = false;

        public Structure()
        {
            // Seeds the tree with an empty processes root. Without it DocumentElement would be
            // null, and getProcesses, addProcessElement and the lookups would throw.
            document.LoadXml("<processes/>");
        }

        public HtmlExportReport _exportReport;

        /// <summary>
        /// Uses the same storage as the public _exportReport field, so a report assigned through
        /// either one is seen through both.
        /// </summary>
        public HtmlExportReport exportReport
        {
            set
            {
                this._exportReport = value;
            }

            get
            {
                return this._exportReport;
            }
        }

        private frmSelectShapeStencil frmshapestencil;
        protected Hashtable _masters;
        protected ArrayList _stencildocumentnames;
        protected HtmlValidationConnectionReport _ValidationConnectionReport;

        public bool CollectShapeAttributes
        {
            set
            {
                _CollectShapeAttributes = value;
            }
            get
            {
                return _CollectShapeAttributes;
            }
        }

        public bool ForMapping
        {
            set
            {
                _ForMapping = value;
            }

            get
            {
                return _ForMapping;
            }
        }

        public bool GenerateShapeText
        {
            set
            {
                _bGenerateShapeText = value;
            }

            get
            {
                return _bGenerateShapeText;
            }
        }

        public bool OnlyVisioData
        {
            set
            {
                _OnlyVisioData = value;
            }

            get
            {
                return _OnlyVisioData;
            }
        }

        /// <summary>
        /// Returns the live document object, so any edit made through this reference changes what
        /// exportXML and saveXML later write.
        /// </summary>
        public XmlDocument XmlDoc
        {
            get { return document; }
        }

        /// <summary>
        /// Counts the direct process children of the given element with an XPath count, which
        /// yields a double; Convert.ToInt32 turns it into an int. A null element gives 0, and a
        /// root with three process children returns 3.
        /// </summary>
        public int GetProcessesCount(XmlElement processesElement)
        {
            int retVal = 0;
            if (processesElement != null)
            {
                object val = processesElement.CreateNavigator().Evaluate("count(./process)");
                if (val != null)
                {
                    retVal = Convert.ToInt32(val);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Counts node elements across all processes together, not per process. With two processes
        /// holding 4 and 5 nodes under their nodes child, the result is 9. Only node elements
        /// directly under process/nodes are counted.
        /// </summary>
        public int GetNodesCount(XmlElement processesElement)
        {
            int retVal = 0;
            if (processesElement != null)
            {
                object val = processesElement.CreateNavigator().Evaluate("count(./process/nodes/node)");
                if (val != null)
                {
                    retVal = Convert.ToInt32(val);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Uses the same pattern as GetNodesCount over process/edges/edge, summing across all
        /// processes; a null element gives 0.
        /// </summary>
        public int GetEdgesCount(XmlElement processesElement)
        {
            int retVal = 0;
            if (processesElement != null)
            {
                object val = processesElement.CreateNavigator().Evaluate("count(./process/edges/edge)");
                if (val != null)
                {
                    retVal = Convert.ToInt32(val);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Saves the instance document to the exact path given. A null or empty path raises an
        /// exception that, like any Save failure, is caught, passed to ProcessError and rethrown as
        /// VelteviaException, so callers see the wrapper type rather than the original exception.
        /// </summary>
        public void exportXML(String filePath)
        {

            try
            {
                if (filePath == null || filePath == "")
                {
                    throw new Exception("invalid path");
                }

                this.document.Save(filePath);
            }
            catch (Exception ex)
            {
                VelteviaException bEx = new VelteviaException(ex);

                bEx.ProcessError();
                throw bEx;
            }

        }

        /// <summary>
        /// Static variant for any document: the file name is joined to the executing directory with
        /// a backslash. A null document or an empty name saves nothing and returns normally. A
        /// non-null document with a null name throws on Length inside the try, so it surfaces as
        /// VelteviaException.
        /// </summary>
        public static void exportXML(XmlDocument xdDoc, String filename)
        {

            try
            {
                if (xdDoc != null && filename.Length > 0)
                {
                    xdDoc.Save(ExportContext.GetExecutingDirectory + @"\" + filename);
                }

            }
            catch (Exception ex)
            {
                VelteviaException bEx = new VelteviaException(ex);

                bEx.ProcessError();
                throw bEx;
            }

        }

        /// <summary>
        /// Always writes to debug.xml in the executing directory, whatever the Debug flag says,
        /// with the same catch, process and rethrow handling.
        /// </summary>
        public void saveXML()
        {
            try
            {
                this.document.Save(ExportContext.GetExecutingDirectory + @"\debug.xml");
            }
            catch (Exception ex)
            {
                VelteviaException bEx = new VelteviaException(ex);

                bEx.ProcessError();
                throw bEx;
            }

        }

        public void saveXML(String filename)
        {

            // Writes only when the context Debug flag is on or the name is exactly validation.xml;
            // otherwise the call does nothing. This method has no catch, so a Save failure reaches
            // the caller as the original exception.
            if (velteviaContext.Debug || filename == "validation.xml")
            {
                // filepath may be empty or null, reset to default if so
                if (filename == null || filename == "")
                {
                    this.document.Save(ExportContext.GetExecutingDirectory + @"\debug.xml");
                }
                else
                {
                    this.document.Save(ExportContext.GetExecutingDirectory + @"\" + filename);
                }
            }
        }

        /// <summary>
        /// Returns only the direct process children of the root, in document order.
        /// </summary>
        public XmlNodeList getProcesses()
        {
            return document.DocumentElement.SelectNodes(@"./process");
        }

        public XmlElement getProcessesElement()
        {
            return document.DocumentElement;
        }

        /// <summary>
        /// Reads the name attribute of the root and falls back to an empty string when the
        /// attribute is absent.
        /// </summary>
        public string getProcessesName()
        {
            string retVal = "";


            try
            {
                XmlElement procsEl = document.DocumentElement;

                if (procsEl != null)
                {
                    retVal = XmlHelper.getAttributeValue(procsEl, "name", "");
                }

            }
            catch (Exception ex)
            {

                VelteviaException bEx = new VelteviaException(ex);

                bEx.ProcessError();
                throw bEx;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true once the attribute is written, and false only when the document has no root
        /// element.
        /// </summary>
        public bool setProcessesName(string name)
        {

            try
            {
                XmlElement procsEl = document.DocumentElement;

                if (procsEl != null)
                {
                    XmlHelper.setAttributeValue(procsEl, "name", name);
                    return true;
                }
            }
            catch (Exception ex)
            {

                VelteviaException bEx = new VelteviaException(ex);

                bEx.ProcessError();
                throw bEx;
            }
            return false;
        }

        /// <summary>
        /// The description is held as the text of a description child of the root, not as an
        /// attribute. Passing false to getUniqueElement looks it up without creating it, so a
        /// missing child yields an empty string.
        /// </summary>
        public string getProcessesDescription()
        {
            string retVal = "";


            try
            {
                XmlElement procsEl = document.DocumentElement;

                if (procsEl != null)
                {
                    XmlElement descEl = XmlHelper.getUniqueElement(procsEl, "description", false);

                    if (descEl != null)
                    {
                        retVal = XmlHelper.getTextValue(descEl);
                    }
                }
            }
            catch (Exception ex)
            {

                VelteviaException bEx = new VelteviaException(ex);

                bEx.ProcessError();
                throw bEx;
            }

            return retVal;
        }

        /// <summary>
        /// Passes true so the description child is created on first use, then sets its text through
        /// XmlHelper.setTextValue.
        /// </summary>
        public bool setProcessesDescription(string description)
        {
            try
            {
                XmlElement procsEl = document.DocumentElement;

                if (procsEl != null)
                {
                    XmlElement descEl = XmlHelper.getUniqueElement(procsEl, "description", true);

                    if (descEl != null)
                    {
                        XmlHelper.setTextValue(descEl, description);
                        return true;
                    }

                }

            }
            catch (Exception ex)
            {

                VelteviaException bEx = new VelteviaException(ex);

                bEx.ProcessError();
                throw bEx;
            }
            return false;
        }

        /// <summary>
        /// Builds an XPath predicate on newid that searches every process. SelectSingleNode returns
        /// the first match in document order or null, and casting null keeps it null.
        /// </summary>
        public XmlElement getProcessesNodeByNewId(int newID)
        {
            return (XmlElement)document.DocumentElement.SelectSingleNode("process/nodes/node[@newid='" + newID.ToString() + "']");
        }

        /// <summary>
        /// String overload of the same lookup; it matches the attribute text exactly as passed, so
        /// "7" and "07" are different keys.
        /// </summary>
        public XmlElement getProcessesNodeByNewId(string newID)
        {
            return (XmlElement)document.DocumentElement.SelectSingleNode("process/nodes/node[@newid='" + newID + "']");
        }

        /// <summary>
        /// Finds the process child whose name attribute equals the argument. Passing false means no
        /// element is created when nothing matches.
        /// </summary>
        public XmlElement getProcessElementByName(string processName)
        {
            return XmlHelper.getUniqueElementByAttributeValue(document.DocumentElement, "process", "name", processName, false);
        }

        public XmlElement getProcessElementByID(string processID)
        {
            return XmlHelper.getUniqueElementByAttributeValue(document.DocumentElement, "process", "id", processID, false);
        }

        public XmlElement getProcessElementByOriginalID(string processID)
        {
            return XmlHelper.getUniqueElementByAttributeValue(document.DocumentElement, "process", "originalid", processID, false);
        }

        public XmlElement createAndAddProcessElement()
        {
            // createProcessElement builds its element with CreateElement, which returns an
            // element, so in practice the null check here only guards the append.
            XmlElement newProcessElement = this.createProcessElement();
            if (newProcessElement != null)
            {
                this.addProcessElement(newProcessElement);
            }
            return newProcessElement;
        }


        /// <summary>
        /// Appends at the end of the root, so process order follows the order of calls. An element
        /// created by a different XmlDocument makes AppendChild throw.
        /// </summary>
        public void addProcessElement(XmlElement processElement)
        {
            if (processElement != null)
            {
                document.DocumentElement.AppendChild(processElement);
            }
        }

        /// <summary>
        /// Creates the element in this document but leaves it detached. It gets its ids at once,
        /// but no lookup finds it until addProcessElement attaches it.
        /// </summary>
        public XmlElement createProcessElement()
        {
            XmlElement retVal = document.CreateElement("process");

            initializeProcessElement(retVal);

            return retVal;
        }

        /// <summary>
        /// XmlElement.Clone makes a deep copy, so all children come along. The id and newid are
        /// then set again, so the copy does not share either value with its source, while other
        /// attributes such as name, originalid and packageid keep the source values. The copy stays
        /// detached, like a new element.
        /// </summary>
        public XmlElement copyProcessElement(XmlElement processElement)
        {
            XmlElement retVal = (XmlElement)processElement.Clone();

            initializeProcessElement(retVal);

            return retVal;
        }

        /// <summary>
        /// Sets id to a fresh GUID string and newid to the next number issued by the export
        /// context.
        /// </summary>
        private void initializeProcessElement(XmlElement processNode)
        {
            XmlHelper.setAttributeValue(processNode, "id", Guid.NewGuid().ToString());
            XmlHelper.setAttributeValue(processNode, "newid", this.velteviaContext.GetUniqueID.ToString());
        }

        /// <summary>
        /// RemoveChild needs the element to be a direct child of the root; an element that is
        /// detached or nested elsewhere makes it throw.
        /// </summary>
        public void removeProcessElement(XmlElement processElement)
        {
            if (processElement != null)
            {
                document.DocumentElement.RemoveChild(processElement);
            }
        }

        /// <summary>
        /// A missing attribute and a null element both yield an empty string, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public string getProcessPackageID(XmlElement processElement)
        {

            if (processElement != null)
            {
                return XmlHelper.getAttributeValue(processElement, "packageid", "");
            }

            return "";
        }

        public bool setProcessPackageID(XmlElement processElement, String packageid)
        {

            if (processElement != null)
            {
                XmlHelper.setAttributeValue(processElement, "packageid", packageid);
                return true;
            }


            return false;
        }

        /// <summary>
        /// Resolves the id first. An unknown id gives a null element, which the element overload
        /// turns into an empty name.
        /// </summary>
        public string getProcessName(string processID)
        {
            return this.getProcessName(this.getProcessElementByID(processID));
        }

        public string getProcessName(XmlElement processElement)
        {
            if (processElement != null)
            {
                return XmlHelper.getAttributeValue(processElement, "name", "");
            }

            return "";
        }

        public string getProcessNewID(XmlElement processElement)
        {
            if (processElement != null)
            {
                return XmlHelper.getAttributeValue(processElement, "newid", "");
            }

            return "";
        }

        /// <summary>
        /// Returns false when no process has the given id, because the element overload rejects
        /// null.
        /// </summary>
        public bool setProcessName(string processID, string name)
        {
            return this.setProcessName(this.getProcessElementByID(processID), name);
        }

        public bool setProcessName(XmlElement processElement, string name)
        {
            if (processElement != null)
            {
                XmlHelper.setAttributeValue(processElement, "name", name);
                return true;
            }
            return false;
        }

        public bool setProcessNewID(XmlElement processElement, string id)
        {
            if (processElement != null)
            {
                XmlHelper.setAttributeValue(processElement, "newid", id);
                return true;
            }
            return false;
        }

        public bool setProcessOriginalID(XmlElement processElement, string id)
        {
            if (processElement != null)
            {
                XmlHelper.setAttributeValue(processElement, "originalid", id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes an XmlNode, so it reads originalid from any node that carries it, not only from
        /// process elements.
        /// </summary>
        public string getProcessOriginalID(XmlNode nodeElement)
        {
            if (nodeElement != null)
            {
                return XmlHelper.getAttributeValue(nodeElement, "originalid", "");
            }
            return "";
        }

        public bool setProcessVisioPageId(XmlElement processElement, string procPageId)
        {
            if (processElement != null)
            {
                XmlHelper.setAttributeValue(processElement, "proc_page", procPageId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the string "-1" as the default both for a null element and for a missing proc_page
        /// attribute, so callers test for "-1" rather than for an empty string.
        /// </summary>
        public string getProcessVisioPageId(XmlElement processElement)
        {
            if (processElement != null)
            {
                return XmlHelper.getAttributeValue(processElement, "proc_page", "-1");
            }
            return "-1";
        }

        public string getProcessDescription(string processID)
        {
            return this.getProcessDescription(this.getProcessElementByID(processID));
        }

        public string getProcessDescription(XmlElement processElement)
        {
            // Like the root description, a process description is the text of a description child.
            // Here it is read without creating that child, so a missing child gives an empty
            // string.
            if (processElement != null)
            {
                XmlElement nodeElement = XmlHelper.getUniqueElement(processElement, "description", false);
                if (nodeElement != null)
                {
                    return XmlHelper.getTextValue(nodeElement);
                }
            }
            return "";
        }

        public bool setProcessDescription(string processID, string description)
        {
            return this.setProcessDescription(this.getProcessElementByID(processID), description);
        }

        public bool setProcessDescription(XmlElement processElement, string description)
        {
            if (processElement != null)
            {
                XmlElement nodeElement = XmlHelper.getUniqueElement(processElement, "description", true);
                if (nodeElement != null)
                {
                    XmlHelper.setTextValue(nodeElement, description);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Reads the IsActivitySet extended data entry as a boolean through
        /// getExtendedDataValueBooleanByName. A null element gives false without any lookup.
        /// </summary>
        public bool getProcessExtendedDataIsActivitySet(System.Xml.XmlElement processElement)
        {
            bool retVal = false;

            if (processElement != null)
            {
                retVal = this.getExtendedDataValueBooleanByName(processElement, "IsActivitySet");
            }

            return retVal;
        }

        /// <summary>
        /// Looks the process up by id on every call, so an unknown id makes this return an empty
        /// string and makes setProcessReadin return false.
        /// </summary>
        public string getProcessReadin(string processID)
        {
            XmlElement processEl = this.getProcessElementByID(processID);
            if (processEl != null)
            {
                return XmlHelper.getAttributeValue(processEl, "readin", "");
            }
            return "";
        }

        public bool setProcessReadin(string processID, string readin)
        {
            XmlElement processEl = this.getProcessElementByID(processID);
            if (processEl != null)
            {
                XmlHelper.setAttributeValue(processEl, "readin", readin);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the first node under this process's nodes child whose BPMNType is Pool. Returns
        /// null when there is none or when the element is null.
        /// </summary>
        public XmlNode getProcessPool(XmlElement processElement)
        {
            if (processElement != null)
            {
                return processElement.SelectSingleNode("nodes/node[@BPMNType='Pool']");
            }
            return null;
        }

        #region Default Process

        /// <summary>
        /// Static so it works on any process node. It sets isDefault to true and writes nothing
        /// when the node is null.
        /// </summary>
        public static void setProcessIsDefault(XmlNode xnProcess)
        {
            if (xnProcess != null)
            {
                XmlHelper.setAttributeValue(xnProcess, "isDefault", true);
            }
        }

        /// <summary>
        /// Uses the boolean overload of getAttributeValue with false as the default, so a process
        /// without the attribute counts as not default.
        /// </summary>
        public static bool getProcessIsDefault(XmlNode xnProcess)
        {
            bool retbool = false;
            if (xnProcess != null)
            {
                retbool = XmlHelper.getAttributeValue(xnProcess, "isDefault", false);
            }
            return retbool;
        }

        /// <summary>
        /// Runs the same Pool test as getProcessPool but returns only whether a match exists. It is
        /// static and takes any XmlNode.
        /// </summary>
        public static bool getProcessContainsPool(XmlNode xnProcess)
        {
            bool retbool = false;

            if (xnProcess != null)
            {
                string sPath = "./nodes/node[@BPMNType='Pool']";
                retbool = !(null == xnProcess.SelectSingleNode(sPath));
            }
            return retbool;
        }

        #endregion

        /// <summary>
        /// Returns only subprocess elements under the subprocesses wrapper. A null processNode
        /// throws, because SelectNodes is called on it.
        /// </summary>
        public XmlNodeList getSubProcesses(XmlElement processNode)
        {
            return processNode.SelectNodes(@"./subprocesses/subprocess");
        }

        // Subprocesses Sections
        public XmlElement createAndAddSubProcessElement(XmlElement processNode)
        {
            // Creates the subprocesses wrapper if it is absent before building the child.
            // addSubProcessElement looks the wrapper up again and gets the same element, and the
            // new subprocess is appended last.
            XmlElement subprocessesNode = XmlHelper.getUniqueElement(processNode, "subprocesses", true);

            if (subprocessesNode != null)
            {
                XmlElement newSubProcess = createSubProcessElement();
                if (newSubProcess != null)
                {
                    addSubProcessElement(processNode, newSubProcess);
                    return newSubProcess;
                }
            }

            return null;
        }

        public XmlElement createSubProcessElement()
        {
            // Gives a subprocess the same identity pair as a process, a GUID id and a
            // context-issued newid, here written through setNodeNewId with the numeric value.
            XmlElement retVal = document.CreateElement("subprocess");

            if (retVal != null)
            {
                XmlHelper.setAttributeValue(retVal, "id", Guid.NewGuid().ToString());
                setNodeNewId(retVal, velteviaContext.GetUniqueID);

                return retVal;
            }

            return null;
        }

        public void addSubProcessElement(XmlElement processNode, XmlElement subProcessElement)
        {
            // Asks for the wrapper with create set to true, so adding to a process that had no
            // subprocesses builds the wrapper first. A null subProcessElement is ignored, but the
            // wrapper is still created.
            XmlElement subprocessNode = XmlHelper.getUniqueElement(processNode, "subprocesses", true);

            if (subprocessNode != null && subProcessElement != null)
            {
                subprocessNode.AppendChild(subProcessElement);
            }
        }

        /// <summary>
        /// Reads an attribute from the extended child without creating it. A missing extended
        /// element and a missing attribute both give string.Empty.
        /// </summary>
        public string getExtendedNodeAttribute(XmlElement objectElement, string sAttribute)
        {
            string sResult = string.Empty;
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", false);
            if (extendedElement != null)
            {
                sResult = XmlHelper.getAttributeValue(extendedElement, sAttribute, string.Empty);
            }
            return sResult;
        }

        /// <summary>
        /// With create set to true, both the extended wrapper and the data entry with this id are
        /// made on demand; with false, a missing level at either depth yields null. Entries sit
        /// under extended as data elements keyed by their id attribute.
        /// </summary>
        public XmlElement getExtendedDataElementByID(XmlElement objectElement, string dataID, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "data", "id", dataID, create);
            }

            return null;
        }

        public XmlElement getExtendedDataElementByName(XmlElement objectElement, string dataName, bool create)
        {
            // Follows the same find-or-create path, keyed on the name attribute of data entries.
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "data", "name", dataName, create);
            }

            return null;
        }
        /// <summary>
        /// Matches on name and index together, so one name can appear once per index. For example,
        /// name Arg with index 0 and name Arg with index 1 are two separate data entries.
        /// </summary>
        public XmlElement getExtendedDataElementByNameAndIndex(XmlElement objectElement, string dataName, string index, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByMultipleAttributeValue(extendedElement, "data", new string[] { "name", "index" }, new string[] { dataName, index }, create);
            }

            return null;
        }
        /// <summary>
        /// dataField entries are separate elements from data entries under the same extended child,
        /// so a dataField and a data entry with equal id values are distinct.
        /// </summary>
        public XmlElement getExtendedDataFieldElementByID(XmlElement objectElement, string dataID, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "dataField", "id", dataID, create);
            }

            return null;
        }
        /// <summary>
        /// Keys dataField entries on their indexID attribute rather than on id.
        /// </summary>
        public XmlElement getExtendedDataFieldElementByIndexID(XmlElement objectElement, string index, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "dataField", "indexID", index, create);
            }

            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, when the element or its extended child is missing, so
        /// callers must check for null before iterating.
        /// </summary>
        public XmlNodeList getExtendedCustomPropList(XmlElement objectElement)
        {
            XmlNodeList nlCustomList = null;
            XmlNode xnExtendedElement = null;
            if (objectElement != null)
            {
                xnExtendedElement = XmlHelper.getUniqueElement(objectElement, "extended", false);
                if (xnExtendedElement != null)
                {
                    nlCustomList = xnExtendedElement.SelectNodes("./customProp");
                }
            }
            return nlCustomList;
        }

        public XmlElement getExtendedDataFieldElementByName(XmlElement objectElement, string dataName, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "dataField", "name", dataName, create);
            }

            return null;
        }

        /// <summary>
        /// Looks up with create set to false, so testing for existence never adds an extended
        /// element or an entry; the other has methods below follow the same pattern.
        /// </summary>
        public bool hasExtendedDataFieldElementByID(XmlElement objectElement, string dataID)
        {
            return (null != getExtendedDataFieldElementByID(objectElement, dataID, false));
        }

        public bool hasExtendedFormalParameterByID(XmlElement objectElement, string dataID)
        {
            return (null != getExtendedFormalParameterElementByID(objectElement, dataID, false));
        }

        /// <summary>
        /// parameter entries are separate elements from formalParameter and actualParameter
        /// entries; this lookup keys them by name, and the next one by id.
        /// </summary>
        public XmlElement getExtendedParamElementByName(XmlElement objectElement, string paramName, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "parameter", "name", paramName, create);
            }

            return null;
        }


        public XmlElement getExtendedParamElementById(XmlElement objectElement, string paramId, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "parameter", "id", paramId, create);
            }

            return null;
        }



        public bool hasExtendedParamElementByName(XmlElement objectElement, string paramName)
        {
            return (null != getExtendedParamElementByName(objectElement, paramName, false));
        }
        public bool hasExtendedDataElementByName(XmlElement objectElement, string dataName)
        {
            return (null != getExtendedDataElementByName(objectElement, dataName, false));
        }

        /// <summary>
        /// Keys data entries on their xmltargetnode attribute, with the same find-or-create
        /// behaviour as the other lookups.
        /// </summary>
        public XmlElement getExtendedDataElementByXmlTargetNode(XmlElement objectElement, string xmltargetNode, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "data", "xmltargetnode", xmltargetNode, create);
            }

            return null;
        }

        public bool hasExtendedDataElementByXmlTargetNode(XmlElement objectElement, string xmltargetNode)
        {
            return (null != getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false));
        }

        /// <summary>
        /// Combines the fixed name key with one attribute the caller chooses. For dataName Input,
        /// attrName scope and attrValue local, only a data element with both name Input and scope
        /// local matches, and with create set to true such an element is made with both attributes.
        /// </summary>
        public XmlElement getExtendedDataElementByNameAndAttributes(XmlElement objectElement, string dataName, string attrName, string attrValue, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                string[] strAttrNames = { "name", attrName };
                string[] strAttrVals = { dataName, attrValue };

                return XmlHelper.getUniqueElementByMultipleAttributeValue(extendedElement, "data", strAttrNames, strAttrVals, create);
            }

            return null;
        }

        // returns data list item
        public static XmlNode getExtendedDataItemListByName(XmlNode objectElement, string dataListName, bool create)
        {
            // Casts to XmlElement, so a node of another kind throws here. After the dataItems list
            // is found or created by name, a new GUID id is assigned on every call, so repeated
            // calls for the same list change its id each time.
            XmlElement extendedElement = XmlHelper.getUniqueElement((XmlElement)objectElement, "extended", create);
            if (extendedElement != null)
            {
                XmlNode xnDataItemList = XmlHelper.getUniqueElementByAttributeValue(extendedElement, "dataItems", "name", dataListName, create);
                XmlHelper.setAttributeValue(xnDataItemList, "id", Guid.NewGuid().ToString());

                return xnDataItemList;
            }

            return null;
        }

        /// <summary>
        /// Appends a blank item element to the list and returns it for the caller to fill. The item
        /// is created by the list's own OwnerDocument, so this works for lists in any document, and
        /// each call adds another item even if the previous one was never filled.
        /// </summary>
        public static XmlNode getExtendedDataItemListNewEntry(XmlNode dataListNode)
        {

            XmlNode retNode = null;
            if (dataListNode != null)
            {
                retNode = dataListNode.OwnerDocument.CreateElement("item");
                dataListNode.AppendChild(retNode);
            }

            return retNode;
        }

        /// <summary>
        /// Returns every dataItems list under extended, or null when there is no extended element.
        /// </summary>
        public static XmlNodeList getExtendedDataItemLists(XmlNode objectElement)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement((XmlElement)objectElement, "extended", false);
            if (extendedElement != null)
            {
                XmlNodeList nlDataItemLists = extendedElement.SelectNodes("./dataItems");
                return nlDataItemLists;
            }
            return null;
        }

        /// <summary>
        /// Keys actualParameter entries by name and index together, which is the form
        /// setExtendedActualParamsIndexed writes.
        /// </summary>
        public XmlElement getExtendedActualParamElementByNameAndIndex(XmlElement objectElement, string dataName, string index, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByMultipleAttributeValue(extendedElement, "actualParameter", new string[] { "name", "index" }, new string[] { dataName, index }, create);
            }

            return null;
        }

        /// <summary>
        /// Copies each source parameter's text into an actualParameter entry under the object's
        /// extended element and numbers the entries consecutively from iIndexStart. It returns the
        /// next free index so calls can be chained. For example, three source parameters with
        /// iIndexStart 2 get indexes 2, 3 and 4 and the result is 5; a null or empty list writes
        /// nothing and returns iIndexStart unchanged.
        /// </summary>
        public int setExtendedActualParamsIndexed(XmlNodeList actualParamList, XmlElement objectElement, string actualParamName, string actualParamXmlTarget, int iIndexStart)
        {
            int retVal = 0;
            if (actualParamList != null && actualParamList.Count != 0)
            {
                // step through the actual parameters and store them indexed

                retVal = actualParamList.Count;
                for (int iCount = 0; iCount < retVal; iCount++)
                {
                    // The cast requires every list item to be an element; a text or comment node
                    // would throw here.
                    XmlElement xeActualParam = (XmlElement)actualParamList[iCount];
                    int i = iIndexStart + iCount;
                    // Passing create as true builds the entry on first use, while an existing
                    // entry with this name and index is reused and its values are set again.
                    XmlElement actualParamElement = this.getExtendedActualParamElementByNameAndIndex(objectElement, actualParamName, (i).ToString(), true);
                    if (actualParamElement != null)
                    {
                        this.setExtendedDataValue(actualParamElement, XmlHelper.getTextValue(xeActualParam));
                        this.setExtendedDataXmlTargetNode(actualParamElement, actualParamXmlTarget);
                        this.setExtendedDataValueIndex(actualParamElement, (i).ToString());
                    }
                }
            }
            // Adding the start turns the count into the next free index; when nothing was copied,
            // retVal is still 0, so the start itself comes back.
            retVal += iIndexStart;
            return retVal;
        }


        /// <summary>
        /// formalParameter entries are separate elements under extended and are keyed here by id;
        /// the next method keys them by name.
        /// </summary>
        public XmlElement getExtendedFormalParameterElementByID(XmlElement objectElement, string formalParameterID, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "formalParameter", "id", formalParameterID, create);

            }

            return null;
        }

        public XmlElement getExtendedFormalParameterElementByName(XmlElement objectElement, string formalParameterName, bool create)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(objectElement, "extended", create);
            if (extendedElement != null)
            {
                return XmlHelper.getUniqueElementByAttributeValue(extendedElement, "formalParameter", "name", formalParameterName, create);
            }

            return null;
        }

        /// <summary>
        /// The formal parameter setters write plain attributes on an element that one of the
        /// lookups above already found or made, and each returns false only for a null element.
        /// </summary>
        public bool setExtendedFormalParameterName(XmlNode formalParameterElement, string name)
        {
            if (formalParameterElement != null)
            {
                XmlHelper.setAttributeValue(formalParameterElement, "name", name);
                return true;
            }
            return false;
        }

        public bool setExtendedFormalParameterDescription(XmlNode formalParameterElement, string description)
        {
            if (formalParameterElement != null)
            {
                XmlHelper.setAttributeValue(formalParameterElement, "description", description);
                return true;
            }
            return false;
        }

        public string getExtendedFormalParameterDescription(XmlNode formalParameterElement)
        {
            if (formalParameterElement != null)
            {
                return XmlHelper.getAttributeValue(formalParameterElement, "description", string.Empty);
            }
            return string.Empty;
        }

        public bool setExtendedFormalParameterLength(XmlNode formalParameterElement, string length)
        {
            if (formalParameterElement != null)
            {
                XmlHelper.setAttributeValue(formalParameterElement, "length", length);
                return true;
            }
            return false;
        }

        public bool setExtendedFormalParameterIsArray(XmlNode formalParameterElement, bool isArray)
        {
            if (formalParameterElement != null)
            {
                // isArray goes through the boolean overload of setAttributeValue, which decides
                // how the flag is written as text.
                XmlHelper.setAttributeValue(formalParameterElement, "isArray", isArray);
                return true;
            }
            return false;
        }

        public bool setExtendedFormalParameterMode(XmlNode formalParameterElement, string mode)
        {
            if (formalParameterElement != null)
            {
                XmlHelper.setAttributeValue(formalParameterElement, "mode", mode);
                return true;
            }
            return false;
        }

        public bool setExtendedFormalParameterType(XmlNode formalParameterElement, string type)
        {
            if (formalParameterElement != null)
            {
                XmlHelper.setAttributeValue(formalParameterElement, "type", type);
                return true;
            }
            return false;
        }



        public bool setExtendedDataBPMNName(XmlElement nodeElement, string name)
        {
            // Unlike the data entries, this name and the description below are attributes of the
            // extended element itself, which is created on demand, not attributes of a child
            // entry.
            XmlElement extendedElement = XmlHelper.getUniqueElement(nodeElement, "extended", true);
            if (extendedElement != null)
            {
                XmlHelper.setAttributeValue(extendedElement, "name", name);
                return true;
            }
            return false;
        }

        public bool setExtendedDataBPMNDescription(XmlElement nodeElement, string description)
        {
            XmlElement extendedElement = XmlHelper.getUniqueElement(nodeElement, "extended", true);
            if (extendedElement != null)
            {
                XmlHelper.setAttributeValue(extendedElement, "description", description);
                return true;
            }
            return false;
        }

        public string getExtendedDataBPMNName(XmlElement nodeElement)
        {
            // Read counterpart that never creates extended, so a node without an extended child
            // returns an empty string.
            XmlElement extendedElement = XmlHelper.getUniqueElement(nodeElement, "extended", false);
            if (extendedElement != null)
            {
                return XmlHelper.getAttributeValue(extendedElement, "name", "");
            }
            return "";
        }

    }
}
