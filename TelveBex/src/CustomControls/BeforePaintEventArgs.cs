/*
 * Declares BeforePaintHandler, a delegate taking a sender and BeforePaintArgs.
 */
using System.Windows.Forms;


namespace TelveBex.CustomControls
{
	public delegate void BeforePaintHandler(object sender, BeforePaintArgs args);
}
