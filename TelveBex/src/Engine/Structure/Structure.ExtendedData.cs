/*
 * Reads and writes attributes on the children of a node's "extended" XML element: "data" entries
 * (type, name, xmltargetnode, value, index), "dataField", "parameter" and "formalParameter"
 * entries, plus a description on the "extended" element itself. Most accessors come in two layers.
 * An element-level method acts on a data element passed in. A key-level wrapper first finds that
 * element under a parent object by ID, name or xmltargetnode through the getExtendedDataElementBy*
 * lookups, passing false when reading and true when writing, then hands the result to the
 * element-level method. A null element is never dereferenced: getters fall back to "", 0, false or
 * a caller default, and setters return false. Typed reads of "value" parse the same attribute that
 * the string read returns, so one entry can be read as text, int, bool or double.
 */
#region Using Directives
using System;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using System.Threading;
using System.Security.Cryptography;
using Extensibility;
using Visio = Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex;
using Timer=System.Windows.Forms.Timer;
using TelveBex.Engine;
using TelveBex.Engine.Structure;
#endregion

namespace TelveBex.Engine.Structure
{
	public partial class Structure
	{
		// ===========================================================================
		// ===========================================================================
		// ==================== EXTENDED DATA MANIPULATION ===========================
		// ===========================================================================
		// ===========================================================================
		
		public string getExtendedDataBPMNDescription(XmlElement nodeElement)
		{
			// The description sits on the "extended" element itself, not on one of its data
			// children, so it is read directly from there; a node without an "extended" child
			// yields "".
			XmlElement extendedDataElement = XmlHelper.getUniqueElement(nodeElement, "extended", false);
			if (extendedDataElement != null)
				return XmlHelper.getAttributeValue(extendedDataElement, "description", "");
			else
				return "";
		}

		/// <summary>
		/// Element-level getter: a null element, such as one a lookup did not find, yields ""
		/// instead of throwing, and the same "" goes to XmlHelper as its fallback.
		/// </summary>
		public string getExtendedDataType(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "type", "");
			else
				return "";
		}

