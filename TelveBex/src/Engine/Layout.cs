using System;
using Microsoft.Office.Interop.Visio;
using System.Web.UI;
using TelveBex.Engine.Context;
using System.Collections;
using TelveBex.Utility;


//Integrar interfaz para selección de stencil
using TelveBex.MappingUI;



namespace TelveBex.Engine{
    //Class contains functions that are responsible for layout related information
    public class Layout{
        #region VARS

        public Microsoft.Office.Interop.Visio.Application TheApplication; //Points to the Visio Application
        private Microsoft.Office.Interop.Visio.Documents DocCollection; //Points to the Visio Document Collection
        private Microsoft.Office.Interop.Visio.Pages PageCollection; //Points to the collection of pages in the current document

        public Microsoft.Office.Interop.Visio.Document TheCurrentDoc; //Points to the currently active document
        public Microsoft.Office.Interop.Visio.Page TheActivePage; //Points to the currently active page

        // Used to copy all the Attributes from Stencil to the drawing <= If this flag is set
        //if the current page also has related attributes then that value is not overwritten
        private bool _LookForStencil = false;

        // Used to determine if the attributes of Global Repository are to be filtered to copy those attributes that are registered
        //with Context Attribute Registry  
        private bool _FilterAttributes = false;

        private frmSelectShapeStencil frmshapestencil = null;
        protected Hashtable _masters = null;        
        protected ArrayList _stencildocumentnames = null;

        #endregion

        #region PROPS
        public bool LookForStencil
        {
            get { return _LookForStencil; }
            set { _LookForStencil = value; }
        }
        public bool FilterAttributes
        {
            get { return _FilterAttributes; }
            set { _FilterAttributes = value; }
        }
        #endregion

        /// <summary>
        /// Created once per Layout and shared by every call on this instance.
        /// </summary>
        private ExportContext VelteviaContext = new ExportContext();

        ///<summary>Constructor of class. Requires the VisioApplication to be passed so that further processing can be carried out</summary>
        ///
        ///<param name="vsoApplication">Reference to Visio Application. This is required for all Visio processing. Though this variable could have been declared Global, 
        ///but we choose to use the values pass by the caller to confirm adaptability with various projects. Right now this has been global variable, but it can be 
        //changed to pass by referance (will also require changed in syntax)</param>
        public Layout(Application vsoApplication){
            // Active document and active page are captured once here; later calls use these
            // references even if the user switches document or page.
            try{
                TheApplication = vsoApplication; //assignment of current Visio application being used
                DocCollection = TheApplication.Documents; //Stores reference to collection in Visio that stores a list of all Visio documents
                TheCurrentDoc = (DocCollection.Application).ActiveDocument; //Stores reference to Currently active Visio Document
                PageCollection = TheCurrentDoc.Pages; //Stores reference to collection of pages in Visio
                TheActivePage = (DocCollection.Application).ActivePage; //Stores reference to the active page in the Visio document - could become important with large Visio projects
                _LookForStencil = false;
                _FilterAttributes = false;
            }
            catch (Exception err){
                //Define Exceptions Here
                VelteviaException exp=new VelteviaException(err);
                exp.ProcessError();
                // The wrapped exception is rethrown after processing, so construction still fails
                // for the caller.
                throw exp;
            }
        }
		
		///<summary>Function that checks if there is a Visio Page with shapes that can be exported</summary>
		///<returns>true if a page (active or not) has shapes or false if no page has shapes</returns>
		public bool HasShapes(){
            try{
			/*Check active page*/
				if(TheActivePage.Shapes.Count > 0) return true;
				
				// Visio collections are 1-based, so the loop runs from 1 to Count inclusive. The
				// active page is checked again here, which only costs a repeat visit.
				for(int x=1; x <= TheApplication.ActiveDocument.Pages.Count; x++){
					if(TheApplication.ActiveDocument.Pages[x].Shapes.Count > 0) return true;
				}
			
			//if this point is reached no ShapeSheet can be found return(false)
            return false;
            }
            catch (System.Exception ex) {
                VelteviaException be = new VelteviaException(ex);
                be.ProcessError();
                throw be;
            }
		}


        //Convert the visio color to system color
        private System.Drawing.Color FromVisioToSystemColor(int colorID)
        {
            try
            {
                // Colours come from the document of the page captured in the constructor, not from
                // whatever document is active now.
                Microsoft.Office.Interop.Visio.Color visioColor = TheActivePage.Document.Colors[colorID];
                return System.Drawing.Color.FromArgb(visioColor.Red, visioColor.Green, visioColor.Blue);
            }
            catch (Exception err)
            {

                //Define Exceptions Here
                VelteviaException exp = new VelteviaException(err);
                exp.ProcessError();
                throw exp;
            }
        }


