/*
 * Export target whose entry point writes no file: writeFileOut only shows a localized information
 * box and reports success. The constructor first switches the inherited structure to stencil
 * lookup, then builds the ShapeBase over that structure, and finally titles the package and
 * process input dialogs from localized message keys.
 */
using TelveBex.Partner.Export;
using Microsoft.Office.Interop.Visio;
using System.Windows.Forms;
using TelveBex.Partner.Shapes;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
    public class FujitsuExport : FileExportBase
    {
        private const int MAXNAMELENGTH = 30; //ノードIDの最大長
        private const int MAXDESCRIPTIONLENGTH = 128; //ノードDescriptionの最大長
        private const int MAXTITLELENGTH = 80; //ノードENG-TitleかJPN-Title最大長
        private const int MAXOWNERLENGTH = 256; //ノードOwner3.0かOwner2.0最大長
        private const int MAXCUSTOMNODETYPELENGTH = 256; //ノード CustomNodeType3.0かStencilIDの最大長
        private const int MAXPLANURL = 2000;
        private const string VPREFIX = "visioExt:";

        private int WorkflowProcessID = 0;

        public FujitsuExport()
        {
            // Set before the structure is passed to ShapeBase, so the flag is already in place
            // when that constructor receives it.
            this.structure.LookForStencil = true;
            this.ExportShapes = new ShapeBase(structure);
            this.frmPackageInputDialog.Title = GUILanguage.Instance.GetMessageString("msgFujitsuPackHead");
            this.frmProcessInputDialog.Title = GUILanguage.Instance.GetMessageString("msgFujitsuProcHead");

        }

        /// <summary>
        /// 各ファイル書き出し実行など、大元のエントリポイントとなるメソッド
        /// </summary>
        public override bool writeFileOut(Engine.Layout currentLayout, Microsoft.Office.Interop.Visio.Application TheApplication, Selection theSelection)
        {
            // The Visio layout, application and selection are ignored, and returning true tells
            // the caller the export succeeded even though nothing was written.
            string message = GUILanguage.Instance.GetMessageString("msgNotIncluded");
            MessageBox.Show(message, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return true;
        }
    }
}
