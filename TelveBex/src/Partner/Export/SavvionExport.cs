/*
 * Turns the nodes and edges of a diagram held in a Structure into an XML process template saved
 * with the .spt extension. It does this by overriding the writing hooks of FileExportBase and
 * writing everything through the shared xmlWriter. WriteCreatedByInfo puts a DOCTYPE for Process
 * first. WriteBeginProcess opens the Process element and its header; that element stays open while
 * activities, links and notes are written, until writeEndProcess adds Performers and History and
 * closes it. writeActivities makes two passes, so START, ACTIVITY and END shapes come out as
 * AtomicWS elements before split and join shapes come out as ConnectorWS elements. writeTransition
 * numbers each Link from the instance counter mConnectionCount, and writeTransitions follows the
 * base's links with a Notes block.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.Visio;
using TelveBex.Engine.Structure;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using System.Collections;


namespace TelveBex.Partner.Export
{
	public class SavvionExport : FileExportBase
	{
        ArrayList currentNList = new ArrayList();
        ArrayList currentNCList = new ArrayList();

	    /// <summary>
	    /// Written as the "by" attribute of both the Created and Saved entries in WriteHistory.
	    /// </summary>
	    private string mCreatedBy = "Veltevia";
		/// <summary>
		/// Written as the "as" attribute of both History entries; mFrom and mTo likewise supply
		/// "from" and "to".
		/// </summary>
		private string mAs = "MyProcess";
		private string mFrom = "";
		private string mTo = "";

		/// <summary>
		/// Titles both input dialogs from localized message strings, builds ExportShapes over the
		/// base's structure, and sets the save-dialog filter and the extension the export file
		/// gets.
		/// </summary>
		public SavvionExport()
		{
			frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgSavionPackHead");
			frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgSavionProcHead");
			ExportShapes = new ShapeBase(structure);

			// Filter entries come in "label|pattern" pairs: .spt files first, then every file.
			mFileOpenInfo = "SPT File|*.spt|All Files|*.*";
			mFileExt = ".spt";
		}

		private void WriteSchemaInfo()
		{
			// Names Process as the root with a relative system identifier, and gives no public
			// identifier or internal subset.
			xmlWriter.WriteDocType("Process", null,"../../common/processtemplates/processTemplate.dtd",null);
		}
		protected override void WriteCreatedByInfo()
		{
			// The doctype goes out before anything the base writes, because XmlWriter only accepts
			// a DOCTYPE before the root element.
			WriteSchemaInfo();
			base.WriteCreatedByInfo();
		}
		/// <summary>
		/// No package element is written, so the Process element opened in WriteBeginProcess is the
		/// root the DOCTYPE names.
		/// </summary>
		protected override void WriteBeginPackage(Structure structure, string packageID)
		{
		}

		/// <summary>
		/// Opens the Process element and leaves it open; writeEndProcess closes it after the other
		/// hooks have written activities, links and notes inside it.
		/// </summary>
		protected override void WriteBeginProcess(Structure structure, XmlElement processElement)
		{
		    try
			{
				xmlWriter.WriteStartElement("Process");
				// The process name from the dialog is written under both the lower-case and the
				// capitalised attribute name.
				xmlWriter.WriteAttributeString("name", frmProcessInputDialog.ProcessName);
				xmlWriter.WriteAttributeString("Name", frmProcessInputDialog.ProcessName);
				xmlWriter.WriteAttributeString("type", "BIZLOGIC");

				xmlWriter.WriteElementString("Description", frmProcessInputDialog.ProcessDescription);

				xmlWriter.WriteStartElement("Application");
				xmlWriter.WriteAttributeString("name", frmProcessInputDialog.ProcessName);
				xmlWriter.WriteEndElement();

				// These header elements are always written, but empty.
				xmlWriter.WriteElementString("Category", "");
				xmlWriter.WriteElementString("Group", "");
				xmlWriter.WriteElementString("Manager", "");
				xmlWriter.WriteElementString("EstimatedDuration", "");
				// The timestamp has the form "ddd MMM dd HH:mm:ss <zone> yyyy". The zone
				// abbreviation is quoted inside the format string, so its letters are not read as
				// format codes, and the colons are quoted so the culture's time separator is not
				// used.
				xmlWriter.WriteElementString("TimeCreated", DateTime.Now.ToString("ddd MMM dd HH':'mm':'ss '" + Utilities.getCurrentTimeZoneAbbreviation() + "' yyyy"));
				// DateTime.Now is read again here, so if a second boundary passes between the two
				// calls, TimeLastChanged ends one second after TimeCreated.
				xmlWriter.WriteElementString("TimeLastChanged", DateTime.Now.ToString("ddd MMM dd HH':'mm':'ss '" + Utilities.getCurrentTimeZoneAbbreviation() + "' yyyy"));
				xmlWriter.WriteElementString("Author", "");
				xmlWriter.WriteElementString("Version", "2.0");
				xmlWriter.WriteElementString("Milestones", "");
				xmlWriter.WriteElementString("Resources", "");

				// Process-level simulation settings are fixed literals and do not depend on the
				// diagram.
				xmlWriter.WriteStartElement("Simulation");
				xmlWriter.WriteAttributeString("scenario", "(default)");
				xmlWriter.WriteAttributeString("count", "10");
				xmlWriter.WriteAttributeString("interval", "600");
				xmlWriter.WriteAttributeString("distribution", "ct");
				xmlWriter.WriteEndElement();
			}
			catch (VelteviaException b)
			{
				// Domain exceptions are traced and rethrown as they are; any other exception is
				// wrapped in a VelteviaException, processed and rethrown, so callers only see that
				// type.
				b.TraceError();
				throw b;
			}
			catch (Exception e)
			{
				VelteviaException b = new VelteviaException(e);
				b.ProcessError();
				throw b;
			}
		}

		/// <summary>
		/// Must run after WriteBeginProcess: Performers and History go in as the last children,
		/// then WriteEndElement closes the Process element opened there.
		/// </summary>
		protected override void writeEndProcess(XmlElement processElement, Structure structure)
		{
			WritePerformers();
			WriteHistory();
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Exact, case-sensitive match, so callers pass the upper-cased mapped name; these three
		/// names are also the ones resolveNoteShape maps to a shape value.
		/// </summary>
		private static bool isNote(string nodeMappedName)
		{
			return (nodeMappedName == "STICKY" ||
					nodeMappedName == "GROUP" ||
					nodeMappedName == "ANNOTATION");
		}

		private static bool isNote(XmlElement nodeElement, Structure structure)
		{
			// Upper-cases first, so a mapped name of "Sticky" or "group" still counts as a note.
			return isNote(structure.getNodeMappedName(nodeElement).ToUpper());
		}

		protected override void writeTransitions(XmlElement processElement, Structure structure)
		{
			// The Notes block is written after the links the base writes, inside the still-open
			// Process element.
			base.writeTransitions(processElement, structure);
			WriteNotes(processElement, structure);
		}

		/// <summary>
		/// The Notes wrapper is opened lazily on the first note found, so a process without notes,
		/// or an export with ExtractAll off, gets no empty Notes element.
		/// </summary>
		private void WriteNotes(XmlElement processElement, Structure structure)
		{
			XmlElement nodeElement	= null;
			XmlNodeList nodes		= structure.getNodes(processElement);
			bool startOfNotes		= false;

			foreach (XmlElement n in nodes)
			{
				nodeElement = (XmlElement)n;
				// With ExtractAll false no note is written at all, whatever shapes the process
				// holds.
				if (ExtractAll && isNote(nodeElement, structure))
				{
					if (!startOfNotes)
					{
						startOfNotes = true;
						xmlWriter.WriteStartElement("Notes");
					}
					WriteNote(nodeElement, structure);
				}
			}

			if (startOfNotes)
			{
				xmlWriter.WriteEndElement();
			}
		}

		private void WriteNote(XmlElement nodeElement, Structure structure)
		{
			xmlWriter.WriteStartElement("Note");
			xmlWriter.WriteAttributeString("shape", resolveNoteShape(structure.getNodeMappedName(nodeElement).ToUpper()));
			xmlWriter.WriteAttributeString("x", structure.getNodeXPixelCornerPos(nodeElement).ToString());
			xmlWriter.WriteAttributeString("y", structure.getNodeYPixelCornerPos(nodeElement).ToString());
			xmlWriter.WriteAttributeString("width", structure.getNodePixelWidth(nodeElement).ToString());
			xmlWriter.WriteAttributeString("height", structure.getNodePixelHeight(nodeElement).ToString());
			// A fixed RGB triple, so every note gets the same colour whatever it looks like in the
			// diagram.
			xmlWriter.WriteAttributeString("color", "255,255,153");

			XmlNodeList edgesIn = structure.getEdgesIn(nodeElement);
			XmlNodeList edgesOut = structure.getEdgesOut(nodeElement);

			// A note names one element it is attached to, the first it is linked with; each of
			// its links is written as a Link as well.
			string connectTo = null;
			// Incoming edges are checked before outgoing ones, so a note with both gets the source
			// of its first incoming edge, not the target of an outgoing one.
			foreach (XmlElement e in edgesIn)
			{
				if (connectTo == null) connectTo = structure.getEdgeFromName(e);
			}

			foreach (XmlElement e in edgesOut)
			{
				if (connectTo == null) connectTo = structure.getEdgeToName(e);
			}
			// A note with no edges gets no connectTo attribute at all.
			if (connectTo != null)
				xmlWriter.WriteAttributeString("connectTo", connectTo);
			
			// WriteRaw emits the string unchanged, so the entities stay escaped and the form
			// markup appears as text content ahead of the note's own text.
			xmlWriter.WriteRaw("&lt;?xml version=\"1.0\" encoding=\"UTF-8\"?&gt;&lt;!DOCTYPE Form SYSTEM \"form.dtd\" &gt;&lt;Form version=\"6.5\"&gt;&lt;DataSources/&gt;&lt;head/&gt;&lt;body/&gt;&lt;/Form&gt;");
			// WriteString escapes the note text, unlike the raw form text written just before it.
			xmlWriter.WriteString(structure.getNodeText(nodeElement));
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Takes the upper-case mapped name. Any other value gives an empty shape attribute.
		/// </summary>
		private static string resolveNoteShape(string note)
		{
			string retVal = "";

			switch (note)
			{
				case "ANNOTATION":		retVal = "annotation";
										break;
				case "STICKY":			retVal = "sticky";
										break;
				case "GROUP":			retVal = "group";
										break;
			}

			return retVal;
		}

		/// <summary>
		/// Walks the same node list twice: the first pass writes start, activity and end shapes,
		/// and the second writes split and join shapes, which puts every AtomicWS ahead of every
		/// ConnectorWS.
		/// </summary>
		protected override void writeActivities(XmlElement processElement, Structure structure)
		{
		    try
			{
				bool addStartStop = VendorContext.CK_ExportAddStartStop.BooleanValue;
				XmlNodeList nodeElementList;
				XmlElement nodeElement	= null;

				nodeElementList			= structure.getNodes(processElement, true);

                // The shape count on the export report is only kept when a report was supplied.
                bool theReportExists = (_exportReport != null);
				if (nodeElementList != null)
				{
					foreach (XmlElement n in nodeElementList)
					{
						nodeElement = (XmlElement) n;
						string s = structure.getNodeMappedName(nodeElement).ToUpper();
						// Mapped names outside these three, and outside the five in the second
						// pass, are never handed to writeActivity.
						if (s == "START" || s == "ACTIVITY" || s == "END")
						{
						    if (theReportExists)
						    {
                                // Pool and lane nodes are left out of the count but are still
                                // passed on to writeActivity.
                                if (!structure.getNodeIsPool(nodeElement) && !structure.getNodeIsLane(nodeElement))
                                    _exportReport.TotalShapesExported++;
						    }
                            writeActivity(nodeElement, processElement, structure);
                        }
					}
				}

				/*Write xml node elements if node is  a decisionspilt , parallelsplit orjoin,
				 andjoin,xorjoin which need to be written last in the xml*/

				if (nodeElementList != null)
				{
					foreach (XmlElement n in nodeElementList)
					{
						nodeElement = (XmlElement) n;
						string s = structure.getNodeMappedName(nodeElement).ToUpper();
						if (s == "DECISIONSPLIT" || s == "ANDJOIN" || s == "ORJOIN" || s == "XORJOIN" || s == "PARALLELSPLIT")
						{
						    if (theReportExists)
						    {
						        if (!structure.getNodeIsPool(nodeElement) &&
						            !structure.getNodeIsLane(nodeElement))
						            _exportReport.TotalShapesExported++;
						    }
                            writeActivity(nodeElement, processElement, structure);
						}
					}
				}
			}
			catch (VelteviaException b)
			{
				b.TraceError();
				throw b;
			}
			catch (Exception e)
			{
				VelteviaException b = new VelteviaException(e);
				b.ProcessError();
				throw b;
			}
		}

		private void writeDatas(XmlElement nodeElement, string[] exemptionList)
		{
			const string EXTENDEDDATATAG = "extended/data";
			const string NAME_START = "[@name!='";
			const string AND = "' and @name!='";
			const string NAME_END = "']";

			string query = null;
			XmlElement dataElement = null;

			System.Xml.XPath.XPathNavigator root = null;
			System.Xml.XPath.XPathNodeIterator nodeIterator = null;
			System.Xml.XPath.XPathNodeIterator datas = null;

			try 	
			{
				int exemptionListLength = exemptionList.Length;						// Optimization
				query = EXTENDEDDATATAG;
				if (exemptionListLength > 0)
				{
					query = query  + NAME_START + exemptionList[0];
					for(int i = 1; i < exemptionListLength; i++)
					{
						query = query  + AND + exemptionList[i];
					}
					query = query  + NAME_END;
				}

				root = nodeElement.CreateNavigator();
				// The path is relative, so only data elements under this node's own extended
				// element are selected.
				datas = root.Select(query);

				// Clone is used because an XPathNodeIterator only moves forward. Each pass gets a
				// fresh copy, so all Datainput elements come first, then all Dataoutput, then all
				// Format elements, each in the same data order.
				nodeIterator = datas.Clone();
				while(nodeIterator.MoveNext()) 
				{
					// The navigator was created from an XmlNode, so each current position
					// implements IHasXmlNode and hands back the underlying element.
					dataElement = (XmlElement) ((System.Xml.IHasXmlNode) nodeIterator.Current).GetNode();
					if (dataElement != null)
					{
						writeDataSlotInput(dataElement);
					}
				}

				nodeIterator = datas.Clone();
				while(nodeIterator.MoveNext()) 
				{
					dataElement = (XmlElement) ((System.Xml.IHasXmlNode) nodeIterator.Current).GetNode();
					if (dataElement != null)
					{
						writeDataSlotOutput(dataElement);
					}
				}

				nodeIterator = datas.Clone();
				while(nodeIterator.MoveNext()) 
				{
					dataElement = (XmlElement) ((System.Xml.IHasXmlNode) nodeIterator.Current).GetNode();
					if (dataElement != null)
					{
						writeDataSlotFormat(dataElement);
					}
				}
			} 
			catch(VelteviaException b)
			{
				b.TraceError();
				throw b;
			}
			catch(Exception e) 
			{
				VelteviaException b = new VelteviaException(e);
				b.ProcessError();
				throw b;
			}
		}

		/// <summary>
		/// The target name comes from xmltargetnode when it is present and non-empty, and from name
		/// otherwise; the three writeDataSlot methods below use the same rule.
		/// </summary>
		private void writeData(XmlElement node)
		{
			xmlWriter.WriteStartElement("ExtendedAttribute");

			string dataName = XmlHelper.getAttributeValue(node, "xmltargetnode", "");
			if (dataName.Length == 0)
			{
				dataName = XmlHelper.getAttributeValue(node, "name", "");
			}
			xmlWriter.WriteAttributeString("Name", dataName);
			xmlWriter.WriteAttributeString("Value", XmlHelper.getAttributeValue(node, "value", ""));

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// All names, types and labels in this Dataslot are fixed literals; nothing is read from
		/// the diagram.
		/// </summary>
		private void writeDataSlot()
		{
			xmlWriter.WriteStartElement("Dataslot");
			xmlWriter.WriteAttributeString("Name", "DATASLOTNAME");
			xmlWriter.WriteAttributeString("name", "DATASLOTNAME");
			xmlWriter.WriteAttributeString("type", "DATASLOTTYPE");

			xmlWriter.WriteElementString("Label", "DATASLOTTEXT");
			xmlWriter.WriteElementString("DataType", "DATASLOTTYPE.COVERTED");
			xmlWriter.WriteElementString("DataValue", "DATASLOTVALUE");
			xmlWriter.WriteElementString("IsPublic", "true");
			xmlWriter.WriteElementString("MultiLine", "false");
			xmlWriter.WriteElementString("BizManageAccessFlag", "true");
			xmlWriter.WriteStartElement("Access");
			xmlWriter.WriteAttributeString("type", "PUBLIC");
			xmlWriter.WriteAttributeString("value", "true");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Access");
			xmlWriter.WriteAttributeString("type", "BIZ_MANAGE_ACCESS");
			xmlWriter.WriteAttributeString("value", "true");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Access");
			xmlWriter.WriteAttributeString("type", "GLOBAL");
			xmlWriter.WriteAttributeString("value", "false");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Access");
			xmlWriter.WriteAttributeString("type", "BIZ_SITE_COLUMN");
			xmlWriter.WriteAttributeString("value", "false");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteElementString("Storagetype", "DATASLOTTYPE.CONVERTED");

			xmlWriter.WriteStartElement("Format");
			xmlWriter.WriteAttributeString("input", "DATASLOTNAME");
			xmlWriter.WriteAttributeString("label", "DATASLOTTEXT");
			xmlWriter.WriteAttributeString("required", "false");
			xmlWriter.WriteAttributeString("editable", "true");
			xmlWriter.WriteElementString("Label", "DATASLOTTEXT");
			xmlWriter.WriteStartElement("Label");
			xmlWriter.WriteAttributeString("lang", "en_US");
			xmlWriter.WriteString("DATASLOTTEXT");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes only the resolved data name as a Datainput element's text.
		/// </summary>
		private void writeDataSlotInput(XmlElement node)
		{
			string dataName = XmlHelper.getAttributeValue(node, "xmltargetnode", "");
			if (dataName.Length == 0)
			{
				dataName = XmlHelper.getAttributeValue(node, "name", "");
			}
			xmlWriter.WriteElementString("Datainput", dataName);
		}

		private void writeDataSlotOutput(XmlElement node)
		{
			string dataName = XmlHelper.getAttributeValue(node, "xmltargetnode", "");
			if (dataName.Length == 0)
			{
				dataName = XmlHelper.getAttributeValue(node, "name", "");
			}
			xmlWriter.WriteElementString("Dataoutput", dataName);
		}

		private void writeDataSlotFormat(XmlElement node)
		{
			string formatInput = XmlHelper.getAttributeValue(node, "xmltargetnode", "");
			if (formatInput.Length == 0)
			{
				formatInput = XmlHelper.getAttributeValue(node, "name", "");
			}
			// The data's value attribute becomes the label. It is written three times: as the
			// label attribute, as a plain Label, and as a Label tagged en_US.
			string formatLabel = XmlHelper.getAttributeValue(node, "value", "");

			xmlWriter.WriteStartElement("Format");
			xmlWriter.WriteAttributeString("input", formatInput);
			xmlWriter.WriteAttributeString("label", formatLabel);
			xmlWriter.WriteAttributeString("required", "false");
			xmlWriter.WriteAttributeString("editable", "true");
			xmlWriter.WriteElementString("Label", formatLabel);
			xmlWriter.WriteStartElement("Label");
			xmlWriter.WriteAttributeString("lang", "en_US");
			xmlWriter.WriteString(formatLabel);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Nodes not selected for export produce no output. Mapped names outside the two case
		/// groups also write nothing, so this call is safe for any node.
		/// </summary>
		protected override void writeActivity(XmlElement nodeElement, XmlElement processElement, Structure structure)
		{
		    try
			{
				//get actual node element which should be written only if it is selected
				if(structure.getNodeShouldExport(nodeElement))
				{
					string m = structure.getNodeMappedName(nodeElement).ToUpper();
					switch (m)
					{
						case "ACTIVITY":
						case "START":
						case "END":
							xmlWriter.WriteStartElement("AtomicWS");
							xmlWriter.WriteAttributeString("name", structure.getNodeName(nodeElement));
							xmlWriter.WriteAttributeString("Name", structure.getNodeName(nodeElement));
							xmlWriter.WriteAttributeString("x", structure.getNodeXPixelCornerPos(nodeElement).ToString());
							xmlWriter.WriteAttributeString("y", structure.getNodeYPixelCornerPos(nodeElement).ToString());
							xmlWriter.WriteAttributeString("width", structure.getNodePixelWidth(nodeElement).ToString());
							xmlWriter.WriteAttributeString("height", structure.getNodePixelHeight(nodeElement).ToString());
							// Exactly one template attribute is written, since the mapped name is
							// START, ACTIVITY or END in this branch.
							if (m == "START")
								xmlWriter.WriteAttributeString("template", "Start");
							if (m == "ACTIVITY")
								xmlWriter.WriteAttributeString("template", "Activity");
							if (m == "END")
								xmlWriter.WriteAttributeString("template", "End");

							xmlWriter.WriteElementString("Label", structure.getNodeName(nodeElement));
							xmlWriter.WriteElementString("Description", structure.getNodeText(nodeElement));
							// AtomicType keeps the mapped name in its original casing; only the
							// switch compares it upper-cased.
							xmlWriter.WriteElementString("AtomicType", structure.getNodeMappedName(nodeElement));
							xmlWriter.WriteElementString("Performer", "@CREATOR");
							xmlWriter.WriteStartElement("PerformingApp");
							xmlWriter.WriteAttributeString("type", "JSP");
							// WriteRaw puts the mapped name in as-is without escaping, unlike the
							// Label and Description text.
							xmlWriter.WriteRaw(structure.getNodeMappedName(nodeElement));
							xmlWriter.WriteEndElement();	

							// Only ACTIVITY nodes get a Duration; its value of 7200 is the "2h"
							// text expressed in seconds (2 × 3600).
							if (m == "ACTIVITY")
							{
								xmlWriter.WriteStartElement("Duration");
								xmlWriter.WriteAttributeString("value", "7200");
								xmlWriter.WriteRaw("2h");
								xmlWriter.WriteEndElement();
							}

							xmlWriter.WriteElementString("Priority", "medium");
							xmlWriter.WriteElementString("EmailSupport", "FALSE");

							// Data entries with these four names are left out of the Datainput,
							// Dataoutput and Format lists.
							string[] exemptionList = {"Id", "Name", "Description", "SubFlow"}; 

							writeDatas(nodeElement, exemptionList);

							xmlWriter.WriteElementString("RollbackPoint", "FALSE");

							// The activity's Simulation repeats the same ACTIVITY-only Duration,
							// this time nested under the default scenario.
							xmlWriter.WriteStartElement("Simulation");
							xmlWriter.WriteAttributeString("scenario", "(default)");
							xmlWriter.WriteAttributeString("distribution", "ct");
							if (m == "ACTIVITY")
							{
								xmlWriter.WriteStartElement("Duration");
								xmlWriter.WriteAttributeString("value", "7200");
								xmlWriter.WriteRaw("2h");
								xmlWriter.WriteEndElement();
							}
							xmlWriter.WriteEndElement();

							xmlWriter.WriteEndElement();
							break;
						// Split and join nodes are written as ConnectorWS by writeConnection
						// instead of as AtomicWS.
						case "DECISIONSPLIT":
						case "ANDJOIN":
						case "ORJOIN":
						case "XORJOIN":
						case "PARALLELSPLIT":
							writeConnection(nodeElement, processElement, structure);
							break;
					}
				}
			}
			catch (VelteviaException b)
			{
				b.TraceError();
				throw b;
			}
			catch (Exception e)
			{
				VelteviaException b = new VelteviaException(e);
				b.ProcessError();
				throw b;
			}
		}

		/// <summary>
		/// Checks the export flag again, so a node that is not selected writes nothing even when
		/// this method is called directly.
		/// </summary>
		protected void writeConnection (XmlElement nodeElement, XmlElement processElement, Structure structure )
		{
			//get actual node element which should be written only if it is selected
			if (structure.getNodeShouldExport(nodeElement))
			{
				xmlWriter.WriteStartElement("ConnectorWS");
				xmlWriter.WriteAttributeString("name", structure.getNodeName(nodeElement));
				xmlWriter.WriteAttributeString("Name", structure.getNodeName(nodeElement));
				xmlWriter.WriteAttributeString("x", structure.getNodeXPixelCornerPos(nodeElement).ToString());
				xmlWriter.WriteAttributeString("y", structure.getNodeYPixelCornerPos(nodeElement).ToString());
				xmlWriter.WriteAttributeString("width", structure.getNodePixelWidth(nodeElement).ToString());
				xmlWriter.WriteAttributeString("height", structure.getNodePixelHeight(nodeElement).ToString());
				// resolveSplitTemplate gives an empty template for any mapped name outside its
				// five cases.
				xmlWriter.WriteAttributeString("template", resolveSplitTemplate(structure.getNodeMappedName(nodeElement).ToUpper()));
				xmlWriter.WriteElementString("Label", structure.getNodeName(nodeElement));
				xmlWriter.WriteElementString("ConnectorType", structure.getNodeMappedName(nodeElement));
				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Takes the upper-case mapped name. Anything else gives an empty string.
		/// </summary>
		private string resolveSplitTemplate(string mappedName)
		{
			string retVal = "";

			switch (mappedName)
			{
				case "DECISIONSPLIT":		retVal = "Decision";
											break;
				case "ANDJOIN":				retVal = "And";
											break;
				case "ORJOIN":				retVal = "Or";
											break;
				case "XORJOIN":				retVal = "Xor";
											break;
				case "PARALLELSPLIT":		retVal = "Split";
											break;
			}

			return retVal;
		}

		/// <summary>
		/// Counts the links this instance has written. It starts at 0 and nothing here resets it,
		/// so a second export on the same instance carries on numbering where the first stopped.
		/// </summary>
		private int mConnectionCount = 0;
		protected override void writeTransition(XmlElement edgeElement, XmlElement processElement, Structure structure)
		{
			xmlWriter.WriteStartElement("Link");
			xmlWriter.WriteAttributeString("Name", "Connection " + mConnectionCount.ToString());

			// The orientation decides the Segment coordinates below: horizontal gives px 50.0 and
			// py 1.0, anything else the reverse.
			bool isHorizontalLink = ShapeBase.HorizontalLink(edgeElement, structure);
			string fromSide = "";
			string toSide = "";
			// GetConnectionSides fills both out values, which become the cp attributes of Source
			// and Target.
			GetConnectionSides(edgeElement, structure, out fromSide, out toSide);

			xmlWriter.WriteStartElement("Source");
			xmlWriter.WriteAttributeString("cp", fromSide);
			xmlWriter.WriteString(structure.getEdgeFromName(edgeElement));
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Target");
			xmlWriter.WriteAttributeString("cp", toSide);
			xmlWriter.WriteString(structure.getEdgeToName(edgeElement));
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Segment");
			xmlWriter.WriteAttributeString("nr", "2");
			xmlWriter.WriteAttributeString("px", isHorizontalLink ? "50.0" : "1.0");
			xmlWriter.WriteAttributeString("py", isHorizontalLink ? "1.0" : "50.0");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteStartElement("Simulation");
			xmlWriter.WriteAttributeString("scenario", "(default)");
			xmlWriter.WriteAttributeString("probability", "1.0");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			// Incremented after writing, so the first link is "Connection 0", the next "Connection
			// 1", and so on.
			mConnectionCount++;
		}

		protected override void SetfrmProcessInputDialogDefaults()
		{
			// Takes the name of the active Visio page, so a page named "Page-1" gives the default
			// process name "Process Page-1".
			frmProcessInputDialog.VisioPageName = ((TheApplication.Documents.Application.ActivePage) as Page).Name;
			frmProcessInputDialog.ProcessName = "Process " + frmProcessInputDialog.VisioPageName;
			frmProcessInputDialog.ProcessDescription = "None";
		}

		private void WritePerformers()
		{
			xmlWriter.WriteStartElement("Performers");
			xmlWriter.WriteStartElement("Performer");
			xmlWriter.WriteAttributeString("type", "user");
			xmlWriter.WriteAttributeString("name", "@CREATOR");

			xmlWriter.WriteStartElement("Simulation");
			xmlWriter.WriteAttributeString("scenario", "(default)");
			xmlWriter.WriteAttributeString("count", "1");
			xmlWriter.WriteAttributeString("costPerUnit", "0.0");
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("Performer");
			xmlWriter.WriteAttributeString("type", "adapter");
			xmlWriter.WriteAttributeString("class", "common.externalperformers.Emailer");
			xmlWriter.WriteAttributeString("method", "sendMail");
			xmlWriter.WriteAttributeString("generate", "false");
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Created and Saved get identical attributes, each with its own reads of the clock, as a
		/// Unix timestamp in "on" and as formatted text in the element body.
		/// </summary>
		private void WriteHistory()
		{
			xmlWriter.WriteStartElement("History");

			xmlWriter.WriteStartElement("Created");
			xmlWriter.WriteAttributeString("by", mCreatedBy.ToString());
			xmlWriter.WriteAttributeString("on", Utilities.getUnixTimestamp(DateTime.Now).ToString());
			xmlWriter.WriteAttributeString("as", mAs.ToString());
			xmlWriter.WriteAttributeString("from", mFrom.ToString());
			xmlWriter.WriteAttributeString("to", mTo.ToString());
			// Same format as TimeCreated: the zone abbreviation and the colons are quoted so they
			// are written literally.
			xmlWriter.WriteString(DateTime.Now.ToString("ddd MMM dd HH':'mm':'ss '" + Utilities.getCurrentTimeZoneAbbreviation() + "' yyyy"));
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("Saved");
			xmlWriter.WriteAttributeString("by", mCreatedBy.ToString());
			xmlWriter.WriteAttributeString("on", Utilities.getUnixTimestamp(DateTime.Now).ToString());
			xmlWriter.WriteAttributeString("as", mAs.ToString());
			xmlWriter.WriteAttributeString("from", mFrom.ToString());
			xmlWriter.WriteAttributeString("to", mTo.ToString());
			xmlWriter.WriteString(DateTime.Now.ToString("ddd MMM dd HH':'mm':'ss '" + Utilities.getCurrentTimeZoneAbbreviation() + "' yyyy"));
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
		}
	}
}
