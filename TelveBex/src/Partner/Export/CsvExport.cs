/*
 * Writes a process structure out as CSV, with one file per record type, named from the type's
 * DisplayName attribute or class name inside the folder mFileName. Each overridden hook reads the
 * structure XML, fills a record object and passes it to DoSingleWrite, which opens, writes and
 * closes the file for that one row. There is one first-write flag per record type: the first row
 * of a type opens its file without append, and later rows append to it. markActivitySetProcesses
 * must run before CanWriteProcess and writeActivitySets, because it tags activity-set processes
 * and creates the cache that lets each activity set be written once.
 */
namespace TelveBex.Partner.Export
{
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// Zusammenfassung für CSVExport.
    /// </summary>
    public class CsvExport : FileExportBase
    {
        #region Internal Attributes
        /// <summary>
        /// When true, every write appends, including the first record of each type, so existing
        /// file contents are kept.
        /// </summary>
        private bool _Append = false;
        /// <summary>
        /// Passed unchanged to every CSVWriter this class creates; nothing here changes it after
        /// construction.
        /// </summary>
        private bool _WriteHeader = true;
        /// <summary>
        /// Node element names listed in the constructor; each is copied into _htRecNodes as both
        /// key and value.
        /// </summary>
        private string[] _saRecognizedNodes;
        /// <summary>
        /// Transition element names, copied the same way into _htRecTran.
        /// </summary>
        private string[] _saRecognizedTran;
        /// <summary>
        /// Lookup tables built from the two name arrays, where each name maps to itself, so a key
        /// lookup returns the name unchanged.
        /// </summary>
        private System.Collections.Hashtable _htRecNodes;
        private System.Collections.Hashtable _htRecTran;
        /// <summary>
        /// Activity-set ids already written in this export. markActivitySetProcesses creates the
        /// list, and writeActivitySet adds an id before writing that set's contents and recursing.
        /// A set reached from several sub-processes, or through a cycle of nested sets, is
        /// therefore written only once.
        /// </summary>
        private System.Collections.ArrayList _exportedActivitySets;
        /// <summary>
        /// One flag per record type, true until the first record of that type is written.
        /// DoSingleWrite opens the file without append while the flag is true. Each writer clears
        /// its flag only after the write returns, so a failed first write leaves it set and the
        /// next attempt again opens without append. firstActivity is public, unlike the others.
        /// </summary>
        private bool firstWritePackage = true;
        private bool firstProcess = true;
        private bool firstWritePool = true;
        private bool firstWriteLane = true;
        public bool firstActivity = true;
        private bool firstTransit = true;
        private bool firstWriteAttributeActivity = true;
        private bool firstWriteAttributeTransition = true;
        private bool firstDataField = true;
        private bool firstWriteParameter = true;
        #endregion

        // Ensures dictionary initialization on construction
        public CsvExport()
        {
            // ShapeBase is built from the structure field as it stands when the constructor runs.
            this.ExportShapes = new TelveBex.Partner.Shapes.ShapeBase(this.structure);

            _saRecognizedNodes = new string[]
				{
					"Description", "Performer", "NodeGraphicsInfo"
				};

            _saRecognizedTran = new string[]
				{
					"Description", "ConnectorGraphicsInfo"
				};

            // Both dialog titles are looked up by message key in the GUI language table.
            frmPackageInputDialog.Title = Utility.Language.GUILanguage.Instance.GetMessageString("msgVelteviaPackHead");
            frmProcessInputDialog.Title = Utility.Language.GUILanguage.Instance.GetMessageString("msgVelteviaProcHead");

            // Capacity matches the array length; Hashtable.Add throws on a duplicate key, so each
            // recognized name has to be distinct.
            _htRecNodes = new System.Collections.Hashtable(_saRecognizedNodes.Length);

            foreach (string sKey in _saRecognizedNodes)
            {
                _htRecNodes.Add(sKey, sKey);
            }

            _htRecTran = new System.Collections.Hashtable(_saRecognizedTran.Length);

            foreach (string sKey in _saRecognizedTran)
            {
                _htRecTran.Add(sKey, sKey);
            }
        }

        #region Generic Export Stuff

        /// <summary>
        /// Builds the target path for a record type. Example: Package is marked
        /// DisplayName("Packages"), so with mFileName "out" it gives "out\Packages.csv". A type
        /// without the attribute, or with an empty display name, uses its class name instead.
        /// </summary>
        private string GetFileName(System.Type t)
        {
            string name = null;

            // Inherit is false, so only a DisplayName declared on the type itself counts, not one
            // on a base class.
            Object[] dna = t.GetCustomAttributes(typeof(DisplayNameAttribute), false);
            if (dna != null && dna.Length > 0)
            {
                name = ((DisplayNameAttribute)dna[0]).DisplayName;
            }

            // Set the name from the Type info, if it hasn't been changed by the Attribute
            if (name == null || name.Length == 0)
            {
                // Reached both when the attribute is missing and when it holds an empty string.
                name = t.Name;
            }

            // mFileName is treated as a folder: the name is joined to it with a backslash and
            // given the .csv extension.
            return mFileName + "\\" + name + ".csv";
        }