        //Convert Visio Font style to string value
        private string FromVisioToFontStyle(UInt32 styleBits)
        {
            try
            {
                string styleVals="";

                // Zero means no style bits, reported as "Regular"; any nonzero value whose bits
                // are none of the four below returns an empty string.
                if (styleBits == 0)
                    return "Regular";


                styleVals = "";

                // Each flag adds a space only when text is already present, so bold plus italic
                // gives "Bold Italic" with no leading or trailing space.
                styleVals += ((styleBits & Convert.ToUInt32(VisCellVals.visFontBold)) != 0) ? ((styleVals.Length>0)?" " : "") + "Bold" : "";
                styleVals += ((styleBits & Convert.ToUInt32(VisCellVals.visFontItalic)) != 0) ? ((styleVals.Length > 0) ? " " : "") + "Italic" : "";
                styleVals += ((styleBits & Convert.ToUInt32(VisCellVals.visFontULine)) != 0) ? ((styleVals.Length > 0) ? " " : "") + "Underline" : "";
                styleVals += ((styleBits & Convert.ToUInt32(VisCellVals.visFontSmallCaps)) != 0) ? ((styleVals.Length > 0) ? " " : "") + "Small Caps" : "";

                return styleVals;

            }
            catch (Exception err)
            {

                //Define Exceptions Here
                VelteviaException exp = new VelteviaException(err);
                exp.ProcessError();
                throw exp;
            }
        }

        #region Stencil Handling
        protected void MarkSelectedStencil(string MasterUniqueID, int index)
        {
            try
            {
                // A Hashtable returns null for a missing key, so unknown IDs are ignored silently.
                // Second is set to the chosen stencil index, which makes later GetStencils calls
                // return just that stencil.
                object obj = _masters[MasterUniqueID];
                if (obj != null)
                {
                    Pair mastervalue = obj as Pair;
                    mastervalue.Second = index;
                }
            }
            catch (Exception err)
            {
                //Define Exceptions Here
                VelteviaException exp = new VelteviaException(err);
                exp.ProcessError();
                throw exp;
            }
        }

        public string ObtainShapeStencil(string ShapeName, string MasterUniqueID)
        {
            try
            {
                string stencilName = "unknown";
                //If the shape was not dropped from a template,we need to prompt the user
                //to select the right stencil in which the shape master lives.
                //To do that, or to display the name of the current stencil if we already
                //saved it, we need a list of the available stencils.
                //We proceed to create one.
                ArrayList availableStencils = GetStencils(MasterUniqueID);
                
                // GetStencils returns null for an ID missing from the cache, and then Count
                // throws; the error is wrapped below. An empty list leaves "unknown".
                if (availableStencils.Count == 1)
                {
                    stencilName = (availableStencils[0] as Pair).Second.ToString();
                }
                else if (availableStencils.Count > 1)
                {
                    //if more than one stencil exists, look for .vss extention
                    int cnt_vss=0;
                    int vss_index=-1;

                    Pair temp=null;
                    // Stops early once two .vss names are seen, since any count other than one
                    // means the user must choose.
                    for (int i = 0; i < availableStencils.Count;i++)
                    {
                        temp=availableStencils[i] as Pair;

                        if (temp.Second.ToString().ToLower().EndsWith(".vss"))
                        {
                            if (cnt_vss < 1)
                            {
                                stencilName = temp.Second.ToString();
                                vss_index = i;
                            }

                            cnt_vss++;

                            if (cnt_vss > 1)
                            { 
                                break; 
                            }
                        }
                    }


                    // Exactly one .vss stencil is picked without asking; zero or several open the
                    // dialog.
                    if (cnt_vss != 1)
                    { 
                        // The form is created once and reused, so each prompt shows the same
                        // instance with a new title and list.
                        if (frmshapestencil == null)
                        {
                            frmshapestencil = new frmSelectShapeStencil();
                        }

                        frmshapestencil.SetTitle(ShapeName);
                        frmshapestencil.SetAvailableStencils(availableStencils);
                        frmshapestencil.ShowDialog();
                        stencilName = frmshapestencil.SelectedStencil;
                        vss_index = frmshapestencil.SelectedStencilIndex;
                    }
                    
                    // Remembers the choice so the next lookup for this master gets a single
                    // stencil and does not prompt again.
                    MarkSelectedStencil(MasterUniqueID, (vss_index >= 0 && vss_index < availableStencils.Count) ? _stencildocumentnames.IndexOf(availableStencils[vss_index]) : vss_index);
                }
                    
                return stencilName;
            }
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (Exception err)
            {
                //Define Exceptions Here
                VelteviaException exp = new VelteviaException(err);
                exp.ProcessError();
                throw exp;
            }
        }

