/*
 * Saves the structure's XML document to the current export file, either as it is or after passing
 * it through an XSLT stylesheet. writeFileOut runs the base export first and goes on only when
 * that returns false. In that case it stamps a dateFormat attribute on the root element and then
 * writes the file. The vendor context's output-transformation flag chooses between TransformXml
 * and structure.exportXML. TransformXml always closes the writer it opened.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

using Microsoft.Office.Interop.Visio;

using TelveBex.Engine;
using TelveBex.Partner.Shapes;
using TelveBex.Utility;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
	/// <summary>
	/// TelveBex Default Export (XML format)
	/// </summary>
	public class XmlExport : FileExportBase
	{
		public XmlExport() : base()
		{
			base.ExportShapes = new ShapeBase(structure);
		}

		/// <summary>
		/// Leaving this override empty keeps the base class from adding created-by information to
		/// this format.
		/// </summary>
		override protected void WriteCreatedByInfo()
		{
			// do not write
		}

        override public bool writeFileOut(Layout currentLayout, Microsoft.Office.Interop.Visio.Application TheApplication, Microsoft.Office.Interop.Visio.Selection theSelection)
        {
            // When the base returns true, the method returns at once, so the stamping and writing
            // below run only on a false result.
            bool writeable = base.writeFileOut(currentLayout, TheApplication, theSelection);
            // An export that stopped early (a cancelled file dialog, a missing mapping) writes
            // nothing.
            if (writeable)
                return writeable;
            // The attribute is set before the branch, so both the transformed and the
            // untransformed output carry it.
            XmlHelper.setAttributeValue(structure.XmlDoc.DocumentElement, "dateFormat", base.VendorContext.DateFormat);
            if (base.VendorContext.CK_ExportEnableOutputTransformation.BooleanValue)
            {
                TransformXml(structure.XmlDoc, base.VendorContext.OutputTransformationFile, VelteviaContext.CurrentExportFile);
            }
            else
            {
                structure.exportXML(VelteviaContext.CurrentExportFile);
            }
            return writeable;
        }

        private void TransformXml(XmlDocument xmlDoc, string xslPath, string outputPath)
        {
            XmlTextWriter w = null;

            try
            {
                // The stylesheet is checked before the writer is created, so a missing stylesheet
                // leaves any existing output file untouched.
                if (Utilities.CheckForFile(xslPath, false) == false)
                {
                    throw new VelteviaException(VelteviaError.ObjectDoesNotExist,
                        String.Format("Stylesheet file '{0}' not found.", xslPath)
                        );
                }
                XslTransform xslt = new XslTransform();
				xslt.Load(xslPath);
				// A null encoding makes the writer use UTF-8. Creating it also creates or
				// overwrites the output file.
				w = new XmlTextWriter(outputPath, null);
                xslt.Transform(xmlDoc, null, w, null);
            }
            catch (VelteviaException bex)
            {
                bex.TraceError();
                throw bex;
            }
            catch (Exception ex)
            {
                // Any other failure, from loading, writing or transforming, is wrapped in a
                // VelteviaException with the localized file-writing error, processed, and thrown,
                // so callers receive a VelteviaException.
                VelteviaException be = new VelteviaException(ex, GUILanguage.Instance.GetErrorString(VelteviaError.ErrorWritingFile),
                            GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
                be.ProcessError();
                throw be;
            }
            finally
            {
                // w is still null if the method failed before the writer was created. Otherwise
                // closing here releases the output file even when Transform throws.
                if (w != null)
                {
                    w.Close();
                }
            }
        }

    }
}