        #region DoSingleWrite

        /// <summary>
        /// Opens, writes one record and disposes the writer on every call, so each CSV file is
        /// reopened once per record. The file is appended to when this is not the first write of
        /// its type or when _Append is set. Any failure is rethrown as a VelteviaException, and the
        /// writer is disposed either way.
        /// </summary>
        protected void DoSingleWrite(object objShape, bool firstWrite)
        {
            // Declared outside the try so the finally block can dispose it; it stays null when the
            // constructor throws, which is why finally checks for null.
            CSVWriter oCSVWrt = null;

            try
            {
                // The append argument is false only when this is the first record of its type and
                // _Append is off; in every other case the record goes to the end of the existing
                // file. The separator comes from the vendor context and the line end is
                // Environment.NewLine.
                oCSVWrt = new CSVWriter(GetFileName(objShape.GetType()), !firstWrite || _Append, _WriteHeader, Context.VendorContext.ExportCSVSeparator, Environment.NewLine, "\"");
                oCSVWrt.WriteRecord(objShape);
            }
            catch (Utility.VelteviaException oByzEx)
            {
                // An error that is already a VelteviaException is traced and rethrown as is; a
                // throw inside a catch block is not caught by the sibling handler below, so it is
                // not wrapped a second time.
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (Exception oEx)
            {
                // Any other exception is wrapped, and ProcessError is called on the wrapper,
                // whereas the branch above only calls TraceError.
                Utility.VelteviaException oByzEx = new Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
            finally
            {
                // Runs on success and on failure, so the file is released before the next record
                // reopens the same file.
                if (oCSVWrt != null) oCSVWrt.Dispose();
            }
        }
        #endregion

        protected override void WriteCreatedByInfo()
        {
            // don't write this info into csv files
        }

        /// <summary>
        /// Returns false for any process carrying an activitySetID attribute.
        /// markActivitySetProcesses sets that attribute, and such processes are written by
        /// writeActivitySet as activity-set rows rather than as ordinary processes.
        /// </summary>
        protected override bool CanWriteProcess(TelveBex.Engine.Structure.Structure structure
            , System.Xml.XmlElement processElement)
        {
            return Utility.XmlHelper.hasAttribute(processElement, "activitySetID") == false;
        }
        #endregion

        #region Begin and End Package

        /// <summary>
        /// Writes the Package row: name and description come from the structure, the date format
        /// from the vendor context, and Created is the local time of the export.
        /// </summary>
        protected override void WriteBeginPackage(TelveBex.Engine.Structure.Structure structure, string packageID)
        {
            try
            {
                Package o = new Package();
                o.Id = packageID;
                o.Name = structure.getProcessesName();
                o.Created = DateTime.Now;
                // OEM builds take the vendor from the vendor context; all others use the company
                // string from VelteviaContext.
                o.Vendor = (Engine.Context.GUIContext.OEMVersion) ? Context.VendorContext.Vendor : Context.VelteviaContext.GetCompanyString.ToString();
                o.Description = structure.getProcessesDescription();
                o.DateFormat = TelveBex.Partner.Context.VendorContext.DateFormat;

                DoSingleWrite(o, this.firstWritePackage);
                // Cleared only after the write succeeds, so any later Package rows in the same
                // export append.
                this.firstWritePackage = false;
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// The CSV output has no closing record for a package.
        /// </summary>
        protected override void WriteEndPackage()
        {
        }
        #endregion

        #region Processes

        /// <summary>
        /// Writes one Process row per ordinary process. AccessLevel, ProcessType and Status are
        /// fixed values, identical for every process. IsActivitySet is false here, while
        /// writeActivitySet writes the same record type with it set to true.
        /// </summary>
        protected override void WriteBeginProcess(TelveBex.Engine.Structure.Structure structure, System.Xml.XmlElement processElement)
        {
            try
            {
                Process o = new Process();
                // The id is the element's newid attribute, or an empty string when that attribute
                // is absent.
                o.Id = Utility.XmlHelper.getAttributeValue(processElement, "newid", "");
                o.Name = structure.getProcessName(processElement);
                o.AccessLevel = "PUBLIC";
                o.ProcessType = "None";
                o.Status = "None";
                o.IsActivitySet = false;
                o.Created = System.DateTime.Now;
                o.Description = structure.getProcessDescription(processElement);
                o.PackageId = structure.getProcessPackageID(processElement);

                DoSingleWrite(o, this.firstProcess);
                this.firstProcess = false;
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }


        /// <summary>
        /// Writes the pools
        /// </summary>
        private void writePools(System.Xml.XmlElement globalDoc, TelveBex.Engine.Structure.Structure structure, string packageID)
        {
            // Collects every Pool node in the processes of the given package and writes one Pool
            // row per distinct newid, followed straight away by that pool's Lane rows. packageID
            // is placed inside the quoted XPath literal, so "P1" gives
            // //process[@packageid='P1']/nodes/node[@BPMNType='Pool'].
            string xpath = "//process[@packageid='" + packageID + "']/nodes/node[@BPMNType='Pool']";

            // to check if a process belongs to the current package, check the nodes
            string xpath2 = "//processes/process[nodes/node[@id='";
            // xpath2 and xpath3 enclose a pool's id: for id "12" the result is
            // //processes/process[nodes/node[@id='12']], which selects the process containing that
            // pool.
            string xpath3 = "']]";
            string finalPath = null;

            System.Xml.XmlNodeList poolNodes = null;
            System.Collections.IEnumerator poolNodesEnum = null;
            System.Xml.XmlElement curPool = null;
            string id = null;
            string name = null;

            // Newids already written by this call. A later node with the same newid is skipped, so
            // it produces no second Pool row and no second set of lanes.
            System.Collections.ArrayList alProcessed = new System.Collections.ArrayList();

            try
            {
                poolNodes = globalDoc.SelectNodes(xpath);

                if (poolNodes != null)
                {
                    poolNodesEnum = poolNodes.GetEnumerator();
                    while (poolNodesEnum.MoveNext() == true)
                    {
                        curPool = (System.Xml.XmlElement)poolNodesEnum.Current;
                        id = Utility.XmlHelper.getAttributeValue(curPool, "newid", "");

                        if (alProcessed.Contains(id) == false)
                        {
                            alProcessed.Add(id);

                            Pool o = new Pool();

                            o.Id = id;

                            name = Utility.XmlHelper.getAttributeValue(curPool, "text", "");
                            // When the pool has no text, the name falls back to name plus newid,
                            // e.g. name "Pool" and newid "7" give "Pool.7".
                            if (name.Length <= 0)
                            {
                                name = Utility.XmlHelper.getAttributeValue(curPool, "name", "") + "." + Utility.XmlHelper.getAttributeValue(curPool, "newid", "");
                            }
                            o.Name = name;

                            // Every pool row is written with a visible boundary.
                            o.BoundaryVisible = true;

                            finalPath = xpath2 + Utility.XmlHelper.getAttributeValue(curPool, "id", "") + xpath3;
                            // The owning process is found through the pool's id attribute, but the
                            // row stores that process's newid; the name variable is reused here to
                            // hold it.
                            name = Utility.XmlHelper.getAttributeValue(globalDoc.SelectSingleNode(finalPath), "newid", "");

                            o.ProcessId = name;

                            DoSingleWrite(o, this.firstWritePool);
                            // After the first pool row, later pools append to the same file.
                            this.firstWritePool = false;

                            // write the lanes of the current pools
                            this.writeLanes(curPool, globalDoc, structure);
                        }
                    }
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        private void writeLanes(System.Xml.XmlElement parentNode, System.Xml.XmlElement globalDoc, TelveBex.Engine.Structure.Structure structure)
        {
            string xpath = "//nodes/node[@BPMNType='Lane' and containers/container[@id='";
            string xpath2 = "']]";
            string finalPath = null;

            System.Xml.XmlNodeList laneNodes = null;
            System.Collections.IEnumerator laneNodesEnum = null;
            System.Xml.XmlElement curLane = null;
            string id = null;
            // newID first holds the pool's id for the query and is then reused for each lane's
            // display name.
            string newID = null;

            System.Collections.ArrayList alProcessed = new System.Collections.ArrayList();
            try
            {
                newID = Utility.XmlHelper.getAttributeValue(parentNode, "id", "");
                finalPath = xpath + newID + xpath2;
                laneNodes = globalDoc.SelectNodes(finalPath);

                if (laneNodes != null)
                {
                    laneNodesEnum = laneNodes.GetEnumerator();
                    while (laneNodesEnum.MoveNext() == true)
                    {
                        curLane = (System.Xml.XmlElement)laneNodesEnum.Current;

                        id = Utility.XmlHelper.getAttributeValue(curLane, "newid", "");
                        // Lanes are deduplicated by newid within one pool only; alProcessed is
                        // local, so a lane listed under two pools is written once for each pool.
                        if (alProcessed.Contains(id) == false)
                        {
                            alProcessed.Add(id);

                            newID = Utility.XmlHelper.getAttributeValue(curLane, "text", "");
                            // Same fallback as for pools: name "Lane" and newid "3" give "Lane.3".
                            if (newID.Length <= 0)
                            {
                                newID = Utility.XmlHelper.getAttributeValue(curLane, "name", "") + "." + Utility.XmlHelper.getAttributeValue(curLane, "newid", "");
                            }

                            Lane o = new Lane();

                            o.Id = id;
                            o.Name = newID;
                            o.PoolId = Utility.XmlHelper.getAttributeValue(parentNode, "newid", "");

                            DoSingleWrite(o, this.firstWriteLane);
                            this.firstWriteLane = false;
                        }
                    }
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// No row marks the end of a process.
        /// </summary>
        protected override void writeEndProcess(System.Xml.XmlElement processElement, TelveBex.Engine.Structure.Structure structure)
        {
        }

        #endregion

        #region Activity Sets

        /// <summary>
        /// Visits every process and reads its first Start-mapped node. When that node carries
        /// ActivitySetId extended data, the value is copied onto the process as an activitySetID
        /// attribute. Only the first Start node is checked, and processes without one are left
        /// untagged.
        /// </summary>
        protected override void markActivitySetProcesses(TelveBex.Engine.Structure.Structure structure)
        {
            try
            {
                // A fresh list on each call, so the record of exported activity sets starts empty
                // for each export and writeActivitySet finds it non-null.
                this._exportedActivitySets = new System.Collections.ArrayList();

                System.Xml.XmlNodeList processes = structure.getProcesses();
                for (int i = 0; i < processes.Count; i++)
                {
                    System.Xml.XmlElement processElement = (System.Xml.XmlElement)processes[i];
                    System.Xml.XmlNodeList nodelist = structure.getNodesByMappedName(processElement, "Start");
                    if (nodelist != null && nodelist.Count > 0)
                    {
                        System.Xml.XmlElement startNode = (System.Xml.XmlElement)nodelist[0];
                        if (structure.hasExtendedDataElementByXmlTargetNode(startNode, "ActivitySetId"))
                        {
                            TelveBex.Utility.XmlHelper.setAttributeValue(processElement,
                                "activitySetID",
                                structure.getExtendedDataValueByXmlTargetNode(startNode,
                                "ActivitySetId")
                                );
                        }
                    }

                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// Starts the activity-set walk from a top-level process; writeActivitySet then descends
        /// into nested sets by itself.
        /// </summary>
        protected override void writeActivitySets(TelveBex.Engine.Structure.Structure structure, System.Xml.XmlElement processElement)
        {
            try
            {
                // we need to export each activity set as a seperated process
                this.writeActivitySet(structure, processElement);
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// Handles each collapsed and expanded sub-process of processElement that names an
        /// ActivitySetId. It looks up the process tagged with that id and writes it as a Process
        /// row with IsActivitySet true. It then writes that set's activities and transitions and
        /// repeats for the sub-processes inside it.
        /// </summary>
        private void writeActivitySet(TelveBex.Engine.Structure.Structure structure, System.Xml.XmlElement processElement)
        {
            try
            {
                // write out collapsed sub processes
                System.Xml.XmlNodeList collprocesses = structure.getNodesByMappedName(processElement, "Collapsed Sub-Process");
                // write out expanded sub processes
                System.Xml.XmlNodeList expaprocesses = structure.getNodesByMappedName(processElement, "Expanded Sub-Process");

                // Collapsed sub-processes come first, then expanded ones, which fixes the order in
                // which the sets are visited and written.
                System.Collections.ArrayList subprocesses = new System.Collections.ArrayList();
                for (int i = 0; i < collprocesses.Count; i++)
                {
                    subprocesses.Add(collprocesses[i]);
                }
                for (int i = 0; i < expaprocesses.Count; i++)
                {
                    subprocesses.Add(expaprocesses[i]);
                }

                if (subprocesses.Count > 0)
                {
                    for (int i = 0; i < subprocesses.Count; i++)
                    {
                        System.Xml.XmlElement subProcessElement = (System.Xml.XmlElement)subprocesses[i];
                        if (structure.hasExtendedDataElementByXmlTargetNode(subProcessElement, "ActivitySetId"))
                        {
                            string activitySetId = structure.getExtendedDataValueByXmlTargetNode(subProcessElement, "ActivitySetId");
                            // An empty id means no set is linked, including ids cleared in the
                            // else branch below after a failed lookup.
                            if (activitySetId.Equals(string.Empty) == false)
                            {
                                // Only direct process children of the processes element are
                                // searched, matching the attribute set by
                                // markActivitySetProcesses; for id "AS1" the query is
                                // ./process[@activitySetID='AS1'].
                                System.Xml.XmlElement activitySetElement = (System.Xml.XmlElement)structure.getProcessesElement().SelectSingleNode("./process[@activitySetID='" + activitySetId + "']");
                                // When no process carries the id, the else branch clears the
                                // sub-process's ActivitySetId, so any later visit skips it at the
                                // empty-id check.
                                if (activitySetElement != null)
                                {
                                    // we only need to export if we haven't done this
                                    // by other means?
                                    if (this._exportedActivitySets.Contains(activitySetId) == false)
                                    {
                                        // store in cache
                                        this._exportedActivitySets.Add(activitySetId);
                                        {
                                            // The id was cached just above, before this row, the
                                            // set's contents and the recursion are written. A set
                                            // whose sub-processes lead back to itself therefore
                                            // stops at the Contains check instead of recursing
                                            // without end.
                                            Process o = new Process();

                                            // Id is the activity-set id itself and ParentProcessId
                                            // is processElement's newid; on a nested call
                                            // processElement is the enclosing activity set, so
                                            // nested sets point to that set.
                                            o.IsActivitySet = true;
                                            o.Id = activitySetId;
                                            o.ParentProcessId = TelveBex.Utility.XmlHelper.getAttributeValue(processElement, "newid", "");
                                            o.PackageId = structure.getProcessPackageID(processElement);

                                            // firstWrite is always false here, so activity-set
                                            // rows are appended to the Process file and
                                            // firstProcess is left unchanged.
                                            DoSingleWrite(o, false);
                                        }
                                        // write out the objects on this set
                                        this.writeActivities(activitySetElement, structure);
                                        this.writeTransitions(activitySetElement, structure);
                                        // Recursing with this set as the parent handles
                                        // sub-processes nested inside it.
                                        this.writeActivitySet(structure, activitySetElement);
                                    }
                                }
                                else
                                {
                                    // in seltsamer Prozess ver-ETL-ung - setze ActivitySetId "hart"
                                    structure.setExtendedDataValueByXmlTargetNode(subProcessElement, "ActivitySetId", string.Empty);
                                }
                            }
                        }
                    }
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }
        #endregion

        #region Activities

        protected override void writeActivities(System.Xml.XmlElement processElement, TelveBex.Engine.Structure.Structure structure)
        {
            base.writeActivities(processElement, structure);
        }

        /// <summary>
        /// Writes one Activity row for a node that is neither pool nor lane. It then writes the
        /// node's parameters and its extended data as ActivityAttribute rows, all keyed by the
        /// node's newid.
        /// </summary>
        protected override void writeActivity(System.Xml.XmlElement nodeElement
            , System.Xml.XmlElement processElement
            , TelveBex.Engine.Structure.Structure structure)
        {
            string mappedName = "";
            try
            {
                mappedName = Utility.XmlHelper.getAttributeValue(nodeElement, "BPMNType", "");
                // With ignoreCase, string.Compare returns 0 on a match, so the product is 0 when
                // the type equals "Pool" or "Lane" in any case. For "lane" the second factor is 0
                // and the node is skipped; for "Task" both factors are non-zero and the node is
                // written.
                if (string.Compare(mappedName, "Pool", true) * string.Compare(mappedName, "Lane", true) != 0)
                // neither pool nor lane
                {
                    mappedName = structure.getExtendedDataValueByName(nodeElement, "Name");
                    // Without a Name extended-data value, the name is the mapped name plus the
                    // newid, e.g. "Task" and 15 give "Task.15".
                    if (mappedName.Length <= 0)
                    {
                        // fall back to Visio ID
                        mappedName = structure.getNodeMappedName(nodeElement) + "." + structure.getNodeNewId(nodeElement).ToString();
                    }

                    Activity o = new Activity();

                    o.Id = structure.getNodeNewId(nodeElement).ToString();
                    o.Name = mappedName;
                    o.Text = structure.getNodeText(nodeElement);

                    // use the extended data description first
                    mappedName = structure.getExtendedDataValueByName(nodeElement, "Description");
                    if (mappedName.Length <= 0)
                    {
                        // otherwise use the text
                        mappedName = structure.getNodeText(nodeElement);
                    }
                    o.Description = mappedName;

                    o.Performer = structure.getExtendedDataValueByName(nodeElement, "Performer");

                    // The mapped id is compared case-sensitively with the vendor's start and stop
                    // node ids. A start node gets StartEvent with trigger None, a stop node gets
                    // EndEvent with result None, and other nodes leave these fields untouched.
                    if (string.Compare(structure.getNodeMappedId(nodeElement), VendorContext.StartNodeID) == 0)
                    {
                        o.Event = "StartEvent";
                        o.Trigger = "None";
                    }
                    else if (string.Compare(structure.getNodeMappedId(nodeElement), VendorContext.StopNodeID) == 0)
                    {
                        o.Event = "EndEvent";
                        o.Result = "None";
                    }

                    o.ProcessId = Utility.XmlHelper.getAttributeValue(processElement, "newid", "");
                    // ToolId is a localized message string, the same on every row.
                    o.ToolId = TelveBex.Utility.Language.GUILanguage.Instance.GetMessageString("ExportToolId");
                    
                    o.MappedName = structure.getNodeMappedName(nodeElement);
                    o.VisioStencilName = structure.getNodeStencilName(nodeElement);
                    o.VisioUniversalMasterName = structure.getNodeUniversalName(nodeElement);
                    o.VisioMasterName = structure.getNodeMasterName(nodeElement);
                    o.VisioMasterUniqueID = structure.getNodeMasterUniqueID(nodeElement);

                    o.FontName = structure.getNodeFontName(nodeElement);
                    o.FontStyle = structure.getNodeFontStyle(nodeElement);
                    o.FontSize = structure.getNodeFontSize(nodeElement);
                    o.FontColor = structure.getNodeFontColor(nodeElement);

                    o.Page = structure.getNodePage(nodeElement);
                    double dOriginalHeight, dOriginalWidth, dOriginalXPos, dOriginalYPos;

                    // Each original size or centre value is used when the structure reports one;
                    // when its getter returns false, the node's current value is used instead.
                    if (structure.getNodeOriginalHeight(nodeElement, out dOriginalHeight) == false) { dOriginalHeight = structure.getNodeHeight(nodeElement); }
                    if (structure.getNodeOriginalWidth(nodeElement, out dOriginalWidth) == false) { dOriginalWidth = structure.getNodeWidth(nodeElement); }
                    if (structure.getNodeXOriginalCenterPos(nodeElement, out dOriginalXPos) == false) { dOriginalXPos = structure.getNodeXCenterPos(nodeElement); }
                    if (structure.getNodeYOriginalCenterPos(nodeElement, out dOriginalYPos) == false) { dOriginalYPos = structure.getNodeYCenterPos(nodeElement); }

                    // position and size from user transformation
                    o.OriginalWidth = dOriginalWidth.ToString();
                    o.OriginalHeight = dOriginalHeight.ToString();
                    o.OriginalX = dOriginalXPos.ToString();
                    o.OriginalY = dOriginalYPos.ToString();

                    // The Activity row is written before writeImplementation and the attribute
                    // rows. All of them use this node's newid, which ties them back to this row.
                    this.DoSingleWrite(o, this.firstActivity);
                    this.firstActivity = false;

                    this.writeImplementation(structure, nodeElement, structure.getNodeNewId(nodeElement).ToString());
                    this.writeExtendedDatas_To_ExtendedAttributes(nodeElement, null, true);
                }

            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        #endregion

        #region Transitions

        protected override void writeTransitions(System.Xml.XmlElement processElement, TelveBex.Engine.Structure.Structure structure)
        {
            base.writeTransitions(processElement, structure);
        }

        /// <summary>
        /// Writes one Transition row only when the edge is marked for export and both its source
        /// and target nodes resolve. Otherwise the edge produces no output at all, including no
        /// attribute rows.
        /// </summary>
        protected override void writeTransition(System.Xml.XmlElement edgeElement
            , System.Xml.XmlElement processElement
            , TelveBex.Engine.Structure.Structure structure)
        {
            string mappedName = "";
            System.Xml.XmlElement elFromNode;
            System.Xml.XmlElement elToNode;

            try
            {
                if (structure.getNodeShouldExport(edgeElement))
                {
                    elFromNode = structure.getEdgeFromNode(edgeElement);
                    elToNode = structure.getEdgeToNode(edgeElement);

                    if (elFromNode != null && elToNode != null)
                    {
                        Transition o = new Transition();

                        o.Id = structure.getNodeNewId(edgeElement).ToString();
                        mappedName = structure.getExtendedDataValueByName(edgeElement, "Name");
                        // Same fallback as for activities: mapped name "Flow" with newid 20 gives
                        // "Flow.20".
                        if (mappedName.Length <= 0)
                        {
                            // fall back to Visio ID
                            mappedName = structure.getNodeMappedName(edgeElement) + "." + structure.getNodeNewId(edgeElement).ToString();
                        }

                        o.Name = mappedName;
                        // Unlike activities, Text takes the Description extended data and
                        // Description takes the shape text.
                        o.Text = structure.getExtendedDataValueByName(edgeElement, "Description");

                        // From and To are the newids of the two end nodes, the same value
                        // writeActivity uses as a node's Id.
                        o.From = mappedName = structure.getNodeNewId(elFromNode).ToString();
                        o.To = structure.getNodeNewId(elToNode).ToString();
                        // Quantity is fixed at "1" on every row.
                        o.Quantity = "1";
                        o.Description = structure.getNodeText(edgeElement);

                        o.ProcessId = Utility.XmlHelper.getAttributeValue(processElement, "newid", "");
                        o.ToolId = TelveBex.Utility.Language.GUILanguage.Instance.GetMessageString("ExportToolId");

                        o.MappedName = structure.getNodeMappedName(edgeElement);
                        o.VisioStencilName = structure.getNodeStencilName(edgeElement);
                        o.VisioUniversalMasterName = structure.getNodeUniversalName(edgeElement);
                        o.VisioMasterName = structure.getNodeMasterName(edgeElement);
                        o.VisioMasterUniqueID = structure.getNodeMasterUniqueID(edgeElement);

                        o.FontName = structure.getNodeFontName(edgeElement);
                        o.FontStyle = structure.getNodeFontStyle(edgeElement);
                        o.FontSize = structure.getNodeFontSize(edgeElement);
                        o.FontColor = structure.getNodeFontColor(edgeElement);

                        o.Page = structure.getNodePage(edgeElement);

                        // Edges carry start and end points instead of the centre and size written
                        // for activities, and the doubles are formatted with the current culture.
                        o.StartX = structure.getEdgeXStartPos(edgeElement).ToString();
                        o.StartY = structure.getEdgeYStartPos(edgeElement).ToString();
                        o.EndX = structure.getEdgeXEndPos(edgeElement).ToString();
                        o.EndY = structure.getEdgeYEndPos(edgeElement).ToString();

                        this.DoSingleWrite(o, firstTransit);
                        this.firstTransit = false;
                        // forActivity false sends the edge's extended data to the
                        // TransitionAttribute file.
                        this.writeExtendedDatas_To_ExtendedAttributes(edgeElement, null, false);
                    }
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// Writes one attribute row per data element found under the given element's extended
        /// children; writeActivity passes a node here and writeTransition passes an edge. The path
        /// is relative, so only the element's own extended data is read.
        /// </summary>
        private void writeExtendedDatas_To_ExtendedAttributes(System.Xml.XmlElement edgeElement, string[] exemptionList, bool forActivity)
        {
            string xpath = "extended/data";
            string finalPath = null;

            System.Xml.XPath.XPathNavigator rootNav = null;
            System.Xml.XPath.XPathNodeIterator iter = null;
            System.Xml.XmlElement node = null;

            try
            {
                finalPath = xpath;
                rootNav = edgeElement.CreateNavigator();
                iter = rootNav.Select(finalPath);
                while (iter.MoveNext() == true)
                {
                    // The navigator was created from an XmlElement, so each position can be turned
                    // back into its XmlNode through IHasXmlNode.
                    node = (System.Xml.XmlElement)((System.Xml.IHasXmlNode)iter.Current).GetNode();
                    if (node != null)
                    {
                        this.writeDataToExtendedAttribute(node, forActivity, edgeElement);
                    }
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// Builds an ActivityAttribute or TransitionAttribute row from one data element: Name is
        /// its xmltargetnode attribute, Value its value attribute, and ShapeId the newid of the
        /// owning shape. Each type has its own first-write flag, so the two files are started
        /// independently.
        /// </summary>
        private void writeDataToExtendedAttribute(System.Xml.XmlElement node, bool forActivity, System.Xml.XmlElement shapeNode)
        {

            try
            {
                CustomAttribute o = null; 
                
                if (forActivity)
                {
                    o = new ActivityAttribute();
                }
                else
                {
                    o = new TransitionAttribute();
                }

                o.Name = Utility.XmlHelper.getAttributeValue(node, "xmltargetnode", "");
                o.Value = Utility.XmlHelper.getAttributeValue(node, "value", "");
                // The newid lookup uses the class's structure field, not a parameter.
                o.ShapeId = structure.getNodeNewId(shapeNode).ToString();

                if (forActivity)
                {
                    this.DoSingleWrite(o, this.firstWriteAttributeActivity);
                    this.firstWriteAttributeActivity = false;
                }
                else
                {
                    this.DoSingleWrite(o, this.firstWriteAttributeTransition);
                    this.firstWriteAttributeTransition = false;
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }
        #endregion
        #region Datafields

        /// <summary>
        /// Writes a DataField row for each data field of the process itself, numbering them from 1
        /// in list order. The counter restarts on every call, so ids repeat across processes: two
        /// processes with two fields each both produce ids 1 and 2, and only ProcessId tells them
        /// apart.
        /// </summary>
        protected override void writeDataFields(TelveBex.Engine.Structure.Structure structure
            , System.Xml.XmlElement processElement)
        {
            try
            {
                // get all datafields of current process (only the process not the package or sub-processes)
                System.Xml.XmlNodeList datafieldList = structure.getExtendedDataFieldList(processElement);

                if (datafieldList != null)
                {
                    System.Xml.XmlNode xnDataField = null;

                    int iCounter = 0;

                    System.Collections.IEnumerator eEnumerator = datafieldList.GetEnumerator();

                    while (eEnumerator.MoveNext() == true)
                    {
                        iCounter++;
                        xnDataField = (System.Xml.XmlNode)eEnumerator.Current;
                        this.writeDataField(structure, (System.Xml.XmlElement)xnDataField, iCounter);

                    }
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// Has no try block of its own, so a failure here reaches the handler in writeDataFields,
        /// which wraps it.
        /// </summary>
        protected override void writeDataField(TelveBex.Engine.Structure.Structure structure
            , System.Xml.XmlElement xnDataField
            , int iIDCounter)
        {
            DataField o = new DataField();

            o.Id = iIDCounter.ToString();
            o.Name = structure.getExtendedDataFieldName(xnDataField);
            o.Description = structure.getExtendedDataFieldDescription(xnDataField);
            o.Type = structure.getExtendedDataFieldType(xnDataField);
            o.IsArray = structure.getExtendedDataFieldIsArray(xnDataField);
            // ProcessId is the newid of the process that owns the field, looked up from the field
            // element itself.
            o.ProcessId = Utility.XmlHelper.getAttributeValue(structure.getDataFieldOwnerProcess(xnDataField), "newid", "");

            this.DoSingleWrite(o, this.firstDataField);
            this.firstDataField = false;
        }
        #endregion

        #region Parameters

        /// <summary>
        /// When at least one of the two lists is non-empty, writes Parameter rows for the node's
        /// data fields and then for its declared parameters. Each writer checks its own list, so a
        /// null or empty one adds nothing.
        /// </summary>
        protected override void writeImplementation(TelveBex.Engine.Structure.Structure structure
            , System.Xml.XmlElement nodeElement, string sActivityID)
        {
            try
            {
                System.Xml.XmlElement processElement = structure.getNodeOwnerProcess(nodeElement);
                System.Xml.XmlNodeList nlDatafields = structure.getExtendedDataFieldList(nodeElement);

                // get the params of a extended data node
                System.Xml.XmlNodeList paramNodes
                    = structure.getExtendedParamList(nodeElement);

                // something to write out?
                if ((nlDatafields != null && nlDatafields.Count > 0)
                    || (paramNodes != null && paramNodes.Count > 0))
                {
                    this.writeAParameters(structure, nlDatafields, processElement, nodeElement);
                    this.writeParameters(structure, paramNodes, nodeElement);
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        /// <summary>
        /// Writes each of the node's data fields as a Parameter row through writeParameter, the
        /// same path used for declared parameters.
        /// </summary>
        protected void writeAParameters(TelveBex.Engine.Structure.Structure structure
            , System.Xml.XmlNodeList xnlDataFields
            , System.Xml.XmlElement processElement, System.Xml.XmlElement nodeElement)
        {
            try
            {
                if (xnlDataFields != null && xnlDataFields.Count > 0)
                {
                    System.Xml.XmlNode xnDataField = null;

                    System.Collections.IEnumerator eEnumerator = xnlDataFields.GetEnumerator();
                    while (eEnumerator.MoveNext() == true)
                    {
                        xnDataField = (System.Xml.XmlNode)eEnumerator.Current;
                        this.writeParameter(structure, (System.Xml.XmlElement)xnDataField, nodeElement);
                    } //while
                }
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }

        protected void writeParameters(TelveBex.Engine.Structure.Structure structure
            , System.Xml.XmlNodeList xnlParameters
            , System.Xml.XmlElement nodeElement)
        {
            // Null or empty lists are rejected before the try, so nothing is written and nothing
            // is thrown for them.
            if (xnlParameters != null && xnlParameters.Count > 0)
            {
                try
                {
                    System.Xml.XmlNode xnDataField = null;

                    System.Collections.IEnumerator eEnumerator = xnlParameters.GetEnumerator();
                    while (eEnumerator.MoveNext() == true)
                    {
                        xnDataField = (System.Xml.XmlNode)eEnumerator.Current;
                        this.writeParameter(structure, (System.Xml.XmlElement)xnDataField, nodeElement);
                    }
                }
                catch (TelveBex.Utility.VelteviaException oByzEx)
                {
                    oByzEx.TraceError();
                    throw oByzEx;
                }
                catch (System.Exception oEx)
                {
                    TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                    oByzEx.ProcessError();
                    throw oByzEx;
                }
            }
        }

        /// <summary>
        /// Builds one Parameter row with IsActualParameter false; the type name is mapped, and
        /// ShapeId is the owning node's newid, which links the row to its Activity.
        /// </summary>
        protected void writeParameter(TelveBex.Engine.Structure.Structure structure
            , System.Xml.XmlElement xnlParameter
            , System.Xml.XmlElement nodeElement)
        {
            try
            {
                Parameter o = new Parameter();

                o.IsActualParameter = false;
                o.Name = Utility.XmlHelper.getAttributeValue(xnlParameter, "name", string.Empty);
                o.Description = structure.getExtendedParamDescription(xnlParameter);
                o.Type = structure.getExtendedDataFieldType(xnlParameter);
                // convert the datetime to time, in FlowMark TIME == DATETIME
                if ("datetime" == o.Type)
                {
                    o.Type = "time";
                }
                else if ("integer" == o.Type)
                {
                    o.Type = "int";
                }
                o.IsArray = structure.getExtendedDataFieldIsArray(xnlParameter);
                o.ShapeId = structure.getNodeNewId(nodeElement).ToString();

                this.DoSingleWrite(o, firstWriteParameter);
                // After the first Parameter row, every later one appends to the same file,
                // whichever node it belongs to.
                this.firstWriteParameter = false;
            }
            catch (TelveBex.Utility.VelteviaException oByzEx)
            {
                oByzEx.TraceError();
                throw oByzEx;
            }
            catch (System.Exception oEx)
            {
                TelveBex.Utility.VelteviaException oByzEx = new TelveBex.Utility.VelteviaException(oEx);
                oByzEx.ProcessError();
                throw oByzEx;
            }
        }
        #endregion

    }
}
