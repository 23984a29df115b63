namespace TelveBex.Partner.Shapes
{
    using TelveBex.Engine.Structure;

    /// <summary>
    /// BPMN shapes.
    /// </summary>
    public class BPMNShapes : ShapeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BPMNShapes" /> class.
        /// </summary>
        /// <param name="structure">The Lornerio structure/</param>
        public BPMNShapes(Structure structure)
            : base(structure)
        {
        }
    }
}
