/*
 * Holds per-session state: vendor and shape name constants, the current vendor, and DataShapes,
 * DataMapping and DataFields objects created on first read. Setting CurrentVendor to a different
 * value saves and drops the mapping and the shapes, so the next read rebuilds them for that
 * vendor. The DataShapesDoc and DataMapping getters set an initialized flag before building, so a
 * failed build stays null until a release or reset. Errors are rethrown as VelteviaException after
 * TraceError or ProcessError.
 */
using System;

using TelveBex.Engine.Context;
using TelveBex.Engine.Structure;

namespace TelveBex.Utility
{
	public class Global
	{
        /// <summary>
        /// Vendor names are compared with CurrentVendor and passed to DataShapesFactory; in this
        /// class only VENDOR_MSVISIOTOWORD is tested.
        /// </summary>
        public const string VENDOR_ADOBE = "Adobe";
        public const string VENDOR_APPIAN = "Appian";
        public const string VENDOR_FILENET = "FileNet";
        public const string VENDOR_FILENET_BPMN = "FileNetBPMN";
        public const string VENDOR_TIBCO = "Tibco";
        public const string VENDOR_TIBCO_STUDIO = "Tibco Studio";
        public const string VENDOR_ALVERO = "ALVERO";
        public const string VENDOR_XPDL = "XPDL";
        public const string VENDOR_BPMN = "BPMN";
        public const string VENDOR_BPEL = "BPEL";
        public const string VENDOR_FUJITSU = "Fujitsu";
        public const string VENDOR_LORNERIO_DEMO = "LornerioDemo";
        public const string VENDOR_GLOBAL360 = "Global360";
        public const string VENDOR_METASTORM = "Metastorm";
        public const string VENDOR_SAVVION = "Savvion";

        public const string VENDOR_XML			= "XML";
        public const string VENDOR_RTF			= "RTF";
        public const string VENDOR_MSWORD = "MSWord";
        public const string VENDOR_MSVISIOTOWORD = "MSVisioToWord";
        public const string VENDOR_CSV			= "CSV";

        /// <summary>
        /// Shape names as plain strings; the parenthesised part belongs to the name, so any
        /// comparison needs the full text.
        /// </summary>
        public const string SHAPE_BPMN_POOL_HORIZONTAL = "Pool (Horizontal)";
        public const string SHAPE_BPMN_POOL_VERTICAL = "Pool (Vertical)";
        public const string SHAPE_BPMN_LANE_HORIZONTAL = "Lane (Horizontal)";
        public const string SHAPE_BPMN_LANE_VERTICAL = "Lane (Vertical)";
        public const string SHAPE_BPMN_INTERMEDIATE_COMPENSATION = "Intermediate (Compensation)";

        /// <summary>
        /// Null until first set; the setter rejects null and empty names.
        /// </summary>
        private string _CurrentVendor;


        /// <summary>
        /// True once a build was attempted, even one that returned null; only ReleaseDataShapes
        /// clears it.
        /// </summary>
        private DataShapes _DataShapes = null;
        private bool _DataShapesInitialized = false;

        /// <summary>
        /// Cleared by ReleaseDataMapping and ResetDataMappingInitialized.
        /// </summary>
        private DataMapping _DataMapping = null;
        private bool _DataMappingInitialized = false;

        /// <summary>
        /// Created on first read and kept; Release does not drop it.
        /// </summary>
        private DataFields _DataFields = null;

        // Indicate if the changes in MainConfiguration have been saved.
        private bool _MainConfigFileChanged = false;

        /// <summary>
        /// VendorContext supplies the shape and mapping file names, VelteviaContext tells whether
        /// an export is running, and GuiContext whether languages are enabled.
        /// </summary>
        private ExportContext VelteviaContext = new ExportContext();
        private VendorContext VendorContext = new VendorContext();
        private GUIContext GuiContext = new GUIContext();

