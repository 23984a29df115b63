/*
 * Declares FormCloseHandler, an internal delegate with no parameters or result.
 */
namespace TelveBex.Partner.Export
{
	internal delegate void FormCloseHandler();
}
