using TelveBex.Engine.Context;

namespace TelveBex.Partner
{
	/// <summary>
	/// Shared context objects for the partner code. The contexts keep their settings in static
	/// fields, so these instances see the same values as every other instance.
	/// </summary>
	public class Context
	{
		private static VendorContext mVendorContext = new VendorContext();
		private static ExportContext mVelteviaContext = new ExportContext();

		public static VendorContext VendorContext
		{
			get { return mVendorContext; }
		}

		public static ExportContext VelteviaContext
		{
			get { return mVelteviaContext; }
		}
	}
}
