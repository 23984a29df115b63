namespace TelveBex.Partner.Shapes
{
    using TelveBex.Engine.Structure;

    /// <summary>
    /// ALVERO shapes.
    /// </summary>
    public class ALVEROShapes : ShapeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ALVEROShapes" /> class.
        /// </summary>
        /// <param name="structure">The Lornerio structure/</param>
        public ALVEROShapes(Structure structure)
            : base(structure)
        {
        }
    }
}
