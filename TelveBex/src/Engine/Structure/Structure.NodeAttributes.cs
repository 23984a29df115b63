using System;
using System.Xml;
using System.Drawing;

using TelveBex;

using TelveBex.Utility;

namespace TelveBex.Engine.Structure
{
	#region Structure class definition

	public partial class Structure
	{
		#region Properties

		/// <summary>
		/// All pixel conversions and the vertical fallback read this field, so it must be set
		/// before any of those calls or they throw on null.
		/// </summary>
		public CoordConversionData conversionData;

		#endregion

		#region Methods of Structure class

		// sets the name of a node in the structure

		public static void setNodeName(XmlNode node, String nodeName)
		{
			if (node != null)
			{
				XmlHelper.setAttributeValue(node, "name", nodeName);
			}
		}

		// gets the description of a node in the structure

		public String getNodeDescription(XmlElement nodeElement)
		{
			if (nodeElement != null)
			{
				// The lookup is case sensitive: this reads a "Description" child, while
				// getDescription reads "description".
				XmlNode descriptionNode = nodeElement.SelectSingleNode("Description");

				if (descriptionNode != null)
				{
					return XmlHelper.getTextValue(descriptionNode);
				}
			}

			return "";
		}

		// gets the description of a node in the structure

		public String getDescription(XmlElement nodeElement)
		{
			if (nodeElement != null)
			{
				XmlNode descriptionNode = nodeElement.SelectSingleNode("description");

				if (descriptionNode != null)
				{
					return XmlHelper.getTextValue(descriptionNode);
				}
			}

			return "";
		}

		// gets the unique name of the xml element

		public String getNodeUniqueName(XmlElement nodeElement)
		{
			// get original name

			String sOriginalName = getNodeOriginalName(nodeElement);

			// build unique name

			string sTail = (getNodeCount(nodeElement) > 0 || sOriginalName.Equals(string.Empty)) ? " ("+ getNodeCount(nodeElement).ToString() + ")" : string.Empty;

			return (sOriginalName + sTail);
		}

		// gets the text value of a xml element

		public String getNodeText(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "text", "") : "";
		}

		// sets the text value of a xml element 

