namespace TelveBex.Partner.Shapes
{
    using TelveBex.Engine.Structure;

    /// <summary>
    /// Appian BPM Shapes.
    /// </summary>
    public class AppianShapes : ShapeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppianShapes" /> class.
        /// </summary>
        /// <param name="structure">The Lornerio structure/</param>
        public AppianShapes(Structure structure)
            : base(structure)
        {
        }
    }
}
