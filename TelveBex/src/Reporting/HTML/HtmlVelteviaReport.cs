using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Xml.Xsl;
using TelveBex.Engine.Context;
using TelveBex.Utility;
using TelveBex.Utility.Language;
using System.Web; // for HttpUtility Encode

namespace TelveBex.Reporting.HTML
{
    /// <summary>
    /// Summary description for HtmlVelteviaReport.
    /// </summary>
    public class HtmlVelteviaReport : HtmlReportBase
    {
        // variables

        // alternate colors to use for a table's rows
        public static string AlternateColor = "#d5d5ff";

        // used to determine if Table of Contents link needs to be added
        protected bool _WriteTableOfContents = true;

        protected string _sLogo = "byziologo.jpg";
        protected string _sCompany = "Lornerio";

        // Cache for Severity HTML patterns
        private Hashtable _htSeverityPatsCache = new Hashtable();

        // Path to checkmark for boolean columns. When it is initialized to value null, it means 
        // that initialization has not been performed. 
        // When it is set to empty value, initialization has been performed but checkmark image
        // has not been found.
        // Else, it contains path of checkmark image.
        private string imgCheckPath = null;
        #region constructor

        public HtmlVelteviaReport()
        {
            // OEM builds replace the default logo and company with vendor values before any output
            // is written.
            if(GUIContext.OEMVersion)// is OEM Version
            {
                _sLogo = VendorContext.OEMVendorLogo;
                _sCompany = VendorContext.Vendor;
            }
        }

        #endregion end constructor

        #region public properties

        /// <summary>
        /// property determining if report should have a Table of Contents section
        /// </summary>
        public bool NeedTableOfContents
        {
            get { return _WriteTableOfContents; }
            set { _WriteTableOfContents = value; }
        }

        #endregion end public properties

        #region protected properties

        /// <summary>
        /// virtual property used to display title of a report
        /// </summary>
        protected virtual string ReportHeader
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// virtual property used to display subtitle of a report
        /// </summary>
        protected virtual string ReportHeader2
        {
            get { return String.Empty; }
        }

        #endregion end protected properties

        #region overridden methods

        /// <summary>
        /// Writes the style information for the HTML report
        /// </summary>
        protected override void WriteStyle()
        {
            try
            {
                base.WriteStyle();

                // An empty CSSFile setting selects the built-in style; a non-empty one is resolved
                // against the configuration directory.
                if (VendorContext.CSSFile.Length != 0)
                {
                    // If vendor-specific style is available.
                    WriteSpecificVendorStyle(VendorContext.CSSFile);
                }
                else
                {
                    // If vendor-specific style is not available.
                    WriteDefaultStyle();
                }
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
                throw eVeltevia;
            }
            catch (Exception ex)
            {
                VelteviaException eVeltevia = new VelteviaException(ex);
                eVeltevia.ProcessError();
                throw eVeltevia;
            }
        }

