/*
 * Declares three delegates: one taking an Int32, one a String, one with no parameters.
 */
using System;

namespace TelveBex.VisioUI
{
	internal delegate void SetIntegerHandler(Int32 val);

	internal delegate void SetStringHandler(String desc);

	public delegate void CancelHandler();
}
