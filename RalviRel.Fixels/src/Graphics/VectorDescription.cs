using RalviRel.Algae.Graphics;
using RalviRel.Fixels.Input;

namespace RalviRel.Fixels.Graphics
{
    /// <summary>
    /// Represents a vector description.
    /// </summary>
    public class VectorDescription : Description<VectorDescription>
    {
        /// <summary>
        /// Gets or sets an array of paths.
        /// </summary>
        public PathInfo[] Paths { get; set; }

        /// <summary>
        /// Gets or sets the vector description collection.
        /// </summary>
        public VectorDescriptionCollection Collection { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Creates a vector description.
        /// </summary>
        /// <param name="graphicsDevice">A graphics device.</param>
        public VectorDescription(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        /// <summary>
        /// Duplicates this description.
        /// </summary>
        /// <returns>A duplicate of this description.</returns>
        public override VectorDescription Duplicate()
        {
            // A duplicate gets the same graphics device as this description.
            VectorDescription result = new VectorDescription(GraphicsDevice);
            Duplicate(result);
            return result;
        }

        /// <summary>
        /// Duplicates this description.
        /// </summary>
        /// <param name="obj">A description that will have attributes duplicated. Inherited values will have no effect.</param>
        public override void Duplicate(VectorDescription obj)
        {
            // The copy is shallow, so the Paths array and Collection are shared between both
            // descriptions. Of the inherited members World and Tint are copied, while Depth,
            // Priority and Tag keep the target's values.
            obj.Paths = Paths;
            obj.Collection = Collection;
            obj.Width = Width;
            obj.Height = Height;
            obj.World = World;
            obj.Tint = Tint;
        }
    }
}