        private void WriteSpecificVendorStyle(string sCSSFile)
        {
            FileStream inputStream = null;
            StreamReader reader = null;

            string cssPath = ExportContext.GetConfigurationDirectory + sCSSFile;
            try
            {
                if (Utilities.CheckForFile(cssPath, false))
                {
                    try
                    {
                        inputStream = new FileStream(cssPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                        reader = new StreamReader(inputStream);

                        string sCSSLine = String.Empty;
                        while ((sCSSLine = reader.ReadLine()) != null)
                        {
                            // Lines are written raw with their line breaks dropped, so the
                            // stylesheet is emitted as one run of text. A CSS line ending in a //
                            // comment would therefore swallow the rules that follow it.
                            _xmlWriter.WriteRaw(sCSSLine);
                        }
                    }
                    catch (Exception)
                    {
                        // If exception occurs when processing css file, fallback to default style.
                        WriteDefaultStyle();
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                        if (inputStream != null)
                            inputStream.Close();
                    }
                }
                else
                {
                    // If css file is not present, fallback to default style.
                    WriteDefaultStyle();
                }

            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
                throw eVeltevia;
            }
            catch (Exception e)
            {
                VelteviaException eVeltevia = new VelteviaException(e);
                eVeltevia.ProcessError();
                throw eVeltevia;
            }

        }

        /// <summary>
        /// writes default report style information
        /// </summary>
        private void WriteDefaultStyle()
        {
            _xmlWriter.WriteRaw("body {font-family: Verdana, Arial, Helvetica, sans-serif;list-style-type: square;margin: 0px;padding: 0px;background-repeat: repeat-y;}");
            _xmlWriter.WriteRaw(".Footer {font-family: Verdana, Arial, Helvetica, sans-serif;list-style-type: square;margin: 0px;padding: 0px;background-repeat: repeat-y;background-color: #0000ff;}");
            _xmlWriter.WriteRaw(".Normal1st {margin-top: 24}");
            _xmlWriter.WriteRaw(".bul0 {margin-left: 12;margin-top: 0; margin-bottom: 0}");
            _xmlWriter.WriteRaw(".num0 {list-style-type: decimal;margin-left: 12;margin-top: 0;margin-bottom: 0}");
            _xmlWriter.WriteRaw(".Normal0BotMargin {margin-bottom: 0}");
            _xmlWriter.WriteRaw(".Normal0Margins {margin-top: 0;margin-bottom: 0}");
            _xmlWriter.WriteRaw(".Normal0TopMargin {margin-top: 0}");
            _xmlWriter.WriteRaw(".AttNumberedList {list-style-type: decimal;margin-left: 20;margin-top: 0}");
            _xmlWriter.WriteRaw("TD {FONT-SIZE: 9pt}");
            _xmlWriter.WriteRaw("H5 {BORDER-RIGHT: #d1e0f1 1px solid; PADDING-RIGHT: 2px; BORDER-TOP: #ffffff 0px solid; PADDING-LEFT: 8px;FONT-WEIGHT: bold;FONT-SIZE: 10pt; PADDING-BOTTOM: 2px; MARGIN: 4px; BORDER-LEFT: #efefef 1px; PADDING-TOP: 2px; BORDER-BOTTOM: #d1e0f1 1px solid;FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif;BACKGROUND-COLOR: #f2f4f7}");
            _xmlWriter.WriteRaw("A {COLOR: #0053a6;TEXT-DECORATION: none}");
            _xmlWriter.WriteRaw("A:hover {TEXT-DECORATION: underline}");
            _xmlWriter.WriteRaw("A:visited {}");
            _xmlWriter.WriteRaw("LI {LINE-HEIGHT: 13pt}");
            _xmlWriter.WriteRaw(".li0 { margin-left: 0;\tmargin-top: 0;margin-bottom: 0}");
            _xmlWriter.WriteRaw("H2 {FONT-WEIGHT: bold;\tFONT-SIZE: 13pt}");
            _xmlWriter.WriteRaw("h3 {font-size: 15px}");
            _xmlWriter.WriteRaw("UL {BORDER-RIGHT: #ffffff 0px solid;BORDER-TOP: #ffffff 0px solid; BORDER-LEFT: #ffffff 0px solid; BORDER-BOTTOM: #ffffff 0px solid}");
            _xmlWriter.WriteRaw("H1 {FONT-WEIGHT: bold; FONT-SIZE: 15pt;\tCOLOR: #5081BC;\tfont-family: Verdana, Arial, Helvetica, sans-serif;}");
            _xmlWriter.WriteRaw("HR {BORDER-RIGHT: #cccccc 2px; BORDER-TOP: #cccccc 2px; BORDER-LEFT: #cccccc 2px; BORDER-BOTTOM: #cccccc 2px solid; BACKGROUND-COLOR: #84ADDA}");
            _xmlWriter.WriteRaw("h4 { font-size: 13px; color: #666666; margin-top: 24}");
            _xmlWriter.WriteRaw(".MainDataTbl {margin-left: 32px; padding-left: 32px; width: 95%;}");
            _xmlWriter.WriteRaw(".FooterTbl {margin-left: 32px; width: 95%;}");
            _xmlWriter.WriteRaw(".TblHeader {COLOR: white;background-color: #5081BC; BORDER-BOTTOM: #000000 2px solid; }");
            _xmlWriter.WriteRaw(".HeadCell{border-bottom: #000000 thin solid;}");
            _xmlWriter.WriteRaw("CODE {FONT-SIZE: 9pt}"); // For export summary warnings and errors messages
        }

        /// <summary>
        /// writes top table section
        /// </summary>
        protected override void WriteTopTable()
        {
            string logoPath = ExportContext.GetImagesDirectory + _sLogo;
            bool flag = true;
            // The initial true is overwritten, so the banner branch depends only on whether the
            // logo file exists.
            flag = Utilities.CheckForFile(logoPath, false);

            _xmlWriter.WriteStartElement("table");
            _xmlWriter.WriteAttributeString("width", "100%");
            _xmlWriter.WriteAttributeString("border", "0");
            _xmlWriter.WriteAttributeString("cellPadding", "0");
            _xmlWriter.WriteAttributeString("CellSpacing", "0");
            _xmlWriter.WriteStartElement("tbody");

            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteStartElement("td");
            // With the logo present, the first cell holds the image; without it, the cell stays
            // empty but takes the full width, keeping the blue banner.
            if (flag)
            {
                _xmlWriter.WriteAttributeString("bgcolor", "#0000ff");
                _xmlWriter.WriteRaw("<P align=left>");

                _xmlWriter.WriteStartElement("img");
                // The src is the images directory path as it stands, unlike the checkmark image,
                // which is made relative to the reports directory.
                _xmlWriter.WriteAttributeString("src", ExportContext.GetImagesDirectory + _sLogo);
                _xmlWriter.WriteAttributeString("title", GUILanguage.Instance.GetMessageString("titleZynVelteviaExporter"));
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteRaw("</P>");
            }
            else
            {
                _xmlWriter.WriteAttributeString("width", "100%");
                _xmlWriter.WriteAttributeString("align", "left");
                _xmlWriter.WriteAttributeString("bgcolor", "#0000ff");
            }
            //close first cell
            _xmlWriter.WriteEndElement();
            _xmlWriter.WriteStartElement("td");
            _xmlWriter.WriteAttributeString("align", "left");
            _xmlWriter.WriteAttributeString("bgcolor", "#0000ff");

            _xmlWriter.WriteStartElement("table");
            _xmlWriter.WriteAttributeString("border", "0");
            _xmlWriter.WriteAttributeString("align", "right");
            _xmlWriter.WriteAttributeString("cellPadding", "0");
            _xmlWriter.WriteAttributeString("CellSpacing", "0");
            _xmlWriter.WriteStartElement("tbody");
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteStartElement("td");
            _xmlWriter.WriteRaw("&nbsp;");
            _xmlWriter.WriteEndElement(); //td
            _xmlWriter.WriteEndElement(); //tr
            _xmlWriter.WriteEndElement(); //tbody
            _xmlWriter.WriteEndElement(); //table


            //close second cell
            _xmlWriter.WriteEndElement(); //td

            //close row
            _xmlWriter.WriteEndElement(); //tr

            //close table body
            _xmlWriter.WriteEndElement(); //tbody
        }

        /// <summary>
        /// writes body section
        /// </summary>
        protected override void WriteBody()
        {
            try
            {
                base.WriteBody();

                // write main table
                WriteTableStart();
                // write report heading information
                WriteReportHeading();
                WriteFileSection();
                // write summary section
                WriteSummarySection();
                // The table of contents is written after the summary and before the sections
                // because section back-links jump to its "TableofContents" anchor.
                if (_WriteTableOfContents)
                {
                    // write table of contents
                    WriteTableOfContentsSection();
                }

                // write all the main sections
                WriteSections();

                // The first WriteTableEnd closes the main data table opened by WriteTableStart.
                // The second closes an element left open earlier, so the two calls must stay
                // balanced with the opening calls.
                WriteTableEnd();

                // write copyright info
                WriteCopyright();

                // close main table tag
                WriteTableEnd();
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
                throw eVeltevia;
            }
            catch (Exception ex)
            {
                VelteviaException eVeltevia = new VelteviaException(ex);
                eVeltevia.ProcessError();
                throw eVeltevia;
            }
        }

        /// <summary>
        /// Generates the report body, used by other XML-based reports (Word and Excel).  
        /// This function will not generate a new XML document and the body will be written
        /// to the current active XmlWriter
        /// </summary>
        /// <param name="xmlWriter">XmlWriter object</param>
        public override void ReportWriteBody(XmlTextWriter xmlWriter)
        {
            try
            {
                base.ReportWriteBody(xmlWriter);

                // write all the main sections
                try
                {
                    if (_WriteTableOfContents)
                    {
                        // write table of contents
                        WriteTableOfContentsSection();
                    }

                    WriteSections();
                }
                catch (Exception ex)
                {
                    // Rethrowing with throw ex resets the stack trace before the outer handler
                    // wraps the exception.
                    throw ex;
                }
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
                throw eVeltevia;
            }
            catch (Exception ex)
            {
                VelteviaException eVeltevia = new VelteviaException(ex);
                eVeltevia.ProcessError();
                throw eVeltevia;
            }
        }

        protected override void WriteBodyTableBegin()
        {
            // The base table start is written before the main table, and WriteBodyTableEnd closes
            // them in the reverse order.
            base.WriteBodyTableBegin();

            try
            {
                // write main table
                WriteTableStart();
                // write report heading information
                WriteReportHeading();
                WriteFileSection();
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
                throw eVeltevia;
            }
            catch (Exception ex)
            {
                VelteviaException eVeltevia = new VelteviaException(ex);
                eVeltevia.ProcessError();
                throw eVeltevia;
            }
        }
        protected override void WriteBodyTableEnd()
        {
            // This closes the main table from WriteBodyTableBegin before the footer, so the footer
            // sits outside the data table.
            WriteTableEnd();
            // write copyright info
            WriteCopyright();

            base.WriteBodyTableEnd();
        }

        /// <summary>
        /// writes the copyright
        /// </summary>
        protected void WriteCopyright()
        {
            // The outer Table element is left open here, since only TBODY and its children are
            // closed. The end of the element is written by a later WriteEndElement, such as the
            // final WriteTableEnd in WriteBody.
            _xmlWriter.WriteStartElement("Table");
            _xmlWriter.WriteAttributeString("height", "32");
            _xmlWriter.WriteAttributeString("cellSpacing", "0");
            _xmlWriter.WriteAttributeString("cellPadding", "0");
            _xmlWriter.WriteAttributeString("width", "100%");
            _xmlWriter.WriteAttributeString("border", "0");
            _xmlWriter.WriteStartElement("TBODY");
            _xmlWriter.WriteStartElement("TR");
            _xmlWriter.WriteStartElement("TD");
            _xmlWriter.WriteAttributeString("class", "Footer");
            _xmlWriter.WriteStartElement("Table");
            _xmlWriter.WriteAttributeString("cellSpacing", "0");
            _xmlWriter.WriteAttributeString("cellPadding", "0");
            _xmlWriter.WriteAttributeString("width", "100%");
            _xmlWriter.WriteAttributeString("class", "FooterTbl");
            _xmlWriter.WriteStartElement("TR");
            _xmlWriter.WriteStartElement("TD");
            _xmlWriter.WriteStartElement("FONT");
            _xmlWriter.WriteAttributeString("color", "#ffffff");
            _xmlWriter.WriteRaw(GUILanguage.Instance.GetMessageString("msgCopyRight"));
            _xmlWriter.WriteEndElement(); //FONT
            _xmlWriter.WriteEndElement(); //TD
            _xmlWriter.WriteStartElement("TD");
            _xmlWriter.WriteAttributeString("align", "right");
            _xmlWriter.WriteAttributeString("class", "Footer");
            _xmlWriter.WriteStartElement("FONT");
            _xmlWriter.WriteAttributeString("color", "#ffffff");
            // The version label and version string are written raw, so they are not escaped.
            _xmlWriter.WriteRaw("<b>" + GUILanguage.Instance.GetMessageString("msgVelteviaVersion") + " : </b>" + VelteviaContext.GetVersionString);
            _xmlWriter.WriteEndElement(); //FONT
            _xmlWriter.WriteEndElement(); //TD
            _xmlWriter.WriteEndElement(); //TR
            _xmlWriter.WriteEndElement(); //TABLE
            _xmlWriter.WriteEndElement(); //TD
            _xmlWriter.WriteEndElement(); //TR
            _xmlWriter.WriteEndElement(); //TBODY

        }

        #endregion end overridden methods

        #region protected methods

        protected void WriteTableStart()
        {
            _xmlWriter.WriteStartElement("table");
            _xmlWriter.WriteAttributeString("width", "100%");
            _xmlWriter.WriteAttributeString("border", "0");
            _xmlWriter.WriteAttributeString("CellSpacing", "4");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
        }

        protected void WriteTableEnd()
        {
            _xmlWriter.WriteEndElement();	//table
        }

        /// <summary>
        /// Opens an element with the given attributes, given as name and value pairs
        /// </summary>
        protected void WriteStart(string element, params string[] attributes)
        {
            _xmlWriter.WriteStartElement(element);
            for (int i = 0; i + 1 < attributes.Length; i += 2)
            {
                WriteAttribute(attributes[i], attributes[i + 1]);
            }
        }

        /// <summary>
        /// Opens an element of the given style class
        /// </summary>
        protected void WriteAttributes(string element, string cssClass)
        {
            WriteStart(element, "class", cssClass);
        }

        /// <summary>
        /// Writes an attribute of the element just opened
        /// </summary>
        protected void WriteAttribute(string name, string value)
        {
            _xmlWriter.WriteAttributeString(name, value);
        }

        /// <summary>
        /// Closes the element opened last
        /// </summary>
        protected void WriteEnd()
        {
            _xmlWriter.WriteEndElement();
        }

        private void WriteReportHeading()
        {
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
            _xmlWriter.WriteStartElement("td");
            // Both headings are always written, so an empty ReportHeader2 still produces an empty
            // h1.
            _xmlWriter.WriteElementString("h1", ReportHeader);
            _xmlWriter.WriteElementString("h1", ReportHeader2);
            _xmlWriter.WriteEndElement();	//td
            _xmlWriter.WriteEndElement();	//tr
        }

        private void WriteFileSection()
        {
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
            _xmlWriter.WriteStartElement("td");
            WriteFileInfo();
            _xmlWriter.WriteRaw("<hr>");
            _xmlWriter.WriteEndElement();	//td
            _xmlWriter.WriteEndElement();	//tr
        }

        /// <summary>
        /// This method must be implemented by inheriting class to write specific info
        /// </summary>
        protected virtual void WriteFileInfo()
        {
        }


        /// <summary>
        /// Writes Table of Contents
        /// </summary>
        protected void WriteTableOfContentsSection()
        {
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
            _xmlWriter.WriteStartElement("td");
            // This anchor name must match the href written by WriteTableOfContentsLink.
            _xmlWriter.WriteRaw("<h1><a name=\"TableofContents\" id=\"TableofContents\"></a>" +
                GUILanguage.Instance.GetMessageString("msgTableContents") + "</h1>");
            WriteTableOfContents();
            _xmlWriter.WriteEndElement();	//TD
            _xmlWriter.WriteEndElement();	//TR
        }

        protected virtual void WriteTableOfContents()
        {
        }

        /// <summary>
        /// Writes a link to Table of Contents
        /// </summary>
        protected void WriteTableOfContentsLink()
        {
            // Back-links are suppressed when there is no table of contents, so they never point at
            // a missing anchor.
            if (!_WriteTableOfContents)
                return;

            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
            _xmlWriter.WriteStartElement("td");
            _xmlWriter.WriteRaw("<a href=\"#TableofContents\" style=\"text-decoration: underline;\"> ^ " +
                GUILanguage.Instance.GetMessageString("msgTableContents") +
                "</a>");
            _xmlWriter.WriteEndElement();	//td
            _xmlWriter.WriteEndElement();	//tr

            _xmlWriter.WriteRaw("<tr><td><hr></td></tr>");
        }

        /// <summary>
        /// Writes an empty row to _xmlWriter
        /// </summary>
        protected void WriteEmptyRow()
        {
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
            _xmlWriter.WriteStartElement("td");
            _xmlWriter.WriteRaw("&nbsp;");
            _xmlWriter.WriteEndElement();	//td
            _xmlWriter.WriteEndElement();	//tr
        }

        /// <summary>
        /// Writes the section's heading and <TD> tag
        /// </summary>
        /// <param name="sectionID">Section's ID</param>
        /// <param name="sectionName">Section's name</param>
        protected void WriteStartSection(string sectionID, string sectionName)
        {
            _xmlWriter.WriteStartElement("tr");
            _xmlWriter.WriteAttributeString("class", "MainDataTbl");
            _xmlWriter.WriteStartElement("td");
            // sectionID and sectionName are written raw; the ID must be a valid anchor name that
            // matches any table of contents link. This method leaves td and tr open, and they must
            // be closed by WriteEndSection.
            _xmlWriter.WriteRaw("<h1><a name=\"" + sectionID + "\" id=\"" + sectionID +
                "\"></a>" + sectionName + "</h1><br/>");
        }

        /// <summary>
        /// Closes <TD> and <TR> tags
        /// </summary>
        protected void WriteEndSection()
        {
            _xmlWriter.WriteEndElement();	//td
            _xmlWriter.WriteEndElement();	//tr
        }


        /// <summary>
        /// writes the main sections of the report
        /// </summary>
        protected virtual void WriteSections()
        {
        }

        /// <summary>
        /// writes the summary section of the report
        /// </summary>
        protected virtual void WriteSummarySection()
        {
        }

        /// <summary>
        /// checks if a string is empty and returns &nbsp; if so
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        protected string CheckEmptyVal(object val)
        {
            string result = null;
            if (val != null)
            {
                result = val.ToString();
                // Empty strings and null both become &nbsp; so that table cells are not collapsed.
                if (result.Length == 0)
                    result = "&nbsp;";
            }
            else
                result = "&nbsp;";

            return result;
        }

        /// <summary>
        /// Returns HTML for checkbox column with value 'checked'
        /// </summary>
        /// <param name="checkedd"></param>
        /// <returns></returns>
        protected string GetBoolColumnText(bool checkedd)
        {
            // The path is resolved once per instance and cached. A null value means the lookup has
            // not run yet; an empty string means it ran and the image was missing. Because of the
            // empty-string case, a failed lookup is not retried for the life of this report
            // object.
            if (imgCheckPath == null)
            {
                // Check for image and get the relative path (which also will
                // be subsequently used for other reports)
                try
                {
                    string sPath = ExportContext.GetImagesDirectory + "checkedBC.gif";
                    if (!File.Exists(sPath))
                        throw new VelteviaException("Checkmark image 'checkedBC.gif' for reports not found", enumErrorLevel.Warning);
                    Uri fileUri = new System.Uri(sPath);
                    Uri HTMLReportUri = new Uri(ExportContext.GetReportsDirectory);
                    // The image path is made relative to the reports directory so the written page
                    // can find the image from its own folder. For example, a reports directory of
                    // C:\X\Reports\ and an image at C:\X\Images\checkedBC.gif give
                    // "../Images/checkedBC.gif".
                    imgCheckPath = HTMLReportUri.MakeRelative(fileUri);
                    if (imgCheckPath == null)
                    {
                        // This is to make sure that, nulll value of imgCheckPath does not imply that exception has occured.
                        throw new VelteviaException("Checkmark image 'checkedBC.gif' for reports not found", enumErrorLevel.Warning);
                    }
                }
                catch (VelteviaException eVeltevia)
                {
                    eVeltevia.TraceError();
                    // Only VelteviaException is caught here, so a missing image gives an empty src
                    // and the report carries on. Other exceptions, for example from the Uri
                    // constructors, pass through to the caller and leave imgCheckPath null.
                    imgCheckPath = String.Empty;
                }
            }
            // An unchecked value and a checked value with a missing image differ in output. The
            // unchecked value gives a bare &nbsp;, while the checked value still emits the img
            // tag, with src empty if the image was not found.
            if (checkedd)
            {
                const string spaces = "&nbsp;&nbsp;&nbsp;&nbsp;";
                return spaces + "<img align=\"center\" height=\"15px\" width=\"15px\" src=\"" + imgCheckPath +
                    "\" alt=\"true\"/>";
            }
            return "&nbsp;";
        }
        /// <summary>
        /// Returns the encoding of given text.
        /// This is for general descriptions of entities which can contain any of the escapable characters.
        /// </summary>
        protected string EncodeText(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }

        /// <summary>
        /// method which converts an ID of a severity type to an HTML string (colored dot)
        /// 
        /// For the Issue Summary info section, the severityMsg parameter defines the label
        /// </summary>
        /// <param name="severityId">String version of severity Id converted into int: 4-3-2-1-None (as in EnumMessagingServerity)</param>
        /// <param name="sSeverityMsg">String to be used as a label</param>		
        /// <returns></returns>
        protected string GetSeverityHTML(string severityId, string sSeverityMsg)
        {
            enumMessageSeverity severity;

            // The default is 0, so a non-numeric severityId that fails conversion is
            // treated as None. Conversion errors are swallowed by the empty
            // catch.
            int iseverity = 0;
            try
            {
                iseverity = Convert.ToInt32(severityId);

            }
            catch
            {
            }

            try
            {
                // Only values 1 to 4 are cast to the enum; anything else, such as 0, 5 or -1, maps
                // to None. The cast converts severityId again, which gives the same value as
                // iseverity when the first conversion succeeded.
                if (iseverity > 4 || iseverity < 1)
                {
                    severity = enumMessageSeverity.None;
                }
                else
                {
                    severity = (enumMessageSeverity)Convert.ToInt32(severityId);
                }

                // fetch image names and loads paths into Cache
                string msg = String.Empty;


                string imagePath;

                // The cache is keyed by severity and holds either a checked image path or an empty
                // string. A missing image file is therefore looked up only once per instance, and
                // later calls reuse the empty result.
                if (!_htSeverityPatsCache.Contains(severity))
                {
                    imagePath = Utilities.GetSeverityImagesName(severity);

                    if (imagePath.Length > 0 && !Utilities.CheckForFile(imagePath, false))
                        imagePath = string.Empty;

                    _htSeverityPatsCache.Add(severity, imagePath);
                }
                else
                {
                    imagePath = _htSeverityPatsCache[severity].ToString();
                }


                // The dot image is shown only for a real severity whose image exists. Otherwise
                // only the label is written, with an empty or null label replaced by &nbsp; so the
                // cell keeps its height.
                if (enumMessageSeverity.None != severity && imagePath.Length > 0)
                {
                    // sSeverityMsg is inserted into the alt attribute and the text without
                    // encoding, so callers must pass text that is already fit for HTML.
                    msg = "<img src='" + imagePath + "' valign='center' alt='" + sSeverityMsg + "' >&nbsp;" + sSeverityMsg;
                }
                else
                {
                    msg = CheckEmptyVal(sSeverityMsg);
                }

                return msg;
            }
            catch (VelteviaException eVeltevia)
            {
                eVeltevia.TraceError();
                throw eVeltevia;
            }
            catch (Exception ex)
            {
                VelteviaException eVeltevia = new VelteviaException(ex);
                eVeltevia.ProcessError();
                throw eVeltevia;
            }
        }

        #endregion end protected methods
    }
}
