using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using TelveBex.Engine.Structure;
using TelveBex.Utility;
using TelveBex.Engine.Context;

namespace TelveBex.MappingUI {
    public partial class frmTransformsn : System.Windows.Forms.Form {

        #region Define Enum State
        private enum ItemState {
            Unchanged,
            New,
            Edited,
            Deleted
        }
        #endregion

        #region GUI Events
        /// <summary>
        /// Lets the user pick a document definition file and loads it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowseDocDef_Click(object sender, System.EventArgs e) {
            try {
                string strFileName = TelveBex.Utility.Utilities.GetOpenFileName("Xml File|*.xml", ".xml", "Select Document Definition File", TelveBex.Engine.Context.ExportContext.GetDocumentTemplatesDirectory);
                // An empty name means the dialog was cancelled. The data set is rebuilt only when
                // loading succeeds.
                if (strFileName.Length > 0) {
                    if (InitDocumentDefinition(strFileName)) {
                        CreateDSDocumentDefinition();
                    }
                }
            } catch (TelveBex.Utility.VelteviaException pex) {
                pex.TraceError();
                throw pex;
            } catch (System.Exception ex) {
                TelveBex.Utility.VelteviaException newex = new TelveBex.Utility.VelteviaException(ex);
                newex.ProcessError();
                throw newex;
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e) {

        }

        private void btnSaveDocDef_Click(object sender, System.EventArgs e) {
            string strFileName = TelveBex.Utility.Utilities.GetSaveFileName("Xml File|*.xml", ".xml", "Save as", TelveBex.Engine.Context.ExportContext.GetDocumentTemplatesDirectory);
            // Returning on a null or empty name leaves DocumentPath unchanged when the dialog is
            // cancelled.
            if (strFileName == null || strFileName.Length == 0) return;
            // Set before saving because SaveDocumentDefinition writes to DocumentPath.
            _DocumentDefinition.DocumentPath = strFileName;
            SaveDocumentDefinition();
        }
        #endregion
    }
    #region class to describe a mapped shape

    /// <summary>
    /// Describes a shape together with the attributes used to match it.
    /// </summary>
    public class MappingShape {

        #region member variables

        private string shapeName;
        private System.Drawing.Color shapeColor;
        private string fontName;
        private string fontStyle;
        private string fontSize;
        private string fontColor;
        private string stencilName;
        /// <summary>
        /// Stores an ItemState value as an int. 0 is Unchanged, the value both constructors set.
        /// </summary>
        private int state; //refers to the ItemState enum
        private string shapeID;
        private MasterShapeData masterShapeData;

        #endregion


        #region constructors


        public MappingShape() {
            shapeName = "";
            shapeColor = System.Drawing.Color.Empty;
            fontName = "";
            fontStyle = "";
            fontSize = "";
            fontColor = "";
            // New shapes start with the placeholder stencil name, which GetDocument treats as "no
            // stencil" and turns into the placeholder image.
            stencilName = frmTransformsn.UnknownStencil;
            state = 0;

            shapeID = string.Empty;
            masterShapeData = null;
        }

        public MappingShape(string shapeName, System.Drawing.Color shapeColor, string fontName, string fontStyle, string fontSize, string fontColor) {
            this.shapeName = shapeName;
            this.shapeColor = shapeColor;
            this.fontName = fontName;
            this.fontStyle = fontStyle;
            this.fontSize = fontSize;
            this.fontColor = fontColor;
            stencilName = frmTransformsn.UnknownStencil;
            state = 0;

            shapeID = string.Empty;
            masterShapeData = null;
        }

        /// <summary>
        /// Chains to the six-field constructor so the stencil and state defaults stay the same,
        /// then attaches the master data.
        /// </summary>
        public MappingShape(string shapeName, System.Drawing.Color shapeColor, string fontName, string fontStyle, string fontSize, string fontColor, MasterShapeData omasterShapeData) :
            this(shapeName, shapeColor, fontName, fontStyle, fontSize, fontColor) {
            masterShapeData = omasterShapeData;
        }
        #endregion

        #region overriden objects

        public override int GetHashCode() {
            // Built from the same six fields that Equals(MappingShape) compares; StencilName,
            // State, ShapeId and MasterShapeData are left out of both. Two shapes that differ only
            // in stencil therefore hash and compare the same.
            return (ShapeName + ShapeColor.ToString() + FontName + FontStyle + FontSize + FontColor).GetHashCode();
        }


