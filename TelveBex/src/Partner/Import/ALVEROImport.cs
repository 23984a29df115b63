/*
 * Sets up an import for XML or XPDL files that works on an engine structure passed in. The
 * constructor creates a shape helper on that structure and sets the file open filter. The read
 * step reads nothing and reports success.
 */
namespace TelveBex.Partner.Import
{
    using System.IO;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using TelveBex.Partner;
    using TelveBex.Partner.Export;
    using Visio = Microsoft.Office.Interop.Visio;

    /// <summary>
    ///	ALVEROImport の概要の説明です。
    /// </summary>
    public class ALVEROImport : FileImportBase
    {
        #region プロセスタイプ読込み時に使用する文字列
        private const string TYPE_QUALITY = "Quality";
        private const string TYPE_RENDEZVOUS = "Rendezvous";
        private const string TYPE_SAMPLING = "Sampling";
        private const string TYPE_STANDARD = "Standard";
        private const string TYPE_START = "Start";
        private const string TYPE_END = "End";
        private const string TYPE_STARTING_RENDEZVOUS = "Starting Rendezvous";
        private const string TYPE_START_AND_END = "Start and End";
        #endregion

        #region 外部DLL名および出力ファイル名
        private const string DLL_MAPIST = "MAPIST";
        private const string DLL_STARTDTM = "STARTDTM";
        private const string DLL_EAWD23 = "EAWD23";
        #endregion

        public ALVEROImport(Engine.Structure.Structure structure)
            : base(structure)
        {
            // Uses the m_structure field, which must already be set, so this relies on the base
            // constructor having run first.
            m_importShapes = new TelveBex.Partner.Shapes.ShapeBase(m_structure);
            // Holds three display-text and pattern pairs, separated by pipes: XML, XPDL, and all
            // files.
            m_fileOpenInfo = "XML File|*.xml|XPDL File|*.xpdl|All Files|*.*";
        }

        #region 各種読み込み処理
        protected override bool readFile()
        {
            // Returns true without reading any input, so a caller checking the result sees
            // success.
            return true;
        }
        #endregion


    }
}
