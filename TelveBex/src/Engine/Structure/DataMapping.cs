/*
 * Loads a mapping XML file and exposes its ShapeMapping and TextMapping sections as lists of Shape
 * elements, searchable by Visio name, target id or id. Initialize must succeed before the query
 * methods return anything. It checks the file and, through dialogs, lets the user pick another
 * file, accept a reduced layout or convert an old format. Only then does it record the path and
 * set Initialized. NShapeMap and NTextMap point into the single loaded document, so edits such as
 * ClearUsedAsDefault reach the file when SaveMappingDocument writes it back.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using TelveBex.Utility;
using TelveBex.Utility.Language;
using TelveBex.Engine.Context;
using TelveBex.MappingUI;

namespace TelveBex.Engine.Structure {
	public class DataMapping {
        public string MappingFilePath { get { return DocumentPath; } }
        public bool Initialized { get { return _Initialized; } }

        private XmlDocument baseShapeDocument;
        private ExportContext velteviaContext = new ExportContext();

        private XmlElement NShapeMap = null;
		private XmlElement NTextMap = null;
		private String DocumentPath = null;
        private bool _Initialized = false;


		public DataMapping() {
			baseShapeDocument = null;
		}

        /// <summary>
        /// Path is passed by reference because the dialogs may replace it with a file the user
        /// picks, or clear it on refusal, and the caller sees the final path; an empty final path
        /// returns false.
        /// </summary>
        public bool Initialize(ref String Path, bool showMessages)
        {
			bool ret = true;
			baseShapeDocument = new XmlDocument();
            try
            {
                // With showMessages, a missing file prompts the user: Yes opens a file picker in
                // the transforms directory whose result replaces Path, and No clears Path.
                if (!Utilities.CheckForFile(Path, showMessages))
                {
                    if (showMessages)
                    {
                        String message = String.Format(GUILanguage.Instance.GetMessageString("msgPromptMapFileNotFound"), Path);
                        if (MessageBox.Show(message, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
                            Path = Utilities.GetOpenFileName("XML File|*.xml|All Files|*.*", ".xml", "Open", ExportContext.GetTransformsDirectory);
                        }
                        else {
                            Path = String.Empty;
                            ret = false;
                        }
                    }
                    else
                    {
                        Path = String.Empty;
                        ret = false;
                    }
                }
                if (Path.Length > 0)
                {
					int errNo = 0;
                    bool reOpen;
                    // Each pass loads Path and classifies it: errNo 0 means both sections were
                    // found, -1 means the file is not XML or not a mapping file, and -2 means a
                    // mapping file without TextMapping or ShapeMapping. The loop repeats only when
                    // the user picks a new file.
                    do
                    {
						ret = true;
						reOpen = false;
						errNo = 0;
						{
							System.IO.StreamReader srShapeDoc = null;
							try
							{
								//try to load the mapping file as XML document.
								srShapeDoc = System.IO.File.OpenText(Path);
								baseShapeDocument.Load(srShapeDoc);

								//check if the file is a valid  map file.
								if (!frmTransformsn.IsVelteviaMappingFile(baseShapeDocument)){
									//this is not a valid map file
									errNo = -1;
								}

							}
							catch{
								//loading as XML not possible this is not a valid map file
								errNo = -1;
							}
							finally{
								if (srShapeDoc !=null) 
									srShapeDoc.Close();
							}
						}

						if (errNo != -1){
							//check if the root contains Text and Shape
							XmlNode textNode = baseShapeDocument.DocumentElement.SelectSingleNode( "./TextMapping" );
							if (textNode == null){
								//map file does not contains the TextMap format
								errNo = -2;
							}
							else
							{
								NTextMap = textNode as XmlElement;
							}

							// The ShapeMapping lookup still runs after a missing TextMapping has
							// set errNo to -2, so a file missing both sections also ends as -2.
							if (errNo != -1)
							{
								XmlNode shapeNode = baseShapeDocument.DocumentElement.SelectSingleNode( "./ShapeMapping" );
								if (shapeNode == null){
									//map file does not contains the ShapeMap format
									errNo = -2;
								}
								else
								{
									NShapeMap = shapeNode as XmlElement;
								}
							}
						}
						if (errNo <0) {
                            ret = true;
							// For -1, the user either picks another file and the loop retries it,
							// or declines and Path is cleared.
							if (errNo == -1){
								String message = String.Format(GUILanguage.Instance.GetMessageString("msgPromptMapFileInvalid"), Path);
								if (MessageBox.Show(message, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
									Path = Utilities.GetOpenFileName("XML File|*.xml|All Files|*.*", ".xml", "Open", ExportContext.GetTransformsDirectory);
                                    reOpen = true;
								}
								else {
                                    reOpen = false;
									Path = String.Empty;
								}
							}
							else if (errNo == -2){
								reOpen =false;
								// For -2, the dialog result decides between giving up, picking
								// another file, using the whole document as the shape section, or
								// converting the file.
								WarnMapFile warningBox =  new WarnMapFile();
								warningBox.FileName = Path;
								DialogResult res =  warningBox.ShowDialog();
								switch(res) {
									case DialogResult.Cancel:
										Path = String.Empty;
										break;
									case DialogResult.Abort:
										Path = Utilities.GetOpenFileName("XML File|*.xml|All Files|*.*", ".xml", "Open", ExportContext.GetTransformsDirectory);
										//we have a new file. we move the control of open new file to the beginning of the loop
										if (Path != null && Path != String.Empty) {
											reOpen =true;
											break;
										}
										else
											Path = String.Empty;
										break;
									case DialogResult.No:
										//use the whole document as shape mapping, without text mapping
										NShapeMap = baseShapeDocument.DocumentElement;
										NTextMap = baseShapeDocument.CreateElement("TextMapping");
										break;

									case DialogResult.OK:
										//convert 
										frmTransformsn.ConvertToNewFormat(baseShapeDocument, out NShapeMap, out NTextMap);
										//save the converted file
										baseShapeDocument.Save(Path);
										break;
								}
							}
						}
                    } while (reOpen);

					// Only a non-empty final Path records DocumentPath and marks the mapping
					// initialized.
					if (Path.Length > 0)
					{
						DocumentPath = Path;

						ret = true;
						_Initialized = true;
					}
					else {
						ret = false;
					}
                }
                else {
                    ret = false;
                }
            }
            catch (Exception ex) {
                // Any other failure is reported through VelteviaException and not rethrown; the
                // method still returns ret.
                VelteviaException err = new VelteviaException(ex, GUILanguage.Instance.GetErrorString(11), GUILanguage.Instance.GetMessageString("titleVelteviaExporter"));
				err.ProcessError();
			}
			return ret;
		}

		public void SaveMappingDocument() {

			// Saving before a successful Initialize does nothing.
			if (!_Initialized)
				return;

			// Save errors are reported, with a separate message when access is denied, and are not
			// rethrown.
			try {
				baseShapeDocument.Save(DocumentPath);
			}
			catch (UnauthorizedAccessException e) {
				VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(4), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				be.ProcessError();
			}
			catch (Exception e) {
				VelteviaException be = new VelteviaException(e, GUILanguage.Instance.GetErrorString(5), GUILanguage.Instance.GetMessageString("titleVelteviaMapping"));
				be.ProcessError();
			}
		}

		public XmlNodeList GetShapeMappings(string filterVisioName) {
			XmlNodeList nodeResult;
			string xpath;
			try {

				nodeResult = null;
				// Before initialization the result is null rather than an empty list.
				if (this._Initialized) {
					xpath = "./Shape";
					// A null or empty filter returns every Shape in the shape section.
					if (filterVisioName != null && filterVisioName.Length >0){
						xpath = xpath + "[@VisioName=" + DataFields.XPathLiteral(filterVisioName) + "]";
					}
					nodeResult = this.NShapeMap.SelectNodes(xpath);
				}
				return nodeResult;
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception e) {
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		public XmlNodeList GetTargetMappings(string targetID) {
			XmlNodeList nodeResult;
			string xpath;
			try {

				nodeResult = null;
				if (this._Initialized) {
					xpath = "./Shape";
					// A null or empty target id returns every Shape in the shape section.
					if (targetID != null && targetID.Length >0){
						xpath = xpath + "[@TargetShapeID=" + DataFields.XPathLiteral(targetID) + "]";
					}
					nodeResult = this.NShapeMap.SelectNodes(xpath);
				}
				return nodeResult;
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception e) {
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}


		public XmlNodeList GetTextMappings() {
			XmlNodeList nodeResult;

			try {

				nodeResult = null;
				if (this._Initialized) {
					// Text mappings take no filter; every Shape child of the text section is
					// returned.
					nodeResult = this.NTextMap.SelectNodes("./Shape");
				}
				return nodeResult;
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception e) {
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		public XmlNode GetMappingNode(String id) {
			XmlNode nodeResult;

			try {
				nodeResult = null;
				// The text section is searched first, so an id present in both sections resolves
				// to the text mapping.
				nodeResult = this.NTextMap.SelectSingleNode("./Shape[@id=" + DataFields.XPathLiteral(id) + "]");
				if (nodeResult == null) {
					nodeResult = this.NShapeMap.SelectSingleNode("./Shape[@id=" + DataFields.XPathLiteral(id) + "]");
				}
				return nodeResult;
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception e) {
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}

		public void ClearUsedAsDefault() {
			XmlNodeList nodeList;

			try {
				if (_Initialized) {
					nodeList = this.NShapeMap.SelectNodes("./Shape");
					// Removes the UsedAsDefault mark from every Shape in both sections; the change
					// stays in memory until SaveMappingDocument writes it.
					foreach(XmlElement elem in nodeList) {
						elem.RemoveAttribute("UsedAsDefault");
					}
					nodeList= this.NTextMap.SelectNodes("./Shape");
					foreach(XmlElement elem in nodeList) {
						elem.RemoveAttribute("UsedAsDefault");
					}
				}
			}
			catch (VelteviaException be) {
				be.TraceError();
				throw be;
			}
			catch (Exception e) {
				VelteviaException be = new VelteviaException(e);
				be.ProcessError();
				throw be;
			}
		}
	}
}
