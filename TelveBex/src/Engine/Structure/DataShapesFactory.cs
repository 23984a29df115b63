using System;
using TelveBex.Utility;

namespace TelveBex.Engine.Structure
{
    /// <summary>
    /// Class to manage the Creation of DataShapes related objects
    /// </summary>
    public class DataShapesFactory
    {
        #region Singleton Support

        private static DataShapesFactory _Instance;
        public static DataShapesFactory Instance
        {
            get
            {
                // Created on first access. Every caller then shares this one object and the vendor
                // set on it.
                if (_Instance == null)
                {
                    _Instance = new DataShapesFactory();
                }
                return _Instance;
            }
        }

        #endregion

        #region Attributes

        /// <summary>
        /// The vendor that decides which types are created.
        /// </summary>
        public string CurrentVendor
        {
            get { return _CurrentVendor; }
            set
            {
                _CurrentVendor = value;
            }
        }

        private string _CurrentVendor = null;

        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method for the creation of DataShapes
        /// </summary>
        public DataShapes CreateDataShapes()
        {
            // A null vendor is handled before the switch, because calling ToLower on null would
            // throw.
            if (CurrentVendor == null)
            {
                return new DataShapes();
            }

            // The vendor is matched in lower case, so "Appian" and "APPIAN" both select the Appian
            // type. Any other value gets the general type.
            switch (CurrentVendor.ToLower())
            {
                case "appian" :
                    return new AppianDataShapes();
                default:
                    return new DataShapes();
            }
        }


        /// <summary>
        /// Factory method for the creation of ShapeAttributes
        /// </summary>
        public ShapeAttributes CreateShapeAttributes()
        {
            try
            {
                if (CurrentVendor == null)
                {
                    return new ShapeAttributes();
                }

                switch (CurrentVendor.ToLower())
                {
                    case "appian":
                        return new AppianShapeAttributes();
                    default:
                        return new ShapeAttributes();
                }
            }
            catch (VelteviaException ex)
            {
                // A VelteviaException is traced and rethrown without being wrapped a second time.
                ex.TraceError();

                throw ex;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped and processed, so the caller receives a
                // VelteviaException.
                VelteviaException e = new VelteviaException(ex);

                e.ProcessError();

                throw e;
            }
        }
        #endregion
    }
}