        /// <summary>
        /// This is an overload, not an override of Equals(object), so collections that call
        /// Equals(object) use reference equality instead. A null argument throws, and so does a
        /// null field on either side.
        /// </summary>
        public virtual bool Equals(MappingShape shape) {
            if (ShapeName.Equals(shape.ShapeName)) {
                if (ShapeColor.Equals(shape.ShapeColor) && FontName.Equals(shape.FontName) && FontStyle.Equals(shape.FontStyle) && FontSize.Equals(shape.FontSize)) {
                    return FontColor.Equals(shape.FontColor);
                }
            }
            return false;
        }

        #endregion

        #region properties

        public string ShapeName {
            get { return shapeName; }
            set { shapeName = value; }
        }

        public string ShapeId {
            get { return shapeID; }
            set { shapeID = value; }
        }

        public System.Drawing.Color ShapeColor {
            get { return shapeColor; }
            set { shapeColor = value; }
        }

        public string FontName {
            get { return fontName; }
            set { fontName = value; }
        }

        public string FontStyle {
            get { return fontStyle; }
            set { fontStyle = value; }
        }

        public string FontSize {
            get { return fontSize; }
            set { fontSize = value; }
        }

        public string FontColor {
            get { return fontColor; }
            set { fontColor = value; }
        }

        public string StencilName {
            get { return stencilName; }
            set { stencilName = value; }
        }

        public int State {
            get { return state; }
            set { state = value; }
        }

        public MasterShapeData MasterShapeData {
            get { return masterShapeData; }
            set { masterShapeData = value; }
        }

        #endregion
    }


    #endregion
    #region class to extract image

    /// <summary>
    /// This is a helper class for extracting an Image from a Visio file.
    /// This class is constructed with a Visio.Application reference and keeps track
    /// of any files it has opened using this Visio application.  The files are closed
    /// when the CloseOpened() method is invoked.
    /// </summary>
    class VisioImager {
        //PROPERTY MEMBERS
        private Microsoft.Office.Interop.Visio.Application _thevsoApplication;
        private string _UnknownImage;
        private ArrayList listOpened;           //last name of opened files

        protected bool _DidOpen;                //set true only if file was opened

        private TelveBex.Engine.Context.ExportContext _VelteviaContext;
        //CONSTRUCTORS
        public VisioImager(Microsoft.Office.Interop.Visio.Application vsoApp, TelveBex.Engine.Context.ExportContext VelteviaContext, string UnknownImage) {
            _thevsoApplication = vsoApp;
            _VelteviaContext = VelteviaContext;
            _UnknownImage = UnknownImage;
        }


        //PUBLIC METHODS
        /// <summary>
        /// This methods returns an Image of the shape requested.
        /// </summary>
        /// <param name="StencilName">
        /// The name of the stencil.  The name may include a drive and directory path.
        /// </param>
        /// <param name="shapeName">
        /// The name of the shape in the stencil.
        /// </param>
        /// <param name="width">
        /// The desired width of the returned bitmap in points.
        /// </param>
        /// <param name="height">
        /// The desired height of the returned bitmap in points.
        /// </param>
        /// <returns>
        /// The Image of the shape requested.
        ///</returns>
        public System.Drawing.Image GetImage(string StencilName, string shapeName, int width, int height) {

            try {
                // Cleared at the start so an open done by an earlier request does not trigger the
                // stencil-window handling in this one.
                _DidOpen = false;
                Microsoft.Office.Interop.Visio.Document vsoDoc = GetDocument(StencilName);
                if (vsoDoc != null) {
                    Microsoft.Office.Interop.Visio.Shape vsoShape = GetShape(vsoDoc, shapeName);
                    if ((vsoShape != null) && (vsoShape.Picture != null)) {
                        System.Drawing.Image image = VisioImageExtractor.GetImage(vsoShape.Picture, width, height);

                        // Runs only when this call opened the stencil, and only if the active
                        // document is then a stencil. It looks up toolbar 3 and runs control 34580
                        // through it. If the control is missing, a message box is shown and the
                        // image is still returned.
                        if (_DidOpen) {
                            Microsoft.Office.Interop.Visio.Application vs = _thevsoApplication;
                            if (vs.ActiveDocument.Type == Microsoft.Office.Interop.Visio.VisDocumentTypes.visTypeStencil) {
                                // The CommandBars property is read by late binding through
                                // reflection and then cast to the Office CommandBars interface.
                                CommandBars cbs = (CommandBars)_thevsoApplication.GetType().InvokeMember(
                            "CommandBars", System.Reflection.BindingFlags.GetProperty, null, _thevsoApplication, null);
                                CommandBar cb = ((_CommandBars)cbs)[3];

                                CommandBarControl cbc = cb.FindControl(MsoControlType.msoControlButton, 34580, Type.Missing, Type.Missing, true);//Retreive Command based on Control Id
                                if (cbc != null) {
                                    cbc.Execute();
                                } else { System.Windows.Forms.MessageBox.Show("No Control found with ID 34580"); }//For VISIO 2003, ID is 34580                         
                            }
                        }
                        vsoDoc = null;
                        vsoShape = null;
                        if (image != null) {
                            return (image);
                        }
                    }
                }

                // Used when the stencil or shape cannot be found, the shape has no picture, or
                // extraction returns null. The path is the images directory joined directly to
                // _UnknownImage, so the directory value has to end with a separator.
                return (System.Drawing.Image.FromFile(Path.GetFullPath(TelveBex.Engine.Context.ExportContext.GetImagesDirectory + _UnknownImage)));
            }
            catch (Exception) {
                throw;
            }
        }