        /// <summary>
        /// Initialize the variables (boolean) that indicate if objects have been initialized or not.
        /// </summary>
        public Global()
        {
            _DataShapesInitialized = false;
            _DataMappingInitialized = false;
            _MainConfigFileChanged = false;
        }

        public bool MainConfigFileChanged
        {
            get { return _MainConfigFileChanged;  }
            set { _MainConfigFileChanged = value; }
        }

        public string CurrentVendor
        {
            get
            {
                return _CurrentVendor;
            }
            set
            {
                try
                {
                    // The factory gets the name even when it is unchanged. Only a different name
                    // saves and releases the mapping and shapes, before the new name is stored.
                    if (value == null || value.Length == 0)
                        throw new Exception("Invalid vendor name");

                    // Set the current vendor on the DataShapesFactory
                    DataShapesFactory.Instance.CurrentVendor = value;

                    // If a different vendor is being set then release the curent DataShapes and DataMapping objects.
                    if (_CurrentVendor != value)
                    {
                        // Release the DataMapping and DataShapes  
                        ReleaseDataMapping(true);
                        ReleaseDataShapes();
                    }
                    _CurrentVendor = value;
                }
                catch (TelveBex.Utility.VelteviaException e)
                {
                    e.TraceError();
                    throw e;
                }
                catch (Exception ea)
                {
                    VelteviaException e = new VelteviaException(ea);
                    e.ProcessError();
                    throw e;
                }
            }
        }

        public DataShapes DataShapesDoc
        {
            get
            {
                try
                {
                    // For VENDOR_MSVISIOTOWORD the build is refused; the InvalidOperationException
                    // reaches callers wrapped in a VelteviaException.
                    if (!_DataShapesInitialized)
                    {
                        // This step should not happen
                        if (_CurrentVendor == Global.VENDOR_MSVISIOTOWORD)
                        {
                            throw new System.InvalidOperationException();
                        }
                        _DataShapes = InitializeDataShapesDoc();
                    }
                    return _DataShapes;
                }
                catch (TelveBex.Utility.VelteviaException e)
                {
                    e.TraceError();
                    throw e;
                }
                catch (Exception ea)
                {
                    VelteviaException e = new VelteviaException(ea);
                    e.ProcessError();
                    throw e;
                }
            }
        }

        /// <summary>
        /// Forces the next DataMapping read to build a new mapping; the current one is neither
        /// saved nor dropped here.
        /// </summary>
        public void ResetDataMappingInitialized()
        {
            _DataMappingInitialized = false;
        }

        public DataMapping DataMapping
        {
            get
            {
                try
                {
                    if (!_DataMappingInitialized)
                    {
                        // This step should not happen
                        if (_CurrentVendor == Global.VENDOR_MSVISIOTOWORD)
                        {
                            throw new System.InvalidOperationException();
                        }
                        _DataMapping = InitializeDataMapping();
                    }
                    return _DataMapping;
                }
                catch (TelveBex.Utility.VelteviaException e)
                {
                    e.TraceError();
                    throw e;
                }
                catch (Exception ea)
                {
                    VelteviaException e = new VelteviaException(ea);
                    e.ProcessError();
                    throw e;
                }
            }
        }

        public DataFields DataFields
        {
            get
            {
                if (_DataFields == null)
                {
                    _DataFields = new DataFields();
                }
                return _DataFields;
            }
        }

