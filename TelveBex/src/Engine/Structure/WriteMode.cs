/*
 * Defines WriteMode with two values, Flat and Hierachical.
 */
using TelveBex.Engine.Attributes;

namespace TelveBex.Engine.Structure
{
	public enum WriteMode { Flat, Hierachical };
}
