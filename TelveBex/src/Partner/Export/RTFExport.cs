/*
 * Turns a process model held in a Structure into an indented, human-readable RTF document: a
 * package with its participants, then processes with their activities, transitions, activity sets
 * and data fields. The FileExportBase overrides are the entry points. Each emits labelled lines
 * through the writeString family, which remembers the last bold, italic, underline, font, size and
 * color it wrote and emits RTF control words only when one of them changes. Nesting comes from
 * _CurrentIndent, which IndentString turns into leading tab control words, so every IndentIncrease
 * needs a matching IndentDecrease; WriteBeginProcess and writeEndProcess form one such pair across
 * calls. writeRTFHeader opens the RTF group once, WriteEndPackage closes it, and most free-text
 * values pass through escapeRtf while labels and indents are written raw.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
    /// <summary>
    /// All writer state (formatting flags, font counter, header flag, indent level and written
    /// activity sets) lives in instance fields, so one instance describes the position in one
    /// output stream. headerW is only ever set to true here, never back to false.
    /// </summary>
    public class RTFExport : FileExportBase
    {

        #region Fields

        private string[] _saRecognizedNodes = new string[] { "Description", "Performer", "NodeGraphicsInfo" };
        private string[] _saRecognizedTran = new string[] { "Description", "ConnectorGraphicsInfo" };
        private Hashtable _htRecNodes;
        private Hashtable _htRecTran;

        private string templatePath = ExportContext.GetInstallDirectory + @"Templates\template.rtf";
        /// <summary>
        /// Ids of activity sets already written in this export. markActivitySetProcesses creates
        /// it, and writeActivitySet checks and extends it so that each set appears once.
        /// </summary>
        private ArrayList _exportedActivitySets;
        /// <summary>
        /// Limit passed to Utilities.shortenString for participant, activity and transition names.
        /// </summary>
        const int MAXNAMELENGTH = 30;
        /// <summary>
        /// Limit passed to Utilities.shortenString for activity and transition descriptions, which
        /// are allowed to be longer than names.
        /// </summary>
        const int MAXDESCRIPTIONLENGTH = 128;

        /// <summary>
        /// Goes between a label and its value in graphics-info and extended-attribute lines, so the
        /// label "Page" and the value "1" give "Page: 1".
        /// </summary>
        public const string FIELDSEPARATOR = ": ";

        /// <summary>
        /// Size in points. writeString doubles it into the half-points that RTF's \fs expects, so
        /// 10 becomes \fs20.
        /// </summary>
        const int DefaultFontSize = 10;
        /// <summary>
        /// One indent level: the RTF tab control word plus the space that ends it. It is five
        /// characters long, and IndentString relies on that length to count levels.
        /// </summary>
        const string TAB = "\\tab ";
        #endregion

        #region Methods

        /// <summary>
        /// Ends the current RTF paragraph with \par. It is used between major blocks, for example
        /// before each process, activity list, transition list and data field list.
        /// </summary>
        protected void writeSectionSep()
        {
            try
            {
                writeNewParagraf();
            }
            catch (VelteviaException Exc)
            {
                // A VelteviaException is traced and thrown again unchanged. Any other exception is
                // wrapped once and processed, so an error is handled only once as it moves up
                // through nested writers.
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Breaks the line with \line but stays inside the current paragraph. It is used between
        /// items of the same block, such as successive activities or transitions.
        /// </summary>
        protected void writeSubsectionSep()
        {
            try
            {
                writeNewLine();
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        private void writeNewLine()
        {
            // No delimiter follows the control word, so the next output must begin with a
            // backslash or a space. Output from writeString always does: it starts with a control
            // word or with its separating space.
            textWriter.Write("\\line");
        }

        /// <summary>
        /// Declares three fonts through writeFont, numbered in call order as \f0, \f1 and \f2.
        /// writeString's default font index 0 therefore means the first of them, and every call
        /// passes charset 0, the ANSI character set.
        /// </summary>
        protected void writeFontTable()
        {
            textWriter.Write(@"{\fonttbl");
            writeFont(0, "Arial");
            writeFont(0, "Verdana");
            writeFont(0, "Times New Roman");
            textWriter.Write("}");
        }

        protected void writeColorTable()
        {
            // The empty entry before the first semicolon makes index 0 the automatic color.
            // writeColor then adds index 1 as black (0,0,0) and index 2 as blue (0,0,255), and the
            // \cf numbers written by writeString refer to these.
            textWriter.Write(@"{\colortbl ;");
            writeColor(0, 0, 0);
            writeColor(0, 0, 255);
            textWriter.Write("}");
        }

        private void writeColor(byte redC, byte greenC, byte blueC)
        {
            // Each entry ends with a semicolon as the color table requires; writeColor(0, 0, 255)
            // writes \red0\green0\blue255;.
            textWriter.Write(@"\red" + redC.ToString() + @"\green" + greenC.ToString() + @"\blue" + blueC.ToString() + ";");
        }

        /// <summary>
        /// Number for the next declared font. It starts at 0 and stands at 3 after writeFontTable,
        /// because the header runs only once.
        /// </summary>
        int _fontIndex = 0;
        private int writeFont(int charset, string name)
        {
            // Writes an entry such as {\f1\fnil\fcharset0 Name;}, where the number comes from
            // _fontIndex and the family is left unspecified with \fnil.
            textWriter.Write(@"{\f" + _fontIndex.ToString() + @"\fnil\fcharset" + charset.ToString() + " " + name + ";}");
            // Returns the number just used, then advances the counter for the next font.
            return _fontIndex++;
        }

        /// <summary>
        /// Set once the header is out. WriteCreatedByInfo and WriteBeginPackage check it, so the
        /// opening group, font table and color table are written only once whichever of them runs
        /// first.
        /// </summary>
        bool headerW = false;
        protected void writeRTFHeader()
        {
            if (!headerW)
            {
                headerW = true;
                // Opens the outer RTF group that WriteEndPackage closes, declaring ANSI with code
                // page 1252, default font 0 and language 1033.
                textWriter.Write(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1033"); //header
                writeFontTable();
                writeColorTable();
                textWriter.Write(@"\viewkind1\uc1");
                // Resets paragraph formatting, sets 22 tab stops from 620 to 14080 twips for the
                // \tab indents and the four-tab prefixes to land on, and selects font 0.
                textWriter.Write(@"\pard\tx620\tx1280\tx1920\tx2560\tx3200\tx3840\tx4480\tx5120\tx5760\tx6400\tx7040\tx7680\tx8320\tx8960\tx9600\tx10240\tx10880\tx11520\tx12160\tx12800\tx13440\tx14080\f0");
            }
        }

        /// <summary>
        /// Formatting last written to the stream; writeString compares against these flags to emit
        /// toggles only on change. Raw textWriter calls elsewhere in the file do not update them,
        /// so they describe only what writeString itself emitted.
        /// </summary>
        bool lastWasBold = false;
        bool lastWasItalic = false;
        bool lastWasUnderline = false;

        /// <summary>
        /// Core writer that every text output here goes through. Before the text it emits only the
        /// control words whose state differs from the tracked values, then a space and the raw
        /// text. A null text writes nothing, not even formatting changes. For example, with bold on
        /// and size 20 current, a call with bold false and fontSize 12 writes \b0\fs24, a space,
        /// then the text.
        /// </summary>
        private void writeString(string text, int fontIndex, int fontSize, bool bold, bool italic, bool underline, int colorIndex)
        {
            if (text == null)
            {
                return;
            }
            try
            {
                // Only a positive index is written, so 0 or -1 keeps whichever color is active;
                // the overloads that pass 1 reset the color to black.
                if (colorIndex > 0 && lastColorIndex != colorIndex)
                {
                    textWriter.Write(@"\cf" + colorIndex.ToString());
                    lastColorIndex = colorIndex;
                }
                if (underline)
                {
                    if (!lastWasUnderline)
                    {
                        textWriter.Write(@"\ul");
                        lastWasUnderline = true;
                    }
                }
                else
                {
                    if (lastWasUnderline)
                    {
                        textWriter.Write(@"\ulnone");
                        lastWasUnderline = false;
                    }
                }

                //bold on
                if (bold)
                {
                    if (!lastWasBold)
                    {
                        textWriter.Write(@"\b");
                        lastWasBold = true;
                    }
                }
                else
                {
                    if (lastWasBold)
                    {
                        textWriter.Write(@"\b0");
                        lastWasBold = false;
                    }
                }

                //italic on
                if (italic)
                {
                    if (!lastWasItalic)
                    {
                        textWriter.Write(@"\i");
                        lastWasItalic = true;
                    }
                }
                else
                {
                    if (lastWasItalic)
                    {
                        textWriter.Write(@"\i0");
                        lastWasItalic = false;
                    }
                }
                //font
                if (fontIndex >= 0 && fontIndex != lastFontIndex)
                {
                    textWriter.Write(@"\f" + fontIndex);
                    lastFontIndex = fontIndex;
                }
                // Points become half-points. A request of 0 means the default, so after doubling
                // it becomes 20 half-points, which is 10 points.
                fontSize = 2 * fontSize;
                if (fontSize == 0)
                {
                    fontSize = 20;
                }
                if (lastFontSize != fontSize)
                {
                    textWriter.Write(@"\fs" + fontSize.ToString());
                    lastFontSize = fontSize;
                }

                // The space ends any control word written just before it, and an RTF reader takes
                // it as a delimiter, not as text. When no control word precedes it, for example
                // after plain text, it shows as a visible space.
                textWriter.Write(" ");
                // Text is written as it is, without escaping. Callers depend on this to pass
                // control words such as "\\tab" through, so data values are escaped with
                // escapeRtf before they are passed here.
                textWriter.Write(text);
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// A value of -1 means nothing has been written yet. That makes the first writeString call
        /// emit \f and \fs, and the first call with a positive color emit \cf.
        /// </summary>
        int lastFontIndex = -1;
        int lastColorIndex = -1;
        int lastFontSize = -1;

        private void writeNewParagraf()
        {
            // Ends the paragraph. Character formatting tracked by writeString carries on into the
            // next paragraph, because \par does not reset it.
            textWriter.Write("\\par");
        }

        /// <summary>
        /// Writes a string in the given font size (in points) with the default font and color
        /// </summary>
        private void writeString(string text, int fontSize)
        {
            // Font 0 with color 1 and plain style, so any bold, italic or underline still on from
            // an earlier call is switched off first.
            writeString(text, 0, fontSize, false, false, false, 1);
        }

        private void writeStringLast(string text, int fontSize)
        {
            writeString(text, lastFontIndex, fontSize, lastWasBold, lastWasItalic, lastWasUnderline, lastColorIndex);
        }

        private void writeStringLast(string text, int fontSize, bool bold, bool italic, bool underline)
        {
            writeString(text, lastFontIndex, fontSize, bold, italic, underline, lastColorIndex);
        }

        private void writeString(string text, int fontSize, bool bold, bool italic, bool underline)
        {
            // Font 0 and color 1, with the given size and style.
            writeString(text, 0, fontSize, bold, italic, underline, 1);
        }

        private void writeStringLast(string text, bool bold, bool italic, bool underline, int colorIndex)
        {
            writeString(text, lastFontIndex, 0, bold, italic, underline, colorIndex);
        }

        private void writeString(string text, bool bold, bool italic, bool underline, int colorIndex)
        {
            // Size 0 selects the 10-point default inside writeString; the color is the given one.
            writeString(text, 0, 0, bold, italic, underline, colorIndex);
        }

        private void writeStringLast(string text, bool bold, bool italic, bool underline)
        {
            writeString(text, lastFontIndex, 0, bold, italic, underline, lastColorIndex);
        }

        private void writeString(string text, bool bold, bool italic, bool underline)
        {
            // Font 0, the 10-point default size and color 1 with the given style. Most bold names
            // and italic graphics lines go through this overload.
            writeString(text, 0, 0, bold, italic, underline, 1);
        }

        private void writeStringLast(string text)
        {
            writeString(text, lastFontIndex, lastFontSize, lastWasBold, lastWasItalic, lastWasUnderline, lastColorIndex);
        }

        /// <summary>
        /// Writes normal Texts with the font size 10
        /// </summary>
        private void writeNormalText(string text)
        {
            // Plain style at DefaultFontSize, so a bold name written just before is followed by
            // \b0 and a normal label.
            writeString(text, 0, DefaultFontSize, false, false, false, 1);
        }

        /// <summary>
        /// Escapes backslashes and braces so a data value is shown as plain text.
        /// </summary>
        private static string escapeRtf(string text)
        {
            // Null stays null. writeString then writes nothing for it, and when it is concatenated
            // with a label the label appears with an empty value.
            if (text == null)
                return null;
            // Backslashes are doubled first so the backslashes added before braces are not doubled
            // again: the input a\{ becomes a\\\{, which a reader shows as a\{.
            return text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
        }
        #endregion



        #region constructor

        /// <summary>
        /// Sets up the shape helper from the inherited structure and localized titles for the
        /// package and process input dialogs. It also sets the file dialog filter, which uses the
        /// description|pattern form to offer .rtf files.
        /// </summary>
        public RTFExport()
        {
            ExportShapes = new ShapeBase(structure);
            frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaPackHead");
            frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgVelteviaProcHead");
            mFileOpenInfo = "RTF File|*.rtf";

            _htRecNodes = new Hashtable(_saRecognizedNodes.Length);
            foreach (string sRun in _saRecognizedNodes)
            {
                _htRecNodes.Add(sRun, sRun);
            }
            _htRecTran = new Hashtable(_saRecognizedTran.Length);
            foreach (string sRun in _saRecognizedTran)
            {
                _htRecTran.Add(sRun, sRun);
            }
        }
        #endregion
        /// <summary>
        /// Raises the nesting level; IndentString turns the new level into one more leading tab on
        /// the following lines.
        /// </summary>
        void IndentIncrease()
        {
            _CurrentIndent++;
        }
        /// <summary>
        /// Stops at zero, so extra decreases have no effect and the level can never go negative.
        /// </summary>
        void IndentDecrease()
        {
            if (_CurrentIndent > 0)
                _CurrentIndent--;
        }
        int _CurrentIndent = 0;
        string _IndentString = string.Empty;
        /// <summary>
        /// Leading tab control words for the current level, cached in _IndentString. The cache is
        /// rebuilt when its length divided by TAB's length differs from _CurrentIndent. At level 2
        /// it holds two tab words, 10 characters, and 10 / 5 = 2 keeps it; raising the level to 3
        /// rebuilds it with three. Callers pass it unescaped so the tabs act as control words.
        /// </summary>
        public string IndentString
        {
            get
            {
                if ((_IndentString.Length/TAB.Length )!= _CurrentIndent)
                {
                    _IndentString = string.Empty;
                    for (int i = 0; i < _CurrentIndent; i++)
                        _IndentString += TAB;
                }
                return _IndentString;
            }
        }
        #region FileExportBase Implementation

        /// <summary>
        /// Writes the header if needed, then a localized credit line and a paragraph break. The
        /// vendor or company string, chosen by GUIContext.OEMVersion, replaces {0} in the template,
        /// and the version string replaces {1}.
        /// </summary>
        protected override void WriteCreatedByInfo()
        {
            if (!headerW) { writeRTFHeader(); }
            string sMsgId = GUIContext.OEMVersion ? "msgCreatedByOEM" : "msgCreatedBy";
            string s = GUILanguage.Instance.GetMessageString(sMsgId);
            string sVendorOrCompany = GUIContext.OEMVersion ? VendorContext.Vendor : VelteviaContext.GetCompanyString.ToString();
            // Plain Replace is used here: a template without a placeholder simply omits that
            // value, and other braces in the text cause no format error.
            s = s.Replace("{0}", sVendorOrCompany);
            s = s.Replace("{1}", VelteviaContext.GetVersionString.ToString());
            // Color index 2 is the blue color-table entry; font 0 and the 10-point default are
            // used.
            writeString(IndentString + s, false, false, false,2);
            writeSectionSep();
        }

        /// <summary>
        /// Writes the package title at 14 points with the name in bold, then its Id and header one
        /// level deeper. When the structure has a processes element, it adds a 12-point bold
        /// Participants heading with the performers beneath. The indent is back at its starting
        /// level when the method returns.
        /// </summary>
        protected override void WriteBeginPackage(Structure structure, string packageID)
        {
            try
            {
                // Either this method or WriteCreatedByInfo may write the header first; headerW
                // keeps it to one header.
                if (!headerW) { writeRTFHeader(); }
                writeString(IndentString + "Package: ", 14);
                writeString(escapeRtf(structure.getProcessesName()), 14, true, false, false);
                writeNewLine();
                IndentIncrease();
                // packageID is written as given, without escapeRtf.
                writeNormalText(IndentString + "Id: " + packageID);
                writeNewLine();
                WritePackageHeader(structure);
                IndentDecrease();
                // Without a processes element, no participant section is written and the package
                // block ends after its header lines.
                XmlElement oProcessesElement = structure.getProcessesElement();
                if (oProcessesElement != null)
                {
                    writeSubsectionSep();
                    writeString(IndentString + "Participants", 12, true, false, false);
                    writeNewLine();
                    IndentIncrease();
                    writeParticipants(oProcessesElement, structure);
                    IndentDecrease();
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Processes that markActivitySetProcesses tagged with activitySetID are refused here. Such
        /// a subprocess then appears only inside its parent's ActivitySets block, through
        /// writeActivitySet.
        /// </summary>
        protected override bool CanWriteProcess(Structure structure, XmlElement processElement)
        {
            return !XmlHelper.hasAttribute(processElement, "activitySetID");
        }

        /// <summary>
        /// Closes the group opened by the {\rtf1 in writeRTFHeader. The braces balance only if the
        /// header was written earlier in the same export.
        /// </summary>
        protected override void WriteEndPackage()
        {
            textWriter.Write("}");
        }

        /// <summary>
        /// Writes the Vendor, Created, Description and Date Format lines at the current indent,
        /// each ending with \line. The vendor name is bold and not escaped. Created is the time of
        /// the export in the current culture's long 'f' pattern, not a value taken from the model.
        /// </summary>
        private void WritePackageHeader(Structure structure)
        {
            writeNormalText(IndentString + "Vendor: ");
            writeString(GUIContext.OEMVersion ? VendorContext.Vendor : VelteviaContext.GetCompanyString.ToString(), true, false, false);
            writeNewLine();
            writeNormalText(IndentString + "Created: " + DateTime.Now.ToString("f"));
            writeNewLine();
            writeNormalText(IndentString + "Description: " + escapeRtf(structure.getProcessesDescription()));
            writeNewLine();
            writeNormalText(IndentString + "Date Format: " + VendorContext.DateFormat);
            writeNewLine();
        }

        /// <summary>
        /// Starts a new paragraph and writes 'Process:' at 12 points with the name in bold italic.
        /// It then raises the indent for the Id, fixed AccessLevel, ProcessType and Status lines
        /// and the process header. The indent stays raised after the method returns;
        /// writeEndProcess lowers it, so the two methods work as a pair.
        /// </summary>
        protected override void WriteBeginProcess(Structure structure, XmlElement processElement)
        {
            try
            {
                writeSectionSep();
                writeString(IndentString + "Process: ", 12);
                writeString(escapeRtf(structure.getProcessName(processElement)), 0, 12, true, true, false, 1);
                writeNewLine();
                IndentIncrease();
                // The Id comes from the newid attribute and is empty when that attribute is
                // absent.
                writeNormalText(IndentString + "Id: " + XmlHelper.getAttributeValue(processElement, "newid", ""));
                writeNewLine();
                // AccessLevel, ProcessType and Status are constant text, the same for every
                // process.
                writeNormalText(IndentString + "AccessLevel: PUBLIC");
                writeNewLine();
                writeNormalText(IndentString + "ProcessType: None");
                writeNewLine();
                writeNormalText(IndentString + "Status: None");
                WriteProcessHeader(structure, processElement);
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Lists every node with performer extended data as a participant of type Role. The XPath
        /// begins with //, so it matches such nodes anywhere in the document that contains
        /// processElement, not only below it. Nodes are not merged by name, so the same performer
        /// on two nodes is listed twice.
        /// </summary>
        private void writeParticipants(XmlElement processElement, Structure structure)
        {
            writeSectionSep();
            string sXPath = "//nodes/node[extended/data[@name='Performer' or @name='Performers' or @name='performer' or @name='performers']]";
            XmlNodeList oNodesList = null;
            IEnumerator oNodesEnum = null;
            XmlElement oPerformerNode = null;
            string sPerformerName = null;

            try
            {
                oNodesList = processElement.SelectNodes(sXPath);
                if (oNodesList != null)
                {
                    oNodesEnum = oNodesList.GetEnumerator();
                    while (oNodesEnum.MoveNext())
                    {
                        oPerformerNode = (XmlElement)oNodesEnum.Current;
                        // All four spellings are read and concatenated. A node with both
                        // 'Performer' and 'performers' data therefore gets both values joined
                        // before shortening to MAXNAMELENGTH.
                        sPerformerName = structure.getExtendedDataValueByName(oPerformerNode, "Performer");
                        sPerformerName += structure.getExtendedDataValueByName(oPerformerNode, "Performers");
                        sPerformerName += structure.getExtendedDataValueByName(oPerformerNode, "performer");
                        sPerformerName += structure.getExtendedDataValueByName(oPerformerNode, "performers");
                        sPerformerName = Utilities.shortenString(sPerformerName, MAXNAMELENGTH);

                        // IndentString is written twice, so a participant sits at double the
                        // current level. The increase below then places the Type line two tabs
                        // deeper still.
                        writeNormalText(IndentString + IndentString + "Participant: ");
                        writeString(escapeRtf(sPerformerName), false, true, false);
                        writeNewLine();
                        IndentIncrease();
                        writeNormalText(IndentString + IndentString + "Type: Role");
                        writeNewLine();
                        IndentDecrease();
                    }
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        private void writePools(XmlElement globalDoc, Structure structure, string packageID)
        {
            string sPoolsXPath = @"//process[@packageid='" + packageID + "']/nodes/node[@BPMNType='Pool']";
            string sProcessXPath = "//processes/process[nodes/node[@id='";
            string sEndProcessXPath = "']]";
            string sXPath = null;

            XmlNodeList oPoolNodesList = null;
            IEnumerator oPoolNodesEnum = null;
            XmlElement oPoolNode = null;
            string sPoolId = null;
            string sPoolName = null;

            ArrayList processedNodes = new ArrayList();

            try
            {
                oPoolNodesList = globalDoc.SelectNodes(sPoolsXPath);
                if (oPoolNodesList != null)
                {
                    oPoolNodesEnum = oPoolNodesList.GetEnumerator();
                    while (oPoolNodesEnum.MoveNext())
                    {
                        oPoolNode = (XmlElement)oPoolNodesEnum.Current;
                        sPoolId = XmlHelper.getAttributeValue(oPoolNode, "newid", "");
                        if (!processedNodes.Contains(sPoolId))
                        {
                            processedNodes.Add(sPoolId);
                            sPoolName = Utilities.shortenString(XmlHelper.getAttributeValue(oPoolNode, "text", ""), MAXNAMELENGTH);
                            if (sPoolName.Length <= 0)
                            {
                                sPoolName = XmlHelper.getAttributeValue(oPoolNode, "name", "") + "." + XmlHelper.getAttributeValue(oPoolNode, "newid", "");
                            }

                            writeNormalText(IndentString + IndentString + "Pool: ");
                            writeString(escapeRtf(sPoolName), true, false, false);
                            writeNewLine();
                            IndentIncrease();
                            writeNormalText(IndentString + IndentString + "Id: " + sPoolId);
                            writeNewLine();
                            sPoolName = "true";
                            writeNormalText(IndentString + IndentString + "BoundaryVisible: " + sPoolName);
                            writeNewLine();

                            sXPath = sProcessXPath + XmlHelper.getAttributeValue(oPoolNode, "id", "") + sEndProcessXPath;

                            sPoolName = XmlHelper.getAttributeValue(globalDoc.SelectSingleNode(sXPath), "newid", "");
                            writeNormalText(IndentString + IndentString + "Process: ");
                            writeString(sPoolName, true, false, false);
                            writeNewLine();

                            writeSubsectionSep();

                            writeLanes(oPoolNode, globalDoc, structure);
                            writeSubsectionSep();
                            IndentDecrease();
                        }
                    }
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        private void writeLanes(XmlElement parentNode, XmlElement globalDoc, Structure structure)
        {
            string sXPath = "//nodes/node[@BPMNType='Lane' and containers/container[@id='";
            string sEndXPath = "']]";
            string sLaneXPath = null;

            XmlNodeList oNodesList = null;
            IEnumerator oNodesEnum = null;
            XmlElement oNode = null;
            string sXMLId = null;
            string sName = null;

            ArrayList processedNodes = new ArrayList();

            textWriter.WriteLine(IndentString + "Lanes");
            
            try
            {
                sXMLId = XmlHelper.getAttributeValue(parentNode, "id", "");
                sLaneXPath = sXPath + sXMLId + sEndXPath;
                oNodesList = globalDoc.SelectNodes(sLaneXPath);
                if (oNodesList != null)
                {
                    oNodesEnum = oNodesList.GetEnumerator();
                    IndentIncrease();
                    while (oNodesEnum.MoveNext())
                    {
                        oNode = (XmlElement)oNodesEnum.Current;
                        sXMLId = XmlHelper.getAttributeValue(oNode, "newid", "");
                        if (!processedNodes.Contains(sXMLId))
                        {
                            processedNodes.Add(sXMLId);
                            sName = Utilities.shortenString(XmlHelper.getAttributeValue(oNode, "text", ""), MAXNAMELENGTH);
                            if (sName.Length <= 0)
                            {
                                sName = XmlHelper.getAttributeValue(oNode, "name", "") + "." + XmlHelper.getAttributeValue(oNode, "newid", "");
                            }

                            writeNormalText(IndentString + "Lane: ");
                            writeString(escapeRtf(sName), true, false, false);
                            writeNewLine();
                            IndentIncrease();
                            writeNormalText(IndentString + "Id: " + sXMLId);

                            sName = XmlHelper.getAttributeValue(parentNode, "newid", "");
                            writeNormalText(IndentString + "ParentLane: " + sName); 
                            writeNewLine();
                            IndentDecrease();
                        }
                        writeSubsectionSep();
                    }
                    IndentDecrease();
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Undoes the IndentIncrease left by WriteBeginProcess; IndentDecrease stops at zero.
        /// </summary>
        protected override void writeEndProcess(XmlElement processElement, Structure structure)
        {
            IndentDecrease();
        }

        /// <summary>
        /// Created is the export time in the culture's default date and time format, unlike the 'f'
        /// pattern used for the package.
        /// </summary>
        private void WriteProcessHeader(Structure structure, XmlElement processElement)
        {
            writeNormalText(IndentString + "Created: " + DateTime.Now.ToString());
            writeNewLine();
            writeNormalText(IndentString + "Description: " + escapeRtf(structure.getProcessDescription(processElement)));
            writeNewLine();
        }

        /// <summary>
        /// Starts a fresh set of written activity-set ids. It then tags each process whose first
        /// Start-mapped node carries ActivitySetId extended data with an activitySetID attribute
        /// holding that value. The tag changes the XML inside the structure: CanWriteProcess skips
        /// tagged processes, and writeActivitySet finds them by that attribute. Only the first
        /// Start node of each process is checked.
        /// </summary>
        protected override void markActivitySetProcesses(Structure structure)
        {
            try
            {
                // Creating the list here means each export starts with no sets written.
                // writeActivitySet reads the list, so this method has to run before any activity
                // set is written.
                _exportedActivitySets = new ArrayList();

                XmlNodeList oAllProcesses = structure.getProcesses();
                for (int i = 0; i < oAllProcesses.Count; i++)
                {
                    XmlElement oProcess = (XmlElement)oAllProcesses[i];

                    XmlNodeList oStartNodeList = structure.getNodesByMappedName(oProcess, "Start");
                    if (oStartNodeList != null && oStartNodeList.Count > 0)
                    {
                        XmlElement startNode = (XmlElement)oStartNodeList[0];
                        if (structure.hasExtendedDataElementByXmlTargetNode(startNode, "ActivitySetId"))
                        {
                            XmlHelper.setAttributeValue(oProcess, "activitySetID", structure.getExtendedDataValueByXmlTargetNode(startNode, "ActivitySetId"));
                        }
                    }
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Writes the 12-point bold ActivitySets heading, then the sets reachable from this
        /// process's sub-process nodes one level deeper, and ends the paragraph. The heading
        /// appears even when no set follows it.
        /// </summary>
        protected override void writeActivitySets(Structure structure, XmlElement processElement)
        {
            try
            {
                writeString(IndentString + "ActivitySets", 12, true, false, false);
                IndentIncrease();
                writeActivitySet(structure, processElement);
                IndentDecrease();

                writeSectionSep();
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Gathers the collapsed and then the expanded sub-process nodes of processElement. For
        /// each node with a non-empty ActivitySetId, it looks among the structure's processes for
        /// the one tagged with that id. A set found and not yet written is recorded and given a
        /// heading, and its activities, transitions and own sub-process sets are written one level
        /// deeper through recursion. When no process carries the id, the node's ActivitySetId is
        /// cleared in the structure.
        /// </summary>
        private void writeActivitySet(Structure structure, XmlElement processElement)
        {
            try
            {
                XmlNodeList collapsedNodes = structure.getNodesByMappedName(processElement, "Collapsed Sub-Process");
                XmlNodeList expandedNodes = structure.getNodesByMappedName(processElement, "Expanded Sub-Process");

                ArrayList theNodes = new ArrayList();
                // Both lists are read without null checks, so getNodesByMappedName has to return a
                // list, empty when nothing matches.
                for (int i = 0; i < collapsedNodes.Count; i++)
                {
                    theNodes.Add(collapsedNodes[i]);
                }
                for (int i = 0; i < expandedNodes.Count; i++)
                {
                    theNodes.Add(expandedNodes[i]);
                }

                if (theNodes.Count > 0)
                {
                    for (int i = 0; i < theNodes.Count; i++)
                    {
                        XmlElement subProcessNode = (XmlElement)theNodes[i];

                        //if the node has ActivitySetId extended data
                        if (structure.hasExtendedDataElementByXmlTargetNode(subProcessNode, "ActivitySetId"))
                        {
                            // An empty value is skipped here, so such a node leads to no set and
                            // to no lookup.
                            string activitySetId = structure.getExtendedDataValueByXmlTargetNode(subProcessNode, "ActivitySetId");

                            //and it's not empty (should be the Id of the connected subprocess)
                            if (!activitySetId.Equals(string.Empty))
                            {
                                //get the subprocess of the subprocess node
                                XmlElement subProcess = (XmlElement)structure.getProcessesElement().SelectSingleNode("./process[@activitySetID='" + activitySetId + "']");

                                //if the subprocess still exists
                                if (subProcess != null)
                                {
                                    //if an activity with this Id was not yet written
                                    if (!_exportedActivitySets.Contains(activitySetId))
                                    {
                                        // The id is recorded before the recursive calls below. A
                                        // nested sub-process that refers back to this set or an
                                        // ancestor is then skipped, and the recursion ends.
                                        _exportedActivitySets.Add(activitySetId);

                                        writeSubsectionSep();
                                        writeNormalText(IndentString + "ActivitySet Id: ");
                                        writeString(activitySetId, true, false, false);
                                        writeNewLine();
                                        IndentIncrease();
                                        //write the activities of the subprocess
                                        writeActivities(subProcess, structure);
                                        //write the transitions of the subprocess
                                        writeTransitions(subProcess, structure);
                                        //write the subprocesses of the subprocess
                                        writeActivitySet(structure, subProcess);
                                        // Restores the indent raised for this set's contents
                                        // before the next sub-process node is handled.
                                        IndentDecrease();
                                    }
                                }
                                else
                                {
                                    //if the ActivitySetId extended data element exists, but its Value is set to empty the activity will not be exported as activity set but normal Activity.
                                    structure.setExtendedDataValueByXmlTargetNode(subProcessNode, "ActivitySetId", string.Empty);
                                }
                            }
                        }
                    }
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Wraps base.writeActivities with a paragraph break, a 12-point bold Activities heading
        /// and one extra indent level, which it removes afterwards.
        /// </summary>
        protected override void writeActivities(XmlElement processElement, Structure structure)
        {
            writeSectionSep();
            writeString(IndentString + "Activities", 12, true, false, false);
            writeNewLine();
            IndentIncrease();
            base.writeActivities(processElement, structure);
            IndentDecrease();
        }

        /// <summary>
        /// Writes one node as an activity block: a bold name, then one level deeper its Id, Text,
        /// Description, Performer, start or end event lines, incoming and outgoing transition ids,
        /// extended attributes and graphics info. A line break closes the block. Pool and Lane
        /// nodes produce no output at all. The same local string is reused for each value in turn,
        /// so each value is computed just before its line.
        /// </summary>
        protected override void writeActivity(XmlElement nodeElement, XmlElement processElement, Structure structure)
        {
            string sActivityCategory = "";

            try
            {
                sActivityCategory = XmlHelper.getAttributeValue(nodeElement, "BPMNType", "");
                // The product of the two case-insensitive comparisons is zero when either is zero,
                // so the block runs only for nodes whose BPMNType is neither Pool nor Lane.
                if ((string.Compare(sActivityCategory, "Pool", true)*(string.Compare(sActivityCategory, "Lane", true))) != 0)
                {
                    // When the Name data is empty, the name falls back to the mapped name and the
                    // new id joined by a dot.
                    sActivityCategory = Utilities.shortenString(structure.getExtendedDataValueByName(nodeElement, "Name"), MAXNAMELENGTH);
                    if (sActivityCategory.Length <= 0)
                    {
                        sActivityCategory = structure.getNodeMappedName(nodeElement) + "." + structure.getNodeNewId(nodeElement);
                    }

                    writeNormalText(IndentString + "Activity Name: ");
                    writeString(escapeRtf(sActivityCategory), true, false, false);
                    writeNewLine();
                    IndentIncrease();
                    sActivityCategory = structure.getNodeNewId(nodeElement).ToString();
                    writeNormalText(IndentString + "Id: " + sActivityCategory);
                    writeNewLine();
                    writeNormalText(IndentString + "Text: " + escapeRtf(structure.getNodeText(nodeElement)));
                    writeNewLine();
                    // When the Description data is empty, it falls back to the node text, which is
                    // then written without shortening.
                    sActivityCategory = Utilities.shortenString(structure.getExtendedDataValueByName(nodeElement, "Description"), MAXDESCRIPTIONLENGTH);
                    if (sActivityCategory.Length <= 0)
                    {
                        sActivityCategory = structure.getNodeText(nodeElement);
                    }
                    writeNormalText(IndentString + "Description: " + escapeRtf(sActivityCategory));
                    writeNewLine();
                    // writeImplementation writes nothing in this class, so no line appears between
                    // Description and Performer.
                    writeImplementation(structure, nodeElement, structure.getNodeNewId(nodeElement).ToString());
                    sActivityCategory = Utilities.shortenString(structure.getExtendedDataValueByName(nodeElement, "Performer"), MAXNAMELENGTH);
                    writeNormalText(IndentString + "Performer: " + escapeRtf(sActivityCategory));
                    writeNewLine();
                    // Nodes whose mapped id equals the vendor's start or stop id get the extra
                    // event lines. string.Compare is case-sensitive here.
                    if (string.Compare(structure.getNodeMappedId(nodeElement), VendorContext.StartNodeID) == 0)
                    {
                        WriteStartEvent();
                    }
                    if (string.Compare(structure.getNodeMappedId(nodeElement), VendorContext.StopNodeID) == 0)
                    {
                        WriteStopEvent();
                    }

                    XmlNodeList edgesInList = structure.getEdgesIn(nodeElement);
                    // Each edge id is appended after ', ' and the first two characters are removed
                    // afterwards, so edges 4 and 7 give '4, 7'. With no edges the value stays
                    // empty.
                    sActivityCategory = string.Empty;
                    if (edgesInList != null)
                    {
                        foreach (XmlElement edge in edgesInList)
                        {
                            sActivityCategory += ", " + structure.getNodeNewId(edge);
                        }
                        if (sActivityCategory.Length > 0)
                            sActivityCategory = sActivityCategory.Remove(0, 2);
                    }
                    writeNormalText(IndentString + "Transitions In: " + sActivityCategory);
                    writeNewLine();

                    // Outgoing ids are built the same way as incoming ones, starting again from an
                    // empty string.
                    sActivityCategory = string.Empty;
                    XmlNodeList edgesOutList = structure.getEdgesOut(nodeElement);
                    if (edgesOutList != null)
                    {
                        foreach (XmlElement edge in edgesOutList)
                        {
                            sActivityCategory += ", " + structure.getNodeNewId(edge);
                        }
                        if (sActivityCategory.Length > 0)
                            sActivityCategory = sActivityCategory.Remove(0, 2);
                    }
                    writeNormalText(IndentString + "Transitions Out: " + sActivityCategory);
                    writeNewLine();

                    // Null means no exemption list is passed.
                    writeExtendedDatas_To_ExtendedAttributes(nodeElement, null);
                    writeNodeGraphicsInfo(nodeElement);
                    IndentDecrease();
                    writeSubsectionSep();
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Wraps base.writeTransitions with a paragraph break, a 12-point bold Transitions heading
        /// and one extra indent level.
        /// </summary>
        protected override void writeTransitions(XmlElement processElement, Structure structure)
        {
            try
            {
                writeSectionSep();
                writeString(IndentString + "Transitions", 12, true, false, false);
                writeNewLine();
                IndentIncrease();
                base.writeTransitions(processElement, structure);
                IndentDecrease();
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Handles only edges that the structure marks for export. When both ends resolve, it
        /// writes a bold name, then one level deeper the Id, Connects From, Connects To, a fixed
        /// Quantity, Text, Description, extended attributes and connector graphics. The line break
        /// runs for every exported edge, so an edge with a missing end leaves only an empty line.
        /// </summary>
        protected override void writeTransition(XmlElement edgeElement, XmlElement processElement, Structure structure)
        {
            string sEdgeName = "";

            try
            {
                if (structure.getNodeShouldExport(edgeElement))
                {
                    XmlElement fromNode = structure.getEdgeFromNode(edgeElement);
                    XmlElement toNode = structure.getEdgeToNode(edgeElement);

                    if (fromNode != null && toNode != null)
                    {
                        sEdgeName = Utilities.shortenString(structure.getExtendedDataValueByName(edgeElement, "Name"), MAXNAMELENGTH);
                        if (sEdgeName.Length <= 0)
                        {
                            // When the Name data is empty, the name falls back to the mapped name
                            // and the new id joined by a dot, as for activities.
                            sEdgeName = structure.getNodeMappedName(edgeElement) + "." + structure.getNodeNewId(edgeElement).ToString();
                        }
                        writeNormalText(IndentString + "Transition Name: ");
                        writeString(escapeRtf(sEdgeName), true, false, false);
                        writeNewLine();
                        IndentIncrease();
                        sEdgeName = structure.getNodeNewId((XmlElement)edgeElement).ToString();
                        writeNormalText(IndentString + "Id: " + sEdgeName);
                        writeNewLine();
                        // The from and to values are the new ids of the end nodes. They match the
                        // Id lines written for those nodes in their activity blocks.
                        sEdgeName = structure.getNodeNewId(fromNode).ToString();
                        writeNormalText(IndentString + "Connects From: " + sEdgeName);
                        writeNewLine();
                        sEdgeName = structure.getNodeNewId(toNode).ToString();
                        writeNormalText(IndentString + "Connects To: " + sEdgeName);
                        writeNewLine();
                        // Quantity is the constant 1 for every transition.
                        sEdgeName = "1";
                        writeNormalText(IndentString + "Quantity: " + sEdgeName);
                        writeNewLine();
                        writeNormalText(IndentString + "Text: " + escapeRtf(structure.getNodeText(edgeElement)));
                        writeNewLine();
                        // When the Description data is empty, it falls back to the edge text,
                        // unshortened.
                        sEdgeName = Utilities.shortenString(structure.getExtendedDataValueByName(edgeElement, "Description"), MAXDESCRIPTIONLENGTH);
                        if (sEdgeName.Length <= 0)
                        {
                            sEdgeName = structure.getNodeText(edgeElement);
                        }
                        writeNormalText(IndentString + "Description: " + escapeRtf(sEdgeName));
                        writeNewLine();
                        writeExtendedDatas_To_ExtendedAttributes(edgeElement, null);
                        writeConnectorGraphicsInfo(edgeElement);
                        IndentDecrease();
                    }
                    writeSubsectionSep();
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// exports the Extended Data attributes of a Node or Connector
        /// </summary>
        /// <param name="edgeElement"></param>
        private void writeExtendedDatas_To_ExtendedAttributes(XmlElement edgeElement, string[] exemptionList)
        {
            // Writes an 'Attributes' label, then each extended/data child of the element as an
            // italic 'target: value' entry.
            string XPath = "extended/data";
            XmlElement ExtendedData;
            string query = null;
            System.Xml.XPath.XPathNavigator navi = null;
            System.Xml.XPath.XPathNodeIterator iterator = null;
            query = XPath;
            // An XPathNavigator over the DOM node; each result is mapped back to its XmlElement
            // through IHasXmlNode.
            navi = ((XmlNode)edgeElement).CreateNavigator();
            iterator = navi.Select(query);
			// The label goes straight to textWriter, not through writeString. It takes whatever
			// formatting is active, and an RTF reader treats its trailing newline as whitespace
			// only.
			textWriter.WriteLine(IndentString + "Attributes");

			try
            {
                bool First = true;
                while (iterator.MoveNext())
                {
                    ExtendedData = (XmlElement)((XmlNode)((System.Xml.IHasXmlNode)iterator.Current).GetNode());
                    if (ExtendedData != null)
                    {
                        // The first attribute follows the label on the same line; each later one
                        // starts a new line.
                        if (First)
                        {
                            writeDataToExtendedAttribute(ExtendedData);
                            First = false;
                        }
                        else
                        {
                            writeNewLine();
                            // Four tab control words line up continuation attributes under the
                            // first. The call also switches italic on before the attribute text,
                            // which is italic as well.
                            writeString("\\tab\\tab\\tab\\tab", false, true, false);
                            writeDataToExtendedAttribute(ExtendedData);
                        }
                    }
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Writes a 'Node Graphics Info' heading, then italic label: value lines for tool id,
        /// mapped name, stencil, master names, font, page, centre and size. Lines after the first
        /// begin with four tab control words followed by the full indent.
        /// </summary>
        private void writeNodeGraphicsInfo(XmlElement nodeElement)
        {
            try
            {
                string s;
                double height;
                // Each size and centre getter returns true when the structure holds an original
                // value. Otherwise the current value is used, so the export prefers the original
                // geometry whenever it exists.
                if (!structure.getNodeOriginalHeight(nodeElement, out height))
                    height = structure.getNodeHeight(nodeElement);

                double width;
                if (!structure.getNodeOriginalWidth(nodeElement, out width))
                    width = structure.getNodeWidth(nodeElement);

                double xcenter;
                if (!structure.getNodeXOriginalCenterPos(nodeElement, out xcenter))
                    xcenter = structure.getNodeXCenterPos(nodeElement);

                double ycenter;
                if (!structure.getNodeYOriginalCenterPos(nodeElement, out ycenter))
                    ycenter = structure.getNodeYCenterPos(nodeElement);

                // Two breaks leave a blank line between the preceding attributes and the heading.
                writeNewLine();
                writeNewLine();
                writeNormalText(IndentString + "Node Graphics Info");

                // ToolId
                s = GUILanguage.Instance.GetMessageString("ExportToolId");
                // The ToolId line uses only the first two indent levels and sits right after the
                // heading, without the four-tab prefix.
                writeNodeGraphicsInfoLineNoIdent("ToolId", s);
                writeNewLine();

                // Mapped Name
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeMappedName(nodeElement);
                writeNodeGraphicsInfoLine("MappedName", s);
                writeNewLine();

                // StencilName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeStencilName(nodeElement);
                writeNodeGraphicsInfoLine("VisioStencilName", s);
                writeNewLine();

                // UniversalMasterName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeUniversalName(nodeElement);
                writeNodeGraphicsInfoLine("VisioUniversalMasterName", s);
                writeNewLine();

                // MasterName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeMasterName(nodeElement);
                writeNodeGraphicsInfoLine("VisioMasterName", s);
                writeNewLine();

                // MasterUniqueID
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeMasterUniqueID(nodeElement);
                writeNodeGraphicsInfoLine("VisioMasterUniqueID", s);
                writeNewLine();

                // FontName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontName(nodeElement);
                writeNodeGraphicsInfoLine("FontName", s);
                writeNewLine();

                // FontStyle
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontStyle(nodeElement);
                writeNodeGraphicsInfoLine("FontStyle", s);
                writeNewLine();

                // FontSize
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontSize(nodeElement);
                writeNodeGraphicsInfoLine("FontSize", s);
                writeNewLine();

                // FontColor
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontColor(nodeElement);
                writeNodeGraphicsInfoLine("FontColor", s);
                writeNewLine();

                // Page
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodePage(nodeElement);
                writeNodeGraphicsInfoLine("Page", s);
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                // Doubles are formatted with the current culture, so the decimal separator depends
                // on the machine settings.
                writeNodeGraphicsInfoLine("Original X", xcenter.ToString());
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                writeNodeGraphicsInfoLine("Original Y", ycenter.ToString());
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                writeNodeGraphicsInfoLine("Original Width", width.ToString());
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                writeNodeGraphicsInfoLine("Original Height", height.ToString());
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        // For Indention of subattributes.
        // Different function then writeNodeGraphicsInfoLine() is needed.
        private void writeNodeGraphicsInfoLineNoIdent(string attrName, string attrValue)
        {
            string ret = "";

            // Keeps the first two TAB units of IndentString, which are 10 characters. Below two
            // indent levels the string is shorter and Substring throws
            // ArgumentOutOfRangeException, which the caller's handler wraps.
            ret = IndentString.Substring(0, (2 * TAB.Length)) + attrName + FIELDSEPARATOR + attrValue;
            writeString(ret, false, true, false);
        }

        private void writeNodeGraphicsInfoLine(string attrName, string attrValue)
        {
            string ret = "";

            // The full indent follows the four-tab prefix the caller has already written, and
            // attrValue is written without escaping.
            ret = IndentString + attrName + FIELDSEPARATOR + attrValue;
            writeString(ret, false, true, false);
        }

        /// <summary>
        /// Follows the same layout as writeNodeGraphicsInfo for an edge, under the same 'Node
        /// Graphics Info' heading. It ends with the edge's start and end coordinates in place of a
        /// node's centre and size.
        /// </summary>
        private void writeConnectorGraphicsInfo(XmlElement edgeElement)
        {
            string s;
            try
            {
                writeNewLine();
                writeNewLine();
                writeNormalText(IndentString + "Node Graphics Info");

                // ToolId
                s = GUILanguage.Instance.GetMessageString("ExportToolId");
                writeNodeGraphicsInfoLineNoIdent("ToolId", s);
                writeNewLine();

                // Mapped Name
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeMappedName(edgeElement);
                writeNodeGraphicsInfoLine("MappedName", s);
                writeNewLine();

                // StencilName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeStencilName(edgeElement);
                writeNodeGraphicsInfoLine("VisioStencilName", s);
                writeNewLine();

                // UniversalMasterName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeUniversalName(edgeElement);
                writeNodeGraphicsInfoLine("VisioUniversalMasterName", s);
                writeNewLine();

                // MasterName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeMasterName(edgeElement);
                writeNodeGraphicsInfoLine("VisioMasterName", s);
                writeNewLine();

                // MasterUniqueID
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeMasterUniqueID(edgeElement);
                writeNodeGraphicsInfoLine("VisioMasterUniqueID", s);
                writeNewLine();

                // FontName
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontName(edgeElement);
                writeNodeGraphicsInfoLine("FontName", s);
                writeNewLine();

                // FontStyle
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontStyle(edgeElement);
                writeNodeGraphicsInfoLine("FontStyle", s);
                writeNewLine();

                // FontSize
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontSize(edgeElement);
                writeNodeGraphicsInfoLine("FontSize", s);
                writeNewLine();

                // FontColor
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodeFontColor(edgeElement);
                writeNodeGraphicsInfoLine("FontColor", s);
                writeNewLine();

                // Page
                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                s = structure.getNodePage(edgeElement);
                writeNodeGraphicsInfoLine("Page", s);
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                // Edge positions come straight from the structure; there is no original-value
                // fallback as for nodes.
                writeNodeGraphicsInfoLine("Start X", structure.getEdgeXStartPos(edgeElement).ToString());
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                writeNodeGraphicsInfoLine("Start Y", structure.getEdgeYStartPos(edgeElement).ToString());
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                writeNodeGraphicsInfoLine("End X", structure.getEdgeXEndPos(edgeElement).ToString());
                writeNewLine();

                writeString("\\tab\\tab\\tab\\tab", false, true, false);
                writeNodeGraphicsInfoLine("End Y", structure.getEdgeYEndPos(edgeElement).ToString());
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        private void writeDataToExtendedAttribute(XmlElement node)
        {
            string ret = "";

            // The xmltargetnode attribute serves as the label and is written raw; only the value
            // is escaped. A missing attribute becomes an empty string.
            ret = IndentString + XmlHelper.getAttributeValue(node, "xmltargetnode", "") + FIELDSEPARATOR + escapeRtf(XmlHelper.getAttributeValue(node, "value", ""));
            writeString(ret, false, true, false);
        }

        private void WriteStartEvent()
        {
            // Constant event lines added to activities mapped to the vendor's start id.
            writeNormalText(IndentString + "Event: StartEvent");
            writeNewLine();
            writeNormalText(IndentString + "Trigger: None");
            writeNewLine();
        }

        private void WriteStopEvent()
        {
            // Constant event lines added to activities mapped to the vendor's stop id.
            writeNormalText(IndentString + "Event: EndEvent");
            writeNewLine();
            writeNormalText(IndentString + "Result: None");
            writeNewLine();
        }

        /// <summary>
        /// Always writes a paragraph break. When the structure returns a data field list, it adds a
        /// 12-point bold DataFields heading and each field one level deeper. With a null list, only
        /// the break appears.
        /// </summary>
        protected override void writeDataFields(Structure structure, XmlElement processElement)
        {
            writeSectionSep();
            try
            {
                XmlNodeList DataFieldList = structure.getExtendedDataFieldList(processElement);
                if (DataFieldList != null)
                {
                    IEnumerator DataFieldEnum = DataFieldList.GetEnumerator();
                    XmlNode DataField;
                    int IDCounter;
                    writeString(IndentString + "DataFields", 12, true, false, false);
                    writeNewLine();
                    IndentIncrease();
                    IDCounter = 0;

                    while (DataFieldEnum.MoveNext())
                    {
                        // Ids are a counter that starts at 1 and follows list order, so the third
                        // field gets Id 3 whatever is stored on it.
                        IDCounter = IDCounter + 1;
                        DataField = (XmlNode)DataFieldEnum.Current;
                        writeDataField(structure, (XmlElement)DataField, IDCounter);
                    }
                    IndentDecrease();
                }
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Writes the escaped field name, then one level deeper the counter Id, the description and
        /// the type. ' ARRAY' is appended to the type text when the structure marks the field as an
        /// array.
        /// </summary>
        protected override void writeDataField(Structure structure, XmlElement xnDataField, Int32 iIDCounter)
        {
            try
            {
                writeNormalText(IndentString + "DataField: " + escapeRtf(structure.getExtendedDataFieldName(xnDataField)));
                writeNewLine();
                IndentIncrease();
                writeNormalText(IndentString + "Id: " + iIDCounter.ToString());
                writeNewLine();
                writeNormalText(IndentString + "Description: " + escapeRtf(structure.getExtendedDataFieldDescription(xnDataField)));
                writeNewLine();
                writeNormalText(IndentString + "Type: " + structure.getExtendedDataFieldType(xnDataField) + (structure.getExtendedDataFieldIsArray(xnDataField) ? " ARRAY" : ""));
                writeNewLine();
                IndentDecrease();
            }
            catch (VelteviaException Exc)
            {
                Exc.TraceError();
                throw Exc;
            }
            catch (Exception Exc)
            {
                VelteviaException oVelteviaExc = new VelteviaException(Exc);
                oVelteviaExc.ProcessError();
                throw oVelteviaExc;
            }
        }

        /// <summary>
        /// Empty override, so activities get no implementation lines in this export.
        /// </summary>
        protected override void writeImplementation(Structure structure, XmlElement nodeElement, string sActivityID)
        {
        }
        #endregion
    }
}
