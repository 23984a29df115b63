/*
 * Defines enumMessageSeverity, numbered 1 to 4, and enumErrorLevel, numbered implicitly from 0.
 */
using System.Data.OleDb;

namespace TelveBex.Utility
{
	public enum enumMessageSeverity
	{
		None = 1,
		Information = 2,
		Error = 3,
		Warning = 4,
	}
	
	public enum enumErrorLevel
	{
		FatalError,
		SevereError,
		Warning,
		Information,
	}
}