		public void setNodeText(XmlElement nodeElement, String nodeText)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "text", nodeText);
			}
		}

		// gets the name of a xml element added by Visio

		public String getNodeOriginalName(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "originalname", "") : "";
		}

		// sets the originalname of a xml element wirh name added by Visio

		public void setNodeOriginalName(XmlElement nodeElement, String originalName)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "originalname", originalName);
			}
		}

		public void setNoTextShape(XmlNode nodeElement)
		{
			if (nodeElement != null)
			{
				// This only ever writes true. No path here clears the flag, and the getter
				// defaults to false when the attribute is absent.
				XmlHelper.setAttributeValue(nodeElement, "noTextShape", true);
			}
		}

		public bool getNoTextShape(XmlNode nodeElement)
		{
			return (nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "noTextShape", false) : false);
		}

		// gets the fillforeGround value of n xml element

		public Color getNodeFillForeground(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "fillforeground", Color.Empty) : Color.Empty;
		}

		// gets the fillforegroundcolor of a xml element. Returned as number

		public int getNodeFillForegroundNumber(XmlElement nodeElement)
		{
			// This reads the same attribute as the Color getter, but as an int with -1 meaning
			// absent or null.
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "fillforeground", -1) : -1;
		}

		// sets the fillforeground value of a xml element

		public void setNodeFillForeground(XmlElement nodeElement, Color fillForeground)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "fillforeground", fillForeground);
			}
		}

		// gets the fillbackground value of a xml element

		public Color getNodeFillBackground(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "fillbackground", Color.Empty) : Color.Empty;
		}

		// sets the fillbackground value of a xml element

		public void setNodeFillBackground(XmlElement nodeElement, Color fillBackground)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "fillbackground", fillBackground);
			}
		}

		// gets the shape of a xml element
		public String getNodeShape(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "shape", "") : "";
		}

		public String getNodeOriginalShape(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "originalShape", "") : "";
		}

		// sets the shape of a xml element
		public void setNodeShape(XmlElement nodeElement, String shape)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "shape", shape);
			}
		}

		public void setNodeOriginalShape(XmlElement nodeElement, String shape)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "originalShape", shape);
			}
		}

		public static String getNodeShape(XmlNode node)
		{
			return (node != null ? XmlHelper.getAttributeValue(node, "shape", "") : "");
		}

		public static void setNodeShape(XmlNode node, String shape)
		{
			if (node != null)
			{
				XmlHelper.setAttributeValue(node, "shape", shape);
			}
		}

		// gets the UniversalName of a xml element

		public String getNodeUniversalName(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "universalname", "") : "";
		}

		// sets the UniversalName of a xml element

		public void setNodeUniversalName(XmlElement nodeElement, String universalName)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "universalname", universalName);
			}
		}

		// gets the stencil of a xml element

		public String getNodeStencil(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "stencil", "") : "";
		}

		// sets the stencil of a xml element

		public void setNodeStencil(XmlElement nodeElement, String stencil)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "stencil", stencil);
			}
		}

		// gets the ToolID of a xml element

		public String getNodeToolID(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "toolid", "") : "";
		}

		// sets the ToolID of a xml element

		public void setNodeToolID(XmlElement nodeElement, String toolID)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "toolid", toolID);
			}
		}

		public String getNodePage(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "page", "") : "";
		}

		public static String getNodePage(XmlNode node)
		{
			return node != null ? XmlHelper.getAttributeValue(node, "page", "") : "";

		}

		public void setNodePage(XmlElement nodeElement, String pageId)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "page", pageId);

			}
		}


		public String getNodeVisioPageId(XmlNode node)
		{
			return node != null ? XmlHelper.getAttributeValue(node, "VisioPageID", "") : "";

		}

		// sets the id of a page in a visio document where the element comes from

		public void setNodeVisioPageId(XmlElement nodeElement, String pageId)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "VisioPageID", pageId);

			}
		}

		// gets the bordercolor of a xml element

		public Color getNodeBorderColor(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "bordercolor", Color.Empty) : Color.Empty;
		}

		// sets the bordercolor of a xml element

		public void setNodeBorderColor(XmlElement nodeElement, Color borderColor)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "bordercolor", borderColor);
			}
		}

		// gets true if element is a reference to a page

		public bool getNodeIsReference(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "isreference", false) : false;
		}

		// sets true if element is a reference to a page

		public void setNodeIsReference(XmlElement nodeElement, bool isReference)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "isreference", isReference);
			}
		}

		// gets the value if the element will be exported or not

		public bool getNodeShouldExport(XmlElement nodeElement)
		{
			return nodeElement != null? XmlHelper.getAttributeValue(nodeElement, "shouldexport", false):false;
		}

		// sets the value if the element will be exported or not

		public void setNodeShouldExport(XmlElement nodeElement, bool shouldExport)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "shouldexport", shouldExport);
			}
		}

		// gets true if node is an activity (Task/Subprocess/etc.)

		public bool getNodeIsActivity(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "isactivity", false) : false;
		}

		// sets true if node is an activity (Task/Subprocess/etc.)

		public void setNodeIsActivity(XmlElement nodeElement, bool isActivity)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "isactivity", isActivity);
			}
		}

		// gets true if node is standalone (without parent or container)

		public bool getNodeIsStandAlone(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "standalone", false) : false;
		}

		// sets true if node is standalone (without parent or container)

		public void setNodeIsStandAlone(XmlElement nodeElement, bool isStandalone)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "standalone", isStandalone);
			}
		}

		// gets true if node is a join or split (gateway)

		public bool getNodeIsJoinSplit(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "isjoinsplit", false) : false;
		}



		// sets true if node is a join or split (gateway)

		public void setNodeIsJoinSplit(XmlElement nodeElement, bool isJoinSplit)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "isjoinsplit", isJoinSplit);
			}
		}

		// gets the mid of the element to which it should be mapped

		public String getNodeMappedName(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "mappedname", "") : "";
		}

		// sets the mid of the element to which it should be mapped

		public void setNodeMappedName(XmlElement nodeElement, String mappedName)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "mappedname", mappedName);
			}
		}

		public static void setNodeIsArtifact(XmlNode nodeElement)
		{
			if (nodeElement != null)
			{
				// This writes only true, and getNodeIsArtifact defaults to false.
				XmlHelper.setAttributeValue(nodeElement, "isArtifact", true);
			}
		}

		public static bool getNodeIsArtifact(XmlNode node)
		{
			return (node != null ? XmlHelper.getAttributeValue(node, "isArtifact", false) : false);
		}

		public static XmlNode getNodeContainerPoolRef(XmlNode node)
		{
			XmlNode containerRef = null;
			// This returns the first container child whose BPMNType is 'Pool', or null when none
			// exists or the node is null.
			string xPath = "./containers/container[@BPMNType = 'Pool']";

			if (node != null)
			{
				containerRef = node.SelectSingleNode(xPath);
			}

			return containerRef;
		}

		public static XmlNode getNodeContainerLaneRef(XmlNode node)
		{
			XmlNode containerRef = null;
			string xPath = "./containers/container[@BPMNType = 'Lane']";

			if (node != null)
			{
				containerRef = node.SelectSingleNode(xPath);
			}

			return containerRef;
		}

		public static XmlNode getNodeContainerNoPoolOrLane(XmlNode node)
		{
			XmlNode containerRef = null;
			// Under XPath 1.0, the != tests are false when the attribute is missing, so containers
			// without BPMNType are not matched.
			string xPath = "./containers/container[@BPMNType != 'Pool' and @BPMNType != 'Lane']";

			if (node != null)
			{
				containerRef = node.SelectSingleNode(xPath);
			}

			return containerRef;
		}

		// gets the id of the element to which it should be mapped

		public String getNodeMappedId(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "mappedid", "") : "";
		}

		// sets the id of the element to which it should be mapped

		public void setNodeMappedId(XmlElement nodeElement, String mappedId)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "mappedid", mappedId);
			}
		}

		// gets the fontname of a xml element

		public String getNodeFontName(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "fontname", "") : "";
		}

		// sets the fontname of a xml element

		public void setNodeFontName(XmlElement nodeElement, String fontName)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "fontname", fontName);
			}
		}

		// gets the fontstyle of a xml element

		public String getNodeFontStyle(XmlElement nodeElement)
		{

			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "fontstyle", "") : "";

		}

		// sets the fontstyle of a xml element

		public void setNodeFontStyle(XmlElement nodeElement, String fontStyle)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "fontstyle", fontStyle);
			}
		}

		// gets the fontsize of a xml element

		public String getNodeFontSize(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "fontsize", "") : "";
		}

		// sets the fontsize of a xml element

		public void setNodeFontSize(XmlElement nodeElement, String fontSize)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "fontsize", fontSize);
			}
		}

		// gets the fontcolor of a xml element

		public String getNodeFontColor(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "fontcolor", "") : "";
		}

		// sets the fontcolor of a xml element

		public void setNodeFontColor(XmlElement nodeElement, String fontColor)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "fontcolor", fontColor);
			}
		}

		// gets the visiotoid of a xml element

		public String getNodeVisioToID(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "visiotoid", "") : "";
		}

		// sets the visiotoid of a xml element

		public void setNodeVisioToID(XmlElement nodeElement, String visioToID)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "visiotoid", visioToID);
			}
		}

		// gets the visiofromid of a xml element

		public String getNodeVisioFromID(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "visiofromid", "") : "";
		}

		// sets the visiofromid of a xml element

		public void setNodeVisioFromID(XmlElement nodeElement, String visioFromID)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "visiofromid", visioFromID);
			}
		}

		// gets the stencilname of a xml element

		public String getNodeStencilName(XmlElement nodeElement)
		{
			// "unknown" is returned only for a null element. A present element with no attribute
			// gives an empty string.
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "stencilname", "") : "unknown";
		}

		// sets the stencilname of a xml element

		public void setNodeStencilName(XmlElement nodeElement, String stencilname)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "stencilname", stencilname);
			}
		}

		// gets the master-unique-id of a xml element

		public String getNodeMasterUniqueID(XmlElement nodeElement)
		{
			// As above, "unknown" means a null element, not a missing attribute.
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "masteruniqueID", "") : "unknown";
		}

		// sets the master-unique-id of a xml element

		public void setNodeMasterUniqueID(XmlElement nodeElement, String masteruniqueID)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "masteruniqueID", masteruniqueID);
			}
		}

		// gets the mastername of a xml element

		public String getNodeMasterName(XmlElement nodeElement)
		{

			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "mastername", "") : "";

		}

		// sets the mastername of a xml element

		public void setNodeMasterName(XmlElement nodeElement, String masterName)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "mastername", masterName);
			}
		}

		// gets x pixel corner position of the element

		public int getNodeXPixelCornerPos(XmlElement nodeElement)
		{
			// The half width is subtracted in units before scaling, and the cast to int truncates
			// toward zero. For example, center 2.0 and width 1.0 at 96 px per unit gives (2.0 -
			// 0.5) * 96 = 144.
			return nodeElement != null ? (int)((getNodeXCenterPos(nodeElement) - getNodeWidth(nodeElement) / 2) * conversionData.PixelsPerUnitX) : 0;
		}

		//sets x pixel corner position of the element

		public void setNodeXPixelCornerPos(XmlElement nodeElement, int xpixelCornerPos)
		{
			if (nodeElement != null)
			{
				// Division by PixelsPerUnitX yields a double here, so the pixel int is not
				// integer-divided. This is the inverse of the getter: 144 px with width 1.0 at 96
				// px per unit gives 1.5 + 0.5 = 2.0.
				setNodeXCenterPos(nodeElement, xpixelCornerPos / conversionData.PixelsPerUnitX + getNodeWidth(nodeElement) / 2.0);
			}
		}

		// gets y pixel corner position of the element

		public int getNodeYPixelCornerPos(XmlElement nodeElement)
		{
			return nodeElement != null ? (int)((getNodeYCenterPos(nodeElement) - getNodeHeight(nodeElement) / 2) * conversionData.PixelsPerUnitY) : 0;
		}

		// sets y pixel corner position of the element

		public void setNodeYPixelCornerPos(XmlElement nodeElement, int ypixelCornerPos)
		{
			if (nodeElement != null)
			{
				setNodeYCenterPos(nodeElement, ypixelCornerPos / conversionData.PixelsPerUnitY + getNodeHeight(nodeElement) / 2.0);
			}
		}

		// gets pixel height of the element

		public int getNodePixelHeight(XmlElement nodeElement)
		{
			// Convert.ToInt32 rounds to nearest with ties to even, unlike the truncating casts
			// used for positions. For example, 1.5 * 1 gives 2, while (int)2.5 gives 2.
			return nodeElement != null ? Convert.ToInt32(getNodeHeight(nodeElement) * conversionData.PixelsPerUnitY) : 0;
		}

		// sets pixel height of the element

		public void setNodePixelHeight(XmlElement nodeElement, int height)
		{
			// This method has no null guard of its own and relies on setNodeHeight to ignore a
			// null element. The int is widened before dividing to avoid integer division.
			setNodeHeight(nodeElement, Convert.ToDouble(height) / conversionData.PixelsPerUnitY);
		}


		// gets pixel width of the element

		public int getNodePixelWidth(XmlElement nodeElement)
		{
			return nodeElement != null ? Convert.ToInt32(getNodeWidth(nodeElement) * conversionData.PixelsPerUnitX) : 0;
		}

		//sets pixel width of the element

		public void setNodePixelWidth(XmlElement nodeElement, int width)
		{
			// This method likewise depends on setNodeWidth to skip a null element.
			setNodeWidth(nodeElement, Convert.ToDouble(width) / conversionData.PixelsPerUnitX);
		}

		// gets x pixel center position of the element

		public int getNodeXPixelCenterPos(XmlElement nodeElement)
		{
			// A cast truncates toward zero, so negative positions round up. For example, -0.5 * 96
			// = -48 exactly, but -0.51 * 96 gives -48, not -49.
			return nodeElement != null ? (int)(getNodeXCenterPos(nodeElement) * conversionData.PixelsPerUnitX) : 0;
		}

		// sets x pixel center position of the element

		public void setNodeXPixelCenterPos(XmlElement nodeElement, int xpixelCenterPos)
		{
			if (nodeElement != null)
			{
				setNodeXCenterPos(nodeElement, xpixelCenterPos / conversionData.PixelsPerUnitX);
			}
		}

		// gets y pixel center position of the element

		public int getNodeYPixelCenterPos(XmlElement nodeElement)
		{
			return nodeElement != null ? (int)(getNodeYCenterPos(nodeElement) * conversionData.PixelsPerUnitY) : 0;
		}

		// sets y pixel center position of the element

		public void setNodeYPixelCenterPos(XmlElement nodeElement, int ypixelCenterPos)
		{
			if (nodeElement != null)
			{
				setNodeYCenterPos(nodeElement, ypixelCenterPos / conversionData.PixelsPerUnitY);
			}
		}

		// sets reference from a task to subprocess

		public void setNodeSubProcess(XmlElement nodeElement, XmlElement subProcessElement)
		{
			if (nodeElement != null && subProcessElement != null)
			{
				string sValue = XmlHelper.getAttributeValue(subProcessElement, "id", string.Empty);

				// An empty or absent id on the subprocess leaves any existing "subprocess"
				// attribute unchanged rather than clearing it.
				if (sValue.Length > 0)
				{
					XmlHelper.setAttributeValue(nodeElement, "subprocess", sValue);
				}
			}
		}

		// gets x center position of the element

		public static double getNodeXCenterPos(XmlNode xmlNode)
		{
			return xmlNode != null ? XmlHelper.getAttributeValue(xmlNode, "xcenterpos", 0.0) : 0.0;
		}

		/// <summary>
		/// This overload is chosen over the static XmlNode one when the argument is typed
		/// XmlElement, and both read the same attribute.
		/// </summary>
		public double getNodeXCenterPos(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "xcenterpos", 0.0) : 0.0;
		}

		// sets x center position of the element

		public void setNodeXCenterPos(XmlElement nodeElement, double xcenterPos)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "xcenterpos", xcenterPos);
			}
		}

		// gets original x center position of the element read from Visio

		public bool getNodeXOriginalCenterPos(XmlElement nodeElement,  out double dXOrginal)
		{
			// Returns true only when the attribute exists, so a caller can tell a stored 0.0 from
			// an absent value. The out value is 0.0 when false.
			bool bRet = false;
			dXOrginal = 0.0;

			if (nodeElement != null && XmlHelper.hasAttribute(nodeElement, "xoriginal"))
			{
				dXOrginal= XmlHelper.getAttributeValue(nodeElement, "xoriginal", 0.0);

				bRet = true;
			}

			return bRet;
		}

		// sets x original center position of the element read from Visio

		public void setNodeXOriginalCenterPos(XmlElement nodeElement, double xcenterPos)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "xoriginal", xcenterPos);
			}
		}

		// gets y center position of the element

		public static double getNodeYCenterPos(XmlNode xmlNode)
		{
			return xmlNode != null ? XmlHelper.getAttributeValue(xmlNode, "ycenterpos", 0.0) : 0.0;
		}

		// gets y center position of the element

		public double getNodeYCenterPos(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "ycenterpos", 0.0) : 0.0;
		}

		// sets y center position of the element

		public void setNodeYCenterPos(XmlElement nodeElement, double ycenterPos)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "ycenterpos", ycenterPos);
			}
		}

		// gets original y center position of the element read from Visio

		public bool getNodeYOriginalCenterPos(XmlElement nodeElement,  out double dYOrginal)
		{
			// Same contract for "yoriginal": the out value is 0.0 and the result false when the
			// attribute is absent.
			bool bRet = false;
			dYOrginal = 0.0;

			if (nodeElement != null && XmlHelper.hasAttribute(nodeElement, "yoriginal"))
			{
				dYOrginal = XmlHelper.getAttributeValue(nodeElement, "yoriginal", 0.0);

				bRet = true;
			}

			return bRet;
		}

		// sets y original center position of the element read from Visio

		public void setNodeYOriginalCenterPos(XmlElement nodeElement, double ycenterPos)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "yoriginal", ycenterPos);
			}
		}

		// gets x corner position of the element

		public double getNodeXCornerPos(XmlElement nodeElement)
		{
			// This result stays in drawing units. The pixel variants apply the scale after the
			// same subtraction.
			return nodeElement != null ? getNodeXCenterPos(nodeElement) - getNodeWidth(nodeElement) / 2.0 : 0.0;
		}

		// gets y corner position of the element

		public double getNodeYCornerPos(XmlElement nodeElement)
		{
			return nodeElement != null ? getNodeYCenterPos(nodeElement) - getNodeHeight(nodeElement) / 2.0 : 0.0;
		}

		// gets width of the element

		public static double getNodeWidth(XmlNode xmlNode)
		{
			return xmlNode != null ? XmlHelper.getAttributeValue(xmlNode, "width", 0.0) : 0.0;
		}

		public double getNodeWidth(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "width", 0.0) : 0.0;
		}

		// sets widht of the element

		public void setNodeWidth(XmlElement nodeElement, double width)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "width", width);
			}
		}

		// builds an xpath string literal that is safe for any text

		internal static string toXPathLiteral(string value)
		{
			// A null value is treated as empty, so the result is always a valid literal such as
			// ''.
			value = value ?? string.Empty;

			// XPath 1.0 has no escape sequences inside literals, so the quote character is chosen
			// to be one the text does not contain.
			if (value.IndexOf('\'') < 0)
			{
				return "'" + value + "'";
			}

			if (value.IndexOf('"') < 0)
			{
				return "\"" + value + "\"";
			}

			// When the text holds both quote kinds, it is split at each single quote and rejoined
			// with concat. For example, a'b"c becomes concat('a',"'",'b"c'), which XPath evaluates
			// back to the original text.
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		// gets the dimension and coordinate of the parent pool holder

		public bool getParentHolderDimension(XmlElement parentPool, string sCurrentPage, out bool bChangeWidth, out double dParentDim, out double dParentCoord)
		{
			bool bRet = false;

			string sName = string.Empty;

			if (parentPool != null)
			{
				sName = getNodeName(parentPool);
			}

			// Both the pool name and the page go through toXPathLiteral, so names holding quotes
			// still build a valid expression. A null parentPool would leave sName empty, but the
			// call below throws first.
			string sXPath = "./node[@name = " + toXPathLiteral(sName) + " and @BPMNType='Pool' and @page = " + toXPathLiteral(sCurrentPage) + "]";
						
			dParentDim = dParentCoord = 0.0;

			bChangeWidth = false;

			// parentPool is dereferenced here without a null check, so a null pool throws even
			// though sName was guarded above. The lookup searches only siblings of parentPool,
			// that is, direct children of its parent, for a Pool node on the same page.
			XmlNode poolRef = parentPool.ParentNode.SelectSingleNode(sXPath);

			if (poolRef != null)
			{
				// get the original shape name to check if holder or pool

				string orginalShape = getNodeOriginalShape((XmlElement)poolRef);

				// Only the exact text "Horizontal holder" selects the width branch. Any other
				// originalShape, including an empty one, falls to the height branch.
				if (orginalShape.Equals("Horizontal holder"))
				{
					bChangeWidth = true;

					dParentDim = getNodeWidth((XmlElement) poolRef);

					// An "xoriginal" attribute, if present, wins over the current xcenterpos. Its
					// presence is tested rather than its value, so 0.0 still counts.
					if (!getNodeXOriginalCenterPos((XmlElement)poolRef, out dParentCoord))
					{
						dParentCoord = getNodeXCenterPos((XmlElement) poolRef);
					}

					// A horizontal holder reports its width less 0.25, and its coordinate moves
					// right by 0.125, half of that amount. For example, width 10 at x 3 gives 9.75
					// and 3.125, which trims 0.125 from each side.
					dParentDim -= 0.25;
					dParentCoord += 0.125;
				}
				else
				{
					bChangeWidth = false;

					dParentDim = getNodeHeight((XmlElement)poolRef);

					if (!getNodeYOriginalCenterPos((XmlElement)poolRef, out dParentCoord))
					{
						// The fallback Y is flipped against DrawingHeight, while the horizontal
						// branch uses xcenterpos unchanged. A stored yoriginal is used as it is.
						dParentCoord = conversionData.DrawingHeight - getNodeYCenterPos((XmlElement) poolRef);
					}

					// The vertical case trims 0.25 from the height the same way, but the
					// coordinate moves down by 0.125, the opposite direction to the horizontal
					// case.
					dParentDim -= 0.25;
					dParentCoord -= 0.125;
				}

				bRet = true;
			}

			return bRet;
		}

		// gets original width of the element

		public bool getNodeOriginalWidth(XmlElement nodeElement, out double dWidth)
		{
			// Same contract for "wOriginal": the result is false and the width 0.0 if the
			// attribute is not present.
			bool bRet = false;
			dWidth = 0.0;

			if (nodeElement != null && XmlHelper.hasAttribute(nodeElement, "wOriginal"))
			{
				dWidth = XmlHelper.getAttributeValue(nodeElement, "wOriginal", 0.0);

				bRet = true;
			}

			return bRet;
		}

		// sets original width of the element

		public void setNodeOriginalWidth(XmlElement nodeElement, double width)
		{
			if (nodeElement != null)
			{
				XmlHelper.setAttributeValue(nodeElement, "wOriginal", width);
			}
		}

		// gets height of the element

		public static double getNodeHeight(XmlNode xmlNode)
		{
			return xmlNode != null ? XmlHelper.getAttributeValue(xmlNode, "height", 0.0) : 0.0;
		}

		public double getNodeHeight(XmlElement nodeElement)
		{
			return nodeElement != null ? XmlHelper.getAttributeValue(nodeElement, "height", 0.0) : 0.0;
		}

		#endregion
	}

	#endregion
}
