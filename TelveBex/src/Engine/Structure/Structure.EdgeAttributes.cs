/*
 * Reads and writes edge attributes on XML elements of the process structure, converting end
 * positions between drawing units and pixels through the shared conversionData, and collects Visio
 * shapes into that structure. setConversionData fills conversionData from the active window and
 * page; getShapes calls it before walking the selection or the page's shapes, and addShapeNode
 * turns each 2D shape into a node element, adding the lanes of a pool as extra nodes placed in
 * page coordinates. Document-wide walks switch layout.TheActivePage page by page and put the first
 * page back afterwards. Static helpers compare nodes by their extended data, find shapes by master
 * name, find and retitle pool shapes, and map colours and font style bits between Visio and
 * System.Drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Partner;
using TelveBex.Partner.Shapes;
using TelveBex.Engine.Context;
using TelveBex;
using System.Windows.Forms;

using Visio = Microsoft.Office.Interop.Visio;
using System.Drawing;
using System.Xml.XPath;

namespace TelveBex.Engine.Structure
{
    public partial class Structure
    {

        /// <summary>
        /// Converts the stored end X position from drawing units to pixels by multiplying by
        /// conversionData.PixelsPerUnitX, so setConversionData must already have run for the
        /// current page. The cast truncates toward zero: an end X of 2.51 with 96 pixels per unit
        /// gives 240.96, returned as 240. A null element gives 0.
        /// </summary>
        public int getEdgeXPixelEnd(XmlElement edgeElement)
        {
            if (edgeElement != null)
                return (int)(getEdgeXEndPos(edgeElement) * conversionData.PixelsPerUnitX);
            else
                return 0;
        }

        /// <summary>
        /// Inverse of getEdgeXPixelEnd: divides the pixel value by PixelsPerUnitX before storing
        /// it, so 240 pixels at 96 per unit is stored as 2.5. Both operands are cast to double to
        /// avoid integer division. A null element is ignored.
        /// </summary>
        public void setEdgeXPixelEnd(XmlElement edgeElement, int xpixelEnd)
        {
            if (edgeElement != null)
                setEdgeXEndPos(edgeElement, ((double)xpixelEnd / (double)conversionData.PixelsPerUnitX));
        }

        /// <summary>
        /// Same conversion as getEdgeXPixelEnd but on the Y axis with PixelsPerUnitY; the result is
        /// truncated and a null element gives 0.
        /// </summary>
        public int getEdgeYPixelEnd(XmlElement edgeElement)
        {
            if (edgeElement != null)
                return (int)(getEdgeYEndPos(edgeElement) * conversionData.PixelsPerUnitY);
            else
                return 0;
        }

        /// <summary>
        /// Stores ypixelEnd / PixelsPerUnitY as the end Y position in drawing units; a null element
        /// is ignored.
        /// </summary>
        public void setEdgeYPixelEnd(XmlElement edgeElement, int ypixelEnd)
        {
            if (edgeElement != null)
                setEdgeYEndPos(edgeElement, ((double)ypixelEnd / (double)conversionData.PixelsPerUnitY));
        }

        /// <summary>
        /// Reads the BeginArrow attribute as an integer, defaulting to 0 when the element is null
        /// or, through the default passed to XmlHelper, when the attribute is absent.
        /// </summary>
        public int getEdgeBeginArrow(XmlElement edgeElement)
        {
            if (edgeElement != null)
                return XmlHelper.getAttributeValue(edgeElement, "BeginArrow", (int)0);
            else
                return 0;
		}

		/// <summary>
		/// Writes BeginArrow; nothing is written for a null element.
		/// </summary>
		public void setEdgeBeginArrow(XmlElement edgeElement, int beginArrow)
		{
			if (edgeElement != null)
				XmlHelper.setAttributeValue(edgeElement, "BeginArrow", beginArrow);
		}

		/// <summary>
		/// Reads EndArrow with 0 as the default, as for BeginArrow.
		/// </summary>
		public int getEdgeEndArrow(XmlElement edgeElement)
        {
            if (edgeElement != null)
                return XmlHelper.getAttributeValue(edgeElement, "EndArrow", (int)0);
            else
                return 0;
		}

		/// <summary>
		/// Writes EndArrow; a null element is ignored.
		/// </summary>
		public void setEdgeEndArrow(XmlElement edgeElement, int endArrow)
		{
			if (edgeElement != null)
				XmlHelper.setAttributeValue(edgeElement, "EndArrow", endArrow);
		}

		/// <summary>
		/// Reads the LinePattern attribute as an integer, defaulting to 0.
		/// </summary>
		public int getEdgeLinePattern(XmlElement edgeElement)
        {
            if (edgeElement != null)
                return XmlHelper.getAttributeValue(edgeElement, "LinePattern", (int)0);
            else
                return 0;
		}

		/// <summary>
		/// Writes LinePattern; a null element is ignored.
		/// </summary>
		public void setEdgeLinePattern(XmlElement edgeElement, int linePattern)
		{
			if (edgeElement != null)
				XmlHelper.setAttributeValue(edgeElement, "LinePattern", linePattern);
		}

		/// <summary>
		/// Reads LineWeight as a double, so fractional weights are kept; the default is 0.
		/// </summary>
		public double getEdgeLineWeight(XmlElement edgeElement)
        {
            if (edgeElement != null)
                return XmlHelper.getAttributeValue(edgeElement, "LineWeight", (double)0);
            else
                return 0;
		}

		/// <summary>
		/// Writes LineWeight; a null element is ignored.
		/// </summary>
		public void setEdgeLineWeight(XmlElement edgeElement, double lineWeight)
		{
			if (edgeElement != null)
				XmlHelper.setAttributeValue(edgeElement, "LineWeight", lineWeight);
		}

		/// <summary>
		/// Finds the first edge of the process whose from and to IDs both match and returns its new
		/// ID from getNodeNewId, or -1 when no edge matches or the edge list is null. When several
		/// edges join the same pair, only the first in list order is used.
		/// </summary>
		public int getConnectorID(XmlElement processElement, int FromID, int ToID)
		{
			XmlElement edge = null;
			XmlNodeList edgesList = getEdgesList(processElement, true);
			if (edgesList != null)
				foreach (XmlElement element in edgesList)
					if ((FromID == getEdgeFromID(element)) && (ToID == getEdgeToID(element)))
					{
						edge = element;
						break;
					}
			if (edge == null)
				return -1;
			else
				return getNodeNewId(edge);
        }

        /// <summary>
        /// True only when BPMNType is exactly "Association"; the comparison is case-sensitive, and
        /// a null element keeps the empty string and gives false.
        /// </summary>
        public static bool getEdgeIsAssociation(XmlElement edgeElement)
        {
            string bpmnType = String.Empty;
            if (edgeElement != null)
                bpmnType = XmlHelper.getAttributeValue(edgeElement, "BPMNType", String.Empty);
            return bpmnType.Equals("Association");
        }

        /// <summary>
        /// Marks the element with is1dAnnotation = true; there is no counterpart that clears it.
        /// </summary>
        public static void setNodeIs1DAnnotation(XmlElement edgeElement)
        {
            if (edgeElement != null)
                XmlHelper.setAttributeValue(edgeElement, "is1dAnnotation", true);
        }

        /// <summary>
        /// Reads is1dAnnotation, giving false for a null element or, through the default passed to
        /// XmlHelper, a missing attribute.
        /// </summary>
        public static bool getNodeIs1DAnnotation(XmlElement edgeElement)
        {
            bool bOneDAnnotation = false;
            if (edgeElement != null)
                bOneDAnnotation = XmlHelper.getAttributeValue(edgeElement, "is1dAnnotation", false);
            return bOneDAnnotation;
        }

        // exemptionAttributesList : List of attributes the value of which will not be taken into account during comparison
        public static bool getNodesAreEqual(XmlNode firstNode, XmlNode secondNode, string[] exemptionAttributesList)
        {
            // Starts as equal and is only cleared by a null node, a mismatch in attribute lists,
            // or a differing value.
            bool bIsEqual = true;
            if ((firstNode == null) || (secondNode == null))
                bIsEqual = false;
            else
            {
                // A throwaway Structure instance gives this static method access to the instance
                // extended-data helpers.
                Structure structure = new Structure();
                XmlNodeList attributesFirst = structure.getExtendedDataList((XmlElement)firstNode);
                XmlNodeList attributesSecond = structure.getExtendedDataList((XmlElement)secondNode);

                // Unequal when only one node has an extended-data list or when both have lists of
                // different lengths; the count test only runs when attributesFirst is not null, so
                // a null second list has already been caught. Two null lists fall through and the
                // nodes count as equal.
                if (((attributesFirst != null) && (attributesSecond == null)) || ((attributesFirst == null) && (attributesSecond != null)) ||
                    ((attributesFirst != null) && (attributesFirst.Count != attributesSecond.Count)))
                    bIsEqual = false;
                else if ((attributesFirst != null) && (attributesSecond != null) && (attributesFirst.Count > 0)) // Attributes and Values are the same
                {
                    string sExtendedDataAttNameFirst;
                    string sExtendedDataAttValueFirst;
                    string sExtendedDataAttValueSecond;
                    string sIndex;
                    XmlElement elSecondAttribute;

                    // The exemption names are copied into a list without duplicates so each
                    // extended-data name can be tested with Contains.
                    ArrayList arExemptionAttributesList = new ArrayList();

                    if ((exemptionAttributesList != null) && (exemptionAttributesList.Length > 0))
                    {
                        foreach (string s in exemptionAttributesList)
                        {
                            if (!arExemptionAttributesList.Contains(s))
                                arExemptionAttributesList.Add(s);
                        }
                    }

                    // Only the first node's attributes are walked; since the counts already match,
                    // each name is looked up in the second node and its value compared as an
                    // exact, case-sensitive string.
                    foreach (XmlNode data in attributesFirst)
                    {
                        sExtendedDataAttNameFirst = structure.getExtendedDataAttName((XmlElement)data);

                        if (!arExemptionAttributesList.Contains(sExtendedDataAttNameFirst))
                        {
                            sExtendedDataAttValueSecond = String.Empty;
                            sExtendedDataAttValueFirst = structure.getExtendedDataAttValue((XmlElement)data);
                            // When the attribute has an index, the lookup in the second node uses
                            // name and index, so repeated names with different indexes are matched
                            // pair by pair; otherwise the name alone is used.
                            sIndex = structure.getExtendedDataAttIndex((XmlElement)data);
                            if (sIndex.Length > 0)
                                elSecondAttribute = structure.getExtendedDataElementByNameAndIndex((XmlElement)secondNode, sExtendedDataAttNameFirst, sIndex, false);
                            else
                                elSecondAttribute = structure.getExtendedDataElementByName((XmlElement)secondNode, sExtendedDataAttNameFirst, false);
                            // If the second node lacks the attribute, its value stays empty, so a
                            // first value of "" still counts as equal while any other value does
                            // not.
                            if (elSecondAttribute != null)
                                sExtendedDataAttValueSecond = structure.getExtendedDataAttValue(elSecondAttribute);
                            if (!sExtendedDataAttValueFirst.Equals(sExtendedDataAttValueSecond))
                            {
                                bIsEqual = false;
                                // The first differing value ends the comparison.
                                break;
                            }
                        }
                    }
                }
            }
            return bIsEqual;
        }

        /// <summary>
        /// Finds the page (or process name, as bReturnProcessName selects) of an edge by asking for
        /// the page of a neighbouring node: the from node is tried first and the to node only when
        /// there is none. Whatever is found, possibly null, is passed on to
        /// getNodePageFromNeighborhood; a null edge gives the empty string.
        /// </summary>
        public static string getEdgePageFromNeighborhood(XmlNode xnCurrentEdge, bool bReturnProcessName)
        {
            try
            {
                string sProcessPageName = string.Empty;

                if (xnCurrentEdge != null)
                {
                    Structure structure = new Structure();
                    XmlNode xnNeighborNode = structure.getEdgeFromNode((XmlElement)xnCurrentEdge);
                    if (xnNeighborNode == null)
                        xnNeighborNode = structure.getEdgeToNode((XmlElement)xnCurrentEdge);
                    sProcessPageName = getNodePageFromNeighborhood(xnNeighborNode, bReturnProcessName);
                }
                return sProcessPageName;
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }
        }



        /// <summary>
        /// Fills conversionData with the active window's visible drawing area, the window's screen
        /// rectangle and the paper size. The pixel conversions in this class use these values, so
        /// this must run for the page being read before positions are converted.
        /// </summary>
        public void setConversionData(Visio.Page TheActivePage)
        {

            Visio.Window w = TheActivePage.Application.ActiveWindow;

            double dDrawingLeft;
            double dDrawingTop;
            double dDrawingWidth;
            double dDrawingHeight;

            int iScreenLeft, iScreenTop, iScreenWidth, iScreenHeight;

            try
            {
                // get values in inches...
                w.GetViewRect(out dDrawingLeft, out dDrawingTop, out dDrawingWidth, out dDrawingHeight);

                // The window rectangle is in integer screen units, unlike the drawing rectangle
                // above.
                w.GetWindowRect(out iScreenLeft, out iScreenTop, out iScreenWidth, out iScreenHeight);

                conversionData.DrawingLeft = dDrawingLeft;
                conversionData.DrawingLeft = dDrawingLeft;
                conversionData.DrawingTop = dDrawingTop;
                conversionData.DrawingWidth = dDrawingWidth;
                conversionData.DrawingHeight = dDrawingHeight;

                conversionData.ScreenLeft = iScreenLeft;
                conversionData.ScreenTop = iScreenTop;
                conversionData.ScreenWidth = iScreenWidth;
                conversionData.ScreenHeight = iScreenHeight;

                // Paper size is requested in inches when the context units are "US" and in
                // millimetres otherwise.
                String sUnits = "i";
                if (velteviaContext.Units != "US")
                    sUnits = "mm";

                // The paper size is scaled by the vendor context's ExpansionFactor: an 11 inch
                // paper height with a factor of 2 gives a SheetHeight of 22.
                conversionData.SheetHeight = Convert.ToDouble(vendorContext.ExpansionFactor) * TheActivePage.PageSheet.Document.get_PaperHeight(sUnits);
                conversionData.SheetWidth = Convert.ToDouble(vendorContext.ExpansionFactor) * TheActivePage.PageSheet.Document.get_PaperWidth(sUnits);
            }
            catch (System.Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.TraceError();
            }

        }

        /// <summary>
        /// Looks up the process element by ID and hands it to the overload below; an unknown ID
        /// returns without adding anything.
        /// </summary>
        public void getShapes(string processID, Layout layout, Visio.Selection theSelection)
        {

            try
            {
                XmlElement processElement = getProcessElementByID(processID);

                if (processElement == null)
                    return;
                getShapes(processElement, layout, theSelection);
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }

        }

        /// <summary>
        /// Refreshes conversionData for layout.TheActivePage, then adds a node for each shape in
        /// the selection, or for every top-level shape on that page when there is no selection.
        /// </summary>
        public void getShapes(XmlElement processElement, Layout layout, Visio.Selection theSelection)
        {
            try
            {
                setConversionData(layout.TheActivePage);

                if (theSelection != null)
                {
                    foreach (Visio.Shape curShape in theSelection)
                        addShapeNode(curShape, processElement, layout);
                }
                else
                {
                    // Visio shape collections are indexed from 1, hence the loop from 1 to Count
                    // inclusive.
                    for (int i = 1; i <= layout.TheActivePage.Shapes.Count; i++)
                    {
                        Visio.Shape curShape = layout.TheActivePage.Shapes[i];
                        addShapeNode(curShape, processElement, layout);
                    }
                }
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }
            
        }

        /// <summary>
        /// Reads shapes from every page of the current document by making each page the active one
        /// in turn, since getShapes works on layout.TheActivePage.
        /// </summary>
        public void getDocumentShapes(XmlElement processElement, Layout layout)
        {
            Visio.Page oOrigPage = layout.TheActivePage;
            Visio.Page oCurPage = null;

            try
            {
                for (int i = 1; i <= layout.TheCurrentDoc.Pages.Count; i++)
                {
                    oCurPage = layout.TheCurrentDoc.Pages[i];
                    layout.TheActivePage = oCurPage;
                    getShapes(processElement, layout, null);
                }
                // The original active page is restored only after all pages are done; an exception
                // leaves TheActivePage on the page that failed.
                layout.TheActivePage = oOrigPage;
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }
        }

        /// <summary>
        /// Collects shapes from all pages of the document whose master universal name equals
        /// sMasterNameU; an empty name matches every shape that has a master. Shapes with no master
        /// are never included, and a null document returns null rather than an empty list.
        /// </summary>
        public static ArrayList GetShapesListByMasterName(Visio.Document oDocument, string sMasterNameU)
        {
            ArrayList arShapesList = new ArrayList();
            try
            {
                if (oDocument == null)
                    return null;

                Visio.Page page;
                Visio.Shape curShape;
                int pageIndex;

                // Both pages and shapes are 1-based Visio collections, and only each page's
                // top-level shapes are scanned, not shapes inside groups.
                for (pageIndex = 1; pageIndex <= oDocument.Pages.Count; pageIndex++)
                {
                    page = oDocument.Pages[pageIndex];
                    for (int j = 1; j <= page.Shapes.Count; j++)
                    {
                        curShape = page.Shapes[j];
                        if (curShape.Master != null)
                        {
                            if (curShape.Master.NameU.Equals(sMasterNameU) || (sMasterNameU.Length == 0))
                                arShapesList.Add(curShape);
                        }
                    }
                }
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }

            return arShapesList;
        }

        /// <summary>
        /// Single-page version of GetShapesListByMasterName with the same rules: exact NameU match
        /// or any mastered shape for an empty name, and null for a null page.
        /// </summary>
        public static ArrayList GetShapesListFromPageByMasterName(Visio.Page oPage, string sMasterNameU)
        {
            ArrayList arShapesList = new ArrayList();
            try
            {
                if (oPage == null)
                    return null;

                Visio.Shape curShape;
                for (int j = 1; j <= oPage.Shapes.Count; j++)
                {
                    curShape = oPage.Shapes[j];
                    if (curShape.Master != null)
                    {
                        if (curShape.Master.NameU.Equals(sMasterNameU) || (sMasterNameU.Length == 0))
                            arShapesList.Add(curShape);
                    }
                }
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }

            return arShapesList;
        }

        /// <summary>
        /// Renames every pool shape whose text exactly equals sPoolOldText to sPoolNewText. When
        /// bConfirm is set the user is asked once with a Yes/No box, and No leaves all pools
        /// unchanged. Nothing is asked or changed when no pool has the old text.
        /// </summary>
        public static void UpdatePoolsText(Visio.Document oDocument, string sPoolOldText, string sPoolNewText, bool bConfirm)
        {
            ArrayList arPoolListFiltered;
            try
            {
                if (GetPoolListByText(oDocument, out arPoolListFiltered, sPoolOldText))
                {
                    if (bConfirm)
                    {
                        DialogResult dlgConfirm = MessageBox.Show(GUILanguage.Instance.GetMessageString("msgConfirmUpdateAllPoolText"), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (dlgConfirm == DialogResult.No)
                            return;
                    }

                    foreach (Object o in arPoolListFiltered)
                    {
                        IDSheetShapes.SetShapeText((Visio.Shape)o, sPoolNewText);
                    }
                }
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }
        }

        /// <summary>
        /// Fills arPoolListFiltered with the pools whose shape text equals sText exactly and
        /// case-sensitively, and returns true when at least one matched. The out list is always
        /// created first, so it is empty rather than null when nothing matches.
        /// </summary>
        public static bool GetPoolListByText(Visio.Document oDocument, out ArrayList arPoolListFiltered, string sText)
        {

            ArrayList arPoolList;
            try
            {
                arPoolListFiltered = new ArrayList();

                if (GetPoolList(oDocument, out arPoolList))
                {
                    foreach (Object o in arPoolList)
                    {
                        if (IDSheetShapes.GetShapeText((Visio.Shape)o).Equals(sText))
                            arPoolListFiltered.Add(o);
                    }
                }
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }

            return (arPoolListFiltered.Count > 0);
        }
        

        /// <summary>
        /// Gets all mastered shapes of the document by passing an empty master name and keeps those
        /// IDSheetShapes.IsShapeAPool accepts. Returns whether any pool was found; a null document
        /// gives an empty list and false.
        /// </summary>
        public static bool GetPoolList(Visio.Document oDocument, out ArrayList arPoolList)
        {
            arPoolList = new ArrayList();
            ArrayList arShapeList;

            try
            {

                arShapeList = GetShapesListByMasterName(oDocument, String.Empty);

                if (arShapeList != null)
                {
                    foreach (Visio.Shape curShape in arShapeList)
                    {
                        if (IDSheetShapes.IsShapeAPool(curShape))
                            arPoolList.Add(curShape);
                    }
                }
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }


            return (arPoolList.Count > 0);

        }

        /// <summary>
        /// Same as GetPoolList but limited to one page; a null page gives an empty list and false.
        /// </summary>
        public static bool GetPoolListFromPage(Visio.Page oPage, out ArrayList arPoolList)
        {
            arPoolList = new ArrayList();
            ArrayList arShapeList;

            try
            {

                arShapeList = GetShapesListFromPageByMasterName(oPage, String.Empty);

                if (arShapeList != null)
                {
                    foreach (Visio.Shape curShape in arShapeList)
                    {
                        if (IDSheetShapes.IsShapeAPool(curShape))
                            arPoolList.Add(curShape);
                    }
                }
            }
            catch (VelteviaException VelteviaEx)
            {
                VelteviaEx.TraceError();
                throw VelteviaEx;
            }
            catch (Exception ex)
            {
                VelteviaException VelteviaEx = new VelteviaException(ex);
                VelteviaEx.ProcessError();
                throw VelteviaEx;
            }


            return (arPoolList.Count > 0);

        }


        /// <summary>
        /// Runs getConnections on each page by making it the active page, then restores the first
        /// active page. Unlike getDocumentShapes there is no error handling here, so an exception
        /// propagates and skips the restore.
        /// </summary>
        public void getDocumentConnections(XmlElement processElement, Layout layout)
        {
            Visio.Page oOrigPage = layout.TheActivePage;
            Visio.Page oCurPage = null;
            for (int i = 1; i <= layout.TheCurrentDoc.Pages.Count; i++)
            {
                oCurPage = layout.TheCurrentDoc.Pages[i];
                layout.TheActivePage = oCurPage;
                getConnections(processElement, layout, null);
            }
            layout.TheActivePage = oOrigPage;
        }

        /// <summary>
        /// Looks up the colour at colorID in the document's colour table and builds an opaque
        /// System colour from its red, green and blue parts.
        /// </summary>
        public System.Drawing.Color fromVisioToSystemColor(int colorID, Visio.Page TheActivePage)
        {
            Visio.Color visioColor = TheActivePage.Document.Colors[colorID];
            return System.Drawing.Color.FromArgb(visioColor.Red, visioColor.Green, visioColor.Blue);
        }

        /// <summary>
        /// Returns the index of the first colour in the document's table whose red, green and blue
        /// all match, or -1 when none matches. Alpha is not compared, so a half-transparent red
        /// matches an opaque red entry.
        /// </summary>
        public int fromSystemToVisioColor(System.Drawing.Color color, Visio.Page TheActivePage)
        {
            int id = -1;
            for (int i = 0; i < TheActivePage.Document.Colors.Count; i++)
            {
                Visio.Color visioColor = TheActivePage.Document.Colors[i];
                if ((visioColor.Red == color.R) && 
                    (visioColor.Green == color.G) && 
                    (visioColor.Blue == color.B))
                {
                    id = i;
                    break;
                }
            }

            return id;
        }

        /// <summary>
        /// Turns Visio style bits into a space-separated style name: 0 gives "Regular", and bold
        /// plus italic gives "Bold Italic". Names always come in the order Bold, Italic, Underline,
        /// Small Caps, and a leading space is only added once the string is non-empty. Non-zero
        /// bits that set none of these four flags give an empty string.
        /// </summary>
        public string fromVisioToFontStyle(UInt32 styleBits)
        {
            String fontStyle;

            if (styleBits == 0x00000000)
                return "Regular";

            fontStyle = "";

            fontStyle += ((styleBits & Convert.ToUInt32(Visio.VisCellVals.visBold)) != 0) ? ((fontStyle.Length > 0) ? " " : "") + "Bold" : "";
            fontStyle += ((styleBits & Convert.ToUInt32(Visio.VisCellVals.visItalic)) != 0) ? ((fontStyle.Length > 0) ? " " : "") + "Italic" : "";
            fontStyle += ((styleBits & Convert.ToUInt32(Visio.VisCellVals.visUnderline)) != 0) ? ((fontStyle.Length > 0) ? " " : "") + "Underline" : "";
            fontStyle += ((styleBits & Convert.ToUInt32(Visio.VisCellVals.visSmallCaps)) != 0) ? ((fontStyle.Length > 0) ? " " : "") + "Small Caps" : "";

            return fontStyle;
        }

        /// <summary>
        /// Inverse of fromVisioToFontStyle: exactly "Regular" gives 0, otherwise each known word
        /// found anywhere in the string, case-sensitively, ORs its Visio flag in, so "Bold Italic"
        /// gives the bold and italic bits together. A string with none of the words gives 0.
        /// </summary>
        public UInt32 fromFontToVisioStyle(String fontStyle)
        {
            UInt32 styleBits;

            if (fontStyle.Equals("Regular"))
                return 0x00000000;

            styleBits = 0;

            if (fontStyle.IndexOf("Bold") != -1)
                styleBits |= Convert.ToUInt32(Visio.VisCellVals.visBold);
            if (fontStyle.IndexOf("Italic") != -1)
                styleBits |= Convert.ToUInt32(Visio.VisCellVals.visItalic);
            if (fontStyle.IndexOf("Underline") != -1)
                styleBits |= Convert.ToUInt32(Visio.VisCellVals.visUnderline);
            if (fontStyle.IndexOf("Small Caps") != -1)
                styleBits |= Convert.ToUInt32(Visio.VisCellVals.visSmallCaps);

            return styleBits;
        }

        /// <summary>
        /// Adds a node for a 2D shape (OneD == 0) unless the process already holds a node for that
        /// Visio ID on the active page, so re-reading a page does not duplicate nodes. For pool
        /// shapes the lanes inside are added as further nodes, and a pool nested in the shape
        /// resets the node's original size.
        /// </summary>
        private void addShapeNode(Visio.Shape curShape, XmlElement processElement, Layout layout)
        {
            bool bIsSubPool = false;
            IDSheetShape_SpecialMaster eSSM = IDSheetShape_SpecialMaster.None;
            if (curShape.OneD == 0)
                bIsSubPool = true;

            if ((bIsSubPool == true) && (getNodeByVisioId(processElement, curShape.ID, layout.TheActivePage.Name) == null))
            {

                XmlElement myCurrentNode = createAndAddNodeElement(processElement);
                collectVisioNodeAtributes(myCurrentNode, curShape, layout);

                bool bSubPool = false;
                bool bSubLane = false;

                double dXParent = 0.0;
                double dYParent = 0.0;
                double dWParent = 0.0;
                double dHParent = 0.0;
                double dXChild = 0.0;
                double dYChild = 0.0;

                try
                {
                    // Detection may add attributes to the shape and reports its special master
                    // through eSSM. As written, the result is (detection succeeded and horizontal
                    // pool) or vertical pool.
                    bSubPool = ((IDSheetShapes.DetectSpecialMaster_and_AddAttributes(curShape, ref eSSM))
                        & (eSSM == IDSheetShape_SpecialMaster.ZBPMN_Pool_Horizontal)) | (eSSM == IDSheetShape_SpecialMaster.ZBPMN_Pool_Vertical);
                    if (bSubPool)
                    {
                        Visio.Shape poolSubShape = null;
                        Visio.Shapes childrenSubShapes;
                        int iChildrenSubShapesCount = 0;
                        Visio.Shape curChildShape;
                        childrenSubShapes = curShape.Shapes;
                        if (childrenSubShapes != null)
                            iChildrenSubShapesCount = childrenSubShapes.Count;

                        for (int childIndex = 1; childIndex <= iChildrenSubShapesCount; childIndex++)
                        {
                            // eSSM is passed by ref, so it is reset before each child to stop the
                            // previous child's master leaking into this check.
                            eSSM = IDSheetShape_SpecialMaster.None;
                            curChildShape = childrenSubShapes[childIndex];
                            bSubLane = ((IDSheetShapes.DetectSpecialMaster_and_AddAttributes(curChildShape, ref eSSM))
                                & (eSSM == IDSheetShape_SpecialMaster.ZBPMN_Lane_Horizontal)) | (eSSM == IDSheetShape_SpecialMaster.ZBPMN_Lane_Vertical);
                            if (bSubLane)
                            {
                                XmlElement myChildNode = createAndAddNodeElement(processElement);
                                collectVisioNodeAtributes(myChildNode, curChildShape, layout);

                                // Child positions read by collectVisioNodeAtributes are relative
                                // to the pool, while the pool's are in page terms; adding the
                                // pool's lower-left corner converts them. A pool centred at X 5
                                // with width 4 and a lane at local X 1 gives 5 - 2 + 1 = 4.
                                dXParent = getNodeXCenterPos(myCurrentNode);
                                dYParent = getNodeYCenterPos(myCurrentNode);
                                dWParent = getNodeWidth(myCurrentNode);
                                dHParent = getNodeHeight(myCurrentNode);
                                dXChild = getNodeXCenterPos(myChildNode);
                                dYChild = getNodeYCenterPos(myChildNode);

                                setNodeXCenterPos(myChildNode, dXParent - dWParent / 2 + dXChild);
                                setNodeYCenterPos(myChildNode, dYParent - dHParent / 2 + dYChild);

                                // By default, Veltevia will have assigned the same values of 
                                // XML parent element. We have to set the new correct values
                                if (getNodeXOriginalCenterPos(myCurrentNode, out dXParent)
                                    && getNodeYOriginalCenterPos(myCurrentNode, out dYParent)
                                    && getNodeOriginalWidth(myCurrentNode, out dWParent)
                                    && getNodeOriginalHeight(myCurrentNode, out dHParent))
                                {
                                    // The same offset is applied to the original positions, but
                                    // only when the parent has all four original values; otherwise
                                    // the child's original positions are left as collected.
                                    getNodeXOriginalCenterPos(myChildNode, out dXChild);
                                    getNodeYOriginalCenterPos(myChildNode, out dYChild);

                                    setNodeXOriginalCenterPos(myChildNode, dXParent - dWParent / 2 + dXChild);
                                    setNodeYOriginalCenterPos(myChildNode, dYParent - dHParent / 2 + dYChild);
                                }


                            }
                            // A child whose master is a horizontal or vertical pool is remembered;
                            // if several are present the last one is used for the resizing below.
                            if (curChildShape.Master != null)
                                if (curChildShape.Master.NameU.Equals("Pool (Horizontal)") || curChildShape.Master.NameU.Equals("Pool (Vertical)"))
                                    poolSubShape = curChildShape;
                        }
                        // SubPool resizing:
                        if (poolSubShape != null)
                        {
                            // The nested pool's width and height become the node's original size,
                            // and the original centre moves by half of each size difference. With
                            // an original width of 10 and a nested width of 8, the centre X moves
                            // by (10 - 8) / 2 = 1.
                            double dParentHeight = poolSubShape.get_Cells("Height").ResultIU;
                            double dParentWidth = poolSubShape.get_Cells("Width").ResultIU;

                            double dNewParentWidth;
                            double dNewParentHeight;

                            getNodeOriginalWidth(myCurrentNode, out dNewParentWidth);
                            getNodeOriginalHeight(myCurrentNode, out dNewParentHeight);

                            setNodeOriginalWidth(myCurrentNode, dParentWidth);
                            setNodeOriginalHeight(myCurrentNode, dParentHeight);

                            double dParentX;
                            getNodeXOriginalCenterPos(myCurrentNode, out dParentX);
                            double dParentY;
                            getNodeYOriginalCenterPos(myCurrentNode, out dParentY);

                            double dNewParentX = dParentX + (dNewParentWidth - dParentWidth) / 2;
                            double dNewParentY = dParentY + (dNewParentHeight - dParentHeight) / 2;
                            setNodeXOriginalCenterPos(myCurrentNode, dNewParentX);
                            setNodeYOriginalCenterPos(myCurrentNode, dNewParentY);
                        }
                    }
                }
                catch (VelteviaException VelteviaEx)
                {
                    VelteviaEx.TraceError();
                    throw VelteviaEx;
                }
                catch (Exception ex)
                {
                    VelteviaException VelteviaEx = new VelteviaException(ex);
                    VelteviaEx.ProcessError();
                    throw VelteviaEx;                
                }
            }
        }
    }

}