        /// <summary>
        /// Initialize the DataShapes singleton.
        /// </summary>
        /// <returns></returns>
        private DataShapes InitializeDataShapesDoc()
        {
            DataShapes dataShapes = null;

            // Set before the build, so neither a failed nor a throwing build is retried on the
            // next read.
            _DataShapesInitialized = true;
            try
            {
                dataShapes = DataShapesFactory.Instance.CreateDataShapes();

                // Loads from the vendor's shape file under the data directory.
                if (!dataShapes.Initialize(ExportContext.GetDataDirectory + VendorContext.ShapeFile, true))
                {
                    // A failed Initialize returns null here, and the language is not set.
                    dataShapes = null;
                    return dataShapes;
                }
                // Uses the GUI's current language when languages are enabled, otherwise the fixed
                // id.
                if (GuiContext.Languages)
                {
                    dataShapes.ShapeLangID = TelveBex.Utility.Language.GUILanguage.Instance.CurrentLanguageId;
                }
                else
                {
                    //default language is English
                    dataShapes.ShapeLangID = "1033";
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception ea)
            {
                VelteviaException e = new VelteviaException(ea);
                e.ProcessError();
                throw e;
            }
            return dataShapes;
        }

        /// <summary>
        /// Close the dataShapesDoc and set 
        /// </summary>
        public void ReleaseDataShapes()
        {
            try
            {
                // If an attept is made to change the vendor, we need to unload the current DataShapesDoc and
                // flag that the DataShapesDoc is not initialized
                _DataShapesInitialized = false;
                if (_DataShapes != null)
                {
                    // Shapes are always saved on release, while the mapping is saved only when
                    // asked.
                    _DataShapes.SaveShapeDataDocument();
                    _DataShapes = null;
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception ea)
            {
                VelteviaException e = new VelteviaException(ea);
                e.ProcessError();
                throw e;
            }
        }

        /// <summary>
        /// Initialize the DataMapping singleton.
        /// </summary>
        /// <returns></returns>
        private DataMapping InitializeDataMapping()
        {
            DataMapping dataMapping = null;

            try
            {
                _DataMappingInitialized = true;
                dataMapping = new DataMapping();
                // Starts as the current mapping output file; Initialize may change it through ref,
                // and a changed value is stored back into VendorContext.
                string errStr = VendorContext.MappingOutFile;
                //Let's check whether the export is started from GUI, or from MS Visio macro.
                bool allowFix = true;
                // Outside an export, fixing mapping errors is always allowed; during one it
                // follows the CK_ExportFixMappingErrors setting.
                if (VelteviaContext.ExportInProgress)
                {
                    allowFix = VendorContext.CK_ExportFixMappingErrors.BooleanValue;
                }
                if (!dataMapping.Initialize(ref errStr, allowFix))
                {
                    dataMapping = null;
                }
                else
                {
                    if (!errStr.Equals(VendorContext.MappingOutFile))
                    {
                        VendorContext.MappingOutFile = errStr;
                    }
                }

            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception ea)
            {
                VelteviaException e = new VelteviaException(ea);
                e.ProcessError();
                throw e;
            }
            return dataMapping;
        }

        /// <summary>
        /// Close the dataMap doc and set 
        /// </summary>
        private void ReleaseDataMapping(bool save)
        {
            try
            {
                // With save false the mapping is dropped without being written.
                _DataMappingInitialized = false;
                if (_DataMapping != null)//Here we don't care whether it has changed or not, because when the app is in auto test, we want to save it
                {
                    if (save)
                    {
                        _DataMapping.SaveMappingDocument();
                    }
                    _DataMapping = null;
                }
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception ea)
            {
                VelteviaException e = new VelteviaException(ea);
                e.ProcessError();
                throw e;
            }
        }

        /// <summary>
        /// Close Down the program.
        /// </summary>
        public void Release()
        {
            try
            {
                // Shapes are released before the mapping, both saved; an exception in the first
                // skips the second.
                ReleaseDataShapes();
                ReleaseDataMapping(true);
            }
            catch (VelteviaException e)
            {
                e.TraceError();
                throw e;
            }
            catch (Exception ea)
            {
                VelteviaException e = new VelteviaException(ea);
                e.ProcessError();
                throw e;
            }
        }

        public void ReloadDataMapping(bool save)
        {
            // Only releases; the mapping is rebuilt on the next DataMapping read.
            ReleaseDataMapping(save);
        }
    }
}