		/// <summary>
		/// Same null handling as the type getter, reading the "name" attribute that the ByName
		/// lookups below search on.
		/// </summary>
		public string getExtendedDataName(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "name", "");
			else
				return "";
		}

		/// <summary>
		/// Reads "xmltargetnode", the attribute the ByXmlTargetNode lookups below search on and
		/// that setExtendedDataIndexedValues stamps on each entry it writes.
		/// </summary>
		public string getExtendedDataXmlTargetNode(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "xmltargetnode", "");
			else
				return "";
		}

		/// <summary>
		/// Raw text of "value"; the int, bool and double getters below parse this same attribute
		/// through XmlHelper overloads.
		/// </summary>
		public string getExtendedDataValue(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", "");
			else
				return "";
		}

		/// <summary>
		/// Null element gives 0, and 0 is also passed to XmlHelper as its fallback, so a caller
		/// cannot tell a missing entry from a stored 0.
		/// </summary>
		public int getExtendedDataValueInt(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", 0);
			else
				return 0;
		}

		/// <summary>
		/// Null element gives false, which is also the fallback handed to XmlHelper, so a missing
		/// entry reads the same as a stored false.
		/// </summary>
		public bool getExtendedDataValueBoolean(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", false);
			else
				return false;
		}

		/// <summary>
		/// Null element gives 0, which is also the fallback for XmlHelper's double read.
		/// </summary>
		public double getExtendedDataValueDouble(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", 0.0);
			else
				return 0;
		}

		/// <summary>
		/// The index stays a string because setExtendedDataIndexedValues stores it as
		/// int.ToString() and the ByNameAndIndex lookup takes it as text.
		/// </summary>
		public string getExtendedDataIndex(XmlElement dataElement)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "index", string.Empty);
			else
				return "";
		}

		/// <summary>
		/// The string variants with a caller default carry a Default suffix because a private
		/// (XmlElement, string) overload named getExtendedDataType would clash with the public
		/// (XmlElement objectElement, string dataID) overload below. The int, bool and double
		/// variants have distinct parameter types, so they keep plain names.
		/// </summary>
		private string getExtendedDataTypeDefault(XmlElement dataElement, string defaultValue)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "type", defaultValue);
			else
				return defaultValue;
		}

		/// <summary>
		/// Returns the caller's default both when the element is null and as the fallback given to
		/// XmlHelper.
		/// </summary>
		private string getExtendedDataNameDefault(XmlElement dataElement, string defaultValue)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "name", defaultValue);
			else
				return defaultValue;
		}

		private string getExtendedDataXmlTargetNodeDefault(XmlElement dataElement, string defaultValue)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "xmltargetnode", defaultValue);
			else
				return defaultValue;
		}

		/// <summary>
		/// String value read with a caller-chosen default; used by the three-argument
		/// getExtendedDataValue* wrappers.
		/// </summary>
		private string getExtendedDataValueDefault(XmlElement dataElement, string defaultValue)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", defaultValue);
			else
				return defaultValue;
		}

		/// <summary>
		/// Private overload told apart from the public (XmlElement, string dataID) version by its
		/// int parameter; null element returns defaultValue.
		/// </summary>
		private int getExtendedDataValueInt(XmlElement dataElement, int defaultValue)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", defaultValue);
			else
				return defaultValue;
		}

		/// <summary>
		/// Null element returns defaultValue, which is also handed to XmlHelper's bool read.
		/// </summary>
		private bool getExtendedDataValueBoolean(XmlElement dataElement, bool defaultValue)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", defaultValue);
			else
				return defaultValue;
		}

		/// <summary>
		/// Null element returns defaultValue, which is also handed to XmlHelper's double read.
		/// </summary>
		private double getExtendedDataValueDouble(XmlElement dataElement, double defaultValue)
		{
			if (dataElement != null)
				return XmlHelper.getAttributeValue(dataElement, "value", defaultValue);
			else
				return defaultValue;
		}

		/// <summary>
		/// Key-level readers by ID pass false to the lookup. When the ID is not present the
		/// lookup's null result falls through to the element-level null branch, so the caller gets
		/// "", 0 or false rather than an exception.
		/// </summary>
		public string getExtendedDataType(XmlElement objectElement, string dataID)
		{
			return getExtendedDataType(getExtendedDataElementByID(objectElement, dataID, false));
		}

		public string getExtendedDataName(XmlElement objectElement, string dataID)
		{
			return getExtendedDataName(getExtendedDataElementByID(objectElement, dataID, false));
		}

		public string getExtendedDataXmlTargetNode(XmlElement objectElement, string dataID)
		{
			return getExtendedDataXmlTargetNode(getExtendedDataElementByID(objectElement, dataID, false));
		}

		public string getExtendedDataValue(XmlElement objectElement, string dataID)
		{
			return getExtendedDataValue(getExtendedDataElementByID(objectElement, dataID, false));
		}

		public int getExtendedDataValueInt(XmlElement objectElement, string dataID)
		{
			return getExtendedDataValueInt(getExtendedDataElementByID(objectElement, dataID, false));
		}

		public bool getExtendedDataValueBoolean(XmlElement objectElement, string dataID)
		{
			return getExtendedDataValueBoolean(getExtendedDataElementByID(objectElement, dataID, false));
		}

		public double getExtendedDataValueDouble(XmlElement objectElement, string dataID)
		{
			return getExtendedDataValueDouble(getExtendedDataElementByID(objectElement, dataID, false));
		}

		/// <summary>
		/// Same as the ID readers above, but an entry that is not found returns the caller's
		/// default. For example, getExtendedDataValueInt(obj, "x", 5) returns 5 when no entry has
		/// ID "x".
		/// </summary>
		public string getExtendedDataType (XmlElement objectElement , string dataID, string defaultValue)
		{
			return getExtendedDataTypeDefault (getExtendedDataElementByID (objectElement, dataID, false), defaultValue);
		}

		public string getExtendedDataName (XmlElement objectElement , string dataID, string defaultValue)
		{
			return getExtendedDataNameDefault (getExtendedDataElementByID (objectElement, dataID, false), defaultValue);
		}

		public string getExtendedDataXmlTargetNode (XmlElement objectElement , string dataID, string defaultValue)
		{
			return getExtendedDataXmlTargetNodeDefault (getExtendedDataElementByID (objectElement, dataID, false), defaultValue);
		}

		public string getExtendedDataValue (XmlElement objectElement, string dataID, string defaultValue)
		{
			return getExtendedDataValueDefault (getExtendedDataElementByID (objectElement, dataID, false), defaultValue);
		}

		public int getExtendedDataValueInt (XmlElement objectElement, string dataID, int defaultValue)
		{
			return getExtendedDataValueInt (getExtendedDataElementByID (objectElement, dataID, false), defaultValue);
		}

		public bool getExtendedDataValueBoolean (XmlElement objectElement , string dataID, bool defaultValue)
		{
			return getExtendedDataValueBoolean (getExtendedDataElementByID (objectElement, dataID, false), defaultValue);
		}

		public double getExtendedDataValueDouble (XmlElement objectElement , string dataID, double defaultValue)
		{
			return getExtendedDataValueDouble (getExtendedDataElementByID (objectElement, dataID, false), defaultValue);
		}

		/// <summary>
		/// Lookup by the entry's "name" attribute instead of its ID; the rest of the path and the
		/// null fallbacks match the ID readers.
		/// </summary>
		public string getExtendedDataTypeByName(XmlElement objectElement, string dataName)
		{
			return getExtendedDataType(getExtendedDataElementByName(objectElement, dataName, false));
		}

		public string getExtendedDataValueByName(XmlElement objectElement, string dataName)
		{
			return getExtendedDataValue(getExtendedDataElementByName(objectElement, dataName, false));
		}

		public int getExtendedDataValueIntByName(XmlElement objectElement, string dataName)
		{
			return getExtendedDataValueInt(getExtendedDataElementByName(objectElement, dataName, false));
		}

		public bool getExtendedDataValueBooleanByName(XmlElement objectElement, string dataName)
		{
			return getExtendedDataValueBoolean(getExtendedDataElementByName(objectElement, dataName, false));
		}

		public double getExtendedDataValueDoubleByName(XmlElement objectElement, string dataName)
		{
			return getExtendedDataValueDouble(getExtendedDataElementByName(objectElement, dataName, false));
		}

		/// <summary>
		/// Name-keyed readers with caller defaults, routed through the private Default and
		/// overloaded typed helpers.
		/// </summary>
		public string getExtendedDataTypeByName(XmlElement objectElement, string dataName, string defaultValue)
		{
			return getExtendedDataTypeDefault(getExtendedDataElementByName(objectElement, dataName, false), defaultValue);
		}

		public string getExtendedDataValueByName(XmlElement objectElement, string dataName, string defaultValue)
		{
			return getExtendedDataValueDefault(getExtendedDataElementByName(objectElement, dataName, false), defaultValue);
		}

		public int getExtendedDataValueIntByName(XmlElement objectElement, string dataName, int defaultValue)
		{
			return getExtendedDataValueInt(getExtendedDataElementByName(objectElement, dataName, false), defaultValue);
		}

		public bool getExtendedDataValueBooleanByName(XmlElement objectElement, string dataName, bool defaultValue)
		{
			return getExtendedDataValueBoolean(getExtendedDataElementByName(objectElement, dataName, false), defaultValue);
		}

		public double getExtendedDataValueDoubleByName(XmlElement objectElement, string dataName, double defaultValue)
		{
			return getExtendedDataValueDouble(getExtendedDataElementByName(objectElement, dataName, false), defaultValue);
		}

		/// <summary>
		/// Lookup by the "xmltargetnode" attribute, which setExtendedDataIndexedValues and the
		/// ByXmlTargetNode setters write.
		/// </summary>
		public string getExtendedDataTypeByXmlTargetNode(XmlElement objectElement, string xmltargetNode)
		{
			return getExtendedDataType(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false));
		}

		public string getExtendedDataValueByXmlTargetNode(XmlElement objectElement, string xmltargetNode)
		{
			return getExtendedDataValue(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false));
		}

		public int getExtendedDataValueIntByXmlTargetNode(XmlElement objectElement, string xmltargetNode)
		{
			return getExtendedDataValueInt(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false));
		}

		public bool getExtendedDataValueBooleanByXmlTargetNode(XmlElement objectElement, string xmltargetNode)
		{
			return getExtendedDataValueBoolean(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false));
		}

		public double getExtendedDataValueDoubleByXmlTargetNode(XmlElement objectElement, string xmltargetNode)
		{
			return getExtendedDataValueDouble(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false));
		}

		/// <summary>
		/// Target-node-keyed readers with caller defaults; a missing entry yields defaultValue.
		/// </summary>
		public string getExtendedDataTypeByXmlTargetNode(XmlElement objectElement, string xmltargetNode, string defaultValue)
		{
			return getExtendedDataTypeDefault(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false), defaultValue);
		}

		public string getExtendedDataValueByXmlTargetNode(XmlElement objectElement, string xmltargetNode, string defaultValue)
		{
			return getExtendedDataValueDefault(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false), defaultValue);
		}

		public int getExtendedDataValueIntByXmlTargetNode(XmlElement objectElement, string xmltargetNode, int defaultValue)
		{
			return getExtendedDataValueInt(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false), defaultValue);
		}

		public bool getExtendedDataValueBooleanByXmlTargetNode(XmlElement objectElement, string xmltargetNode, bool defaultValue)
		{
			return getExtendedDataValueBoolean(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false), defaultValue);
		}

		public double getExtendedDataValueDoubleByXmlTargetNode(XmlElement objectElement, string xmltargetNode, double defaultValue)
		{
			return getExtendedDataValueDouble(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, false), defaultValue);
		}

		/// <summary>
		/// Returns null, not an empty list, when the object is null or has no "extended" child, so
		/// callers must check for null before using Count or indexing. "./data" matches only direct
		/// children of "extended".
		/// </summary>
		public XmlNodeList getExtendedDataList(XmlElement objectElement)
		{
			XmlNodeList retVal = null;
			XmlNode extendedDataNode = null;
			if (objectElement != null)
			{
				extendedDataNode = XmlHelper.getUniqueElement(objectElement, "extended", false);
				if (extendedDataNode != null)
				{
					retVal = extendedDataNode.SelectNodes("./data");
				}
			}
			return retVal;
		}

		/// <summary>
		/// Same shape as getExtendedDataList, but selects the direct "dataField" children; null
		/// when there is no "extended" element.
		/// </summary>
		public XmlNodeList getExtendedDataFieldList(XmlElement objectElement)
		{
			XmlNodeList retVal = null;
			XmlNode extendedDataNode = null;
			if (objectElement != null)
			{
				extendedDataNode = XmlHelper.getUniqueElement(objectElement, "extended", false);
				if (extendedDataNode != null)
				{
					retVal = extendedDataNode.SelectNodes("./dataField");
				}
			}
			return retVal;
		}

		/// <summary>
		/// Direct "parameter" children of this one element's "extended" block, or null when it is
		/// absent.
		/// </summary>
		public XmlNodeList getExtendedParamList(XmlElement objectElement)
		{
			XmlNodeList retVal = null;
			XmlNode extendedDataNode = null;
			if(objectElement != null)
			{
				extendedDataNode = XmlHelper.getUniqueElement(objectElement, "extended", false);
				if(extendedDataNode != null)
				{
					retVal = extendedDataNode.SelectNodes("./parameter");
				}
			}
			return retVal;
		}

		/// <summary>
		/// Direct "formalParameter" children of the process element's own "extended" block, or null
		/// when there is none.
		/// </summary>
		public XmlNodeList getExtendedFormalParamList(XmlElement processElement)
		{
			XmlNodeList retVal = null;
			XmlNode extendedDataNode = null;
			if(processElement != null)
			{
				extendedDataNode = XmlHelper.getUniqueElement(processElement, "extended", false);
				if(extendedDataNode != null)
				{
					retVal = extendedDataNode.SelectNodes("./formalParameter");
				}
			}
			return retVal;
		}

		/// <summary>
		/// Unlike the lists above, this skips the single "extended" lookup. The XPath collects
		/// "parameter" elements from every node under the process's direct "nodes" child, in
		/// document order. It returns null only for a null process; with no matches it returns an
		/// empty list.
		/// </summary>
		public XmlNodeList getExtendedParamListPerProcess(XmlElement processElement)
		{
			XmlNodeList retVal = null;
			if (processElement != null)
			{
				retVal = processElement.SelectNodes("./nodes/node/extended/parameter");
			}
			return retVal;
		}

		/// <summary>
		/// Aliases for the element-level name, value and index getters, with the same "" result on
		/// null.
		/// </summary>
		public string getExtendedDataAttName(XmlElement objectData)
		{
			return getExtendedDataName(objectData);
		}

		public string getExtendedDataAttValue(XmlElement objectData)
		{
			return getExtendedDataValue(objectData);
		}

		public string getExtendedDataAttIndex(XmlElement objectData)
		{
			return getExtendedDataIndex(objectData);
		}

		/// <summary>
		/// Generic attribute writer on any XmlNode; returns false and writes nothing when the node
		/// is null, otherwise true.
		/// </summary>
		public bool setExtendedDataAttribute(XmlNode extendedDataNode, string sAttName, string sAttValue)
		{
			if(extendedDataNode != null)
			{
				XmlHelper.setAttributeValue(extendedDataNode, sAttName, sAttValue);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Private element-level setter; the public setExtendedDataType(objectElement, dataID,
		/// strType) overload below resolves the element and calls this.
		/// </summary>
		private bool setExtendedDataType(XmlElement dataElement, string strType)
		{
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement , "type", strType);
				return true;
			}
			return false;
		}


		private bool setExtendedDataName(XmlElement dataElement, string name)
		{
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement , "name", name);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Public element-level setter, also used by setExtendedDataIndexedValues to stamp the
		/// target node on each entry it writes.
		/// </summary>
		public bool setExtendedDataXmlTargetNode(XmlElement dataElement, string xmltargetNode)
		{
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement , "xmltargetnode", xmltargetNode);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes the "index" text that getExtendedDataIndex reads back and that the ByNameAndIndex
		/// lookup matches on.
		/// </summary>
		public bool setExtendedDataValueIndex(XmlElement dataElement, string sValueIndex)
		{
			if(dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement, "index", sValueIndex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only when an element was supplied; a null element, such as a failed lookup,
		/// gives false and writes nothing.
		/// </summary>
		public bool setExtendedDataValue(XmlElement dataElement, string strValue)
		{
			if(dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement , "value", strValue);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Passes the int to an XmlHelper overload, which formats it; the double setter below does
		/// its own formatting.
		/// </summary>
		private bool setExtendedDataValueInt(XmlElement dataElement, int iValue)
		{
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement , "value", iValue);
				return true;
			}
			return false;
		}

		private bool setExtendedDataValueBoolean(XmlElement dataElement , bool bValue)
		{
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement , "value", bValue);
				return true;
			}
			return false;
		}

		/// <summary>
		/// dValue.ToString() formats with the current thread culture, so the stored text depends on
		/// it; for example, 1.5 may be written as "1,5".
		/// </summary>
		private bool setExtendedDataValueDouble(XmlElement dataElement , double dValue)
		{
			if (dataElement != null)
			{
				XmlHelper.setAttributeValue(dataElement , "value", dValue.ToString());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts numbering at index 0; returns the count written, or 0 for a null or empty list.
		/// </summary>
		public int setExtendedDataIndexedValues(XmlNodeList dataList, XmlElement objectElement, string dataName, string dataXmlTarget)
		{
			return setExtendedDataIndexedValues(dataList, objectElement, dataName, dataXmlTarget, 0);
		}

		/// <summary>
		/// Writes each list element's text as one "data" entry under objectElement named dataName,
		/// with index iIndexStart + i, and returns the next free index. For example, start 3 with
		/// two elements writes indexes "3" and "4" and returns 5, which can be passed back in as
		/// the start to append another list after them.
		/// </summary>
		public int setExtendedDataIndexedValues(XmlNodeList dataList, XmlElement objectElement, string dataName, string dataXmlTarget, int iIndexStart)
		{
			int currIndex = 0;
			if (dataList != null)
			{
				if (dataList.Count > 0)
				{
					// The count is read once and used both as the loop bound and as the basis of
					// the return value.
					currIndex = dataList.Count;
					for (int i = 0; i < currIndex; i++)
					{
						// The cast assumes every node in the list is an XmlElement.
						XmlElement tmpElement = (XmlElement)dataList[i];
						int tmpIndex = iIndexStart + i;
						// Passing true to the lookup asks it for the entry with this name and
						// index; if it still returns null, that position is skipped, but it is
						// counted in the return value.
						XmlElement extendedDataElement = getExtendedDataElementByNameAndIndex(objectElement, dataName, tmpIndex.ToString(), true);
						if (extendedDataElement != null)
						{
							// The value comes from the source element's text via
							// XmlHelper.getTextValue, not from any of its attributes.
							setExtendedDataValue(extendedDataElement , XmlHelper.getTextValue(tmpElement));
							setExtendedDataXmlTargetNode(extendedDataElement, dataXmlTarget);
							setExtendedDataValueIndex(extendedDataElement, tmpIndex.ToString());
						}
					}
				}
			}

			// currIndex still holds the list count, or 0; adding the start turns it into the index
			// just past the last one assigned.
			currIndex += iIndexStart;

			return currIndex;
		}

		/// <summary>
		/// Finds the "originalGraphicInfo" entry whose "page" attribute equals sPage, passing true
		/// to the lookup, and writes the four geometry attributes on it. Nothing is reported if the
		/// lookup returns null.
		/// </summary>
		public void setExtendedDataOriginalGraphicInfo(XmlElement dataElement, string sPage, double dXCoord, double dYCoord, double dHeight, double dWidth)
		{
			XmlElement oriElement = getExtendedDataElementByNameAndAttributes(dataElement, "originalGraphicInfo", "page", sPage, true);
			if(oriElement != null)
			{
				// Coordinates and sizes are formatted with double.ToString(), so they follow the
				// current culture. Width goes to "wOriginal" and height to "hOriginal", whatever
				// the parameter order.
				setExtendedDataAttribute(oriElement, "xoriginal", dXCoord.ToString());
				setExtendedDataAttribute(oriElement, "yoriginal", dYCoord.ToString());
				setExtendedDataAttribute(oriElement, "wOriginal", dWidth.ToString());
				setExtendedDataAttribute(oriElement, "hOriginal", dHeight.ToString());
			}
		}

		/// <summary>
		/// Key-level writers by ID pass true to the lookup and return the element-level setter's
		/// result, which is false only when the lookup yields null.
		/// </summary>
		public bool setExtendedDataType(XmlElement objectElement, string dataID, string strType)
		{
			return setExtendedDataType(getExtendedDataElementByID(objectElement, dataID, true), strType);
		}

		public bool setExtendedDataName(XmlElement objectElement, string dataID, string strName)
		{
			return setExtendedDataName(getExtendedDataElementByID(objectElement, dataID, true), strName);
		}

		public bool setExtendedDataXmlTargetNode(XmlElement objectElement, string dataID, string xmltargetNode)
		{
			return setExtendedDataXmlTargetNode(getExtendedDataElementByID(objectElement, dataID, true), xmltargetNode);
		}

		public bool setExtendedDataValue(XmlElement objectElement, string dataID, string strValue)
		{
			return setExtendedDataValue(getExtendedDataElementByID(objectElement, dataID, true), strValue);
		}

		public bool setExtendedDataValueInt(XmlElement objectElement, string dataID, int iValue)
		{
			return setExtendedDataValueInt(getExtendedDataElementByID(objectElement, dataID, true), iValue);
		}

		public bool setExtendedDataValueBoolean(XmlElement objectElement , string dataID, bool bValue)
		{
			return setExtendedDataValueBoolean(getExtendedDataElementByID(objectElement, dataID, true), bValue);
		}

		public bool setExtendedDataValueDouble(XmlElement objectElement , string dataID, double dValue)
		{
			return setExtendedDataValueDouble(getExtendedDataElementByID(objectElement, dataID, true), dValue);
		}

		/// <summary>
		/// Name-keyed writers; they share the element-level setters, so their return value has the
		/// same meaning as the ID-keyed ones.
		/// </summary>
		public bool setExtendedDataTypeByName(XmlElement objectElement, string dataName, string strType)
		{
			return setExtendedDataType(getExtendedDataElementByName(objectElement, dataName, true), strType);
		}

		public bool setExtendedDataValueByName(XmlElement objectElement, string dataName, string strValue)
		{
			return setExtendedDataValue(getExtendedDataElementByName(objectElement, dataName, true), strValue);
		}

		public bool setExtendedDataValueIntByName(XmlElement objectElement, string dataName, int iValue)
		{
			return setExtendedDataValueInt(getExtendedDataElementByName(objectElement, dataName, true), iValue);
		}

		public bool setExtendedDataValueBooleanByName(XmlElement objectElement , string dataName, bool bValue)
		{
			return setExtendedDataValueBoolean(getExtendedDataElementByName(objectElement, dataName, true), bValue);
		}

		public bool setExtendedDataValueDoubleByName(XmlElement objectElement , string dataName, double dValue)
		{
			return setExtendedDataValueDouble(getExtendedDataElementByName(objectElement, dataName, true), dValue);
		}

		public bool setExtendedDataXmlTargetNodeByName(XmlElement objectElement, string dataName, string xmltargetNode)
		{
			return setExtendedDataXmlTargetNode(getExtendedDataElementByName(objectElement, dataName, true), xmltargetNode);
		}

		/// <summary>
		/// Finds the entry by its "xmltargetnode" attribute and renames it; the same lookup drives
		/// the other ByXmlTargetNode setters.
		/// </summary>
		public bool setExtendedDataNameByXmlTargetNode(XmlElement objectElement, string xmltargetNode, string name)
		{
			return setExtendedDataName(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, true), name);
		}

		public bool setExtendedDataTypeByXmlTargetNode(XmlElement objectElement, string xmltargetNode, string strType)
		{
			return setExtendedDataType(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, true), strType);
		}

		public bool setExtendedDataValueByXmlTargetNode(XmlElement objectElement, string xmltargetNode, string strValue)
		{
			return setExtendedDataValue(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, true), strValue);
		}

		public bool setExtendedDataValueIntByXmlTargetNode(XmlElement objectElement, string xmltargetNode, int iValue)
		{
			return setExtendedDataValueInt(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, true), iValue);
		}

		public bool setExtendedDataValueBooleanByXmlTargetNode(XmlElement objectElement, string xmltargetNode, bool bValue)
		{
			return setExtendedDataValueBoolean(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, true), bValue);
		}

		public bool setExtendedDataValueDoubleByXmlTargetNode(XmlElement objectElement, string xmltargetNode, double dValue)
		{
			return setExtendedDataValueDouble(getExtendedDataElementByXmlTargetNode(objectElement, xmltargetNode, true), dValue);
		}

		/// <summary>
		/// dataField accessors act directly on the element passed in, with no lookup; setters
		/// return false on null and getters return String.Empty.
		/// </summary>
		public bool setExtendedDataFieldName(XmlElement dataFieldElement, string name)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "name", name);
				return true;
			}
			return false;
		}

		public string getExtendedDataFieldId(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement, "id", String.Empty);
			else
				return String.Empty;
		}

		public string getExtendedDataFieldName(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement, "name", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// bool.ToString() stores "True" or "False"; by contrast, setExtendedDataFieldIsArray hands
		/// the bool itself to XmlHelper.
		/// </summary>
		public bool setExtendedDataFieldCorelation(XmlElement dataFieldElement, bool bCorelation)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "corelation", bCorelation.ToString());
				return true;
			}
			return false;
		}

		public bool setExtendedDataFieldValue(XmlElement dataFieldElement, string vvalue)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "value", vvalue);
				return true;
			}
			return false;
		}

		public string getExtendedDataFieldValue(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement , "value", String.Empty);
			else
				return String.Empty;
		}

		public bool setExtendedDataFieldType(XmlElement dataFieldElement, string type)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement, "type", type);
				return true;
			}
			return false;
		}

		public string getExtendedDataFieldType(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement , "type", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// Reads "type" from a formalParameter element, such as one from
		/// getExtendedFormalParamList; null gives String.Empty.
		/// </summary>
		public string getExtendedFormalParameterType(XmlElement formalParamElement)
		{
			if (formalParamElement != null)
				return XmlHelper.getAttributeValue(formalParamElement , "type", String.Empty);
			else
				return String.Empty;
		}

		public bool setExtendedDataFieldDescription(XmlElement dataFieldElement, string description)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "description", description);
				return true;
			}
			return false;
		}

		public string getExtendedDataFieldDescription(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement , "description", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// Merge type is stored as free text under "mergeType"; nothing here checks its value.
		/// </summary>
		public bool setExtendedDataFieldMergeType(XmlElement dataFieldElement, string mergeType)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "mergeType", mergeType);
				return true;
			}
			return false;
		}

		public string getExtendedDataFieldMergeType(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement , "mergeType", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// The mergeType argument is written to the "direction" attribute, which
		/// getExtendedParameterDirection reads back.
		/// </summary>
		public bool setExtendedParameterDirection(XmlElement dataFieldElement, string mergeType)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "direction", mergeType);
				return true;
			}
			return false;
		}

		public string getExtendedParameterDirection(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement , "direction", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// Length is kept as text in the "length" attribute of the dataField.
		/// </summary>
		public bool setExtendedDataFieldLength(XmlElement dataFieldElement, string length)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "length", length);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Data fields and formal parameters both keep their initial value under the same
		/// "iniValue" attribute name.
		/// </summary>
		public bool setExtendedDataFieldInitialValue(XmlElement dataFieldElement, string iniValue)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "iniValue", iniValue);
				return true;
			}
			return false;
		}

		public string getExtendedDataFieldInitialValue(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement , "iniValue", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// Writes "iniValue" on a formalParameter element; returns false for a null element.
		/// </summary>
		public bool setExtendedFormalParameterInitialValue(XmlElement formalParamElement, string iniValue)
		{
			if (formalParamElement != null)
			{
				XmlHelper.setAttributeValue(formalParamElement , "iniValue", iniValue);
				return true;
			}
			return false;
		}

		public string getExtendedFormalParameterName(XmlElement formalParamElement)
		{
			if (formalParamElement != null)
				return XmlHelper.getAttributeValue(formalParamElement, "name", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// Writes "name" on a formalParameter element, the attribute getExtendedFormalParameterName
		/// reads.
		/// </summary>
		public bool setExtendedFormalParameterName(XmlElement formalParamElement, string name)
		{
			if (formalParamElement != null)
			{
				XmlHelper.setAttributeValue(formalParamElement , "name", name);
				return true;
			}
			return false;
		}

		public string getExtendedFormalParameterInitialValue(XmlElement formalParamElement)
		{
			if (formalParamElement != null)
				return XmlHelper.getAttributeValue(formalParamElement , "iniValue", String.Empty);
			else
				return String.Empty;
		}

		/// <summary>
		/// The bool goes straight to an XmlHelper overload, which decides its text form.
		/// </summary>
		public bool setExtendedDataFieldIsArray(XmlElement dataFieldElement,  bool isArray)
		{
			if (dataFieldElement != null)
			{
				XmlHelper.setAttributeValue(dataFieldElement , "isArray", isArray);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Null element or a missing "isArray" attribute reads as false, because false is also
		/// XmlHelper's fallback.
		/// </summary>
		public bool getExtendedDataFieldIsArray(XmlElement dataFieldElement)
		{
			if (dataFieldElement != null)
				return XmlHelper.getAttributeValue(dataFieldElement , "isArray", false );
			else
				return false;
		}
	}
}