        /// <summary>
        /// This methods is called to close any stencil that was opened by
        /// this object.  Errors are traced and rethrown.
        /// </summary>
        public void CloseOpened() {
            if (listOpened != null) {
                // Walks backwards from Count to 1 because closing a document shrinks the
                // collection; walking forwards would skip the document that moves into the closed
                // slot.
                for (int nn = _thevsoApplication.Documents.Count; 0 < nn; --nn) {
                    try {
                        if (listOpened.Contains(_thevsoApplication.Documents[nn].Name)) {
                            // Only documents recorded by AddOpenedDocument that are also stencils
                            // get closed. Any error stops the loop and is rethrown, so stencils
                            // later in the walk stay open.
                            if (_thevsoApplication.Documents[nn].Type == Microsoft.Office.Interop.Visio.VisDocumentTypes.visTypeStencil) {
                                _thevsoApplication.Documents[nn].Close();
                            }
                        }
                    }
                    catch (VelteviaException pex) {
                        pex.TraceError();
                        throw pex;
                    }
                    catch (System.Exception ex) {
                        TelveBex.Utility.VelteviaException newex = new TelveBex.Utility.VelteviaException(ex);
                        newex.ProcessError();
                        throw newex;
                    }
                }
            }
        }
        //PRIVATE METHODS


