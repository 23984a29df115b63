/*
 * Export target that builds its ShapeBase over the inherited structure, leaving stencil lookup and
 * dialog titles as the base class sets them. Its entry point writes no file.
 */
using TelveBex.Partner.Export;
using Microsoft.Office.Interop.Visio;
using System.Windows.Forms;
using TelveBex.Partner.Shapes;
using TelveBex.Utility.Language;

namespace TelveBex.Partner.Export
{
    public class Global360Export : FileExportBase
    {
        
        public Global360Export()
        {
            this.ExportShapes = new ShapeBase(structure);
        }

        /// <summary>
        /// 各ファイル書き出し実行など、大元のエントリポイントとなるメソッド
        /// </summary>
        public override bool writeFileOut(Engine.Layout currentLayout, Microsoft.Office.Interop.Visio.Application TheApplication, Selection theSelection)
        {
            // Only a localized information box is shown; the Visio arguments go unread, and true
            // is returned as a success result.
            string message = GUILanguage.Instance.GetMessageString("msgNotIncluded");
            MessageBox.Show(message, GUILanguage.Instance.GetMessageString("titleVelteviaExporter"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return true;
        }
    }
}
