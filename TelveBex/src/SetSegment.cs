namespace TelveBex
{
	/// <summary>
	/// States passed to CreateMenu.DisableMenuItems.
	/// </summary>
	public sealed class SetSegment
	{
		/// <summary>
		/// No configuration loaded: export, import, mapping and ALVERO config stay disabled until
		/// a configuration is opened.
		/// </summary>
		public const int OpenConfigFile = 1;
	}
}