        /// <summary>
        /// Returns a Visio Document that refers to a stencil.  If the named stencil
        /// is already open, a reference to the open document is returned.  Otherwise
        /// the named stencil is opened and opened record is kept by this object to
        /// close it when CloseOpened is invoked.
        /// </summary>
        /// <param name="stencilname">
        /// The full absolute path of the stencil.  It may be just the name of the
        /// stencil without a path in which cased we will search for its absolute path.
        /// </param>
        /// <returns>
        /// A Visio document that is a stencil.  This document is null if an
        /// error occurs.
        /// </returns>
        protected Microsoft.Office.Interop.Visio.Document GetDocument(string stencilname) {
            // The placeholder stencil name marks a shape with no stencil, so there is nothing to
            // open.
            if (stencilname.Equals(frmTransformsn.UnknownStencil)) return null;
            Microsoft.Office.Interop.Visio.Document vsoDoc = null;
            try {
                // First look in the list of open files
                for (int nn = 1; nn <= _thevsoApplication.Documents.Count; nn++) {
                    if (_thevsoApplication.Documents[nn].Name == stencilname) {
                        vsoDoc = _thevsoApplication.Documents[nn];
                        break;
                    }
                }

                if (vsoDoc == null) {
                    // It is not open yet, so open it
                    string actualStencilPath = null;
                    string actualStencilPath2 = null;

                    if (stencilname.ToLower().EndsWith(".vss")) {
                        //determine if stencilname has code U or M
                        // if U then construct M 
                        //else if M then construct U
                        string ch = stencilname.Substring(stencilname.Length - 5, 1).ToLower();
                        if (ch == "u") {
                            actualStencilPath2 = stencilname.Substring(0, stencilname.Length - 5) + "M.VSS";
                        } else {
                            actualStencilPath2 = stencilname.Substring(0, stencilname.Length - 5) + "U.VSS";
                        }

                        ArrayList localstencilPaths = TelveBex.Utility.Language.GUILanguage.Instance.StencilLangFallbackPaths();

                        if (localstencilPaths != null) {
                            // Each fallback folder is tried in list order, first for the exact
                            // name and then for the alternate U/M name, and the first hit wins. If
                            // no folder holds either file, actualStencilPath stays null and OpenEx
                            // is called with null, which ends in the catch below and a null
                            // result.
                            foreach (DictionaryEntry localstencilPath in localstencilPaths) {
                                if (File.Exists(localstencilPath.Value + stencilname)) {
                                    actualStencilPath = localstencilPath.Value + stencilname;
                                    break;
                                } else {
                                    if (actualStencilPath2 != null && File.Exists(localstencilPath.Value + actualStencilPath2)) {
                                        actualStencilPath = localstencilPath.Value + actualStencilPath2;
                                        break;
                                    }
                                }
                            }
                        }
                    } else {
                        // Names without a ".vss" ending are opened as given, with no folder search
                        // and no U/M alternate.
                        actualStencilPath = stencilname;
                    }

                    #region Visio 2007 Fix

                    // Opening a stencil can switch the active window even when it is opened
                    // hidden; the window active beforehand is restored in the finally block so the
                    // user's drawing stays in front, even when OpenEx throws.
                    Microsoft.Office.Interop.Visio.Window currentWin = _thevsoApplication.ActiveWindow;
                    try {
                        // The two flags are distinct bits, so adding them gives the same value as
                        // combining them: the stencil opens read-only and hidden.
                        vsoDoc = _thevsoApplication.Documents.OpenEx(actualStencilPath, (short)Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenRO +
                                    (short)Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenHidden);
                    }
                    finally {
                        // Determine if the current window has changed.  If so, return to the old window.
                        if (_thevsoApplication.ActiveWindow != currentWin)
                            currentWin.Activate();
                    }

                    // Only stencils opened here are recorded, so CloseOpened never closes a
                    // stencil the user already had open.
                    AddOpenedDocument(vsoDoc);
                    // Tells GetImage that this call opened the stencil; GetImage clears the flag
                    // at its start, so it holds only for the current request.
                    _DidOpen = true;
                    #endregion
                }
            }
            catch (System.Exception) {
                // Any failure while finding or opening the stencil gives a null document, and
                // GetImage then falls back to the placeholder image.
                vsoDoc = null;
            }

            return vsoDoc;
        }
        /// <summary>
        /// Record that we opened this document.  We need to sort out the names because the full
        /// name will not be the same as the Visio.Application.Document(n).Name property.
        /// </summary>
        /// <param name="doc"></param>
        private void AddOpenedDocument(Microsoft.Office.Interop.Visio.Document doc) {
            if (listOpened == null)
                listOpened = new ArrayList();
            // Stores the Name Visio reports, which is the value CloseOpened compares against
            // Documents[n].Name, rather than the path that was passed to OpenEx.
            listOpened.Add(doc.Name);
        }

        /// <summary>
        /// Search a document for the first shape saved with the speciifed name.
        /// If the name is empty then empty is returned without attempting to
        /// find the shape.
        /// </summary>
        /// <param name="document">
        /// The stencil to search for the specified shape.
        /// </param>
        /// <param name="shapeName">
        /// The name of the shape to look for.
        /// </param>
        /// <returns>
        /// A reference to the shape found.  If not found an empty reference is
        /// returned.  Any exception that occurs is traced and an empty reference
        /// is returned.
        /// </returns>
        protected Microsoft.Office.Interop.Visio.Shape GetShape(Microsoft.Office.Interop.Visio.Document document, string shapeName) {
            // Null or empty names return null before the document is touched. Errors during the
            // search are traced but not rethrown, so callers always see null on failure.
            if (shapeName == null || shapeName == string.Empty)
                return null;

            Microsoft.Office.Interop.Visio.Shape vsoShape = null;
            try {
                // Look for the matching shape in the pages, then in the Masters collection
                for (int nn = 1; nn <= document.Pages.Count; nn++) {
                    Microsoft.Office.Interop.Visio.Page page = document.Pages[nn];
                    for (int mm = 1; mm <= page.Shapes.Count; mm++) {
                        if (page.Shapes[mm].Name == shapeName) {
                            vsoShape = page.Shapes[mm];
                            break;
                        }
                    }
                }
                for (int nn = 1; nn <= document.Masters.Count; nn++) {
                    if (document.Masters[nn].Name == shapeName) {
                        Microsoft.Office.Interop.Visio.Master vsoMaster = document.Masters[nn];
                        if (vsoMaster.Shapes.Count > 0)
                            vsoShape = vsoMaster.Shapes[1];
                        break;
                    }
                }
            }
            catch (VelteviaException pex) {
                pex.TraceError();
                vsoShape = null;
            }
            catch (System.Exception ex) {
                TelveBex.Utility.VelteviaException newex = new TelveBex.Utility.VelteviaException(ex);
                newex.TraceError();
                vsoShape = null;
            }

            return vsoShape;
        }

    }
    #endregion



}