        protected ArrayList GetStencils(string MasterUniqueID)
        {
            try
            {
                // The cache is built only on the first call; stencils opened afterwards are not
                // picked up for this Layout instance.
                if (_masters == null && _stencildocumentnames==null)
                {
                    _masters = new Hashtable();
                    _stencildocumentnames = new ArrayList();

                    //We load in masters the collection of stencils, from which the shape was dropped from.
                    //Additionaly, we load all the shapeshettsmasters that may have an equivalent in MI
                    for (int i = 1; i <= ((Application)TheApplication).Documents.Count; i++)
                    {
                        Document doc =((Application)TheApplication).Documents[i];


                        // Only stencil documents and the active document are indexed, because
                        // masters of user shapes live in the active document.
                        if (VisDocumentTypes.visTypeStencil == doc.Type || doc == ((Application)TheApplication).ActiveDocument)
                        {
                            Pair docpair = new Pair(doc.Title, doc.Name);

                            //hash made no sence... back to arralist
                            int idx = _stencildocumentnames.Add(docpair);
                            string pair_index = idx.ToString();


                            for (int j = 1; j <= ((Document)doc).Masters.Count; j++)
                            {
                                Master mast = ((Document)doc).Masters[j];
                                //check if current masterbelongs to stencildocument
                                if (_masters.ContainsKey(mast.UniqueID))
                                { 
                                    Pair new_mastervalue = _masters[mast.UniqueID] as Pair;

                                    // A master present in several documents collects its indexes
                                    // as a comma list, for example "0,2" when found in stencils 0
                                    // and 2.
                                    new_mastervalue.First = new_mastervalue.First.ToString() + "," + pair_index;

                                    _masters[mast.UniqueID] = new_mastervalue;
                                }
                                else
                                { 
                                    _masters.Add(mast.UniqueID, new Pair(pair_index, null));
                                }
                            }
                        }
                    }
                }

                if (MasterUniqueID != null && MasterUniqueID != "")
                {
                    object obj = _masters[MasterUniqueID];
                    if (obj != null)
                    {
                        
                        ArrayList list = new ArrayList();
                        Pair mastervalue = obj as Pair;

                        // Null Second means no stencil chosen yet, so every candidate is returned;
                        // otherwise only the remembered one.
                        if (mastervalue.Second == null)
                        {
                            string mastervector = mastervalue.First.ToString();

                            string[] indexes = mastervector.Split(',');
                            
                            foreach (string s in indexes)
                            {
                                // Skips empty pieces so a malformed list does not make int.Parse
                                // throw.
                                if (s != string.Empty)
                                {
                                    list.Add(_stencildocumentnames[int.Parse(s)]);
                                }
                            }
                            return list;
                        }
                        else
                        {
                            // A remembered index of -1 makes this indexer throw, and the error is
                            // wrapped by the catch below.
                            list.Add(_stencildocumentnames[Convert.ToInt32(mastervalue.Second)]);
                            return list;
                            
                        }
                    }
                    else
                    {
                        // An ID that is not cached returns null rather than an empty list.
                        return null;
                    }
                }
                else
                {
                    // With no master ID the shape is treated as user-defined, so the active
                    // document is the only candidate.
                    ArrayList list = new ArrayList();
                    
                    //document user defined shapes are kept on active doc by defauult
                    list.Add(new Pair(((Application)TheApplication).ActiveDocument.Title, ((Application)TheApplication).ActiveDocument.Name));
                    return list;
                }
            }
            
            catch (VelteviaException be)
            {
                be.TraceError();
                throw be;
            }
            catch (Exception err)
            {
                //Define Exceptions Here
                VelteviaException exp = new VelteviaException(err);
                exp.ProcessError();
                throw exp;
            }
        }
        #endregion

        #region unused stuff
        //XY coordinate pair helper functions
        private System.Drawing.Point MapDrawingToScreen(Microsoft.Office.Interop.Visio.Window referenceWindow, double drawingX, double drawingY)
        {
            double drawingLeft, drawingTop, drawingW, drawingH;
            int windowLeft, windowTop, windowW, windowH;

            int screenX = 0;
            int screenY = 0;

            try
            {
                referenceWindow.GetViewRect(out drawingLeft, out drawingTop, out drawingW, out drawingH);
                referenceWindow.GetWindowRect(out windowLeft, out windowTop, out windowW, out windowH);
                // Drawing Y grows upward while screen Y grows downward, so Y is measured from the
                // top edge: top 11, y 9, 100 pixels per unit gives windowTop plus 200.
                screenX = Convert.ToInt32((windowLeft + (windowW / drawingW * (drawingX - drawingLeft))));
                // The cast truncates toward zero, while X uses Convert.ToInt32, which rounds half
                // to even; the two axes can differ by one pixel.
                screenY = (int)((windowTop + (windowH / drawingH) * (drawingTop - drawingY)));

            }
            catch (Exception err)
            {

                //Define Exceptions Here
                VelteviaException exp = new VelteviaException(err);
                exp.ProcessError();
                throw exp;
            }


            return new System.Drawing.Point(screenX, screenY);
        }
        #endregion

    }

}
