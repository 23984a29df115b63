/*
 * Defines enumConnectorsEnd, with two values, Begin and End.
 */
namespace TelveBex.Partner.Shapes
{
	public enum enumConnectorsEnd
	{
		Begin,
		End,
	}
}
