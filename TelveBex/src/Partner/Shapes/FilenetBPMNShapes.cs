namespace TelveBex.Partner.Shapes
{
    using TelveBex.Engine.Structure;

    /// <summary>
    /// P8 BPMN shapes.
    /// </summary>
    public class FilenetBPMNShapes : ShapeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilenetBPMNShapes" /> class.
        /// </summary>
        /// <param name="structure">The Lornerio structure/</param>
        public FilenetBPMNShapes(Structure structure)
            : base(structure)
        {
        }
    }
}
